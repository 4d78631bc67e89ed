// Stand-in for JsonFx as bundled in Pathfinding.Serialization.JsonFx: JsonReader, JsonWriter and JsonIgnore,
// handing the parsing and writing on to Newtonsoft.Json.
// Shapes follow JsonFx: public fields and read-write public properties, enums by name, a member marked
// [JsonIgnore] skipped; where the target type says nothing (object, Hashtable, ArrayList) an object comes back
// as Dictionary<string, object> (Hashtable when a Hashtable is asked for), an array as object[] (ArrayList when
// asked), a whole number as int (long when it does not fit in an int), any other number as double.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return (T)Deserialize(value, typeof(T));
        }

        public static object Deserialize(string value, Type type)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            using (var text = new System.IO.StringReader(value))
            using (var reader = new JsonTextReader(text) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
            {
                return JsonFxSettings.Serializer.Deserialize(reader, type);
            }
        }
    }

    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            var text = new System.IO.StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            JsonFxSettings.Serializer.Serialize(text, value);
            return text.ToString();
        }
    }

    // The one serializer both sides use.
    internal static class JsonFxSettings
    {
        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            ContractResolver = new JsonFxContractResolver(),
            Converters = { new StringEnumConverter(), new UntypedConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Culture = System.Globalization.CultureInfo.InvariantCulture,
        });
    }

    // Public instance fields and public read-write properties, as JsonFx writes and reads them.
    internal class JsonFxContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            var members = new List<MemberInfo>();
            foreach (var field in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
                members.Add(field);
            foreach (var property in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null && property.GetSetMethod() != null)
                    members.Add(property);
            }
            return members;
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
                property.Ignored = true;
            else
            {
                property.Readable = true;
                property.Writable = true;
            }
            return property;
        }
    }

    // Values read into object, Hashtable or ArrayList.
    internal class UntypedConverter : JsonConverter
    {
        public override bool CanWrite { get { return false; } }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(object) || objectType == typeof(Hashtable) || objectType == typeof(ArrayList);
        }

        public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JToken token = JToken.Load(reader);
            object value = ToPlain(token);
            if (objectType == typeof(Hashtable) && value is IDictionary<string, object> dict)
            {
                var table = new Hashtable();
                foreach (var pair in dict)
                    table[pair.Key] = pair.Value;
                return table;
            }
            if (objectType == typeof(ArrayList) && value is object[] items)
                return new ArrayList(items);
            return value;
        }

        public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (var property in ((JObject)token).Properties())
                        dict[property.Name] = ToPlain(property.Value);
                    return dict;
                case JTokenType.Array:
                    var array = (JArray)token;
                    var items = new object[array.Count];
                    for (int i = 0; i < items.Length; i++)
                        items[i] = ToPlain(array[i]);
                    return items;
                case JTokenType.Integer:
                    object number = ((JValue)token).Value;
                    if (number is long l)
                        return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                    return Convert.ToDouble(number, System.Globalization.CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value, System.Globalization.CultureInfo.InvariantCulture);
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
