// Stand-in for I2 Localization (I2.Loc): the translations are read from <Application.dataPath>/I2Languages.json,
// { "English": { "Term": "Text", ... }, "Russian": { ... } }, where that file exists; a term with no text
// there is returned as it is. The current language is the system language (Application.systemLanguage)
// when the file has it, else the file's first language.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>();
        private static string _loadedPath;
        private static string _currentLanguage;

        public static string CurrentLanguage
        {
            get
            {
                if (_currentLanguage != null)
                    return _currentLanguage;
                string system = Application.systemLanguage.ToString();
                return Languages().ContainsKey(system) ? system : Languages().Keys.FirstOrDefault() ?? system;
            }
            set => _currentLanguage = value;
        }

        /// <summary>The two-letter code of the current language ("en" for English).</summary>
        public static string CurrentLanguageCode
        {
            get => Culture(c => c.EnglishName == CurrentLanguage)?.TwoLetterISOLanguageName ?? CurrentLanguage;
            set => _currentLanguage = Culture(c => c.TwoLetterISOLanguageName == value)?.EnglishName ?? value;
        }

        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            if (Term != null && Languages().TryGetValue(overrideLanguage ?? CurrentLanguage, out Dictionary<string, string> terms)
                && terms.TryGetValue(Term, out string text))
                return text;
            return Term;
        }

        private static CultureInfo Culture(Func<CultureInfo, bool> match) => CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(match);

        /// <summary>The translations file of the current data folder, read again when the folder changes.</summary>
        private static Dictionary<string, Dictionary<string, string>> Languages()
        {
            string path = Path.Combine(Application.dataPath, "I2Languages.json");
            if (path != _loadedPath)
            {
                _loadedPath = path;
                _languages = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(path))
                    : new Dictionary<string, Dictionary<string, string>>();
            }
            return _languages;
        }
    }

    [Serializable]
    public struct LocalizedString
    {
        public string mTerm;

        public static implicit operator string(LocalizedString s) => s.ToString();

        public override string ToString() => LocalizationManager.GetTranslation(mTerm);
    }
}
