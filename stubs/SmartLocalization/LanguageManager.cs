// Stand-in for SmartLocalization's LanguageManager: ChangeLanguage(code) reads
// Resources/Localization/Language.<code> ("KEY=text" lines), GetTextValue(key) gives the text.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        static LanguageManager instance;

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                    instance = new LanguageManager();
                return instance;
            }
        }

        // raised after a language was loaded
        public event Action OnChangeLanguage;

        Dictionary<string, string> texts = new Dictionary<string, string>();

        // an unknown code keeps the language in force
        public void ChangeLanguage(string languageCode)
        {
            TextAsset file = Resources.Load<TextAsset>("Localization/Language." + languageCode);
            if (file == null)
            {
                Debug.Log("LanguageManager: no language " + languageCode);
                return;
            }
            Dictionary<string, string> loaded = new Dictionary<string, string>();
            foreach (string line in file.text.Split('\n'))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    loaded[line.Substring(0, eq)] = line.Substring(eq + 1).TrimEnd('\r');
            }
            texts = loaded;
            if (OnChangeLanguage != null)
                OnChangeLanguage();
        }

        // null when the key is absent
        public string GetTextValue(string key)
        {
            string value;
            texts.TryGetValue(key, out value);
            return value;
        }
    }
}
