// Stand-in for the MiniJSON parser in its HSMiniJSON and Facebook.MiniJSON copies (not shipped): hands on to Newtonsoft.Json; objects read as Dictionary<string, object>, arrays as List<object>, numbers as long or double.
using Newtonsoft.Json;

namespace HSMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return PlainJson.Read(json, true);
        }

        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}

namespace Facebook.MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return PlainJson.Read(json, true);
        }
    }
}
