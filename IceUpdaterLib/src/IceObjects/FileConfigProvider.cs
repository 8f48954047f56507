/*
 * Gives the configuration text from files at the FilePaths locations: the current text, the
 * default text, and a save that overwrites the current file.
 */
using IceUpdaterLib.Common;
using System.IO;

namespace IceUpdaterLib.IceObjects {
    /// <summary>
    /// Reads and writes ice.config, and reads ice.config.default, beside the program.
    /// </summary>
    public class FileConfigProvider : IConfigTextProvider {
        public string ConfigurationText {
            get {
                // A missing file raises ConfigMissingException rather than a file-not-found error,
                // so callers can tell that case apart.
                if (!File.Exists(FilePaths.ConfigPath)) throw new ConfigMissingException();
                return File.ReadAllText(FilePaths.ConfigPath);
            }
        }

        public string DefaultConfigurationText => File.ReadAllText(FilePaths.ConfigDefinitionPath);

        public void SaveConfigurationText(string newText) {
            File.WriteAllText(FilePaths.ConfigPath, newText);
        }
    }
}
