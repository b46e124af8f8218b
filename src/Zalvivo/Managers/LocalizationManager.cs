using System;
using UnityEngine;
using SollaVik;

namespace Zalvivo.Managers
{
    /// <summary>
    /// Sets up localization at start: the language the player chose before (stored under
    /// "localization" by Loc.Load), or else the system language. A language override in the
    /// defaults is applied later, when they load.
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

            localization.Load(lang);
        }
    }
}
