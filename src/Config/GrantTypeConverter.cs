/*
 * Newtonsoft.Json converter for values declared as IGrantType. ReadJson loads the whole JSON
 * object and picks a concrete class from its "type" string, then fills that object again from the
 * same JSON through the active serializer. WriteJson hands the value straight back to the
 * serializer.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CoreKit.Config
{
    // 自定义转换器：将 JSON 转换为对象
    public class GrantTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only the interface type itself matches; the concrete grant classes are not claimed
            // by this converter.
            return objectType == typeof(IGrantType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                           JsonSerializer serializer)
        {
            // A null value stays null
            if (reader.TokenType == JsonToken.Null) return null;
            // 加载 JSON 对象
            JObject jsonObject = JObject.Load(reader);

            // The comparison is exact and case-sensitive: {"type":"Password"} becomes
            // PasswordAuthGrantType, while "password", any other value or a missing "type" becomes
            // NativeAuthGrantType.
            object target=(jsonObject["type"]?.ToString() == "Password")
                ?(IGrantType)jsonObject.ToObject<PasswordAuthGrantType>():
                    jsonObject.ToObject<NativeAuthGrantType>();

            // 使用序列化器解析属性
            serializer.Populate(jsonObject.CreateReader(), target);

            return target;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // 写回时直接序列化
            serializer.Serialize(writer, value);
        }
    }
}
