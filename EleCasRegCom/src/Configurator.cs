/*
 * Edits a .NET application configuration in memory and writes it back on request, either through
 * System.Configuration (ConfigHelper) or as raw XML (XmlConfigHelper). ConfigHelper opens one
 * Configuration object in a constructor. Its Set and Add methods first create any missing section
 * group, section or entry and then write the value. The Protect methods encrypt whole sections,
 * and the ConnectionString methods swap single values through Crypto. Nothing reaches disk until
 * Save or SaveAs is called. XmlConfigHelper loads the file into an XmlDocument, edits
 * applicationSettings setting elements by XPath and by default saves back to the same path.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Xml;

namespace EleCasRegCom
{
    /// <summary>
    /// Every public method works on the single Configuration in config, so edits pile up across
    /// calls and need one Save at the end; a helper built from a supplied Configuration edits that
    /// same object.
    /// </summary>
    public class ConfigHelper
    {

        #region Properties

        #endregion

        #region Variables		

        /// <summary>
        /// Assigned by every constructor and read by all methods; it is the only place changes live
        /// until Save, Save(mode) or SaveAs writes them.
        /// </summary>
        private Configuration config;

        /// <summary>
        /// Standard element names of the config schema used as keys into SectionGroups and
        /// Sections; changing one would point every related method at a different XML element.
        /// </summary>
        private string applicationSettingsSectionGroupName = "applicationSettings";
        private string userSettingsSectionGroupName = "userSettings";
        private string appSettingsSectionName = "appSettings";
        private string connectionStringsSectionName = "connectionStrings";

        /// <summary>
        /// Used only as a factory for the value elements of new settings; the nodes it creates are
        /// attached to setting elements, never to this document.
        /// </summary>
        private XmlDocument doc = new XmlDocument();

        #endregion

        #region Constructors

        /// <summary>
        /// Chains to the level-based constructor with None, which opens the config file of the
        /// running executable rather than a per-user file.
        /// </summary>
        public ConfigHelper()
            : this(ConfigurationUserLevel.None)
        {
        }

        /// <summary>
        /// Opens the running executable's configuration at the given level; the per-user levels
        /// target the user's config file instead of the application one.
        /// </summary>
        public ConfigHelper(ConfigurationUserLevel configurationUserLevel)
        {
            config = ConfigurationManager.OpenExeConfiguration(configurationUserLevel);
        }

        /// <summary>
        /// Opens whatever files the map names, so callers choose the config files explicitly.
        /// </summary>
        public ConfigHelper( ExeConfigurationFileMap fileMap, ConfigurationUserLevel configurationUserLevel)
        {
            config = ConfigurationManager.OpenMappedExeConfiguration(fileMap, configurationUserLevel);
        }

        /// <summary>
        /// Opens the configuration belonging to the executable at exePath rather than that of the
        /// current process.
        /// </summary>
        public ConfigHelper(string exePath)
        {
            config = ConfigurationManager.OpenExeConfiguration(exePath);
        }

        /// <summary>
        /// Builds a map naming only the exe config file, so any file path can be edited as if it
        /// were an application config.
        /// </summary>
        public ConfigHelper(string configFile , ConfigurationUserLevel configurationUserLevel)
        {
            System.Configuration.ExeConfigurationFileMap map = new System.Configuration.ExeConfigurationFileMap();
            map.ExeConfigFilename = configFile;
            config = ConfigurationManager.OpenMappedExeConfiguration(map, configurationUserLevel);
        }

        /// <summary>
        /// Wraps an already opened Configuration; edits made through this helper and through other
        /// holders of that object are shared.
        /// </summary>
        public ConfigHelper(Configuration config)
        {
            this.config = config;
        }
        #endregion

        #region Config Methods

        /// <summary>
        /// Writes pending changes, including sections marked by protectSection, to the file that
        /// was opened.
        /// </summary>
        public void Save()
        {
            config.Save();
        }

        /// <summary>
        /// The mode sets how much is written, e.g. Full writes all properties while Modified writes
        /// only changed ones.
        /// </summary>
        public void Save(ConfigurationSaveMode saveMode)
        {
            config.Save(saveMode);
        }

        public void SaveAs(string file)
        {
            config.SaveAs(file);
        }

        /// <summary>
        /// Creates the applicationSettings group and the named client settings section when absent,
        /// then adds or overwrites one string setting. Example:
        /// SetApplicationSettingsSetting("App.Settings", "Port", "COM3") on a file without that
        /// group yields applicationSettings/App.Settings/setting name="Port" with a value element
        /// holding COM3, in memory until Save.
        /// </summary>
        public void SetApplicationSettingsSetting(string clientSettingsSectionName, string settingName, string settingValue)
        {
            if (config.SectionGroups[applicationSettingsSectionGroupName] == null)
            {
                addApplicationSettingsSectionGroup();
            }

            // The group is guaranteed to exist at this point, so indexing it cannot return null
            // here.
            if (config.SectionGroups[applicationSettingsSectionGroupName].Sections[clientSettingsSectionName] == null)
            {
                addApplicationSettingsClientSettingsSection(clientSettingsSectionName);
            }

            // The cast expects the named section to be a ClientSettingsSection, which holds for
            // sections created by this class.
            ClientSettingsSection applicationSettingsClientSettingsSection = (ClientSettingsSection)config.SectionGroups[applicationSettingsSectionGroupName].Sections[clientSettingsSectionName];

            //'Get the setting
            SettingElement applicationSetting = applicationSettingsClientSettingsSection.Settings.Get(settingName);

            //'Check if the setting exists, if it does not create it.
            if (applicationSetting == null)
            {
                // New settings are serialized as String and get an empty value element first,
                // because ValueXml must exist before its InnerText can be assigned below.
                applicationSetting = new SettingElement(settingName, SettingsSerializeAs.String);
                applicationSetting.Value = new SettingValueElement();
                applicationSetting.Value.ValueXml = doc.CreateNode(XmlNodeType.Element, "value", "");
                applicationSetting.Value.ValueXml.InnerText = "";

                applicationSettingsClientSettingsSection.Settings.Add(applicationSetting);
            }

            //'Set the value
            applicationSetting.Value.ValueXml.InnerText = settingValue;
        }

        /// <summary>
        /// Used by the add and protect helpers so the group is not added twice and protection is
        /// only tried on an existing group.
        /// </summary>
        private bool applicationSettingsSectionGroupExists()
        {
            if (config.SectionGroups[applicationSettingsSectionGroupName] != null)
            {
                return true;
            }
            return false;
        }

        private void addApplicationSettingsSectionGroup()
        {
            // Registers the group as an ApplicationSettingsGroup so the sections added under it
            // are read as application-scoped client settings.
            config.SectionGroups.Add(applicationSettingsSectionGroupName, new ApplicationSettingsGroup());
        }
        /// <summary>
        /// Re-checks the group so this helper also works when called without the check in
        /// SetApplicationSettingsSetting, then adds an empty ClientSettingsSection under the given
        /// name.
        /// </summary>
        private void addApplicationSettingsClientSettingsSection(string clientSettingsSectionName)
        {
            if (!applicationSettingsSectionGroupExists())
            {
                addApplicationSettingsSectionGroup();
            }

            config.SectionGroups[applicationSettingsSectionGroupName].Sections.Add(clientSettingsSectionName, new ClientSettingsSection());
        }

        /// <summary>
        /// Does nothing when the group or the named section is absent, so it only has an effect
        /// after the section exists; the encryption itself happens in protectSection.
        /// </summary>
        public void ProtectApplicationSettingsSection(string clientSettingsSectionName)
        {
            if (applicationSettingsSectionGroupExists())
            {
                if (config.SectionGroups[applicationSettingsSectionGroupName].Sections[clientSettingsSectionName] != null)
                {
                    protectSection(config.SectionGroups[applicationSettingsSectionGroupName].Sections[clientSettingsSectionName]);
                }
            }
        }

        /// <summary>
        /// Mirrors SetApplicationSettingsSetting under the userSettings group, creating a
        /// UserSettingsGroup and ClientSettingsSection when absent and then adding or overwriting
        /// the string setting in memory.
        /// </summary>
        public void SetUserSettingsSetting(string clientSettingsSectionName, string settingName, string settingValue)
        {
            if (config.SectionGroups[userSettingsSectionGroupName] == null)
            {
                addUserSettingsSectionGroup();
            }

            if (config.SectionGroups[userSettingsSectionGroupName].Sections[clientSettingsSectionName] == null)
            {
                addUserSettingsClientSettingsSection(clientSettingsSectionName);
            }

            ClientSettingsSection userSettingsClientSettingsSection = (ClientSettingsSection)config.SectionGroups[userSettingsSectionGroupName].Sections[clientSettingsSectionName];

            //'Get the setting
            SettingElement userSetting = userSettingsClientSettingsSection.Settings.Get(settingName);

            //'Check if the setting exists, if it does not create it.
            if (userSetting == null)
            {
                // As with application settings, the value node must exist before its text is set.
                userSetting = new SettingElement(settingName, SettingsSerializeAs.String);
                userSetting.Value = new SettingValueElement();
                userSetting.Value.ValueXml = doc.CreateNode(XmlNodeType.Element, "value", "");
                userSetting.Value.ValueXml.InnerText = "";

                userSettingsClientSettingsSection.Settings.Add(userSetting);
            }

            //'Set the value
            userSetting.Value.ValueXml.InnerText = settingValue;
        }

        private bool userSettingsSectionGroupExists()
        {
            if (config.SectionGroups[userSettingsSectionGroupName] != null)
            {
                return true;
            }
            return false;
        }

        private void addUserSettingsSectionGroup()
        {
            config.SectionGroups.Add(userSettingsSectionGroupName, new UserSettingsGroup());
        }

        /// <summary>
        /// Re-checks the group so it can be called on its own, then adds an empty
        /// ClientSettingsSection.
        /// </summary>
        private void addUserSettingsClientSettingsSection(string clientSettingsSectionName)
        {
            if (!userSettingsSectionGroupExists())
            {
                addUserSettingsSectionGroup();
            }

            config.SectionGroups[userSettingsSectionGroupName].Sections.Add(clientSettingsSectionName, new ClientSettingsSection());
        }

        /// <summary>
        /// Silently skips a missing group or section; otherwise hands the section to
        /// protectSection.
        /// </summary>
        public void ProtectUserSettingsSection(string clientSettingsSectionName)
        {
            if (userSettingsSectionGroupExists())
            {
                if (config.SectionGroups[userSettingsSectionGroupName].Sections[clientSettingsSectionName] != null)
                {
                    protectSection(config.SectionGroups[userSettingsSectionGroupName].Sections[clientSettingsSectionName]);
                }
            }
        }

        /// <summary>
        /// Adds the appSettings section if missing, then either adds the key or overwrites its
        /// value, so repeated calls with one key never create duplicate entries.
        /// </summary>
        public void SetAppSettingsSetting(string key, string value)
        {
            if (config.Sections[appSettingsSectionName] == null)
            {
                config.Sections.Add(appSettingsSectionName, new AppSettingsSection());
            }

            if (config.AppSettings.Settings[key] == null)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            else
            {
                string currentValue = config.AppSettings.Settings[key].Value;
                config.AppSettings.Settings[key].Value = value;
            }
        }

        /// <summary>
        /// Encrypts the whole appSettings section in place unless it is already protected or
        /// locked.
        /// </summary>
        public void ProtectAppSettingsSection()
        {
            if (config.AppSettings != null)
            {
                protectSection(config.AppSettings);
            }
            
        }

        /// <summary>
        /// Adds the entry only when the name is new; an existing entry keeps its old string and
        /// provider, so SetConnectionString is the way to change it.
        /// </summary>
        public void AddConnectionString(string connectionStringName, string connectionString, string providerName)
        {
            if (!connectionStringsSectionExists())
            {
                addConnectionStringsSection();
            }

            if (config.ConnectionStrings.ConnectionStrings[connectionStringName] == null)
            {
                ConnectionStringSettings newConnectionString =
                    new ConnectionStringSettings(connectionStringName, connectionString, providerName);
                config.ConnectionStrings.ConnectionStrings.Add(newConnectionString);
            }
        }

        /// <summary>
        /// Only updates an existing named entry; an unknown name adds nothing, though the section
        /// itself is still created when missing.
        /// </summary>
        public void SetConnectionString(string connectionStringName, string connectionString)
        {
            if (!connectionStringsSectionExists())
            {
                addConnectionStringsSection();
            }

            if (config.ConnectionStrings.ConnectionStrings[connectionStringName] != null)
            {
                config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString = connectionString;
            }
        }

        /// <summary>
        /// Replaces the stored string with Crypto.EncryptString's result unless
        /// Crypto.IsBase64String already accepts it, so a second call leaves the encrypted value as
        /// it is; the change is in memory until Save.
        /// </summary>
        public void ConnectionStringEncrypt(string connectionStringName)
        {
            if (config.ConnectionStrings != null)
            {
                if (config.ConnectionStrings.ConnectionStrings[connectionStringName] != null)
                {
                    if (!Crypto.IsBase64String(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString))
                    {
                        config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString =
                            Crypto.EncryptString(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString);
                    }
                }
            }
        }

        /// <summary>
        /// Inverse of ConnectionStringEncrypt: a value that passes the Base64 check is replaced by
        /// its decryption in memory, other values stay untouched.
        /// </summary>
        public void ConnectionStringDecrypt(string connectionStringName)
        {
            if (connectionStringsSectionExists())
            {
                if (config.ConnectionStrings.ConnectionStrings[connectionStringName] != null)
                {
                    if (Crypto.IsBase64String(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString))
                    {
                        config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString =
                            Crypto.DecryptString(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString);
                    }
                }
            }
        }

        /// <summary>
        /// Reads without changing the configuration: returns the decrypted text when the stored
        /// value passes the Base64 check, the stored text otherwise, and an empty string when the
        /// name is not found.
        /// </summary>
        public string ConnectionStringGetDecrypted(string connectionStringName)
        {
            if (config.ConnectionStrings != null)
            {
                if (config.ConnectionStrings.ConnectionStrings[connectionStringName] != null)
                {
                    if (Crypto.IsBase64String(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString))
                    {
                        return Crypto.DecryptString(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString);
                    }
                    else
                    {
                        return config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString;
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// A value counts as encrypted exactly when Crypto.IsBase64String accepts it; an unknown
        /// name reports false.
        /// </summary>
        public bool ConnectionStringIsEncrypted(string connectionStringName)
        {
            if (config.ConnectionStrings != null)
            {
                if (config.ConnectionStrings.ConnectionStrings[connectionStringName] != null)
                {
                    if (Crypto.IsBase64String(config.ConnectionStrings.ConnectionStrings[connectionStringName].ConnectionString))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks the section up by name in Sections so the connection string methods know whether
        /// to add it first.
        /// </summary>
        private bool connectionStringsSectionExists()
        {
            if (config.Sections[connectionStringsSectionName] == null)
            {
                return false;
            }
            return true;
        }

        private void addConnectionStringsSection()
        {
            config.Sections.Add(connectionStringsSectionName, new ConnectionStringsSection());
        }

        /// <summary>
        /// Encrypts the whole connectionStrings section, covering every entry at once, unlike the
        /// per-value Crypto methods.
        /// </summary>
        public void ProtectConnectionStringsSection()
        {
            if (config.ConnectionStrings != null)
            {
                protectSection(config.ConnectionStrings);
            }
            
        }

        /// <summary>
        /// Shared by all Protect methods: skips a null section, one already protected and one that
        /// is locked, and otherwise encrypts it with the named provider.
        /// </summary>
        private void protectSection(ConfigurationSection section)
        {
            // Name of the built-in provider based on the Windows Data Protection API, which by
            // default ties the encrypted section to the machine that protected it.
            string protectionProviderName = "DataProtectionConfigurationProvider";

            if (section != null)
            {
                if (!section.SectionInformation.IsProtected)
                {
                    if (!section.ElementInformation.IsLocked)
                    {
                        section.SectionInformation.ProtectSection(protectionProviderName);
                        // ForceSave makes the section get written on the next Save even if nothing
                        // else in it changed.
                        section.SectionInformation.ForceSave = true;
                    }
                }
            }
        }

        #endregion

    }

    #region Xml Config Helper
    /// <summary>
    /// Works on the file as plain XML rather than through System.Configuration and only knows about
    /// setting elements under configuration/applicationSettings.
    /// </summary>
    public class XmlConfigHelper
    {
        #region properties

        #endregion

        #region variables
        /// <summary>
        /// Path the document was loaded from; the parameterless Save writes back to it.
        /// </summary>
        private string file;

        private XmlDocument doc;
        #endregion

        #region Constructors
        public XmlConfigHelper(string file)
        {
            this.file = file;
            doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the file
            // references.
            doc.XmlResolver = null;
            doc.Load(file);
        }
        #endregion

        #region XML Code
        /// <summary>
        /// Finds the child of configuration/applicationSettings/&lt;propertySettingsName&gt; whose
        /// name attribute matches and returns the text of its first child, the value element;
        /// returns an empty string when no child matches.
        /// </summary>
        public string GetApplicationPropertySettingValue(string propertySettingsName, string name)
        {
            XmlNode node1 = doc.SelectSingleNode("configuration/applicationSettings/" + propertySettingsName);

            foreach (XmlNode node2 in node1)
            {
                if (node2.Attributes["name"].Value == name)
                {
                    return node2.FirstChild.InnerText;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Decrypts with the password only when the stored text passes Crypto.IsBase64String; plain
        /// values are returned unchanged.
        /// </summary>
        public string GetApplicationPropertySettingValue(string propertySettingsName, string name, string password)
        {
            string value = GetApplicationPropertySettingValue(propertySettingsName, name);

            if (Crypto.IsBase64String(value))
            {
                return Crypto.DecryptString(value, password);
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Always encrypts with the password before storing, so the value reads back through the
        /// password overload of GetApplicationPropertySettingValue; an unknown name changes nothing
        /// because UpdateApplicationPropertySetting never adds entries.
        /// </summary>
        public void SetApplicationPropertySettingValue(string propertySettingsName, string name, string value, string password)
        {

            value = Crypto.EncryptString(value, password);

            UpdateApplicationPropertySetting(propertySettingsName, name, value);

        }

        /// <summary>
        /// Appends &lt;setting name="..."
        /// serializeAs="String"&gt;&lt;value&gt;text&lt;/value&gt;&lt;/setting&gt; under the named
        /// section; an existing name returns early, so no duplicate is created and the old value is
        /// kept.
        /// </summary>
        public void AddApplicationPropertySetting(string propertySettingsName, string name, string value)
        {
            XmlNode node1 = doc.SelectSingleNode("configuration/applicationSettings/" + propertySettingsName);
            if (settingExists(node1, name))
            {
                return;
            }

            XmlNode node2 = doc.CreateNode(XmlNodeType.Element, "setting", "");

            XmlAttribute attribute1 = doc.CreateAttribute("name");
            attribute1.Value = name;
            node2.Attributes.Append(attribute1);

            XmlAttribute attribute2 = doc.CreateAttribute("serializeAs");
            attribute2.Value = "String";
            node2.Attributes.Append(attribute2);

            XmlNode node3 = doc.CreateNode(XmlNodeType.Element, "value", "");
            // The value is added as a text node, so XML special characters in it are escaped when
            // the document is saved.
            node3.AppendChild(doc.CreateTextNode(value));
            node2.AppendChild(node3);

            node1.AppendChild(node2);
        }

        /// <summary>
        /// Overwrites the text of the first matching setting's first child and stops; a name that
        /// is not found leaves the document unchanged.
        /// </summary>
        public void UpdateApplicationPropertySetting(string propertySettingsName, string name, string value)
        {

            XmlNode node1 = doc.SelectSingleNode("configuration/applicationSettings/" + propertySettingsName);

            foreach (XmlNode node2 in node1)
            {
                if (node2.Attributes["name"].Value == name)
                {
                    node2.FirstChild.InnerText = value;
                    return;
                }
            }
        }

        /// <summary>
        /// Linear scan comparing each child's name attribute; AddApplicationPropertySetting relies
        /// on it to block duplicates.
        /// </summary>
        private bool settingExists(XmlNode parentNode, string name)
        {
            foreach (XmlNode xmlNode in parentNode)
            {
                if (xmlNode.Attributes["name"].Value == name)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Edits exist only in the XmlDocument until one of the Save overloads writes it.
        /// </summary>
        public void Save()
        {
            Save(file);
        }

        public void Save(string file)
        {
            doc.Save(file);
        }
        #endregion
    }
    #endregion

    public class Configurator
    {
        #region Variables

        private string _configPath;
        #endregion

        #region Public Start

        public Configurator()
        {

        }

        #endregion

    }
}
