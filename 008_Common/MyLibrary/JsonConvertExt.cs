using Newtonsoft.Json;

namespace MyLibrary
{
    public static class JsonConvertExt
    {
        /// <summary>JSON 字串還原成物件(如網址參數 Keys)</summary>
        public static T GetDeserializeData<T>(this string pJson)
        {
            return JsonConvert.DeserializeObject<T>(pJson);
        }
    }
}
