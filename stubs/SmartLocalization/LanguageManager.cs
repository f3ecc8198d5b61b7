// Stand-in for SmartLocalization's LanguageManager: loads the game's language files
// (Localization/<code>.json beside the program: a JSON object of key to text) and answers their texts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class SmartCultureInfo
    {
        public string languageCode;
    }

    public class LanguageManager
    {
        private static LanguageManager _instance;
        private Dictionary<string, string> _texts;

        public static LanguageManager Instance => _instance ?? (_instance = new LanguageManager("en-US"));

        private LanguageManager(string languageCode)
        {
            Load(languageCode);
        }

        public event ChangeLanguageEventHandler OnChangeLanguage;

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public string GetTextValue(string key)
        {
            if (_texts.TryGetValue(key, out var text)) return text;
            Debug.LogWarning("No text for key " + key + " in " + CurrentlyLoadedCulture.languageCode);
            return null;
        }

        public void ChangeLanguage(string languageCode)
        {
            Load(languageCode);
            OnChangeLanguage?.Invoke(this);
        }

        private void Load(string languageCode)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Localization", languageCode + ".json");
            _texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
            CurrentlyLoadedCulture = new SmartCultureInfo { languageCode = languageCode };
        }
    }
}
