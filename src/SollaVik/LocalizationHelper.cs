/*
 * Reads and writes the manifest and per-language files as pretty-printed JSON through
 * FullSerializer. File paths are built under Assets/Resources/Localization, relative to the
 * current working directory. Validate loads every listed language file it can find and passes only
 * when each id appears in all of them.
 */
using System.Collections.Generic;
using System.IO;

using FullSerializer;

namespace SollaVik
{
    public static class LocalizationHelper
    {
        public static readonly string localizationDir = Directory.GetCurrentDirectory() +
                "/Assets/Resources/Localization";

        public static readonly string manifestFile = "manifest.json";

        private static fsSerializer serializer = new fsSerializer();
        
        public static string Serialize<T>(T value)
        {
            fsData data;
            // AssertSuccessWithoutWarnings turns any serializer failure or warning into an
            // exception rather than a partial result.
            serializer.TrySerialize(value, out data).AssertSuccessWithoutWarnings();
            return fsJsonPrinter.PrettyJson(data);
        }

        public static T Deserialize<T>(string serializedState)
        {
            fsData data = fsJsonParser.Parse(serializedState);

            T deserialized = default(T);
            serializer.TryDeserialize(data, ref deserialized).AssertSuccessWithoutWarnings();

            return deserialized;
        }

        public static bool Validate()
        {
            var manifest = ReadManifest();
            var locals = GetLocals(manifest.GetDefinitions());
            var orphans = GetOrphanIDs(locals);
            return orphans.Count == 0;
        }

        public static LocalizationManifest ReadManifest()
        {
            var raw = File.ReadAllText(localizationDir + "/" + manifestFile);
            return Deserialize<LocalizationManifest>(raw);
        }

        public static void WriteManifest(LocalizationManifest manifest)
        {
            var contents = Serialize(manifest);
            File.WriteAllText(localizationDir + "/" + manifestFile, contents);
        }

        public static void WriteLocals(Locals local, string file)
        {
            var contents = Serialize(local);
            File.WriteAllText(localizationDir + "/" + file, contents);
        }

        public static Locals[] GetLocals(LanguageDefinition[] defs)
        {
            var locals = new List<Locals>(defs.Length);
            for(int i = 0; i < defs.Length; i ++) 
            {
                var file = localizationDir + "/" + defs[i].file;
                // Absent files are skipped, so the result can be shorter than defs. The orphan
                // check then compares only the files that were found.
                if(!File.Exists(file))
                {
                    continue;
                }

                var raw = File.ReadAllText(file);
                if(raw == null)
                {
                    continue;
                }

                var local = Deserialize<Locals>(raw);

                locals.Add(local);
            }

            return locals.ToArray();
        }

        public static List<int> GetOrphanIDs(Locals[] locals)
        {
            var ids = new List<int>(locals.Length * 100);
            
            Locals local;
            for(int i = 0; i < locals.Length; i ++) 
            {
                local = locals[i];
                foreach(var kvp in local.localized) 
                {
                    ids.Add(kvp.Key);
                }
            }
            
            if(ids.Count == 0) 
            {
                return ids;
            }

            // After sorting, equal ids sit next to each other, and the backward scan counts each
            // run.
            ids.Sort();

            int last = -1;
            int count = 0;
            for(int i = ids.Count - 1; i >= 0; i --) 
            {
                int cur = ids[i];
                if(cur != last) 
                {
                    last = cur;
                    count = 1;
                } 
                else 
                {
                    count ++;
                }

                // A run as long as the file count means the id is in every file, so the whole run
                // is removed. Example: files {1,2}, {1,2}, {1} give 1,1,1,2,2. The run of 2 stops
                // at count 2 and stays. The run of 1 reaches 3 at index 0 and is removed, leaving
                // 2,2.
                if(count == locals.Length) 
                {
                    ids.RemoveRange(i, locals.Length);
                    last = -1;
                }
            }

            return ids;
        }
    }
}
