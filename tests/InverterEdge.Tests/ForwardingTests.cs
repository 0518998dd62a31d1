using System.Collections;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using InverterEdgeV32netcore;
using MQTTnet;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>
    /// Jobs 13 and 14: a realdata row published through EventPublish.DataToProtocols, as the S7
    /// reader publishes it, stored and forwarded by the active row of protocoloptions.
    /// </summary>
    public class ForwardingTests : IDisposable
    {
        /// <summary>Leaves no active protocol row behind, so readings of later tests are only stored.</summary>
        public void Dispose()
        {
            Idle();
            TestDb.Reset("protocoloptions", "protocolpost");
            EventPublish.offlinedata.Clear();
        }

        static string Table => "realdata" + TestDb.Month;

        /// <summary>
        /// {0} becomes the device name; only the active MOMO rows appear, r0063 and r0027 with the
        /// reading's 1500 and 3.5, while torque r0080 (20) and the KPI row are left out.
        /// </summary>
        const string Expected = "&plc={\"data\":[{\"eqpId\":\"EQP7\",\"{0}_INV1r0063\":\"1500\",\"{0}_INV1r0027\":\"3.5\"}]}";

        sealed class Server : IDisposable
        {
            readonly HttpListener listener = new HttpListener();
            public readonly BlockingCollection<string> Bodies = new BlockingCollection<string>();

            /// <summary>
            /// A delay holds each response open after its body is taken, keeping the poster busy;
            /// the drain case uses it to keep the queue drain running.
            /// </summary>
            public Server(string url, int delay = 0)
            {
                listener.Prefixes.Add(url);
                listener.Start();
                Task.Run(async () =>
                {
                    try
                    {
                        while (true)
                        {
                            var c = await listener.GetContextAsync();
                            Bodies.Add(new StreamReader(c.Request.InputStream).ReadToEnd());
                            await Task.Delay(delay);
                            c.Response.Close();
                        }
                    }
                    catch (Exception) { }
                });
            }

            /// <summary>
            /// Waits up to the given seconds for the next body and gives null on timeout, so a
            /// missing post fails instead of hanging.
            /// </summary>
            public string Next(int seconds = 20) => Bodies.TryTake(out var b, seconds * 1000) ? b : null;
            public void Dispose() => listener.Close();
        }

        static void Idle()
        {
            // Polls until MQTTstart and OfflineExist are both false, giving up after 60 seconds.
            var end = DateTime.Now.AddSeconds(60);
            while ((EventPublish.MQTTstart || EventPublish.OfflineExist) && DateTime.Now < end) Thread.Sleep(20);
        }

        static string Setup(string http, string mqtt, string cycle)
        {
            Idle();
            TestDb.Reset("realdata", "protocoloptions", "protocolpost");
            MySQL.CreatNewTable(TestDb.Name, Table, "realdata");
            EventPublish.offlinedata.Clear();
            EventPublish.Online = false;
            // Port 0 picks a free port; the listener is stopped at once so the HttpListener can
            // take it, or nothing answers in the unanswered case.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            string url = $"http://127.0.0.1:{((IPEndPoint)l.LocalEndpoint).Port}/post/";
            l.Stop();
            // @p3 is the post url and EQP7 the eqpId the body carries; both rows share the cycle.
            TestDb.Exec("INSERT INTO protocoloptions (protocol,isactive,cycle,parameter1,parameter2) VALUES ('HTTP',@p0,@p2,@p3,'EQP7'),('MQTT',@p1,@p2,'127.0.0.1:1883',NULL)", http, mqtt, cycle, url);
            TestDb.Exec("INSERT INTO protocolpost (recordname,variablename,devicetype,isactive) VALUES ('kpi','k1','KPI','1'),('speed','r0063','MOMO','1'),('torque','r0080','MOMO','0'),('current','r0027','MOMO','1')");
            return url;
        }

        static void Publish(string device)
        {
            var row = new ArrayList { device, "INV1", DateTime.Now.ToString("yyyy/MM/dd"), DateTime.Now.ToString("HH:mm:ss"), "1500", "20", "3.5" };
            EventPublish.DataToProtocols(new EventPublish.DataToProtocolStruct { SQLname = TestDb.Name, SQLTableName = Table, DatatoMySQL = row, DeviceName = device, InverterName = "INV1" });
            // Clearing the list at once means the values checked later can only come from what
            // DataToProtocols took before it returned.
            row.Clear();
        }

        /// <summary>
        /// c5 holds the first value, 1500, so this shows the reading was stored whichever protocol
        /// is active.
        /// </summary>
        static void AssertStored(string device) =>
            Assert.Equal("1500", TestDb.Query($"SELECT c5 FROM `{Table}` WHERE `设备名称`=@p0", device).Rows[0][0]);

        [Fact]
        public void HttpRowPostsEnabledMomoVariablesAsForm()
        {
            using var server = new Server(Setup("1", "0", "0s"));
            Publish("FwdHttp");
            string body = server.Next();
            Assert.Matches(@"^timestamp=\d{4}-\d\d-\d\d \d\d:\d\d:\d\d&", body);
            Assert.EndsWith(Expected.Replace("{0}", "FwdHttp"), body);
            AssertStored("FwdHttp");
        }

        [Fact]
        public void MqttRowPublishesReadingToBroker()
        {
            using var server = new Server(Setup("0", "1", "0s"));
            var factory = new MqttClientFactory();
            using var sub = factory.CreateMqttClient();
            var got = new TaskCompletionSource<string>();
            sub.ApplicationMessageReceivedAsync += e =>
            {
                string p = e.ApplicationMessage.ConvertPayloadToString();
                if (p.Contains("FwdMqtt")) got.TrySetResult(p);
                return Task.CompletedTask;
            };
            sub.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build()).Wait();
            // The topic is the realdata table name; subscribing before publishing keeps the
            // message from being missed.
            sub.SubscribeAsync(factory.CreateSubscribeOptionsBuilder().WithTopicFilter(Table).Build()).Wait();
            Publish("FwdMqtt");
            Assert.True(got.Task.Wait(20000));
            Assert.Contains("\"1500\"", got.Task.Result);
            Idle();
            Assert.Empty(server.Bodies);
            AssertStored("FwdMqtt");
        }

        [Fact]
        public void NoActiveRowSendsNothingAndCycleHoldsNextReadings()
        {
            using var server = new Server(Setup("0", "0", "1s"));
            var sw = Stopwatch.StartNew();
            Publish("FwdNone");
            Idle();
            // With no active row, the 1s cycle still keeps the publisher busy for at least a
            // second.
            Assert.InRange(sw.ElapsedMilliseconds, 1000, 10000);
            Assert.Empty(server.Bodies);
            AssertStored("FwdNone");

            TestDb.Exec("UPDATE protocoloptions SET isactive='1' WHERE protocol='HTTP'");
            sw.Restart();
            Publish("FwdFirst");
            // FwdFirst is sent; FwdHeld, published inside the same 1s cycle, is only stored.
            Assert.EndsWith(Expected.Replace("{0}", "FwdFirst"), server.Next());
            Publish("FwdHeld");
            Idle();
            Assert.InRange(sw.ElapsedMilliseconds, 1000, 10000);
            Assert.Empty(server.Bodies);
            AssertStored("FwdHeld");
        }

        [Fact]
        public void UnansweredPostIsQueuedAndResentWhenServerAnswers()
        {
            string url = Setup("1", "0", "0s");
            Publish("FwdLost");
            Idle();
            Assert.False(EventPublish.Online);
            // The queued entry's plc value lacks the &plc= prefix the body has, so it is added
            // back before comparing.
            Assert.EndsWith(Expected.Replace("{0}", "FwdLost"), ((Dictionary<string, string>)Assert.Single(EventPublish.offlinedata))["plc"].Insert(0, "&plc="));

            using var server = new Server(url);
            Publish("FwdBack");
            // The resent and the new reading may come in either order, so both are taken and
            // checked as a set.
            var bodies = new[] { server.Next(), server.Next() };
            Assert.Contains(bodies, b => b != null && b.EndsWith(Expected.Replace("{0}", "FwdLost")));
            Assert.Contains(bodies, b => b != null && b.EndsWith(Expected.Replace("{0}", "FwdBack")));
            Idle();
            Assert.Empty(EventPublish.offlinedata);
        }

        [Fact]
        public void ReadingDuringDrainPostsEachQueuedItemOnce()
        {
            string url = Setup("1", "0", "0s");
            for (int q = 0; q < 4; q++)
                EventPublish.offlinedata.Add(new Dictionary<string, string> { { "timestamp", "t" }, { "plc", "Q" + q } });
            using var server = new Server(url, 300);
            Publish("FwdA");
            while (EventPublish.MQTTstart) Thread.Sleep(10);
            // The first send is done, but 300 ms responses keep the drain of four items running,
            // so FwdB arrives mid-drain.
            Assert.True(EventPublish.OfflineExist);
            Publish("FwdB");
            Idle();
            // Each queued item must appear exactly once among all bodies, so FwdB may not cause a
            // resend.
            for (int q = 0; q < 4; q++)
                Assert.Single(server.Bodies, b => b.EndsWith("&plc=Q" + q));
            Assert.Empty(EventPublish.offlinedata);
        }

        [Fact]
        public void SlmRowPostsEnabledSlmVariables()
        {
            using var server = new Server(Setup("1", "0", "0s"));
            string table = "realdata_slm" + TestDb.Month;
            MySQL.CreatNewTable(TestDb.Name, table, "realdata_slm");
            TestDb.Exec("INSERT INTO protocolpost (recordname,variablename,devicetype,isactive) VALUES ('status','r0002','SLM','1'),('dc','r0070','SLM','0')");
            var row = new ArrayList { "FwdSlm", "INV1", DateTime.Now.ToString("yyyy/MM/dd"), DateTime.Now.ToString("HH:mm:ss"), "0", "600" };
            EventPublish.DataToProtocols(new EventPublish.DataToProtocolStruct { SQLname = TestDb.Name, SQLTableName = table, DatatoMySQL = row, DeviceName = "FwdSlm", InverterName = "INV1" });
            // Only the active SLM row r0002 is posted, with the row's first value 0; r0070 and its
            // 600 are left out.
            Assert.EndsWith("&plc={\"data\":[{\"eqpId\":\"EQP7\",\"FwdSlm_INV1r0002\":\"0\"}]}", server.Next());
        }
    }
}
