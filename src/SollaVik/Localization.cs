/*
 * Loads per-language string tables from Resources and serves them by integer id through a
 * LocalizationCache. Load reads the manifest on first use and finds the language's definition. It
 * runs the registered unloaders over the old cache, then stores each string from the language file
 * after passing it through the first loader whose validator accepts its id. Updating an existing
 * entry pushes the new text to callbacks added with Get. OnSwitch callbacks run after each
 * successful switch. Loaders and unloaders only affect Load calls made after they are registered.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

namespace SollaVik
{
    public class Localization
    {
        private LocalizationManifest manifest;
        private LanguageDefinition curLanguage;

        private string localizationDir = "Localization";

        private LocalizationCache cache;

        private List<LocalsLoader> loaders;
        private List<LocalsUnloader> unloaders;

        private Action<LanguageDefinition> switches;
        
        public Localization()
        {
            // These are only starting capacities; the collections grow past them.
            cache = new LocalizationCache(100);
            loaders = new List<LocalsLoader>(10);
            unloaders = new List<LocalsUnloader>(10);

            switches = delegate(LanguageDefinition def) {};
        }
        
        public static Localization Create()
        {
            var loc = new Localization();
            Loc.SetInstance(loc);
            return loc;
        }
        
        private T LoadFile<T>(string fileName)
        {
            // Resources.Load takes paths without extensions, so manifest.json is loaded as
            // Localization/manifest.
            fileName = Path.GetFileNameWithoutExtension(fileName);
            TextAsset locFile = Resources.Load<TextAsset>(localizationDir + "/" + fileName);
            return LocalizationHelper.Deserialize<T>(locFile.text);
        }

        private Localization LoadManifest()
        {
            manifest = LoadFile<LocalizationManifest>(LocalizationHelper.manifestFile);
            return this;
        }

        public LanguageDefinition[] GetLanguages()
        {
            if(manifest == null) 
            {
                LoadManifest();
            }

            return manifest.GetDefinitions();
        }

        public Localization Load(SystemLanguage lang)
        {
            if(manifest == null) 
            {
                LoadManifest();
            }

            // Asking for the language that is already current does nothing, and no callbacks fire.
            if(curLanguage != null && lang == curLanguage.language) 
            {
                return this;
            }

            var def = manifest.GetDefinition(lang);

            if(def == null) 
            {
                D.Warn("Missing language file for", lang);
                return this;
            }

            // Unloaders see the old text before it is replaced. Entries are updated in place and
            // never removed, so an id missing from the new file keeps the previous language's
            // text.
            UnloadCache();

            var locals = LoadFile<Locals>(def.file);

            foreach(var kvp in locals.localized) 
            {
                var id = kvp.Key;
                // A literal backslash followed by n in the file text becomes a real line break.
                var content = kvp.Value.Replace("\\n", "\n");

                int len = loaders.Count;
                LocalsLoader loader;
                bool loaded = false;
                for(int i = 0; i < len; i ++) 
                {
                    loader = loaders[i];
                    if(loader.validateID(id)) 
                    {
                        cache.Set(id, loader.load(content));
                        // break so that we don't set content twice.
                        loaded = true;
                        break;
                    }
                }

                if(!loaded) 
                {
                    cache.Set(id, content);
                }
            }

            curLanguage = def;
            // This runs after the cache is refilled, so switch callbacks see the new strings.
            switches(curLanguage);

            return this;
        }

        private void UnloadCache()
        {
            LocalsUnloader unloader;
            foreach(var entry in cache.entries) 
            {
                int id = entry.Key;
                var localEntry = entry.Value;

                for(int i = 0; i < unloaders.Count; i ++) 
                {
                    unloader = unloaders[i];
                    if(unloader.validateID(id)) 
                    {
                        unloader.unload(localEntry.content);
                    }
                }
            }
        }

        public Localization Get(int id, Action<string> callback)
        {
            // If the id exists, the callback runs at once and again on each later load. Unknown
            // ids are ignored, and the callback is not kept for a later language that adds them.
            cache.Get(id, callback);
            return this;
        }

        public Localization Forget(int id, Action<string> callback)
        {
            cache.RemoveCallback(id, callback);
            return this;
        }

        public Localization OnLoad(Predicate<int> validator, Func<string, string> loader)
        {
            loaders.Add(new LocalsLoader() {
                validateID = validator,
                load = loader
            });
            return this;
        }

        public Localization OnUnload(Predicate<int> validator, Action<string> unloader)
        {
            unloaders.Add(new LocalsUnloader() {
                validateID = validator,
                unload = unloader
            });
            return this;
        }

        public Localization OnSwitch(Action<LanguageDefinition> callback)
        {
            switches += callback;
            return this;
        }

        public LanguageDefinition currentLanguage
        {
            get
            {
                return curLanguage;
            }
        }
    }
}
