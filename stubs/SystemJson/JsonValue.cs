// Stands for System.Json (JsonValue of the System.Json.dll that Mono and Silverlight ship; it is not
// in the net48 reference assemblies and is served as no package). Only what 045's
// SingleSignOnAuthenticator calls: JsonValue.Parse, the string-key indexer and the conversion to string,
// read through Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace System.Json
{
    public class JsonValue
    {
        private readonly JToken _token;

        private JsonValue(JToken token)
        {
            _token = token;
        }

        public static JsonValue Parse(string jsonString)
        {
            if (jsonString == null)
                throw new ArgumentNullException(nameof(jsonString));
            return new JsonValue(JToken.Parse(jsonString));
        }

        public JsonValue this[string key]
        {
            get
            {
                var obj = _token as JObject;
                if (obj == null)
                    throw new InvalidOperationException("The JSON value is not an object");
                JToken value;
                if (!obj.TryGetValue(key, out value))
                    throw new KeyNotFoundException(key);
                return new JsonValue(value);
            }
        }

        public static implicit operator string(JsonValue value)
        {
            if (value == null || value._token.Type == JTokenType.Null)
                return null;
            return (string)value._token;
        }
    }
}
