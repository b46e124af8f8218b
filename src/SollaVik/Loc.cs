/*
 * Exposes one Localization instance through static calls. Every member except SetInstance forwards
 * to that instance, so SetInstance, which Localization.Create calls, must run first. Load also
 * saves the chosen language under the "localization" player preference before switching.
 */
using System;
using UnityEngine;

namespace SollaVik
{
    public static class Loc
    {
        public static Localization instance
        {
            get;
            private set;
        }

        public static void SetInstance(Localization inst)
        {
            instance = inst;
        }

        public static void Get(int key, Action<string> callback)
        {
            instance.Get(key, callback);
        }

        public static void Forget(int key, Action<string> callback)
        {
            instance.Forget(key, callback);
        }

        public static void Load(SystemLanguage lang)
        {
            // The stored value is the enum name, for example English.
            PlayerPrefs.SetString("localization", lang.ToString());
            PlayerPrefs.Save();

            instance.Load(lang);
        }

        public static LanguageDefinition[] GetLanguages()
        {
            return instance.GetLanguages();
        }

        public static void OnSwitch(Action<LanguageDefinition> callback)
        {
            instance.OnSwitch(callback);
        }

        public static LanguageDefinition currentLanguage
        {
            get
            {
                return instance.currentLanguage;
            }
        }
    }
}
