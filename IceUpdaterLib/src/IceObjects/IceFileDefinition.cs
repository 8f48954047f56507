using System.Collections.Generic;
using System.Xml.Serialization;

namespace IceUpdaterLib.IceObjects {
    /// <summary>
    /// A file below the ICE folder and the properties patched into it.
    /// </summary>
    public class IceFileDefinition {
        [XmlAttribute]
        public string RelativePath { get; set; }

        [XmlElement("IceProperty")]
        public List<IceProperty> IceProperties { get; set; } = new List<IceProperty>();
    }
}
