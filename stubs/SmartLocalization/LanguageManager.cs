// Stand-in for Smart Localization (SmartLocalization.LanguageManager): reads Resources/Localization/<code>.txt key=value files.
using System;
using System.Collections.Generic;
using System.IO;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private static LanguageManager instance;
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        static LanguageManager()
        {
            UnityEngine.Engine.Resetting += () => instance = null;
        }

        // Starts in English, as the game expects.
        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LanguageManager();
                    instance.ChangeLanguage("en");
                }
                return instance;
            }
        }

        public void ChangeLanguage(string languageCode)
        {
            texts.Clear();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".txt");
            if (!File.Exists(path))
                return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    texts[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        // Null when the key has no entry.
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
