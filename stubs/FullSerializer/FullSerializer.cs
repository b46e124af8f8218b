// Stands in for FullSerializer: a thin fs* layer over Newtonsoft.Json (JToken) that keeps FullSerializer's JSON rules.
//
// JSON format written by TrySerialize and read by TryDeserialize:
// - Object (class or struct): {"member": value, ...}; keys are the exact, case-sensitive C# member names, base-class
//   members first. Members: with [fsObject(MemberSerialization = fsMemberSerialization.OptIn)] on the class or a base
//   class, only fields and properties marked [SerializeField] (any access, inherited ones too); otherwise public
//   fields, public auto-properties that have a setter (any access), and non-public fields/properties marked
//   [SerializeField]. Never: [fsIgnore], [NonSerialized], static, delegate-typed, indexers. A marked property without
//   a getter is only read; one without a setter is only written (or read into the list/object it already holds).
//   Unknown keys are ignored; a missing key leaves the member as it is.
// - Polymorphism: when a value's runtime type differs from the member's declared type, its object gets
//   "$type": "<Type.FullName>" as its first key. On reading, "$type" may stand anywhere in the object; it is resolved by
//   full name across the loaded assemblies; an unknown type or one not assignable to the declared type is a failure.
//   An interface or abstract declared type with no "$type" is a failure.
// - null: null. Primitives and strings: JSON numbers, booleans, strings (floats in round-trip form).
// - Enums: the name, e.g. "CONSUMER". A value that is no single name is written as its names joined by ", "
//   ("PRODUCER, WIND, LARGE"), or as a JSON integer if it is not made of names. Reading accepts a name, "A,B"/"A, B",
//   or an integer (as number or string).
// - Dictionaries whose keys are strings or enums: {"key": value, ...} (enum keys by name). Other keys:
//   [{"Key": key, "Value": value}, ...]. Reading accepts both forms.
// - Lists and arrays: [value, ...]. Reading into a member that already holds a list fills that list in place (clear,
//   then add); the same for a dictionary. Arrays are replaced.
// - Reading into an existing object (the ref argument, or a member already holding an object of that type) fills it;
//   otherwise the object is made with its parameterless constructor (private allowed), or left uninitialised.
// - Unity values: Vector2 {"x","y"}; Vector3 {"x","y","z"}; Color {"r","g","b","a"};
//   AnimationCurve {"keys":[{"time","value","inTangent","outTangent"}, ...]}. A UnityEngine.Object reference is
//   written as null and left unchanged when read.
// Shared instances are written once per reference (no "$id"/"$ref").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace FullSerializer
{
    public enum fsMemberSerialization
    {
        OptIn,
        Default
    }

    /// <summary>Chooses how the members of a class are picked (inherited by subclasses).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = true)]
    public sealed class fsObjectAttribute : Attribute
    {
        public fsMemberSerialization MemberSerialization = fsMemberSerialization.Default;
    }

    /// <summary>The member is never serialized.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute
    {
    }

    /// <summary>A parsed JSON value.</summary>
    public sealed class fsData
    {
        internal readonly JToken token;

        internal fsData(JToken token)
        {
            this.token = token;
        }
    }

    public struct fsResult
    {
        private readonly bool failed;
        private readonly string[] messages;

        private fsResult(bool failed, string[] messages)
        {
            this.failed = failed;
            this.messages = messages;
        }

        internal static readonly fsResult Success = new fsResult(false, new string[0]);

        internal static fsResult Fail(string message)
        {
            return new fsResult(true, new[] { message });
        }

        public bool Succeeded { get { return !failed; } }

        public bool Failed { get { return failed; } }

        public string FormattedMessages { get { return messages == null ? "" : string.Join(",\n", messages); } }

        /// <summary>Throws if the operation failed or left any message.</summary>
        public void AssertSuccessWithoutWarnings()
        {
            if (failed || (messages != null && messages.Length > 0))
                throw new Exception(FormattedMessages);
        }
    }

    public static class fsJsonParser
    {
        /// <summary>Parses one JSON value; throws on malformed JSON or trailing content.</summary>
        public static fsData Parse(string input)
        {
            using (var reader = new JsonTextReader(new StringReader(input ?? "")))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                JToken token = JToken.ReadFrom(reader);
                while (reader.Read())
                {
                    if (reader.TokenType != JsonToken.Comment)
                        throw new JsonReaderException("Additional text after the JSON value at line " + reader.LineNumber);
                }
                return new fsData(token);
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string PrettyJson(fsData data)
        {
            return data.token.ToString(Formatting.Indented);
        }

        public static string CompressedJson(fsData data)
        {
            return data.token.ToString(Formatting.None);
        }
    }

    public class fsSerializer
    {
        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            try
            {
                data = new fsData(Write(instance, typeof(T)));
                return fsResult.Success;
            }
            catch (Exception e)
            {
                data = new fsData(JValue.CreateNull());
                return fsResult.Fail(Describe(e));
            }
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            try
            {
                instance = (T)Read(data.token, typeof(T), instance);
                return fsResult.Success;
            }
            catch (Exception e)
            {
                return fsResult.Fail(Describe(e));
            }
        }

        private static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            return e.Message;
        }

        // ---------------------------------------------------------------- writing

        private static JToken Write(object value, Type declared)
        {
            if (value == null || value is UnityEngine.Object) return JValue.CreateNull();
            Type type = value.GetType();

            if (type.IsEnum) return WriteEnum((Enum)value);
            if (type.IsPrimitive || value is string || value is decimal) return new JValue(value);
            if (value is Vector2 v2) return new JObject { ["x"] = v2.x, ["y"] = v2.y };
            if (value is Vector3 v3) return new JObject { ["x"] = v3.x, ["y"] = v3.y, ["z"] = v3.z };
            if (value is Color c) return new JObject { ["r"] = c.r, ["g"] = c.g, ["b"] = c.b, ["a"] = c.a };
            if (value is AnimationCurve curve) return WriteCurve(curve);
            if (type.IsArray) return WriteList((IList)value, type.GetElementType());

            Type[] dictArgs = GenericArgs(type, typeof(IDictionary<,>));
            if (dictArgs != null) return WriteDictionary((IEnumerable)value, dictArgs[0], dictArgs[1]);
            Type[] listArgs = GenericArgs(type, typeof(IList<>));
            if (listArgs != null) return WriteList((IEnumerable)value, listArgs[0]);

            var obj = new JObject();
            if (type != (Nullable.GetUnderlyingType(declared) ?? declared)) obj["$type"] = type.FullName;
            foreach (MemberInfo member in Members(type))
            {
                if (member is FieldInfo field)
                {
                    obj[member.Name] = Write(field.GetValue(value), field.FieldType);
                }
                else
                {
                    var prop = (PropertyInfo)member;
                    MethodInfo getter = prop.GetGetMethod(true);
                    if (getter != null) obj[member.Name] = Write(getter.Invoke(value, null), prop.PropertyType);
                }
            }
            return obj;
        }

        private static JToken WriteEnum(Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null) return new JValue(name);

            // A combination: the defined single names whose bits make up exactly this value, else the number.
            ulong bits = Bits(value);
            ulong rest = bits;
            var names = new List<string>();
            foreach (object defined in Enum.GetValues(type))
            {
                ulong d = Bits(defined);
                if (d != 0 && (d & (d - 1)) == 0 && (bits & d) == d && (rest & d) != 0)
                {
                    names.Add(Enum.GetName(type, defined));
                    rest &= ~d;
                }
            }
            if (rest == 0 && names.Count > 0) return new JValue(string.Join(", ", names));
            return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
        }

        private static ulong Bits(object enumValue)
        {
            if (Enum.GetUnderlyingType(enumValue.GetType()) == typeof(ulong)) return Convert.ToUInt64(enumValue, CultureInfo.InvariantCulture);
            return unchecked((ulong)Convert.ToInt64(enumValue, CultureInfo.InvariantCulture));
        }

        private static JToken WriteCurve(AnimationCurve curve)
        {
            var keys = new JArray();
            foreach (Keyframe k in curve.keys ?? new Keyframe[0])
            {
                keys.Add(new JObject
                {
                    ["time"] = k.time, ["value"] = k.value, ["inTangent"] = k.inTangent, ["outTangent"] = k.outTangent
                });
            }
            return new JObject { ["keys"] = keys };
        }

        private static JToken WriteList(IEnumerable list, Type elementType)
        {
            var array = new JArray();
            foreach (object item in list) array.Add(Write(item, elementType));
            return array;
        }

        private static JToken WriteDictionary(IEnumerable dict, Type keyType, Type valueType)
        {
            bool keyIsName = keyType == typeof(string) || keyType.IsEnum;
            var asObject = new JObject();
            var asArray = new JArray();
            foreach (object entry in dict)
            {
                object key = entry.GetType().GetProperty("Key").GetValue(entry);
                JToken value = Write(entry.GetType().GetProperty("Value").GetValue(entry), valueType);
                if (keyIsName) asObject[key.ToString()] = value;
                else asArray.Add(new JObject { ["Key"] = Write(key, keyType), ["Value"] = value });
            }
            return keyIsName ? asObject : (JToken)asArray;
        }

        // ---------------------------------------------------------------- reading

        private static object Read(JToken token, Type declared, object existing)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return declared.IsValueType && Nullable.GetUnderlyingType(declared) == null ? Activator.CreateInstance(declared) : null;
            Type type = Nullable.GetUnderlyingType(declared) ?? declared;

            if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return existing;
            if (type.IsEnum) return ReadEnum(token, type);
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
                return token.ToObject(type, JsonSerializer.CreateDefault());
            if (type == typeof(object) && token is JValue jvalue) return jvalue.Value;
            if (type == typeof(Vector2)) return new Vector2(F(token, "x"), F(token, "y"));
            if (type == typeof(Vector3)) return new Vector3(F(token, "x"), F(token, "y"), F(token, "z"));
            if (type == typeof(Color)) return new Color(F(token, "r"), F(token, "g"), F(token, "b"), F(token, "a"));
            if (type == typeof(AnimationCurve)) return ReadCurve(token);

            if (type.IsArray)
            {
                Type elementType = type.GetElementType();
                JArray items = Expect<JArray>(token, type);
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(Read(items[i], elementType, null), i);
                return array;
            }

            if (token is JObject withType && withType["$type"] != null)
            {
                Type actual = FindType((string)withType["$type"]);
                if (actual == null) throw new Exception("Unknown $type " + withType["$type"]);
                if (!type.IsAssignableFrom(actual)) throw new Exception("$type " + actual.FullName + " is not a " + type.FullName);
                type = actual;
            }
            if (existing != null && existing.GetType() != type && !(type.IsAbstract || type.IsInterface))
                existing = null;

            Type[] dictArgs = GenericArgs(existing != null ? existing.GetType() : type, typeof(IDictionary<,>));
            if (dictArgs != null) return ReadDictionary(token, (IDictionary)(existing ?? Create(type)), dictArgs[0], dictArgs[1]);
            Type[] listArgs = GenericArgs(existing != null ? existing.GetType() : type, typeof(IList<>));
            if (listArgs != null)
            {
                // Through ICollection<T>: a list type may implement only the generic interfaces.
                object list = existing ?? Create(type);
                Type collection = typeof(ICollection<>).MakeGenericType(listArgs[0]);
                collection.GetMethod("Clear").Invoke(list, null);
                MethodInfo add = collection.GetMethod("Add");
                foreach (JToken item in Expect<JArray>(token, type)) add.Invoke(list, new[] { Read(item, listArgs[0], null) });
                return list;
            }

            JObject obj = Expect<JObject>(token, type);
            object instance = existing ?? Create(type);
            type = instance.GetType();
            foreach (MemberInfo member in Members(type))
            {
                JToken value = obj[member.Name];
                if (value == null) continue;
                if (member is FieldInfo field)
                {
                    field.SetValue(instance, Read(value, field.FieldType, field.GetValue(instance)));
                    continue;
                }
                var prop = (PropertyInfo)member;
                MethodInfo getter = prop.GetGetMethod(true);
                MethodInfo setter = prop.GetSetMethod(true);
                object current = getter != null ? getter.Invoke(instance, null) : null;
                object result = Read(value, prop.PropertyType, current);
                if (setter != null)
                    setter.Invoke(instance, new[] { result });
                else if (!ReferenceEquals(result, current))
                    BackingField(prop)?.SetValue(instance, result);
            }
            return instance;
        }

        private static object ReadEnum(JToken token, Type type)
        {
            if (token.Type == JTokenType.Integer) return Enum.ToObject(type, token.Value<long>());
            return Enum.Parse(type, ((string)token).Trim());
        }

        private static float F(JToken token, string key)
        {
            JToken value = Expect<JObject>(token, typeof(float))[key];
            return value == null ? 0f : value.Value<float>();
        }

        private static AnimationCurve ReadCurve(JToken token)
        {
            var keys = new List<Keyframe>();
            JToken array = Expect<JObject>(token, typeof(AnimationCurve))["keys"];
            if (array != null)
            {
                foreach (JToken k in Expect<JArray>(array, typeof(Keyframe[])))
                {
                    var key = new Keyframe();
                    key.time = F(k, "time");
                    key.value = F(k, "value");
                    key.inTangent = F(k, "inTangent");
                    key.outTangent = F(k, "outTangent");
                    keys.Add(key);
                }
            }
            var curve = new AnimationCurve();
            curve.keys = keys.ToArray();
            return curve;
        }

        private static IDictionary ReadDictionary(JToken token, IDictionary dict, Type keyType, Type valueType)
        {
            dict.Clear();
            if (token is JObject obj)
            {
                foreach (JProperty p in obj.Properties())
                {
                    if (p.Name == "$type") continue;
                    dict[Read(new JValue(p.Name), keyType, null)] = Read(p.Value, valueType, null);
                }
            }
            else
            {
                foreach (JToken entry in Expect<JArray>(token, dict.GetType()))
                {
                    JObject pair = Expect<JObject>(entry, dict.GetType());
                    dict[Read(pair["Key"], keyType, null)] = Read(pair["Value"], valueType, null);
                }
            }
            return dict;
        }

        private static T Expect<T>(JToken token, Type target) where T : JToken
        {
            if (token is T t) return t;
            throw new Exception("Cannot read " + target.FullName + " from JSON " + token.Type);
        }

        private static object Create(Type type)
        {
            if (type.IsInterface || type.IsAbstract)
                throw new Exception("Cannot create " + type.FullName + " (no $type given)");
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName, false);
                if (type != null) return type;
            }
            return null;
        }

        // ---------------------------------------------------------------- members

        private static readonly Dictionary<Type, List<MemberInfo>> membersCache = new Dictionary<Type, List<MemberInfo>>();

        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static List<MemberInfo> Members(Type type)
        {
            lock (membersCache)
            {
                List<MemberInfo> members;
                if (membersCache.TryGetValue(type, out members)) return members;

                var attr = (fsObjectAttribute)Attribute.GetCustomAttribute(type, typeof(fsObjectAttribute), true);
                bool optIn = attr != null && attr.MemberSerialization == fsMemberSerialization.OptIn;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);

                members = new List<MemberInfo>();
                var names = new HashSet<string>();
                foreach (Type t in chain)
                {
                    foreach (FieldInfo field in t.GetFields(Declared))
                    {
                        if (field.IsDefined(typeof(NonSerializedAttribute), false) || field.Name.StartsWith("<") || Has(field, "fsIgnoreAttribute")) continue;
                        if (typeof(Delegate).IsAssignableFrom(field.FieldType)) continue;
                        bool marked = Has(field, "SerializeField");
                        if ((optIn ? marked : (field.IsPublic || marked)) && names.Add(field.Name)) members.Add(field);
                    }
                    foreach (PropertyInfo prop in t.GetProperties(Declared))
                    {
                        if (prop.GetIndexParameters().Length > 0 || Has(prop, "fsIgnoreAttribute")) continue;
                        if (typeof(Delegate).IsAssignableFrom(prop.PropertyType)) continue;
                        bool marked = Has(prop, "SerializeField");
                        bool publicAuto = prop.GetGetMethod(false) != null && prop.GetSetMethod(true) != null && BackingField(prop) != null;
                        if ((optIn ? marked : (marked || publicAuto)) && names.Add(prop.Name)) members.Add(prop);
                    }
                }
                membersCache[type] = members;
                return members;
            }
        }

        /// <summary>Matches attributes by name, so Unity's SerializeField counts whatever assembly holds it.</summary>
        private static bool Has(MemberInfo member, string attributeName)
        {
            foreach (object a in member.GetCustomAttributes(false))
            {
                string name = a.GetType().Name;
                if (name == attributeName || name == attributeName + "Attribute") return true;
            }
            return false;
        }

        private static FieldInfo BackingField(PropertyInfo prop)
        {
            return prop.DeclaringType.GetField("<" + prop.Name + ">k__BackingField", Declared);
        }

        private static Type[] GenericArgs(Type type, Type genericInterface)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericInterface) return type.GetGenericArguments();
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface) return i.GetGenericArguments();
            }
            return null;
        }
    }
}
