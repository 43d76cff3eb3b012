// Replaces BestHTTP.JSON.Json.Decode: objects become Dictionary<string, object>, arrays List<object>, every number
// a double, dates stay strings; bad input gives null. The parsing is handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BestHTTP.JSON
{
    public static class Json
    {
        public static object Decode(string json)
        {
            if (json == null) return null;
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                {
                    JToken token = JToken.ReadFrom(reader);
                    return reader.Read() ? null : Plain(token);
                }
            }
            catch (JsonException) { return null; }
        }

        static object Plain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) obj[p.Name] = Plain(p.Value);
                    return obj;
                case JTokenType.Array: return token.Select(Plain).ToList();
                case JTokenType.Integer:
                case JTokenType.Float: return token.Value<double>();
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                default: return ((JValue)token).Value;
            }
        }
    }
}
