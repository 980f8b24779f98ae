using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

// One class for all parts: the web parts (001, 007) link this file and compile it with WEB_JSON,
// where their code names it NorvoZo.Web.Json.JsonConvert.
#if WEB_JSON
namespace NorvoZo.Web.Json
#else
namespace NorvoZo.Web.Server.Json
#endif
{
    /// <summary>
    /// Converts objects to and from JSON text (on Newtonsoft.Json).
    /// </summary>
    public static class JsonConvert
    {
        /// <summary>
        /// Serializes an object (anonymous objects, dictionaries, arrays, plain classes) to JSON text.
        /// </summary>
        public static string Serialize(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Parses JSON text into plain objects: an object becomes a Dictionary&lt;string, object&gt;,
        /// an array an object[], a whole number a boxed int (long when it does not fit).
        /// </summary>
        public static object DeserializeObject(string json)
        {
            // strings stay strings: no date parsing
            return ToPlain(JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None }));
        }

        /// <summary>
        /// Deserializes JSON text into an instance of T.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Deserializes a JSON array into an array of T.
        /// </summary>
        public static T[] DeserializeArray<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T[]>(json);
        }

        static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    return ((JObject)token).Properties().ToDictionary(p => p.Name, p => ToPlain(p.Value));
                case JTokenType.Array:
                    return token.Select(ToPlain).ToArray();
                case JTokenType.Integer:
                    long l = token.Value<long>();
                    return l >= int.MinValue && l <= int.MaxValue ? (object)(int)l : l;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
