using System.Data;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using InverterEdgeNetCore;
using InverterEdgeV32netcore;
using UssDrive;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>The USS path behind the gate: USSMain against stubs/UssDrive's G120 (g120.txt), and PNUSS's telegram rules.</summary>
    public class UssTests : IClassFixture<UssTests.Run>
    {
        const string Dev = "USSTDEV";
        readonly Run run;

        public UssTests(Run run) => this.run = run;

        /// <summary>One USSMain over one drive for the class, as ThreadMain hands it the "ip:port" rows, and a drive in percent units for
        /// the readers that tests start; all reader threads are parked at the end.</summary>
        public class Run : IDisposable
        {
            public readonly UssDriveStandIn Drive, Percent;

            public Run()
            {
                TestDb.Reset("inverterconfig", "assetrecord", "inverterparameter", "inforecord", "faultrecord", "realdata", "eventrecord", "parametersetting");
                InverterEdgeV32.Program.CreatNewAllTableOneYear(); // the month tables an earlier start left
                string g120 = Path.Combine(TestDb.Root, "stubs", "UssDrive", "g120.txt"), percent = Path.GetTempFileName();
                Drive = UssDriveStandIn.Start(0, g120);
                // the same G120 in percent units (p505 = 2): max speed p1084 50 % of the reference speed p2000
                File.WriteAllText(percent, File.ReadAllText(g120).Replace("505 0 1", "505 0 2").Replace("1084 0 1500.0", "1084 0 50.0") + "\n2000 0 3000.0\n");
                Percent = UssDriveStandIn.Start(0, percent);
                File.Delete(percent);
                TestDb.Exec("INSERT INTO inverterconfig (device,type,address,cu,drive1,drive2) VALUES (@p0,'G120',@p1,'CU1','','G120A')", Dev, "127.0.0.1:" + Drive.Port);
                USS.USSMain(MySQL.ReadDataFromSQL(TestDb.Name, "inverterconfig"));
                // the reader's first pass is stored before a test takes the database away
                foreach (var table in new[] { "eventrecord", "realdata" })
                    TestDb.WaitFor($"SELECT id FROM `{table}{TestDb.Month}` WHERE `设备名称`=@p0", 30, Dev);
            }

            public void Dispose()
            {
                // the reader threads loop forever without pause; they wait on this event at the top of each pass
                foreach (var t in new[] { typeof(USS), typeof(USSthread) })
                    ((ManualResetEvent)t.GetField("enventUSS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Reset();
                Thread.Sleep(1000);
                Drive.Stop();
                Percent.Stop();
            }
        }

        static DataRow Row(string sql, params object[] values)
        {
            var dt = TestDb.WaitFor(sql, 30, values.Length > 0 ? values : new object[] { Dev });
            Assert.True(dt.Rows.Count > 0, "no row: " + sql);
            return dt.Rows[0];
        }

        [Fact]
        public void UssMainRecordsFaultsAssetParametersRealtimeAndState()
        {
            var real = Row($"SELECT * FROM `realdata{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='G120A'");
            Assert.Equal("14", real["c5"]);
            Assert.Equal("1151", real["c8"]);
            Assert.Equal("3.20", real["c13"]);
            Assert.Equal("42.00", real["c23"]);
            Assert.Equal("0.63", real["c24"]); // r68 / r207
            Assert.Equal("0.43", real["c25"]); // r68 / p305
            Assert.Equal("690.30", real["c28"]);
            Assert.StartsWith("Oper. - MotID", Row($"SELECT * FROM `eventrecord{TestDb.Month}` WHERE `设备名称`=@p0")["c6"].ToString());

            var asset = Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='G120A'");
            Assert.Equal("127.0.0.1", asset["IP地址"]);
            Assert.Equal("G120", asset["矢量类型"]);
            Assert.Equal("CU240E-2_PN", asset["型号"]);
            Assert.Equal("PM240 (SINAMICS G120/S120)", asset["功率单元类型"]);
            Assert.Equal("异步电机", asset["电机类型"]);

            var par = Row("SELECT * FROM inverterparameter WHERE `设备名称`=@p0");
            Assert.Equal("358", par["c4"]);
            Assert.Equal("4710500", par["c6"]);
            Assert.Equal("0", par["c7"]);      // p251 is not read on a G120
            Assert.Equal("5.50", par["c18"]);  // p1530 as read: p1300 = 20 is vector control
            Assert.Equal("500", par["c24"]);
            Assert.Equal("1.00", par["c27"]);

            // the reader's first pass runs FaultRecord again (fault value from unset to "0"): the stored last fault is found, nothing is added
            var info = TestDb.Query("SELECT * FROM inforecord WHERE `设备名称`=@p0", Dev);
            Assert.Single(info.Rows);
            Assert.Equal(new object[] { "7801", "3600000", "40", "7012", "5000000", "45", "2", "1" }, Enumerable.Range(4, 8).Select(c => info.Rows[0]["c" + c]));
            var faults = TestDb.Query("SELECT * FROM faultrecord WHERE `设备名称`=@p0 ORDER BY id", Dev);
            Assert.Equal(new[] { "7801:0:1.00", "30005:181:5.00" }, faults.Rows.Cast<DataRow>().Select(r => r["c5"] + ":" + r["c6"] + ":" + r["c11"]));
            // came on CU day 40 at 3,600,000 ms; the CU clock r969 is day 46 at 25,600,000 ms: 6 d 6 h 6 min 40 s ago
            Assert.InRange((DateTime.Now - DateTime.Parse(faults.Rows[0]["c7"].ToString())).TotalMinutes, 6 * 1440 + 366, 6 * 1440 + 370);
        }

        static USSClientStruct Client(UssDriveStandIn drive, string device, string inverter) => new USSClientStruct
        {
            HostIP = "127.0.0.1", HostPort = drive.Port.ToString(), InverterType = "G120", DeviceName = device, InverterName = inverter, CUName = "CU1",
            USSpro = new PNUSS("G120", "127.0.0.1", drive.Port.ToString()),
        };

        [Fact]
        public void PercentDriveIsScaledByItsOwnReferences()
        {
            var percent = Client(run.Percent, "USSTP", "G120P");
            typeof(USS).GetMethod("FixParameters", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new[] { percent } });
            Assert.Equal("1500.00", Row("SELECT * FROM inverterparameter WHERE `设备名称`=@p0", "USSTP")["c16"]); // p1084 50 % of p2000

            // one reader thread for both drives, the SI one last
            USS.USSThread(new[] { new List<USSClientStruct> { percent, Client(run.Drive, "USSTP", "G120N") } });
            string real = $"SELECT * FROM `realdata{TestDb.Month}` WHERE `设备名称`='USSTP' AND `变频器名称`=@p0";
            Assert.Equal("12.80", Row(real, "G120P")["c13"]); // r68 3.2 % of p2001 400
            Assert.Equal("3.20", Row(real, "G120N")["c13"]);
        }

        [Fact]
        public void SecondVersionStoresTheScaledFixedParametersOfANewDrive()
        {
            USSthread.LogPath = TestDb.LogDir;
            USSthread.USSThread(new[] { new List<USSClientStruct> { Client(run.Percent, "USSTV", "G120V") } });
            var par = Row("SELECT * FROM inverterparameter WHERE `设备名称`=@p0", "USSTV");
            Assert.Equal("1500.00", par["c16"]);
            Assert.Equal("500", par["c24"]);
        }

        [Fact]
        public void FaultTimesOfOldFaultsAreRight()
        {
            // CU clock as r3102: day 15000 at 1 h; the fault came 100 days before and went a day later
            var t = USS.FaultTimeUSS("S120", "14900", "14901", "3600000", "3600000", new[] { "3600000", "15000" });
            Assert.InRange((DateTime.Now - DateTime.Parse(t[0])).TotalDays, 99.99, 100.01);
            Assert.Equal("1440.00", t[2]);
        }

        [Fact]
        public void ReaderGoesOnThroughADatabaseOutage()
        {
            int log = TestDb.Log().Length;
            string db = InverterEdgeV32.Program.SQLname;
            InverterEdgeV32.Program.SQLname = TestDb.Name + "_gone"; // every query fails, the flag check reads no row
            bool logged = false;
            try
            {
                for (var end = DateTime.Now.AddSeconds(60); !(logged = TestDb.Log().Substring(log).Contains("检查配置变化出错")) && DateTime.Now < end; Thread.Sleep(200)) { }
            }
            finally
            {
                InverterEdgeV32.Program.SQLname = db;
            }
            Assert.True(logged);
            var last = TestDb.Query($"SELECT MAX(id) FROM `realdata{TestDb.Month}`").Rows[0][0];
            Row($"SELECT id FROM `realdata{TestDb.Month}` WHERE `设备名称`=@p0 AND id>@p1", Dev, last);
        }

        [Fact]
        public void ParameterSettingRowsAreReadAndWritten()
        {
            int Ask(string number, string value, string read, string write)
            {
                TestDb.Exec("INSERT INTO parametersetting (`设备名称`,`变频器名称`,`参数号`,`索引`,`参数值`,`读取`,`写入`) VALUES (@p0,'G120A',@p1,'0',@p2,@p3,@p4)", Dev, number, value, read, write);
                return Convert.ToInt32(TestDb.Query("SELECT MAX(id) FROM parametersetting").Rows[0][0]);
            }
            int write = Ask("1120", "12.5", "0", "1");
            int missing = Ask("9999", "x", "1", "0");
            int read = Ask("1082", "", "1", "0");

            Assert.Equal("1500.00", Row("SELECT `参数值` FROM parametersetting WHERE id=@p0 AND `读取`='0'", read)[0]);
            Row("SELECT 1 FROM parametersetting WHERE id=@p0 AND `写入`='0'", write);
            var drive = new PNUSS("G120", "127.0.0.1", run.Drive.Port.ToString());
            Assert.Equal("12.50", drive.ReadParameters(new[] { "1120" }, new[] { "0" })[0]);
            drive.DisconnectDevice();
            // the drive answers "parameter number wrong": the request stays and is tried again
            var failed = TestDb.Query("SELECT `参数值`, `读取` FROM parametersetting WHERE id=@p0", missing).Rows[0];
            Assert.Equal("x", failed[0]);
            Assert.Equal("1", failed[1]);
        }

        // A gateway on a free port that answers each telegram with reply(telegram), or not at all when it gives null.
        static PNUSS Gateway(Func<byte[], byte[]> reply)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            new Thread(() =>
            {
                using var client = listener.AcceptTcpClient();
                listener.Stop();
                var stream = client.GetStream();
                var t = new byte[16];
                try
                {
                    for (int n = 0, got; (got = stream.Read(t, n, 16 - n)) > 0;)
                    {
                        if ((n += got) < 16) continue;
                        n = 0;
                        var r = reply(t);
                        if (r != null) stream.Write(r);
                    }
                }
                catch (IOException) { }
            }) { IsBackground = true }.Start();
            return new PNUSS("G120", "127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        }

        static byte[] Reply(byte[] t, int answer, uint value, bool goodBcc = true)
        {
            var r = (byte[])t.Clone();
            r[3] = (byte)(answer << 4 | t[3] & 0x07);
            r[7] = (byte)(value >> 24); r[8] = (byte)(value >> 16); r[9] = (byte)(value >> 8); r[10] = (byte)value;
            r[15] = goodBcc ? (byte)0 : (byte)0xFF;
            for (int i = 0; i < 15; i++) r[15] ^= r[i];
            return r;
        }

        [Fact]
        public void TelegramsWithWrongBccErrorOrNoReplyGiveFailedResults()
        {
            // p1 answers 123 with a right BCC, p2 the same with a wrong one, p3 "cannot be executed" (response id 7, error 0)
            var drive = Gateway(t => t[4] == 3 ? Reply(t, 7, 0) : Reply(t, 1, 123, t[4] == 1));
            var values = drive.ReadParameters(new[] { "1", "2", "3", "1" }, new[] { "0", "0", "0", "0" });
            Assert.Equal("123", values[0]);
            Assert.StartsWith("F", values[1]);
            Assert.StartsWith("F", values[2]);
            Assert.Equal("123", values[3]);
            // p2001..p2003 (float, page 2000) are written as PNU 1..3
            Assert.Equal("1", drive.WriteParameters("2001", "0", "5.5"));
            Assert.StartsWith("F", drive.WriteParameters("2002", "0", "5.5"));
            Assert.StartsWith("F", drive.WriteParameters("2003", "0", "5.5"));

            var silent = Gateway(t => null);
            var clock = Stopwatch.StartNew();
            Assert.StartsWith("F", silent.ReadParameters(new[] { "1" }, new[] { "0" })[0]);
            Assert.NotEqual("1", silent.WriteParameters("2001", "0", "5.5"));
            Assert.InRange(clock.Elapsed.TotalSeconds, 0, 5);
            drive.DisconnectDevice();
            silent.DisconnectDevice();
        }
    }
}
