using System;
using UnityEngine;
using SollaVik;

namespace Zalvivo.Managers
{
    /// <summary>
    /// Sets up localization at start: the language the player chose before (stored under
    /// "localization" by Loc.Load), or else the system language, or else the first language of the
    /// manifest. A language override in the defaults is applied later, when they load.
    /// </summary>
    public static class LocalizationManager
    {
        public static void Create()
        {
            var localization = Localization.Create();

            SystemLanguage lang;
            // The system language is not stored, so a player who never chose follows the device.
            if (!Enum.TryParse(PlayerPrefs.GetString("localization"), out lang))
            {
                lang = Application.systemLanguage;
            }

            // Loc.Get ignores ids that are not loaded yet, so a language must be loaded before the
            // managers ask for their texts: without a file for this language the first one listed
            // is used.
            var languages = localization.GetLanguages();
            if (Array.Find(languages, def => def.language == lang) == null && languages.Length > 0)
            {
                lang = languages[0].language;
            }

            localization.Load(lang);
        }
    }
}
