using FullSerializer;
using UnityEngine;

namespace SollaVik
{
    /// <summary>
    /// This class is serialized in Resources/Localization/manifest.json
    /// Each individual language will be defined in here.
    /// </summary>
    [fsObject(MemberSerialization=fsMemberSerialization.OptIn)]
    public class LocalizationManifest
    {
        /// <summary>
        /// Starts as an empty array so lookups on a manifest without languages return nothing
        /// instead of throwing.
        /// </summary>
        [SerializeField]
        private LanguageDefinition[] languages = new LanguageDefinition[0];

        public LocalizationManifest()
        {
        }

        public LocalizationManifest(LanguageDefinition[] newLangs)
        {
            languages = newLangs;
        }

        /// <summary>
        /// Gets the language definition based on language
        /// </summary>
        /// <returns>The definition.</returns>
        /// <param name="lang">SystemLanguage</param>
        public LanguageDefinition GetDefinition(SystemLanguage lang)
        {
            // When a language is listed twice, the first entry wins.
            int index = -1;
            for(int i = 0; i < languages.Length; i ++) 
            {
                if(languages[i].language == lang) 
                {
                    index = i;
                    break;
                }
            }

            return index < 0 ? null : languages[index];
        }

        /// <summary>
        /// Gets the array of LanguageDefinitions.
        /// </summary>
        /// <returns>The definitions.</returns>
        public LanguageDefinition[] GetDefinitions()
        {
            return languages;
        }
    }
}
