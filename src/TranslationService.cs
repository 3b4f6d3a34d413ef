/*
 * Loads an XML text database rooted at TextDatabase that holds culture-to-language mappings and a
 * text table per language, then looks up texts by numeric id. The constructor parses everything up
 * front, so later lookups use only the in-memory dictionaries. LanguageId chooses the language for
 * the public GetTranslation calls. A missing language or text falls back to the database's default
 * language, and then to a default text from the caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace UserMessage
{
    public class TranslationService
    {
        /// <summary>
        /// Language id to (text id to text), filled by LoadTranslations.
        /// </summary>
        private Dictionary<int, Dictionary<int, string>> _translations;
        /// <summary>
        /// Keyed by the culture attribute exactly as written, such as "de-DE" or "de".
        /// </summary>
        private Dictionary<string, LangCulture> _languageMappings;
        private XDocument _xmlTexts;
        private int _defaultLanguageId;

        public int LanguageId
        {
            get;
            set;
        }

        internal TranslationService(string textXmlFile)
        {
            // Language in use until a caller assigns LanguageId.
            LanguageId = 4;
            _translations = new Dictionary<int, Dictionary<int, string>>();
            _languageMappings = new Dictionary<string, LangCulture>();
            _xmlTexts = XDocument.Load(textXmlFile);
            LoadDefaultLanguage();
            LoadMappings();
            LoadTranslations();
        }

        private void LoadDefaultLanguage()
        {
            var langIdAttr = _xmlTexts.Element("TextDatabase").Attribute("defaultLangId");
            // Without a defaultLangId attribute the fallback language is 4, the same as the
            // initial LanguageId.
            if(langIdAttr == null)
            {
                _defaultLanguageId = 4;
            }
            else
            {
                _defaultLanguageId = int.Parse(langIdAttr.Value);
            }
        }

        private void LoadMappings()
        {
            foreach (var mapping in _xmlTexts.Element("TextDatabase").Element("Mappings").Elements("Mapping"))
            {
                var cult = mapping.Attribute("culture").Value;
                // Dictionary.Add throws on a repeated culture, so each culture may appear once; a
                // missing comment or langId attribute also throws.
                _languageMappings.Add(cult, new LangCulture()
                {
                    CultureName = cult,
                    Comment = mapping.Attribute("comment").Value,
                    TalsanixLanguageId = int.Parse(mapping.Attribute("langId").Value),
                });

            }
        }

        private void LoadTranslations()
        {
            foreach (var langElement in _xmlTexts.Element("TextDatabase").Element("Languages").Elements("Language"))
            {
                int langId = int.Parse(langElement.Attribute("id").Value);
                var translationsOfLanguage = new Dictionary<int, string>();
                foreach (var translationElement in langElement.Element("Translations").Elements("Translation"))
                {
                    // A repeated textId within one language, or a repeated language id at the
                    // outer Add, throws and aborts construction.
                    translationsOfLanguage.Add(int.Parse(translationElement.Attribute("textId").Value), translationElement.Attribute("value").Value);
                }
                _translations.Add(langId, translationsOfLanguage);
            }
        }

        public int? GetLanguageIdFromCulture(CultureInfo culture)
        {
            if (culture == null)
                throw new ArgumentNullException("culture");
            // Exact name first, for example "de-CH"; if it is unmapped, the part before the first
            // hyphen, "de", is tried; null when neither is mapped.
            var cult = culture.ToString();
            if (_languageMappings.ContainsKey(cult))
            {
                return _languageMappings[cult].TalsanixLanguageId;
            }
            else
            {
                cult = culture.ToString().Split('-')[0];

                if (_languageMappings.ContainsKey(cult))
                {
                    return _languageMappings[cult].TalsanixLanguageId;
                }
            }
            return null;
        }

        public string GetTranslation(int textId, string defaultText)
        {
            return GetTranslation(LanguageId, textId, defaultText);
        }

        public string GetTranslation(int textId)
        {
            // Empty text is returned when neither the chosen nor the default language has the id.
            return GetTranslation(textId, "");
        }

        private string GetTranslation(int languageId, int textId, string defaultText)
        {
            // Trace with default 4: language 9 is absent, so the call repeats with 4; if 4 holds
            // text 12 that text is returned, otherwise defaultText. Recursion stops after one step
            // because the second call has languageId == _defaultLanguageId.
            if (!_translations.ContainsKey(languageId))
            {
                if (languageId == _defaultLanguageId)
                    return defaultText;
                return GetTranslation(_defaultLanguageId, textId, defaultText);
            }
            var translations = _translations[languageId];
            if (translations.ContainsKey(textId))
            {
                return translations[textId];
            }
            else
            {
                if (languageId == _defaultLanguageId)
                {
                    return defaultText;
                }
                return GetTranslation(_defaultLanguageId, textId, defaultText);
            }
        }

        /// <summary>
        /// One Mapping element; lookups read only TalsanixLanguageId.
        /// </summary>
        internal struct LangCulture
        {
            public string CultureName { get; set; }
            public string Comment { get; set; }
            public int TalsanixLanguageId { get; set; }
        }
    }
}
