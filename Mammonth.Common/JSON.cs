using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Mammonth.Common
{
    /// <summary>
    /// JSON text to and from objects, through Newtonsoft.Json. A failed decode returns null and keeps
    /// its reason for GetLastError.
    /// </summary>
    public static class JSON
    {
        [ThreadStatic]
        private static string lastError;

        public static string Encode(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// A JSON object comes back as a Hashtable, an array as an ArrayList, a value as itself.
        /// </summary>
        public static object Decode(string json)
        {
            try
            {
                return Plain(JToken.Parse(json));
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return null;
            }
        }

        public static T Decode<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                return default(T);
            }
        }

        public static string GetLastError()
        {
            return lastError;
        }

        private static object Plain(JToken token)
        {
            if (token is JObject)
            {
                Hashtable table = new Hashtable();
                foreach (JProperty property in ((JObject)token).Properties())
                    table[property.Name] = Plain(property.Value);
                return table;
            }
            if (token is JArray)
            {
                ArrayList list = new ArrayList();
                foreach (JToken item in (JArray)token)
                    list.Add(Plain(item));
                return list;
            }
            return ((JValue)token).Value;
        }
    }
}
