using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObvaTia.Data
{
    /// <summary>
    /// JSON helpers over Newtonsoft.Json.
    /// </summary>
    public static class JsonUtil
    {
        /// <summary>
        /// True when the whole text parses as one JSON value.
        /// </summary>
        public static bool IsValid(string text)
        {
            try
            {
                JToken.Parse(text);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static T Deserialize<T>(string text)
        {
            return JsonConvert.DeserializeObject<T>(text);
        }

        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
