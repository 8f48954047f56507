/*
 * Reads the current and default configuration text and saves replacement text.
 */
namespace IceUpdaterLib.IceObjects {
    public interface IConfigTextProvider {
        string ConfigurationText { get; }
        string DefaultConfigurationText { get; }
        void SaveConfigurationText(string newText);
    }
}
