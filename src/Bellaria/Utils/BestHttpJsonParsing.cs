using BestHTTP.JSON;
using System;
using System.Collections.Generic;
using System.Text;

namespace Bellaria.Utils
{
    /// <summary>
    /// Builds an instance of T from a JSON object string by reflection. GetObjectFromJson decodes
    /// the text into a dictionary. GetObject then creates T through its parameterless constructor
    /// and sets one public property per key, after ToUpperFirst capitalises the key's first letter,
    /// so a key score fills a property Score.
    /// </summary>
    public static class BestHttpJsonParsing
    {
        public static T GetObjectFromJson<T>(string data)
        {
            Dictionary<string, object> dataParser = Json.Decode(data) as Dictionary<string, object>;
            T ob = GetObject<T>(dataParser);
            return ob;
        }

        private static string ToUpperFirst(string str)
        {

            if (!string.IsNullOrEmpty(str))
            {

                var stringBuilder = new StringBuilder(str);

                stringBuilder[0] = char.ToUpper(stringBuilder[0]);

                return stringBuilder.ToString();

            }

            return str;

        }

        private static T GetObject<T>(Dictionary<string, object> dict)
        {
            Type type = typeof(T);
            var obj = Activator.CreateInstance(type);

            foreach (var kv in dict)
            {
                // GetProperty returns null when no property matches the key, and SetValue then
                // throws; each value is assigned as decoded, so its type must fit the property.
                type.GetProperty(ToUpperFirst(kv.Key)).SetValue(obj, kv.Value, null);
            }
        
            return (T)obj;
        }
    }
}
