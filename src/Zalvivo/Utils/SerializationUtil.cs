using System;
using System.IO;
using FullSerializer;
using UnityEngine;

namespace Zalvivo.Utils
{
    /// <summary>
    /// Reads and writes FullSerializer JSON. Every call finishes before it returns, callbacks
    /// included. Save files live under Application.persistentDataPath as name + ".json".
    /// </summary>
    public static class SerializationUtil
    {
        private static fsSerializer serializer = new fsSerializer();

        public static T Deserialize<T>(string json)
        {
            fsData data = fsJsonParser.Parse(json);
            T deserialized = default(T);
            serializer.TryDeserialize(data, ref deserialized).AssertSuccessWithoutWarnings();
            return deserialized;
        }

        private static string Serialize<T>(T value, bool pretty)
        {
            fsData data;
            serializer.TrySerialize(value, out data).AssertSuccessWithoutWarnings();
            return pretty ? fsJsonPrinter.PrettyJson(data) : fsJsonPrinter.CompressedJson(data);
        }

        /// <summary>
        /// A missing file gives a new empty T, so callers always get a usable value.
        /// </summary>
        public static void LoadJSON<T>(string dir, string name, Action<T> done)
        {
            string file = dir + name + ".json";
            T value = File.Exists(file) ? Deserialize<T>(File.ReadAllText(file)) : Activator.CreateInstance<T>();
            done(value);
        }

        public static void SaveJSON<T>(string name, T data, bool pretty)
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Application.persistentDataPath + "/" + name + ".json", Serialize(data, pretty));
        }

        /// <summary>
        /// A missing asset is reported and the callback is not called.
        /// </summary>
        public static void LoadJSONAsset<T>(string name, Func<string, TextAsset> loader, Action<T> done)
        {
            TextAsset asset = loader(name);
            if (asset == null)
            {
                D.Err("SerializationUtil cannot find asset", name);
                return;
            }
            done(Deserialize<T>(asset.text));
        }

        /// <summary>
        /// Writes into the project's Resources folder, where loaders find it by path.
        /// </summary>
        public static void SaveJSONAsset<T>(string path, T data, bool pretty)
        {
            string file = Application.dataPath + "/Resources/" + path + ".json";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, Serialize(data, pretty));
        }
    }
}
