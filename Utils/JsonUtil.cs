/*
 * Wraps Json.NET: Deserialize turns any parse failure into a logged error and default(T), and the
 * two ToJsonString methods serialize either with default settings or with null members left out.
 */
using System;
using Newtonsoft.Json;

namespace Utils
{
    public static class JsonUtil
    {
        /// <summary>
        /// 反序列化；文字不是有效的 JSON 时返回默认值。
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                // The message is empty, so the log entry holds only the exception text; for a
                // reference type T the caller then gets null, which is what
                // Deserialize_ReturnsDefaultForTextThatIsNotJson relies on.
                LogUtil.Log(ex, "");
                return default(T);
            }
        }

        public static string ToJsonString(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// 序列化并略去值为 null 的成员。
        /// </summary>
        public static string ToJsonString_IgnoreNull(object obj)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore
            };
            return JsonConvert.SerializeObject(obj, settings);
        }
    }
}
