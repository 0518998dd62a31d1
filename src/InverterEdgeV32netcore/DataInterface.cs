/*
 * Publishes data records to an MQTT broker. DataToMQTT reads the broker's host and port once from
 * the protocol settings table in MySQL. DataTomodule.WriteToInterface then wraps each message as a
 * JSON object with a timestamp, device, inverter, table name and data. It connects, publishes and
 * disconnects again for every message, so no connection is kept between calls.
 */
using MQTTnet;
using Newtonsoft.Json;
using System;
using System.Data;

namespace InverterEdgeV32netcore
{
    /// <summary>
    /// 接口协议分发：协议设置表、协议变量表和MQTT发送
    /// </summary>
    static class DataInterface
    {
        public static string SQLprotocolSet = "protocoloptions";
        public static string SQLprotocolVariable = "protocolpost";

        /// <summary>
        /// MQTT服务器，来自协议设置表第二行（MQTT）的地址列，格式 host:port
        /// </summary>
        public class DataToMQTT
        {
            public string Host;
            public int Port = 1883;

            public DataToMQTT()
            {
                DataTable protocolOptions = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, SQLprotocolSet);
                // Row 1, column 4 of the settings table must exist; an empty or shorter table
                // makes this indexer throw out of the constructor.
                string address = protocolOptions.Rows[1][4].ToString();
                address = address.Substring(address.IndexOf("://") < 0 ? 0 : address.IndexOf("://") + 3);
                Host = address.Split(':')[0];
                if (address.Contains(":"))
                {
                    // The trailing slash is trimmed so "1884/" parses as 1884; without a colon the
                    // port stays at the default 1883.
                    Port = Convert.ToInt32(address.Split(':')[1].TrimEnd('/'));
                }
            }
        }

        public class DataTomodule
        {
            public void WriteToInterface(DataToMQTT module, EventPublish.DataToProtocol msg)
            {
                using (var client = new MqttClientFactory().CreateMqttClient())
                {
                    // Wait() blocks until connected, and a failed connect surfaces here as an
                    // exception to the caller, as the later Wait() calls do.
                    client.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer(module.Host, module.Port).Build()).Wait();
                    string payload = JsonConvert.SerializeObject(new
                    {
                        timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                        device = msg.DeviceName,
                        inverter = msg.InverterName,
                        table = msg.SQLTabelname,
                        data = msg.Datatopost
                    });
                    // When the message has no MQTT topic, the table name serves as the topic.
                    client.PublishAsync(new MqttApplicationMessageBuilder().WithTopic(msg.MQTTtopic ?? msg.SQLTabelname).WithPayload(payload).Build()).Wait();
                    client.DisconnectAsync().Wait();
                }
            }
        }
    }
}
