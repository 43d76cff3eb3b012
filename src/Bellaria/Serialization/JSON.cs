using System;
using Bellaria.Azure;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Bellaria.Serialization
{
    /// <summary>
    /// JSON on Json.NET: public fields and properties under their own names, no type metadata, so
    /// what it saves also reads back with Unity's JsonUtility. Reading ignores the case of names.
    /// </summary>
    public static class JSON
    {
        // Unity vectors return themselves through properties such as normalized; those are skipped.
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = { new ErrorConverter() }
        };

        public static string SerializeObject(object o)
        {
            return JsonConvert.SerializeObject(o, settings);
        }

        /// <summary>
        /// Throws on text that is not JSON of T; callers catch it.
        /// </summary>
        public static T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }

        /// <summary>
        /// The body of a successful reply as T; a body that does not parse gives an error result.
        /// </summary>
        public static Result<T> DeserializeHttpResponse<T>(BestHTTP.HTTPResponse response)
        {
            try
            {
                return new Result<T>(DeserializeObject<T>(response.DataAsText));
            }
            catch (Exception e)
            {
                return new Result<T>("The reply could not be read: " + e.Message, e);
            }
        }

        public static T DeserializeSignalrResponse<T>(string json)
        {
            return DeserializeObject<T>(json);
        }

        public static T DeserializeSignalrResponse<T>(BestHTTP.SignalR.Messages.ResultMessage message)
        {
            return FromValue<T>(message.ReturnValue);
        }

        public static T DeserializeSignalrResponse<T>(BestHTTP.SignalR.Messages.MethodCallMessage message)
        {
            return FromValue<T>(message.Arguments[0]);
        }

        /// <summary>
        /// A hub value is JSON text or an already decoded object tree.
        /// </summary>
        private static T FromValue<T>(object value)
        {
            string text = value as string;
            if (text != null)
            {
                return DeserializeObject<T>(text);
            }
            return JToken.FromObject(value).ToObject<T>(JsonSerializer.Create(settings));
        }

        /// <summary>
        /// Error has no parameterless constructor; it is rebuilt from its Message.
        /// </summary>
        private class ErrorConverter : JsonConverter
        {
            public override bool CanWrite { get { return false; } }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Error);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }
                JObject o = JObject.Load(reader);
                JToken message = o.GetValue("Message", StringComparison.OrdinalIgnoreCase);
                return new Error(message == null ? null : (string)message);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
