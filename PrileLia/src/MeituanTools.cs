/*
 * Forwards an order JSON body received by the HTTP server to a message queue, tagged with this
 * hotel's code. Failed configuration checks return status strings, while connection or parsing
 * errors propagate to the caller.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using RabbitMQ.Client;

namespace PrileLia
{
    public static class MeituanTools
    {
        public const string QueueName = "ENUANSHI_MEITUAN";

        public static string SendOrder(string data)
        {
            var hotelCode = Validate.GetHotelCode();
            if (string.IsNullOrWhiteSpace(hotelCode))
            {
                return "酒店基础信息不对";
            }

            if (!Validate.GetOtaEnable())
            {
                return "您没有开通 OTA 对接服务";
            }
            
            var mq = MqListener.GetInstance();
            if (!mq.MqEnable)
            {
                return "后台配置异常，请联系软件开发商";
            }
            
            using (var connection = mq.ConnectionFactory.CreateConnection())
            {
                using (var channel = connection.CreateModel())
                {
                    // Non-durable, non-exclusive and not auto-deleted; the broker rejects the call
                    // if the same queue was declared elsewhere with different arguments.
                    channel.QueueDeclare(QueueName, false, false, false, null);
                    // The body is parsed and embedded as a JSON value, not a string, so invalid
                    // JSON throws here; {"id":1} becomes
                    // {"data":{"id":1},"hotelCode":code,"ticket":""}.
                    var jsonData = JsonConvert.SerializeObject(new Dictionary<string, object>
                    {
                        ["data"] = JsonConvert.DeserializeObject(data),
                        ["hotelCode"] = hotelCode,
                        ["ticket"] = ""
                    });
                    var sendBytes = Encoding.UTF8.GetBytes(jsonData);
                    channel.BasicPublish("", QueueName, null, sendBytes);
                }
            }
            
            return "订单数据发送成功";
        }
    }
}
