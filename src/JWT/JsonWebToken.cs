// The JWT library's JsonWebToken, missing beside its SignatureVerificationException: DecodeToObject splits a
// token, checks its HMAC signature (HS256, HS384, HS512, as the header's "alg" names) against the key when asked
// to, and hands back the payload as a Hashtable (objects as Hashtable, arrays as ArrayList, whole numbers as long,
// other numbers as double). JSON parsing by Newtonsoft.Json.
namespace JWT
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using Newtonsoft.Json.Linq;

    public static class JsonWebToken
    {
        /// <summary>
        /// Throws ArgumentException unless the token has exactly three dot-separated parts. When
        /// verify is false, the key is never read and the signature part is only counted, not
        /// decoded, but the payload is still parsed and returned.
        /// </summary>
        public static object DecodeToObject(string token, string key, bool verify = true)
        {
            string[] parts = token.Split('.');
            if (parts.Length != 3)
                throw new ArgumentException("Token must consist from 3 delimited by dot parts");

            JToken header = Parse(Encoding.UTF8.GetString(Base64UrlDecode(parts[0])));
            string payloadJson = Encoding.UTF8.GetString(Base64UrlDecode(parts[1]));

            if (verify)
            {
                // A header without "alg" reads as null here and falls to the default case below,
                // so it throws SignatureVerificationException.
                string alg = (string)header["alg"];
                byte[] keyBytes = Encoding.UTF8.GetBytes(key);
                // The signed bytes are the first two segments as they appear in the token
                // (base64url text joined by a dot), not the decoded JSON, so they must be taken
                // from parts before any decoding.
                byte[] signed = Encoding.UTF8.GetBytes(parts[0] + "." + parts[1]);
                byte[] expected;
                switch (alg)
                {
                    case "HS256": expected = HMACSHA256.HashData(keyBytes, signed); break;
                    case "HS384": expected = HMACSHA384.HashData(keyBytes, signed); break;
                    case "HS512": expected = HMACSHA512.HashData(keyBytes, signed); break;
                    default: throw new SignatureVerificationException("Algorithm not supported: " + alg);
                }
                byte[] given = Base64UrlDecode(parts[2]);
                // The comparison's time does not depend on where the first differing byte is;
                // arrays of different lengths compare unequal.
                if (!CryptographicOperations.FixedTimeEquals(expected, given))
                    throw new SignatureVerificationException(string.Format("Invalid signature. Expected {0} got {1}",
                        Convert.ToBase64String(expected), Convert.ToBase64String(given)));
            }

            return ToPlain(Parse(payloadJson));
        }

        private static JToken Parse(string json)
        {
            // DateParseHandling.None keeps date-like strings as JSON strings, so ToPlain hands
            // them back as the original text instead of DateTime.
            using (var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(json)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        private static byte[] Base64UrlDecode(string input)
        {
            // Base64url uses '-' and '_' and drops padding; e.g. a 22-character segment (22 % 4 =
            // 2) gets "==" to reach 24. A remainder of 1 cannot come from whole bytes, hence the
            // FormatException.
            string output = input.Replace('-', '+').Replace('_', '/');
            switch (output.Length % 4)
            {
                case 0: break;
                case 2: output += "=="; break;
                case 3: output += "="; break;
                default: throw new FormatException("Illegal base64url string");
            }
            return Convert.FromBase64String(output);
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var table = new Hashtable();
                    foreach (var property in ((JObject)token).Properties())
                        table[property.Name] = ToPlain(property.Value);
                    return table;
                case JTokenType.Array:
                    var list = new ArrayList();
                    foreach (var item in (JArray)token)
                        list.Add(ToPlain(item));
                    return list;
                case JTokenType.Integer:
                    object number = ((JValue)token).Value;
                    return number is long ? number : (object)Convert.ToDouble(number);
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Null:
                    return null;
                default:
                    // Strings and booleans come back as the JValue's own value (string, bool).
                    return ((JValue)token).Value;
            }
        }
    }
}
