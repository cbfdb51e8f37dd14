using System.Configuration;

namespace Common
{
    /// <summary>
    /// Reads and writes the appSettings of the running program's config file (e.g. JalteLor.exe.config).
    /// </summary>
    public static class ConfigHelper
    {
        /// <summary>The value of the key, or null when the key is not set.</summary>
        public static string GetAppSetting(string key)
        {
            return ConfigurationManager.AppSettings[key];
        }

        /// <summary>Sets the key (adding it when missing), writes the file and reloads the section.</summary>
        public static void SaveAppSetting(string key, string value)
        {
            Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                config.AppSettings.Settings[key].Value = value;
            }
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
