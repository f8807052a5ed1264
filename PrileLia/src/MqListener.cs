/*
 * Holds one process-wide message-queue connection factory. Its broker settings are fetched as
 * encrypted JSON over HTTP and decrypted with EncryptUtil when the type is first initialized.
 * Start runs a thread that opens one connection and channel, subscribes the enabled consumers, and
 * then sleeps forever. Police messages arrive AES-encrypted on a per-hotel queue, and room-state
 * messages arrive as plain text through a topic binding. If the hotel code is invalid or the fetch
 * fails, MqEnable stays false and nothing subscribes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows;
using PrileLia.police;
using Newtonsoft.Json;
using RabbitMQ.Client;
using RabbitMQ.Client.Events;

namespace PrileLia
{
    public class MqListener
    {
        private readonly string _hostName;
        private readonly string _password;
        private readonly int _port;
        private readonly string _userName;
        private readonly string _virtualHost;
        /// <summary>
        /// Created during type initialization, so the blocking network fetch, and any error dialog,
        /// happen before the first use of MqListener.
        /// </summary>
        private static readonly MqListener mqListener = new MqListener();

        private MqListener()
        {
            MqEnable = false;
            HotelCode = Validate.GetHotelCode();
            if (string.IsNullOrWhiteSpace(HotelCode))
            {
                return;
            }

            try
            {
                // The timestamp makes each request URL distinct so HTTP caches cannot answer it;
                // .Result blocks until the download completes.
                var json =
                    new HttpClient()
                        .GetStringAsync($"http://file.vendor.example/cloudpms_driver/enuanshi_mq.json?now={DateTime.UtcNow}")
                        .Result;
                var mqJson = EncryptUtil.AesDecrypt(json);
                // The decrypted text must be a flat JSON object holding all five keys; a missing
                // key throws KeyNotFoundException and is handled below like a download failure.
                var config = JsonConvert.DeserializeObject<Dictionary<string, string>>(mqJson);
                _password = config["password"];
                _port = Convert.ToInt32(config["port"]);
                _hostName = config["hostName"];
                _userName = config["userName"];
                _virtualHost = config["virtualHost"];
            }
            catch (Exception e)
            {
                Trace.WriteLine(e.Message);
                MessageBox.Show("模块出现异常情况, 请联系软件开发商");
                return;
            }

            if (ConnectionFactory != null)
            {
                return;
            }

            ConnectionFactory = new ConnectionFactory
            {
                HostName = _hostName,
                Port = _port,
                Protocol = Protocols.AMQP_0_9_1,
                Password = _password,
                UserName = _userName,
                VirtualHost = _virtualHost,
                AutomaticRecoveryEnabled = true
            };
            MqEnable = true;
        }

        public bool MqEnable { get; }

        private string HotelCode { get; }

        public ConnectionFactory ConnectionFactory { get; }

        public static MqListener GetInstance()
        {
            return mqListener;
        }

        public void Start()
        {
            try
            {
                // A new Thread is a foreground thread by default, so this listener keeps the
                // process alive until the process is killed or exits.
                var thread = new Thread(StartListen);
                thread.Start();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("对接公安模块出现异常情况, 请联系软件开发商");
            }
        }

        private void StartListen()
        {
            if (!MqEnable)
            {
                return;
            }

            try
            {
                using (var connection = ConnectionFactory.CreateConnection())
                {
                    using (var channel = connection.CreateModel())
                    {
                        PoliceConsumer(channel);
                        ThirdProductConsumer(channel);
                        // Consumers are called on the connection's own threads; sleeping here
                        // keeps the using blocks from closing the channel and connection.
                        Thread.Sleep(Timeout.Infinite);
                    }
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                MessageBox.Show("对接公安模块出现异常情况, 请联系软件开发商");
            }
        }

        private void PoliceConsumer(IModel channel)
        {
            // Enable flags are read once when the thread starts, so toggling an integration in the
            // tray menu takes effect only after a restart.
            if (!Validate.GetPoliceEnable())
            {
                return;
            }

            // Each hotel has its own named queue. With autoAck true below, a message is removed on
            // delivery even if handling it throws.
            var queueName = $"ENUANSHI_{HotelCode}";
            channel.QueueDeclare(queueName, false, false, false, null);
            var consumer = new EventingBasicConsumer(channel);
            consumer.Received += (model, ea) =>
            {
                var body = ea.Body;
                var data = Encoding.UTF8.GetString(body);
                Trace.WriteLine(data);
                var decryptedData = EncryptUtil.AesDecrypt(data);
                Trace.WriteLine(decryptedData);

                var service = new PoliceConnectService();
                service.OnTextFrame(decryptedData);
            };
            channel.BasicConsume(queueName, true, consumer);
        }

        private void ThirdProductConsumer(IModel channel)
        {
            if (!Validate.GetKeKongEnable())
            {
                return;
            }

            var consumer = new EventingBasicConsumer(channel);
            // A server-named, exclusive, auto-delete queue bound to amq.topic with routing key
            // ROOMSTATE_ plus the hotel code, so only this hotel's room-state events arrive while
            // the connection lives.
            var queueName = channel.QueueDeclare().QueueName;
            channel.QueueBind(queueName,
                "amq.topic",
                "ROOMSTATE_" + HotelCode);
            consumer.Received += (model, ea) =>
            {
                var body = ea.Body;
                var data = Encoding.UTF8.GetString(body);
                Trace.WriteLine(data);

                var thirdProduct = new ThirdProductService();
                thirdProduct.OnTextFrame(data);
            };
            channel.BasicConsume(queueName, true, consumer);
        }
    }
}
