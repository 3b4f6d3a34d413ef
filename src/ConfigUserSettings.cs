/*
 * Reads and writes user settings kept as setting elements in an XML configuration file, under
 * configuration/userSettings/UserMessage.Settings1, each with a name attribute and a value child.
 * The whole file is loaded into an in-memory document when the object is built. The getters reload
 * it from disk before reading, so they see edits made outside this object. A setter that changes a
 * value edits the loaded document and saves it back to the same path. Instances come only from
 * Create, since the constructor is private.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace UserMessage
{   
    internal class ConfigUserSettings : IUserSettings
    {
        private string _configFile;
        private XDocument _xConfiguration;

        private ConfigUserSettings(string configFile)
        {
            _configFile = configFile;
            // Loading here means the document exists before any setter runs; a missing or
            // malformed file makes construction throw.
            ReloadConfiguration();
        }

        private void ReloadConfiguration()
        {
            _xConfiguration = XDocument.Load(_configFile);
        }

        internal static IUserSettings Create(string configFile)
        {
            return new ConfigUserSettings(configFile);
        }

        public void SetBrand(UserMessageBrand brand)
        {
            ChangeUserSettingValue("Brand", Enum.GetName(typeof(UserMessageBrand), brand));
        }

        public void SetLanguageId(int languageId)
        {
            // A missing LanguageId entry counts as differing, so it is created.
            string storedLanguageStr = GetSettingValue("LanguageId");
            // A stored value that is not an integer makes int.Parse throw here.
            int? storedLanguageId = storedLanguageStr == null ? (int?)null : int.Parse(storedLanguageStr);
            // When the stored id already equals languageId, the file is not rewritten.
            if (storedLanguageId != languageId)
            {
                ChangeUserSettingValue("LanguageId", languageId.ToString());
            }
        }

        public int GetLanguageId()
        {
            ReloadConfiguration();
            var languageIdStr = GetSettingValue("LanguageId");
            if (languageIdStr == null)
            {
                throw new InvalidOperationException("Cannot find LanguageId in usersettings");
            }
            return int.Parse(languageIdStr);
        }

        public UserMessageBrand GetBrand()
        {
            ReloadConfiguration();
            var brandStr = GetSettingValue("Brand");
            if (brandStr == null)
            {
                return UserMessageBrand.NOBRAND;
            }
            // Upper-casing lets stored text such as "nobrand" match NOBRAND, and SetBrand writes
            // Enum.GetName output, which reads back unchanged; an unknown name makes Enum.Parse
            // throw.
            return (UserMessageBrand)Enum.Parse(typeof(UserMessageBrand), brandStr.ToUpper());
        }

        public DateTime? GetExpirationWarningDate()
        {
            ReloadConfiguration();
            var expirationWarningStr = GetSettingValue("LicenseExpirationWarning");
            // TryParse fails on null (no entry) and on unparsable text, and both give null;
            // parsing uses the current culture, as the ToString in
            // SetExpirationWarningToTodaysDate does.
            if (!DateTime.TryParse(expirationWarningStr, out var date))
            {
                return null; 
            }
            else return date;
        }

        public void SetExpirationWarningToTodaysDate()
        {

            // Stores today's date at midnight as culture-formatted text, which
            // GetExpirationWarningDate parses back.
            ChangeUserSettingValue("LicenseExpirationWarning", DateTime.Now.Date.ToString());
        }

        private string GetSettingValue(string settingName) 
        {
            
           // Element returns null when a step of this path is missing, so the chain then throws
           // NullReferenceException; a setting without a name attribute also throws.
           var elementSetting =  _xConfiguration.Element("configuration").Element("userSettings").Element("UserMessage.Settings1")
                .Elements("setting").FirstOrDefault(s => s.Attribute("name").Value == settingName);

            // Null means only that no setting has this name; a matching setting without a value
            // child throws.
            return elementSetting == null ? null : elementSetting.Element("value").Value;
        }


        private void ChangeUserSettingValue(string settingName, string newValue)
        {
            var xSetting = _xConfiguration.Element("configuration").Element("userSettings").Element("UserMessage.Settings1");
            var xSettingToChange = xSetting.Elements("setting")
                .FirstOrDefault(s => s.Attribute("name").Value == settingName);
            
            // A missing entry is appended with serializeAs="String", the same shape as existing
            // entries.
            if(xSettingToChange == null)
            {
                xSetting.Add(new XElement("setting",
                    new XAttribute("name", settingName),
                    new XAttribute("serializeAs", "String"),
                    new XElement("value", newValue)));
            }
            else
            {
                xSettingToChange.Element("value").SetValue(newValue);
            }
            // Each change rewrites the whole file at once.
            _xConfiguration.Save(_configFile);
        }
    }
}
