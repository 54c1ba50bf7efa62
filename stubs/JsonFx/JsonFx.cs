// Stand-in for JsonFx's JsonReader/JsonWriter (the library is not shipped): hands on to Newtonsoft.Json.
using System;
using Newtonsoft.Json;

namespace JsonFx.Json
{
    public class JsonReader
    {
        /// <summary>Reads JSON into plain values: Dictionary&lt;string, object&gt;, object[], int, long, double, string, bool, null.</summary>
        public static object Deserialize(string value)
        {
            return PlainJson.Read(value, false);
        }

        /// <summary>Reads JSON into the given type; its members typed object get the plain values.</summary>
        public static object Deserialize(string value, Type type)
        {
            return string.IsNullOrEmpty(value) ? null : JsonConvert.DeserializeObject(value, type, PlainJson.Settings(false));
        }

        public static T Deserialize<T>(string value)
        {
            object result = Deserialize(value, typeof(T));
            return result == null ? default(T) : (T)result;
        }
    }

    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
