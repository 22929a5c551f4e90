/*
 * Newtonsoft.Json converter for values declared as IPayType. ReadJson loads the JSON object and
 * always materialises it as NativePaymentType, whatever its "type" value, then populates it again
 * through the active serializer. WriteJson passes the value back to the serializer unchanged.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace CoreKit.Config
{
    // 自定义转换器：将 JSON 转换为对象
    public class PayTypeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPayType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
                                           JsonSerializer serializer)
        {
            // A null value stays null
            if (reader.TokenType == JsonToken.Null) return null;
            // 加载 JSON 对象
            JObject jsonObject = JObject.Load(reader);

            // No branching on "type" here, unlike GrantTypeConverter, because NativePaymentType is
            // the only concrete pay class used.
            object target = jsonObject.ToObject<NativePaymentType>();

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
