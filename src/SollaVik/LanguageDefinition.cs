/*
 * One language entry of the localization manifest: its SystemLanguage, a name and a resource file.
 * With opt-in serialization, only the three marked properties are written. Each setter returns the
 * same instance, so a definition can be built in one chained expression.
 */
using FullSerializer;
using UnityEngine;

namespace SollaVik
{
    [fsObject(MemberSerialization=fsMemberSerialization.OptIn)]
    public class LanguageDefinition
    {
        public LanguageDefinition()
        {
        }

        [SerializeField]
        public SystemLanguage language
        {
            get;
            private set;
        }

        [SerializeField]
        public string name
        {
            get;
            private set;
        }

        [SerializeField]
        public string file
        {
            get;
            private set;
        }

        public LanguageDefinition SetLanguage(SystemLanguage lang)
        {
            this.language = lang;
            return this;
        }

        public LanguageDefinition SetName(string name)
        {
            this.name = name;
            return this;
        }

        public LanguageDefinition SetFile(string file)
        {
            this.file = file;
            return this;
        }
    }
}
