// Stand-in for the PlayFab SDK's PlayFab.Json (JsonWrapper and the serializer strategies); the JSON text goes through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace PlayFab.Json
{
    /// <summary>
    /// Turns a value the writer does not know (not null, string, bool, number, dictionary or list)
    /// into one it knows, and a parsed JSON value (null, string, bool, long, double,
    /// Dictionary&lt;string, object&gt;, List&lt;object&gt;) into the given type.
    /// </summary>
    public interface IJsonSerializerStrategy
    {
        bool TrySerializeNonPrimitiveObject(object input, out object output);
        object DeserializeObject(object value, Type type);
    }

    /// <summary>
    /// Objects as their public fields and settable properties; enums by name.
    /// </summary>
    public class PocoJsonSerializerStrategy : IJsonSerializerStrategy
    {
        public bool TrySerializeNonPrimitiveObject(object input, out object output)
        {
            return TrySerializeKnownTypes(input, out output) || TrySerializeUnknownTypes(input, out output);
        }

        /// <summary>
        /// Only enums are handled as known types. A DateTime, Guid or Uri, which SimpleJson's
        /// PocoJsonSerializerStrategy writes as a string, falls through to TrySerializeUnknownTypes
        /// and comes out as an empty JSON object, because it has no public fields or settable
        /// properties.
        /// </summary>
        protected virtual bool TrySerializeKnownTypes(object input, out object output)
        {
            output = input is Enum ? input.ToString() : null;
            return output != null;
        }

        private static bool TrySerializeUnknownTypes(object input, out object output)
        {
            var members = new Dictionary<string, object>();
            foreach (FieldInfo field in input.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                members[field.Name] = field.GetValue(input);
            foreach (PropertyInfo property in SettableProperties(input.GetType()))
                members[property.Name] = property.GetValue(input);
            output = members;
            return true;
        }

        public virtual object DeserializeObject(object value, Type type)
        {
            Type plainType = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null)
                return type == plainType && type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            if (plainType.IsEnum)
                return Enum.Parse(plainType, value.ToString());
            if (value is List<object> list && type.IsArray)
            {
                Array array = Array.CreateInstance(type.GetElementType(), list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(DeserializeObject(list[i], type.GetElementType()), i);
                return array;
            }
            if (value is List<object> items)
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                    result.Add(DeserializeObject(item, type.GetGenericArguments()[0]));
                return result;
            }
            if (value is Dictionary<string, object> members && typeof(IDictionary).IsAssignableFrom(type))
            {
                Type[] arguments = type.GetGenericArguments();
                var result = (IDictionary)Activator.CreateInstance(type);
                foreach (var pair in members)
                    result[DeserializeObject(pair.Key, arguments[0])] = DeserializeObject(pair.Value, arguments[1]);
                return result;
            }
            if (value is Dictionary<string, object> fields)
            {
                object obj = Activator.CreateInstance(type);
                foreach (var pair in fields)
                {
                    FieldInfo field = type.GetField(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo property = SettableProperties(type).FirstOrDefault(p => p.Name == pair.Key);
                    if (field != null)
                        field.SetValue(obj, DeserializeObject(pair.Value, field.FieldType));
                    else if (property != null)
                        property.SetValue(obj, DeserializeObject(pair.Value, property.PropertyType));
                }
                return obj;
            }
            // A JSON string meant for a Guid or Uri reaches Convert.ChangeType, which cannot make
            // those types and throws, whereas SimpleJson's strategy parses them.
            return Convert.ChangeType(value, plainType, CultureInfo.InvariantCulture);
        }

        private static IEnumerable<PropertyInfo> SettableProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);
        }
    }

    public static class JsonWrapper
    {
        public static string SerializeObject(object obj, IJsonSerializerStrategy strategy)
        {
            return JsonSerializer.Serialize(ToPlain(obj, strategy));
        }

        public static T DeserializeObject<T>(string json, IJsonSerializerStrategy strategy)
        {
            using (JsonDocument document = JsonDocument.Parse(json))
                return (T)strategy.DeserializeObject(FromJson(document.RootElement), typeof(T));
        }

        private static object ToPlain(object value, IJsonSerializerStrategy strategy)
        {
            if (value == null || value is string || value is bool || value.GetType().IsPrimitive || value is decimal)
                return value;
            if (value is IDictionary dictionary)
            {
                var members = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in dictionary)
                    members[Convert.ToString(entry.Key, CultureInfo.InvariantCulture)] = ToPlain(entry.Value, strategy);
                return members;
            }
            if (value is IEnumerable items)
                return items.Cast<object>().Select(item => ToPlain(item, strategy)).ToList();
            object output;
            if (!strategy.TrySerializeNonPrimitiveObject(value, out output))
                throw new NotSupportedException("Cannot serialize " + value.GetType());
            return ToPlain(output, strategy);
        }

        private static object FromJson(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    return element.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out long number) ? number : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
