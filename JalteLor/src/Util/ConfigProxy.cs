using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace JalteLor.Util
{
    /// <summary>
    /// Reads the appSettings of the program's config file (JalteLor.exe.config). CheckFile loads
    /// them again whenever the file has changed on disk and then runs LoadAction; GetValue falls
    /// back to the given default when a key is missing or its value does not parse.
    /// </summary>
    static class ConfigProxy
    {
        private static readonly object locker = new object();
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static DateTime loadedWriteTime = DateTime.MinValue;

        /// <summary>
        /// Run after every load of the file, to refresh values cached elsewhere.
        /// </summary>
        public static Action LoadAction { get; set; }

        /// <summary>
        /// The file read; the running program's own config unless set otherwise.
        /// </summary>
        public static string ConfigFile { get; set; } = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;

        /// <summary>
        /// Loads the settings when the file is new or has changed since the last load. A missing
        /// file leaves no settings, so every GetValue returns its default.
        /// </summary>
        public static void CheckFile()
        {
            lock (locker)
            {
                DateTime writeTime = File.Exists(ConfigFile) ? File.GetLastWriteTimeUtc(ConfigFile) : DateTime.MinValue;
                if (writeTime == loadedWriteTime)
                {
                    return;
                }
                Dictionary<string, string> loaded = new Dictionary<string, string>();
                if (writeTime != DateTime.MinValue)
                {
                    ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                    map.ExeConfigFilename = ConfigFile;
                    Configuration cfg = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                    foreach (KeyValueConfigurationElement setting in cfg.AppSettings.Settings)
                    {
                        loaded[setting.Key] = setting.Value;
                    }
                }
                values = loaded;
                loadedWriteTime = writeTime;
            }
            if (LoadAction != null)
            {
                LoadAction();
            }
        }

        /// <summary>
        /// The value of key, or null when it is missing.
        /// </summary>
        public static string GetValue(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : null;
        }

        public static bool GetValue(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetValue(key), out value) ? value : defaultValue;
        }

        public static short GetValue(string key, short defaultValue)
        {
            short value;
            return short.TryParse(GetValue(key), out value) ? value : defaultValue;
        }
    }
}
