/*
 * Wraps Json.NET deserialization as a string extension method.
 */
using Newtonsoft.Json;

namespace MyLibrary
{
    public static class JsonConvertExt
    {
        /// <summary>JSON 字串轉成物件</summary>
        public static T GetDeserializeData<T>(this string pJson)
        {
            return JsonConvert.DeserializeObject<T>(pJson);
        }
    }
}
