/*
 * Turns objects into JSON text and back through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace BRINEZA.Unility
{
    /// <summary>
    /// JSON工具类
    /// </summary>
    public static class JsonTool
    {
        /// <summary>
        /// 实体转JSON字符串
        /// </summary>
        public static string JsonEntityToString(object entity)
        {
            return JsonConvert.SerializeObject(entity);
        }

        /// <summary>
        /// JSON字符串转实体
        /// </summary>
        public static T StringToJsonEntity<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
