// Stand-in for HSMiniJSON (a MiniJSON copy): Json.Serialize, writing dictionaries, lists, strings, numbers,
// booleans and null as compact JSON through Newtonsoft.Json.
using Newtonsoft.Json;

namespace HSMiniJSON
{
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None);
        }
    }
}
