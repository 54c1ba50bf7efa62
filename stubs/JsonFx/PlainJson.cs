// Shared by the JsonFx and MiniJSON stand-ins (the libraries are not shipped): reads JSON through Newtonsoft.Json into plain values, as those parsers give them.
using System;
using System.Collections.Generic;
using System.Numerics;
using Newtonsoft.Json;

/// <summary>
/// Objects become Dictionary&lt;string, object&gt;; arrays object[] (JsonFx) or List&lt;object&gt;
/// (MiniJSON); whole numbers int where they fit (JsonFx) or long (MiniJSON); other numbers double;
/// strings stay strings (no date parsing), and bool and null as they are. Also used as the
/// converter for members typed object when JsonFx fills a given type.
/// </summary>
internal sealed class PlainJson : JsonConverter
{
    private readonly bool miniJson;

    private PlainJson(bool miniJson)
    {
        this.miniJson = miniJson;
    }

    public static JsonSerializerSettings Settings(bool miniJson)
    {
        return new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            Converters = { new PlainJson(miniJson) },
        };
    }

    public static object Read(string json, bool miniJson)
    {
        return json == null ? null : JsonConvert.DeserializeObject(json, typeof(object), Settings(miniJson));
    }

    public override bool CanConvert(Type objectType) => objectType == typeof(object);

    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.StartObject:
                var dic = new Dictionary<string, object>();
                while (Next(reader) != JsonToken.EndObject)
                {
                    string key = (string)reader.Value;
                    Next(reader);
                    dic[key] = ReadJson(reader, objectType, null, serializer);
                }
                return dic;
            case JsonToken.StartArray:
                var list = new List<object>();
                while (Next(reader) != JsonToken.EndArray)
                    list.Add(ReadJson(reader, objectType, null, serializer));
                return miniJson ? list : (object)list.ToArray();
            case JsonToken.Integer:
                if (reader.Value is BigInteger big)
                    return (double)big;
                long l = Convert.ToInt64(reader.Value);
                return !miniJson && l >= int.MinValue && l <= int.MaxValue ? (int)l : (object)l;
            case JsonToken.Float:
                return Convert.ToDouble(reader.Value);
            case JsonToken.String:
            case JsonToken.Boolean:
                return reader.Value;
            case JsonToken.Null:
            case JsonToken.Undefined:
                return null;
            default:
                throw new JsonReaderException("Unexpected JSON token " + reader.TokenType + " at " + reader.Path);
        }
    }

    // Moves to the next token, skipping comments; the end of the text inside a value is an error.
    private static JsonToken Next(JsonReader reader)
    {
        do
        {
            if (!reader.Read())
                throw new JsonReaderException("Unexpected end of JSON text at " + reader.Path);
        }
        while (reader.TokenType == JsonToken.Comment);
        return reader.TokenType;
    }
}
