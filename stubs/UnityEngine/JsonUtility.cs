// Stand-in for UnityEngine.JsonUtility, with Unity's serialization rules: public fields that are not
// static, readonly or [NonSerialized], and [SerializeField] non-public ones, base classes' first; values
// of primitive types, strings, enums (as numbers), [Serializable] classes and structs, UnityEngine.Object
// references, and arrays or List<T> of these. Properties, dictionaries, interfaces and nested collections
// are skipped. A null string is written as "", a null list as [], a null [Serializable] object as its
// defaults. UnityEngine.Object fields are written as {"instanceID":N}, as Unity does; when read, a value
// {"asset":"<path>"} (the form the JSON data files under data/ use) is loaded through Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return string.Empty;
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream, options))
                WriteObject(writer, obj, 0);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = New(type);
            Read(json, ref target);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
                throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrEmpty(json))
                return;
            Read(json, ref objectToOverwrite);
        }

        private static void Read(string json, ref object target)
        {
            try
            {
                using JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                if (doc.RootElement.ValueKind != JsonValueKind.Object)
                    throw new ArgumentException("JSON must represent an object type.");
                target = ReadInto(doc.RootElement, target);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        /// <summary>The fields Unity serializes for a type, base classes' first; the engine's own classes add none.</summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(type, out FieldInfo[] cached))
                    return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && !(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
                    chain.Insert(0, t);
                FieldInfo[] fields = chain
                    .SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSupported(f.FieldType, true))
                    .ToArray();
                _fields[type] = fields;
                return fields;
            }
        }

        private static bool IsSupported(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
                return true;
            Type element = ElementType(type);
            if (element != null)
                return allowCollection && IsSupported(element, false);
            return IsSerializableObject(type);
        }

        private static bool IsSerializableObject(Type type) =>
            type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsGenericTypeDefinition
            && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly && !(type.Namespace ?? string.Empty).StartsWith("System");

        private static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 ? type.GetElementType() : typeof(void);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        private static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields(obj.GetType()))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.FieldType, f.GetValue(obj), depth);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, Type type, object value, int depth)
        {
            // Below, a whole float is written as 1, where Unity's JsonUtility writes 1.0.
            if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", Object.IsNull(value as Object) ? 0 : ((Object)value).GetInstanceID());
                writer.WriteEndObject();
            }
            else if (type == typeof(string))
                writer.WriteStringValue((string)value ?? string.Empty);
            else if (type == typeof(bool))
                writer.WriteBooleanValue((bool)value);
            else if (type.IsEnum)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float))
                writer.WriteNumberValue((float)value);
            else if (type == typeof(double))
                writer.WriteNumberValue((double)value);
            else if (type == typeof(ulong))
                writer.WriteNumberValue((ulong)value);
            else if (type.IsPrimitive)
                writer.WriteNumberValue(Convert.ToInt64(value));
            else if (ElementType(type) is Type element)
            {
                writer.WriteStartArray();
                if (value != null)
                    foreach (object item in (IEnumerable)value)
                        WriteValue(writer, element, item, depth);
                writer.WriteEndArray();
            }
            else
                WriteObject(writer, value ?? New(type), depth + 1);
        }

        /// <summary>Sets the fields named in the JSON object; the others keep their values. Returns the target (a struct comes back as a new box).</summary>
        private static object ReadInto(JsonElement json, object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!json.TryGetProperty(f.Name, out JsonElement value))
                    continue;
                if (TryRead(value, f.FieldType, f.GetValue(target), out object result))
                    f.SetValue(target, result);
            }
            return target;
        }

        private static bool TryRead(JsonElement json, Type type, object current, out object result)
        {
            result = null;
            switch (json.ValueKind)
            {
                case JsonValueKind.Null:
                    return !type.IsValueType && typeof(Object).IsAssignableFrom(type);
                case JsonValueKind.String when type == typeof(string):
                    result = json.GetString();
                    return true;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (type != typeof(bool))
                        return false;
                    result = json.GetBoolean();
                    return true;
                case JsonValueKind.Number when type.IsEnum:
                    result = Enum.ToObject(type, json.GetInt64());
                    return true;
                case JsonValueKind.Number when type.IsPrimitive:
                    result = type == typeof(float) || type == typeof(double)
                        ? Convert.ChangeType(json.GetDouble(), type)
                        : type == typeof(ulong) ? json.GetUInt64() : Convert.ChangeType(json.TryGetInt64(out long l) ? l : (long)json.GetDouble(), type);
                    return true;
                case JsonValueKind.Array when ElementType(type) is Type element:
                    var items = new List<object>();
                    foreach (JsonElement item in json.EnumerateArray())
                        if (TryRead(item, element, null, out object read))
                            items.Add(read);
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++)
                            array.SetValue(items[i], i);
                        result = array;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (object item in items)
                            list.Add(item);
                        result = list;
                    }
                    return true;
                case JsonValueKind.Object when typeof(Object).IsAssignableFrom(type):
                    result = ReadReference(json, type);
                    return true;
                case JsonValueKind.Object when IsSerializableObject(type):
                    result = ReadInto(json, current ?? New(type));
                    return true;
                default:
                    return false;
            }
        }

        private static Object ReadReference(JsonElement json, Type type)
        {
            if (json.TryGetProperty("asset", out JsonElement path) && path.ValueKind == JsonValueKind.String)
                return Resources.Load(path.GetString(), type);
            if (json.TryGetProperty("instanceID", out JsonElement id) && id.TryGetInt32(out int instanceId) && instanceId != 0)
                return Resources.FindByInstanceId(instanceId, type);
            return null;
        }
    }
}
