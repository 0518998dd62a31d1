/*
 * Runs the Simotion OPC UA collection path from start to finish. Each test writes a node file for
 * a host into the directory named by OPCUA_SERVER_DIR and inserts an inverterconfig row. It then
 * starts SimotionOPCUA.Prgram.OPCUAThreadMain and polls for rows in the asset, parameter, fault,
 * realtime, event and trace tables. Nodes builds the node map for a SINAMICS_Integrated1 device
 * holding a CU and Axis1, and Faults fills fault buffers with zeros. Serve writes the map, Start
 * registers and launches one device, and Row waits for a query to return a row. The started
 * readers share static state (DataToThread, enventOPC) that later calls in the same test inspect
 * and drive.
 */
using System.Data;
using System.Reflection;
using InverterEdgeNetCore;
using InverterEdgeV32netcore;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>The Simotion path behind the gate: OPCUAThreadMain against stubs/OpcUa.cs data files.</summary>
    public class OpcUaTests : IDisposable
    {
        /// <summary>Parks the realtime readers OPCUAThreadMain started, so they do not run on into later tests.</summary>
        public void Dispose() => ((ManualResetEvent)typeof(SimotionOPCUA.Prgram).GetField("enventOPC", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Reset();

        const string Dev = "OPCTDEV";
        const string P = "ns=2;s=drv/SINAMICS_Integrated1/";
        static readonly string Dir = Path.Combine(Path.GetTempPath(), "opct");

        // CU object 1, then the objects of types[] numbered 2, 3, ...
        static Dictionary<string, string> Nodes(params string[] types)
        {
            var n = new Dictionary<string, string>();
            // The 101 entries number slot i as i+1, and slots past types.Length are zero, so
            // Nodes("10", "11") gives objects 1, 2 and 3 and no more.
            for (int i = 0; i < 24; i++)
            {
                n[$"{P}CU.Params.107[{i}]"] = i == 0 ? "1" : i <= types.Length ? types[i - 1] : "0";
                n[$"{P}CU.Params.101[{i}]"] = i <= types.Length ? (i + 1).ToString() : "0";
            }
            for (int i = 0; i < 21; i++)
            {
                // The first four of the twenty 7758 slots hold the character codes of "ST12" and
                // the rest are zero. 7843 runs to 21 slots.
                if (i < 20) n[$"{P}CU.Params.7758[{i}]"] = i < 4 ? ((int)"ST12"[i]).ToString() : "0";
                n[$"{P}CU.Params.7843[{i}]"] = "0";
            }
            // These CU values are what the firmware version and date assertions on the CU asset
            // row rest on. 4705 starts at 2, and the test later writes 4 to it before it waits for
            // trace rows.
            foreach (var (k, v) in new[] { ("2114[1]", "120"), ("2", "0"), ("2131", "0"), ("2132", "0"), ("9976", "0"), ("18", "0"), ("964[2]", "52"),
                ("964[3]", "2021"), ("964[4]", "1506"), ("964[6]", "1000"), ("4705", "2"), ("3102[0]", "0"), ("3102[1]", "100"), ("4740[0]", "123") })
                n[$"{P}CU.Params.{k}"] = v;
            string A = P + "Axis1.Params.";
            // The test expects Axis1 values 304, 305, 307, 310 and 311 to appear joined as
            // 400V/10.5A/5.5KW/50Hz/1460rpm in 电机数据2.
            foreach (var (k, v) in new[] { ("300", "1"), ("301", "0"), ("304", "400"), ("305", "10.5"), ("307", "5.5"), ("310", "50"), ("311", "1460"), ("400", "0"),
                ("2", "0"), ("2131", "7900"), ("2132", "0") })
                n[A + k] = v;
            // Every listed parameter is 1 except 1800 (4) and 210 (600), which the
            // inverterparameter check finds in c25 and c26.
            foreach (var k in new[] { "296", "297", "251", "252", "650", "651", "39", "207", "67", "333", "1084", "1087", "1530", "1531", "1538", "1539", "2002", "2003", "115", "1800", "210" })
                n[A + k] = k == "1800" ? "4" : k == "210" ? "600" : "1";
            // Indexed realtime entries default to 0. 2131[0] carries 7900, which the realdata
            // row's c6 is expected to show.
            foreach (var k in new[] { "2[0]", "2131[0]", "2132[0]", "898[0]", "899[0]", "70[0]", "62[0]", "63[0]", "68[0]", "79[0]", "80[0]", "37[3]", "35[0]", "37[1]", "32[0]", "76[0]", "78[0]", "251[0]", "37[0]", "207[0]", "305[0]", "1801[0]", "39[1]", "39[2]" })
                n[A + k] = k == "2131[0]" ? "7900" : k == "898[0]" ? "1151" : k == "68[0]" ? "6" : k == "207[0]" ? "12" : k == "305[0]" ? "10" : "0";
            // All fault slots are zeroed first, so the two cases set next are the only nonzero
            // faults.
            Faults(n, "Axis1");
            // fault 7900 came on day 99 at 1000 ms and went at 91000 ms; case 8 holds fault 30005 of day 98, 500..1500 ms
            foreach (var (k, v) in new[] { ("945[0]", "7900"), ("949[0]", "12"), ("948[0]", "1000"), ("2109[0]", "91000"), ("2130[0]", "99"), ("2136[0]", "99"),
                ("945[8]", "30005"), ("948[8]", "500"), ("2109[8]", "1500"), ("2130[8]", "98"), ("2136[8]", "98") })
                n[A + k] = v;
            return n;
        }

        static void Faults(Dictionary<string, string> n, string obj)
        {
            // Sixteen fault-buffer parameters, each with 64 indexed slots set to "0".
            foreach (var p in new[] { 945, 949, 948, 2109, 3120, 3122, 2130, 2136, 2122, 2124, 2123, 2125, 3121, 3123, 2145, 2146 })
                for (int i = 0; i < 64; i++) n[$"{P}{obj}.Params.{p}[{i}]"] = "0";
        }

        static void Serve(string host, Dictionary<string, string> nodes)
        {
            Directory.CreateDirectory(Dir);
            // Set on every call so the server finds files in this directory. A null map writes no
            // file for the host, which the no-file test depends on.
            Environment.SetEnvironmentVariable("OPCUA_SERVER_DIR", Dir);
            if (nodes != null) File.WriteAllLines(Path.Combine(Dir, host + ".txt"), nodes.Select(kv => kv.Key + " " + kv.Value));
        }

        static bool Start(string host, string dev = Dev, string lm = null, string trace = null)
        {
            // The address is the host plus ":diag", which the set-up test shows to be the form
            // that connects. lm goes into drive1 and trace into trace1, and both are NULL when
            // left out.
            TestDb.Exec("INSERT INTO inverterconfig (device,type,address,cu,drive1,drive2,trace1) VALUES (@p0,'Simotion',@p1,'CU',@p2,'Axis1',@p3)", dev, host + ":diag", lm, trace);
            var status = new CheckLisence.Licesences { LicesenceOK = true, PermanentLicesence = true };
            // The licence status is stored on Program as well as passed in, and it is marked
            // permanent so the collection path runs.
            InverterEdgeV32.Program.LicenseStatus = status;
            bool have = SimotionOPCUA.Prgram.OPCUAThreadMain(status);
            InverterEdgeV32.Program.CreatNewAllTableOneYear();
            return have;
        }

        static DataRow Row(string sql, int seconds = 30, string dev = Dev)
        {
            // Polls through TestDb.WaitFor for up to seconds, with dev bound to @p0. If nothing
            // arrives, the assertion fails with the SQL in its message.
            var dt = TestDb.WaitFor(sql, seconds, dev);
            Assert.True(dt.Rows.Count > 0, "no row: " + sql);
            return dt.Rows[0];
        }

        [Fact]
        public void OpcPathRecordsAssetParametersFaultsRealtimeAndTrace()
        {
            // Every table this path writes to is emptied, so each later WaitFor sees only this
            // run's rows.
            TestDb.Reset("inverterconfig", "assetrecord", "inverterparameter", "inforecord", "faultrecord", "realdata", "realdata_cu", "eventrecord", "inverterfaultrecord");
            InverterEdgeV32.Program.CreatNewAllTableOneYear(); // the month tables an earlier start left
            Serve("opct-sim", Nodes("11"));
            Start("opct-sim");

            var mm = Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='Axis1'");
            Assert.Equal("异步电机", mm["电机类型"]);
            Assert.Equal("400V/10.5A/5.5KW/50Hz/1460rpm", mm["电机数据2"]);
            Assert.Equal("S120MM", mm["矢量类型"]);
            var cu = Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='CU'");
            Assert.Equal("V5.2.10.00", cu["固件版本"]);
            Assert.Equal("2021-06-15", cu["固件日期"]);

            var par = Row("SELECT * FROM inverterparameter WHERE `设备名称`=@p0 AND `变频器名称`='Axis1'");
            Assert.Equal("4", par["c25"]);
            Assert.Equal("600", par["c26"]);

            // HAVING COUNT(*)>=2 returns a row only once both faults are stored, so this waits for
            // the second one.
            TestDb.WaitFor("SELECT * FROM faultrecord WHERE `设备名称`=@p0 HAVING COUNT(*)>=2", 30, Dev);
            var faults = TestDb.Query("SELECT * FROM faultrecord WHERE `设备名称`=@p0 ORDER BY id", Dev);
            // Fault 7900 from case 0 is stored before 30005 from case 8.
            Assert.Equal(new[] { "7900", "30005" }, faults.Rows.Cast<DataRow>().Select(r => r["c5"].ToString()));
            Assert.Equal("12", faults.Rows[0]["c6"]);
            // Fault 7900 came at 1000 ms and went at 91000 ms, which gives 90000 ms. The expected
            // c11 of 1.5 matches that span in minutes.
            Assert.Equal("1.5", faults.Rows[0]["c11"]);
            Assert.Equal("30005", Row("SELECT * FROM inforecord WHERE `设备名称`=@p0")["c4"]);

            var real = Row($"SELECT * FROM `realdata{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='Axis1'");
            Assert.Equal("7900", real["c6"]);
            Assert.Equal("0.5", real["c24"]);
            Assert.Equal("0.6", real["c25"]);
            Row($"SELECT * FROM `realdata_cu{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='CU'");
            Row($"SELECT * FROM `eventrecord{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='Axis1' AND c7='7900'");

            var drive = new OpcUaHelper.OpcUaClient();
            drive.ConnectServer("opc.tcp://opct-sim:4840").Wait();
            // Writing 4 to CU 4705 on the server is followed by 1024 trace rows. c5 of the first
            // row is 123, the value served for CU 4740[0].
            drive.WriteNodes(new[] { P + "CU.Params.4705" }, new object[] { "4" });
            TestDb.WaitFor($"SELECT 1 FROM `inverterfaultrecord{TestDb.Month}` WHERE `设备名称`=@p0 HAVING COUNT(*)>=1024", 30, Dev);
            var trace = TestDb.Query($"SELECT * FROM `inverterfaultrecord{TestDb.Month}` WHERE `设备名称`=@p0 ORDER BY id", Dev);
            Assert.Equal(1024, trace.Rows.Count);
            Assert.Equal("Axis1", trace.Rows[0]["变频器名称"]);
            Assert.Equal("123", trace.Rows[0]["c5"]);

            // the 12-hour helper, as its timer calls it: drive events, faults and fixed parameters again
            new SimotionOPCUA.Prgram.OPCUAThreadStruct().AuxThread1OPC(new InverterEdgeV32.MyTimer(1)
            { Tag = new SimotionOPCUA.Prgram.ThreadAuxSetOPC { DataToAux = SimotionOPCUA.Prgram.DataToThread } }, null);
            // After the helper runs, an event coded F7900 is expected. inverterparameter still
            // holds one row for the device, so the repeated run adds no second one.
            Row($"SELECT * FROM `eventrecord{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='Axis1' AND c7='F7900'", 5);
            Assert.Single(TestDb.Query("SELECT * FROM inverterparameter WHERE `设备名称`=@p0", Dev).Rows);

            // the connection drops: the reader reconnects, and the helper's client is the new one
            SimotionOPCUA.Prgram.DataToThread[0].opcUaClient.Disconnect();
            // The reader is expected to reconnect the same DataToThread entry within 15 seconds.
            // The loop checks every 200 ms.
            var until = DateTime.Now.AddSeconds(15);
            while (!SimotionOPCUA.Prgram.DataToThread[0].opcUaClient.Connected && DateTime.Now < until) Thread.Sleep(200);
            Assert.True(SimotionOPCUA.Prgram.DataToThread[0].opcUaClient.Connected);
        }

        [Fact]
        public void LineModuleIsCollectedBesideTheDrive()
        {
            // A separate device name keeps this test's rows apart from those of Dev.
            const string dev = Dev + "LM";
            TestDb.Reset("inverterconfig", "assetrecord", "faultrecord", "inforecord", "realdata_alm", "eventrecord", "inverterfaultrecord");
            InverterEdgeV32.Program.CreatNewAllTableOneYear();
            // Types 10 and 11 make objects 2 and 3. ALM1 parameters are then added, with 70 at
            // 560, which the realdata_alm c10 check expects.
            var n = Nodes("10", "11");
            foreach (var k in new[] { "2", "2131", "2132", "898", "899", "70", "66", "68", "82", "3405", "3661", "3662", "74", "88" })
                n[$"{P}ALM1.Params.{k}"] = k == "70" ? "560" : "0";
            Faults(n, "ALM1");
            n[P + "ALM1.Params.945[0]"] = "30003";
            Serve("opct-lm", n);
            // ALM1 goes into drive1 and Axis1 into trace1, which names the drive whose trace is
            // collected.
            Start("opct-lm", dev, "ALM1", "Axis1");

            Assert.Equal("ALM", Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='ALM1'", 30, dev)["矢量类型"]);
            Assert.Equal("560", Row($"SELECT * FROM `realdata_alm{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='ALM1'", 30, dev)["c10"]);
            // Three faults are expected: ALM1's 30003 plus the two of Axis1.
            TestDb.WaitFor("SELECT 1 FROM faultrecord WHERE `设备名称`=@p0 HAVING COUNT(*)>=3", 20, dev);
            var faults = TestDb.Query("SELECT `变频器名称`, c5 FROM faultrecord WHERE `设备名称`=@p0", dev).Rows.Cast<DataRow>().Select(r => r[0] + ":" + r[1]);
            Assert.Equal(new[] { "ALM1:30003", "Axis1:30005", "Axis1:7900" }, faults.OrderBy(f => f));

            // the drive's events beside the line module's, and the trace of the drive the trace setting names
            SimotionOPCUA.Prgram.EventOPCAux(SimotionOPCUA.Prgram.DataToThread);
            Row($"SELECT * FROM `eventrecord{TestDb.Month}` WHERE `设备名称`=@p0 AND `变频器名称`='Axis1' AND c7='F7900'", 5, dev);
            var drive = new OpcUaHelper.OpcUaClient();
            drive.ConnectServer("opc.tcp://opct-lm:4840").Wait();
            drive.WriteNodes(new[] { P + "CU.Params.4705" }, new object[] { "4" });
            Assert.Equal("Axis1", Row($"SELECT * FROM `inverterfaultrecord{TestDb.Month}` WHERE `设备名称`=@p0", 30, dev)["变频器名称"]);
        }

        [Fact]
        public void DeviceThatFailsSetUpLeavesTheOthersCollected()
        {
            TestDb.Reset("inverterconfig");
            SimotionOPCUA.Prgram.LogPath = TestDb.LogDir;
            Serve("opct-sim", Nodes("11"));
            // The second device's address has no ":diag". Intialization is expected to drop it and
            // return only Dev.
            TestDb.Exec("INSERT INTO inverterconfig (device,type,address,cu,drive1) VALUES (@p0,'Simotion','opct-sim:diag','CU','Axis1'), ('NOPORT','Simotion','opct-sim','CU','Axis1')", Dev);
            var devices = SimotionOPCUA.Prgram.Intialization(TestDb.Query("SELECT * FROM inverterconfig ORDER BY id"));
            Assert.Equal(new[] { Dev }, devices.Select(d => d.DeviceName));
        }

        [Fact]
        public void FaultOfSixtyDaysAgoIsDatedSixtyDaysBack()
        {
            // Only the two CU time entries are served, since FaultTimeOPC reads nothing else here.
            Serve("opct-time", new Dictionary<string, string> { [P + "CU.Params.3102[0]"] = "0", [P + "CU.Params.3102[1]"] = "100" });
            var cu = new OpcUaHelper.OpcUaClient();
            cu.ConnectServer("opc.tcp://opct-time:4840").Wait();
            // With these arguments, FaultTimeOPC is expected to return a came time of about 60
            // days before now, within roughly 15 minutes either way.
            var came = DateTime.Parse(SimotionOPCUA.Prgram.FaultTimeOPC(cu, "drv/SINAMICS_Integrated1/", "CU", "40", "40", "0", "60000")[0]);
            Assert.InRange((DateTime.Now - came).TotalDays, 59.99, 60.01);
        }

        [Fact]
        public void HostWithoutDataFileIsLoggedAsNotConnected()
        {
            TestDb.Reset("inverterconfig");
            // A null map leaves no node file for this host, so the connection fails.
            Serve("opct-nofile", null);
            Assert.False(Start("opct-nofile"));
            Assert.Empty(SimotionOPCUA.Prgram.DataToThread);
            // The failure is logged with the host's port-4840 endpoint, and no device enters
            // DataToThread.
            Assert.Contains("连接失败：opc.tcp://opct-nofile:4840", TestDb.Log());
        }
    }
}
