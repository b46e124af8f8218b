using System;
using System.Collections.Generic;

using FullSerializer;
using UnityEngine;

namespace SollaVik
{
    [fsObject(MemberSerialization=fsMemberSerialization.OptIn)]
    public class Locals
    {
        /// <summary>
        /// Keys are integer text ids. Each file must use the same ids for the orphan check to pass.
        /// </summary>
        [SerializeField]
        private Dictionary<int, string> strings = new Dictionary<int, string>();

        public Locals() 
        {
        }

        public Locals(LanguageDefinition def)
        {
            definition = def;
        }

        /// <summary>
        /// Gets the definition of the Local.
        /// </summary>
        [SerializeField] 
        public LanguageDefinition definition
        {
            get;
            private set;
        }

        public Locals Add(int key, string local)
        {
            // Adding a key a second time is ignored, and the first text stays.
            if(strings.ContainsKey(key)) 
            {
                return this;
            }

            strings.Add(key, local);

            return this;
        }

        public Dictionary<int, string> localized
        {
            get
            {
                return strings;
            }
        }

        public int Count
        {
            get
            {
                return strings.Count;
            }
        }
    }

    /// <summary>
    /// Locals loader.
    /// This class is to store a container with two functions,
    /// one that loads a given localized string based on 
    /// if its key-id is validated with the validateID function,
    /// and loads it with the load function.
    /// </summary>
    public class LocalsLoader
    {
        /// <summary>
        /// <param name="id">The key id of a single localized string.</param>
        /// Validates if a given key id is valid for a loader.
        /// </summary>
        public Predicate<int> validateID;
        /// <summary>
        /// <param name="str">String.</param>
        /// Loader that transforms a basic string.
        /// </summary>
        public Func<string, string> load;
    }

    /// <summary>
    /// Locals unloader.
    /// This class is to store a container with two functions,
    /// one that unloads a given localized string based on 
    /// if its key-id is validated with the validateID function,
    /// and unloads it with the unload function.
    /// </summary>
    public class LocalsUnloader
    {
        /// <summary>
        /// <param name="id">The key id of a single localized string.</param>
        /// Validates if a given key id is valid for a loader.
        /// </summary>
        public Predicate<int> validateID;
        /// <summary>
        /// <param name="str">String.</param>
        /// Unloads a localized string loaded by a loader. This is 
        /// to make sure that there are no memory leaks when 
        /// loading a new language.
        /// </summary>
        public Action<string> unload;
    }
}
