// Stand-in for Fabric's bundled MiniJSON (Fabric.Internal.ThirdParty.MiniJSON): parsing handed on to Newtonsoft.Json.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Fabric.Internal.ThirdParty.MiniJSON
{
    public static class Json
    {
        /// <summary>
        /// Parses JSON text as MiniJSON does: objects become Dictionary&lt;string, object&gt;, arrays
        /// List&lt;object&gt;, whole numbers long, other numbers double; null when the text is not JSON.
        /// </summary>
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None };
                return Convert(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = Convert(p.Value);
                    return dict;
                case JTokenType.Array:
                    return token.Children().Select(Convert).ToList();
                case JTokenType.Integer:
                    object value = ((JValue)token).Value;
                    return value is System.Numerics.BigInteger big ? (object)(double)big : value;
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
