/*
 * Checks two configuration helpers by writing through each and reading the result back. Each test
 * starts from a temporary file holding only a configuration root. After saving, it reads the file
 * again through a fresh helper or as raw XML, so the asserts see what reached the disk rather than
 * what the helper kept in memory. The first test covers password-encrypted values, and the second
 * covers plain settings and encrypted connection strings.
 */
using System.Configuration;
using System.IO;
using System.Xml;
using Xunit;

namespace EleCasRegCom.Tests
{
    public class ConfiguratorTests
    {
        /// <summary>
        /// GetTempFileName creates an empty file. The body is wrapped in a configuration root so
        /// both helpers can parse it.
        /// </summary>
        private static string WriteConfig(string body)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<configuration>" + body + "</configuration>");
            return path;
        }

        [Fact]
        public void XmlConfigHelperWithPassword()
        {
            string path = WriteConfig("<applicationSettings><ECR.Properties.Settings>"
                + "<setting name=\"Baud\" serializeAs=\"String\"><value>38400</value></setting>"
                + "</ECR.Properties.Settings></applicationSettings>");
            var xml = new XmlConfigHelper(path);
            // The Port entry is added empty first, and the following call then sets its encrypted
            // value.
            xml.AddApplicationPropertySetting("ECR.Properties.Settings", "Port", "");
            xml.SetApplicationPropertySettingValue("ECR.Properties.Settings", "Port", "COM3", "tajna");
            xml.Save();

            var reread = new XmlConfigHelper(path);
            // Baud was written plain, and passing the password still returns it as written.
            Assert.Equal("38400", reread.GetApplicationPropertySettingValue("ECR.Properties.Settings", "Baud", "tajna"));
            // Without a password the stored text comes back as is. It equals Crypto.EncryptString
            // on the same plaintext and password.
            Assert.Equal(Crypto.EncryptString("COM3", "tajna"), reread.GetApplicationPropertySettingValue("ECR.Properties.Settings", "Port"));
            Assert.Equal("COM3", reread.GetApplicationPropertySettingValue("ECR.Properties.Settings", "Port", "tajna"));
            File.Delete(path);
        }

        [Fact]
        public void ConfigHelperSettingAndConnectionString()
        {
            string path = WriteConfig("");
            var config = new ConfigHelper(path, ConfigurationUserLevel.None);
            config.SetApplicationSettingsSetting("ECR.Properties.Settings", "Port", "COM2");
            config.AddConnectionString("Baza", "Data Source=kasa;", "System.Data.SqlClient");
            config.ConnectionStringEncrypt("Baza");
            config.Save();

            var doc = new XmlDocument();
            doc.Load(path);
            Assert.Equal("COM2", doc.SelectSingleNode("configuration/applicationSettings/ECR.Properties.Settings/setting[@name='Port']/value").InnerText);
            // The stored connection string equals the password-less EncryptString result.
            Assert.Equal(Crypto.EncryptString("Data Source=kasa;"), doc.SelectSingleNode("configuration/connectionStrings/add[@name='Baza']/@connectionString").Value);

            var reread = new ConfigHelper(path, ConfigurationUserLevel.None);
            Assert.True(reread.ConnectionStringIsEncrypted("Baza"));
            Assert.Equal("Data Source=kasa;", reread.ConnectionStringGetDecrypted("Baza"));
            // Decrypting writes the plain string back, so the helper no longer reports the
            // connection string as encrypted.
            reread.ConnectionStringDecrypt("Baza");
            Assert.False(reread.ConnectionStringIsEncrypted("Baza"));
            File.Delete(path);
        }
    }
}
