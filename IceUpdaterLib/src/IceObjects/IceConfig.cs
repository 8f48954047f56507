using IceUpdaterLib.Tomcat;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace IceUpdaterLib.IceObjects {
    /// <summary>
    /// The file definitions read from the configuration text, an IceConfig element holding
    /// IceFileDefinition elements, each holding its IceProperty elements.
    /// </summary>
    public class IceConfig {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<IceFileDefinition>), new XmlRootAttribute(nameof(IceConfig)));

        private readonly IConfigTextProvider _textProvider;

        public List<IceFileDefinition> FileDefinitions { get; private set; }

        public IceConfig(IConfigTextProvider textProvider, ITomcatPathProvider pathProvider) {
            _textProvider = textProvider;
            ReloadFromSource();
        }

        /// <summary>
        /// Reads the configuration text again, dropping values set since the last read.
        /// </summary>
        public void ReloadFromSource() {
            using (var reader = new StringReader(_textProvider.ConfigurationText)) {
                FileDefinitions = (List<IceFileDefinition>)Serializer.Deserialize(reader);
            }
        }
    }
}
