using Newtonsoft.Json;

namespace MyLibrary
{
    public static class JsonConvertExt
    {
        /// <summary>JSON 字串(例如網址參數 Keys)轉成物件</summary>
        public static T GetDeserializeData<T>(this string pJson)
        {
            return JsonConvert.DeserializeObject<T>(pJson);
        }
    }
}
