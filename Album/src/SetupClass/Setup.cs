/*
 * Maps four attributes of a configuration section onto string properties, each read and written
 * through the section's indexer under its own attribute name. An attribute that is missing from
 * the file reads as the empty string.
 */
using System.Configuration;

namespace Album.SetupClass
{
    /// <summary>
    /// 邮件设置（App.config 的 setup 节）
    /// </summary>
    public class Setup : ConfigurationSection
    {
        [ConfigurationProperty("MailAddress", DefaultValue = "")]
        public string MailAddress
        {
            get { return (string)this["MailAddress"]; }
            set { this["MailAddress"] = value; }
        }

        [ConfigurationProperty("MailPassword", DefaultValue = "")]
        public string MailPassword
        {
            get { return (string)this["MailPassword"]; }
            set { this["MailPassword"] = value; }
        }

        [ConfigurationProperty("MailSendServer", DefaultValue = "")]
        public string MailSendServer
        {
            get { return (string)this["MailSendServer"]; }
            set { this["MailSendServer"] = value; }
        }

        /// <summary>
        /// Port is kept as text with an empty default, so turning it into a number is left to
        /// whoever reads it.
        /// </summary>
        [ConfigurationProperty("Port", DefaultValue = "")]
        public string Port
        {
            get { return (string)this["Port"]; }
            set { this["Port"] = value; }
        }
    }
}
