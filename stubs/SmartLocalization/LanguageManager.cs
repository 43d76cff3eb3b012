// Replaces Smart Localization's LanguageManager (the members the game calls). As in that plugin, each language is
// the text asset Resources/Localization/Language.<code> in .resx form (<data name="key"><value>text</value></data>);
// the languages supported are those that have such a file. A key that is not there gives null, an empty text "".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class SmartCultureInfo
    {
        public string languageCode;

        public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
    }

    public class LanguageManager : MonoBehaviour
    {
        const string Folder = "Localization/", FilePrefix = "Language.";

        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public string defaultLanguage = "en";
        public ChangeLanguageEventHandler OnChangeLanguage;

        public static bool HasInstance { get { return instance != null; } }

        /// <summary>The one manager, made on first use on its own persistent object, with the default language loaded.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                    if (instance.IsCultureSupported(instance.defaultLanguage)) instance.ChangeLanguage(instance.defaultLanguage);
                }
                return instance;
            }
        }

        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }

        public bool IsCultureSupported(string languageCode)
        {
            return Resources.Load<TextAsset>(Folder + FilePrefix + languageCode) != null;
        }

        /// <summary>The supported language whose name is the device's system language, or null.</summary>
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            string system = Application.systemLanguage.ToString();
            foreach (TextAsset file in Resources.LoadAll<TextAsset>("Localization"))
            {
                if (!file.name.StartsWith(FilePrefix, StringComparison.Ordinal)) continue;
                string code = file.name.Substring(FilePrefix.Length);
                try
                {
                    if (CultureInfo.GetCultureInfo(code).EnglishName == system) return new SmartCultureInfo(code);
                }
                catch (CultureNotFoundException) { }
            }
            return null;
        }

        /// <summary>Loads the language's texts and tells the listeners; throws when the language has no file.</summary>
        public void ChangeLanguage(string languageCode)
        {
            TextAsset file = Resources.Load<TextAsset>(Folder + FilePrefix + languageCode);
            if (file == null) throw new ArgumentException("Language not supported: " + languageCode);
            texts = XDocument.Parse(file.text).Root.Elements("data")
                .ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value") ?? "");
            OnChangeLanguage?.Invoke(this);
        }
    }
}
