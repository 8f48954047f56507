using IceUpdaterLib.Common;
using System.Xml.Serialization;

namespace IceUpdaterLib.IceObjects {
    /// <summary>
    /// One property of a properties file, written as the line "Name=Value".
    /// </summary>
    public class IceProperty : TextSerializableBase {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        /// <summary>
        /// An optional property left blank is not written; a required one left blank stops the patch.
        /// </summary>
        [XmlAttribute]
        public bool IsOptional { get; set; }

        public override string GetSerializableText() {
            return $"{Name}={Value}";
        }
    }
}
