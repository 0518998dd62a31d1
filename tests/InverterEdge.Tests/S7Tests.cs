/*
 * Runs the program's S7 drive path end to end against drive memory files in a temp folder and the
 * test database. S7Fixture writes one file per drive address, whose lines give drive object,
 * parameter number, start index and the values from that index on. It inserts two inverterconfig
 * rows, runs the start-up steps once, and leaves the polling thread running for the whole class.
 * Tests then wait on rows the program writes, or call one program step under Paused, which closes
 * the program's private gate event so the pollers hold off meanwhile. Tests that change drive
 * memory or static settings put them back in finally blocks, so later tests still see the
 * fixture's data.
 */
using System.Data;
using System.Reflection;
using InverterEdgeV32netcore;
using MQTTnet;
using Sharp7;
using Xunit;
using P = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>ThreadMain's S7 sequence, once: Off (no data file) first, then Host: CU 1, ALM 2, SLM 3 (p505 = 2), BLM 4, motor module 5.</summary>
    public class S7Fixture : IDisposable
    {
        public const string Dev = "S7A-DEV", Host = "127.0.0.71", Off = "127.0.0.72";
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "s7a-drives");
        /// <summary>
        /// Holds Intialization's result before FixParameters and ReorganizeArray rework
        /// DataToThread; the discovery asserts read module order from it.
        /// </summary>
        internal InverterEdgeV32.ThreadParameterStruct[][] Found;
        readonly Thread runner;

        /// <summary>
        /// Gives n character codes of s, padded with zeros: W("EX0001", 20) yields 69 88 48 48 48
        /// 49 and then fourteen 0s.
        /// </summary>
        static string W(string s, int n) => string.Join(" ", Enumerable.Range(0, n).Select(i => i < s.Length ? ((int)s[i]).ToString() : "0"));
        static string Z(int n) => string.Join(" ", Enumerable.Repeat("0", n));

        /// <summary>
        /// The p2000..p2006 lines without a drive object, e.g. "2003 0 30.0"; each module's list
        /// gets them appended before its object number is put in front.
        /// </summary>
        static readonly IEnumerable<string> Ref = new[] { 1500, 1000, 100, 30, 600, 1000, 100 }.Select((v, i) => $"{2000 + i} 0 {v}.0");

        static IEnumerable<string> Memory()
        {
            // In the control unit's p107 and p101, codes 1, 10, 20, 30, 11 pair with objects 1 to
            // 5, giving the CU, ALM, SLM, BLM and motor module of the summary. p3102 holds the
            // drive's counter of 50000000 ms and day 8000, which fault times are measured against.
            var l = new List<string> { "1 107 0 1 10 20 30 11 " + Z(9), "1 101 0 1 2 3 4 5 " + Z(9), "1 964 0 42 5000 58 2023 1231 1 1200",
                "1 2 0 10", "1 2131 0 0", "1 2132 0 0", "1 9976 0 4250.0", "1 18 0 4080300", "1 7758 0 " + W("EX0001", 20), "1 2114 1 123456",
                "1 7843 0 " + W("SN7843", 20), "1 9208 0 " + W("ST5F0123", 18), "1 3102 0 50000000 8000", "1 4705 0 1 1", "1 4710 0 0" };
            // Objects 2, 3 and 4 get one list that differs only in r70 and p505, so only those two
            // values set their realtime rows apart; r2131 0 means no current fault.
            foreach (var (d, v, p) in new[] { (2, "540.0", 1), (3, "50.0", 2), (4, "560.0", 1) })
                l.AddRange(new[] { "2 0 0", "2131 0 0", "2132 0 0", "898 0 1150", "899 0 4663", "70 0 " + v, "66 0 400.0", "68 0 20.0", "82 0 15.0",
                    "3405 0 1", "3661 0 1.0", "3662 0 2.0", "74 0 398.0", "88 0 3.0", "505 0 " + p, "203 0 100", "200 0 0" }.Concat(Ref).Select(x => d + " " + x));
            // The motor module's own list: r2131 7802 is its current fault, and r947 and r949 at
            // index 0 hold that fault's code and value 26.
            l.AddRange(@"2 0 0|2131 0 7802|2132 0 0|898 0 1150|899 0 4663|70 0 540.0|62 0 1450.5|63 0 1448.0|68 0 120.0|79 0 300.0|80 0 150.0
                |37 0 0.0 40.0 0.0 45.0|35 0 60.0|32 0 55.5|76 0 10.0|78 0 100.0|251 0 7|207 0 160.0|305 0 90.0|1801 0 4.0|39 0 0.0 11.5 22.5|252 0 8
                |947 0 7802 0 0 0 0 0 0 0|505 0 1|203 0 100|200 0 0|300 0 1|301 0 0|304 0 400.0
                |307 0 55.0|310 0 50.0|311 0 1480.0|400 0 0|1300 0 21|296 0 380|297 0 760|1539 0 6.0
                |115 0 7.0|1800 0 4.0|210 0 600|952 0 3|2111 0 1|2122 0 7965|2124 0 0|2123 0 2000000
                |2125 0 2600000|3121 0 0|3123 0 0|2145 0 7995|2146 0 7995".Split('|').Select(x => x.Trim()).Concat(Ref).Select(x => "5 " + x));
            // fault cases at indices 0, 8, 16: (code, value, come ms, go ms, come day, go day)
            foreach (var (par, a, b, c) in new[] { (945, 7802, 7900, 30004), (949, 26, 12, 3), (948, 1000000, 500, 700), (2109, 4000000, 1500, 900),
                (2130, 7990, 7980, 7970), (2136, 7990, 7980, 7970), (3120, 0, 0, 0), (3122, 0, 0, 0) })
                l.Add($"5 {par} 0 {a} {Z(7)} {b} {Z(7)} {c}");
            return l;
        }

        /// <summary>
        /// Tables are emptied and files written before Intialization reads inverterconfig, and the
        /// polling thread is started only after DataToThread has had its last rework.
        /// </summary>
        public S7Fixture()
        {
            TestDb.Reset("inverterconfig", "assetrecord", "inverterparameter", "inforecord", "faultrecord", "realdata", "realdata_cu", "realdata_alm",
                "realdata_slm", "realdata_blm", "eventrecord");
            Directory.CreateDirectory(Dir);
            File.WriteAllLines(Path.Combine(Dir, Host + ".txt"), Memory());
            // Used only by S7ReadDecodesEachDataType: one item per data type, with 4000000000
            // fitting a u32 but not an i32.
            File.WriteAllLines(Path.Combine(Dir, "127.0.0.76.txt"), new[] { "1 10 0 -5", "1 11 0 65535", "1 12 0 4000000000", "1 13 0 -2", "1 14 0 1.5", "1 4720 0 0.125" });
            // Removing Off's file, so that one from an earlier run cannot exist, is what makes its
            // connection fail.
            File.Delete(Path.Combine(Dir, Off + ".txt"));
            Environment.SetEnvironmentVariable("S7_DRIVE_DIR", Dir);
            const string ins = "INSERT INTO inverterconfig (device,type,address,cu,drive1,drive2,remark,UpdateFlag,traceon,collect) VALUES ";
            TestDb.Exec(ins + "('S7A-OFF','S120',@p0,'OFF-CU','OFF-LM','OFF-MM','','0','false','true')", Off);
            TestDb.Exec(ins + "(@p0,'S120',@p1,'CU-A','LM-A','MM-A','remark-a','0','false','true')", Dev, Host);
            P.CreatNewAllTableOneYear();
            P.DataToThread = Found = P.Intialization();
            // Stops the class at once if the database could not be reached, since every later test
            // waits on rows the program writes.
            Assert.True(P.dataon && MySQL.MySQLStatus(TestDb.Name));
            P.FixParameters(P.DataToThread);
            P.FaultAlarmRecord(P.DataToThread);
            // ReorganizeArray is private and static, so it is found and called through reflection.
            P.DataToThread = (InverterEdgeV32.ThreadParameterStruct[][])typeof(P).GetMethod("ReorganizeArray", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { P.DataToThread });
            // As a background thread it cannot keep the test process alive if its loop never ends.
            runner = new Thread(() => P.Thread(0, 0, 0)) { IsBackground = true };
            runner.Start();
        }

        internal static MethodLibrary.S7Struct Client(string host)
        {
            // Rack 0, slot 0. Each call opens a new client, and nothing here disconnects it.
            var c = new MethodLibrary.S7Struct { client = new S7Client() };
            c.client.ConnectTo(host, 0, 0);
            c.s7multivar = new S7MultiVar(c.client);
            return c;
        }

        /// <summary>
        /// Writes one u16 value at the given object, parameter and index over a fresh connection to
        /// Host.
        /// </summary>
        public static void Write(int obj, string par, int index, string value) => MethodLibrary.WriteInverterParameterwithIndexbyS7(Client(Host),
            new[] { new MethodLibrary.ParameterStruct { InverterNo = obj, ParameterNo = par, ParameterIndex = index, ParameterDataType = "u16", ParameterValue = value } });

        /// <summary>
        /// The program's private static gate event, reached through reflection.
        /// </summary>
        static ManualResetEvent Pollers => (ManualResetEvent)typeof(P).GetField("envent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>As AuxThread1 does: holds the pollers while the drive is used from elsewhere.</summary>
        public static void Paused(Action a)
        {
            Pollers.Reset();
            Thread.Sleep(1000);
            // The gate is reopened in finally, so a failing action cannot leave the pollers
            // blocked for the remaining tests.
            try { a(); } finally { Pollers.Set(); }
        }

        public void Dispose()
        {
            // An empty inverterconfig ends Thread's watch loop; r899 = 0 makes the poller reconnect, which fails without the file.
            TestDb.Exec("DELETE FROM inverterconfig");
            // Join returns after 10 s whether or not Thread has ended.
            runner.Join(10000);
            Write(5, "899", 0, "0");
            File.Delete(Path.Combine(Dir, Host + ".txt"));
            Thread.Sleep(1000);
            // Leaves the gate closed, so any poller still running after the class blocks at it.
            Pollers.Reset();
        }
    }

    public class S7Tests : IClassFixture<S7Fixture>
    {
        const string Dev = S7Fixture.Dev;
        readonly S7Fixture f;
        public S7Tests(S7Fixture f) { this.f = f; }

        static DataRow Row(string sql, int seconds = 30)
        {
            var dt = TestDb.WaitFor(sql, seconds, Dev);
            Assert.True(dt.Rows.Count > 0, "no row: " + sql);
            return dt.Rows[0];
        }

        [Fact]
        public void DiscoveryFindsModulesSerialsAndRatings()
        {
            // A single entry: Off gets no array of its own in Found.
            var d = Assert.Single(f.Found);
            Assert.Equal(new[] { "S120CU", "ALM", "SLM", "BLM", "S120MM" }, d.Select(x => x.VectorType));
            // All three line modules take drive1's name LM-A, so the motor module gets drive2's
            // name MM-A.
            Assert.Equal(new[] { "CU-A", "LM-A", "LM-A", "LM-A", "MM-A" }, d.Select(x => x.VectorName));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, d.Select(x => x.parameters[0].InverterNo));
            // From the object 1 lines: p7758's character codes, r7843's, r2114 at index 1, and r2.
            Assert.Equal(("EX0001", "SN7843", "123456", "10"), (d[0].SNnumber, d[0].r7843SNnumber, d[0].CUOperateTime, d[0].r2));
            // motor modules take p2000..p2006, line modules skip p2003
            Assert.Equal(("2", 7, "30.00", 6, "600.00"), (d[2].P505, d[4].P2000.Length, d[4].P2000[3], d[2].P2000.Length, d[2].P2000[3]));
        }

        [Fact]
        public void DriveWithoutFileIsLoggedNotConnectedWhileTheOtherGoesOn()
        {
            string log = TestDb.Log();
            // The failure text is looked for only after the latest log line naming Off's address.
            int at = log.LastIndexOf("设备IP地址 ： " + S7Fixture.Off);
            Assert.True(at >= 0);
            Assert.Contains("S7建立连接失败", log.Substring(at));
            Assert.Equal(new object[] { 0 }, f.Found[0][0].OfflineNO.ToArray());
            Assert.Empty(TestDb.Query("SELECT * FROM assetrecord WHERE `设备名称`='S7A-OFF'").Rows);
            // The reachable drive's control unit still gets realtime rows although Off failed.
            Row("SELECT * FROM `realdata_cu" + TestDb.Month + "` WHERE `设备名称`=@p0");
        }

        [Fact]
        public void AssetInventoryRecordsControlUnitAndMotor()
        {
            var cu = Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='CU-A'");
            // The serial comes from p9208's character codes and the remark from the inverterconfig
            // row.
            Assert.Equal(("CU320-2 DP", "V5.8.12.00", "2023-12-31", "6SL3040-1MA00-0AA0", "ST5F0123", "remark-a"),
                (cu["型号"], cu["固件版本"], cu["固件日期"], cu["订货号"], cu["SN码"], cu["备注"]));
            var mm = Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='MM-A'");
            // Motor data 2 joins the motor module's p304, p305, p307, p310 and p311 (400 V, 90 A,
            // 55 kW, 50 Hz, 1480 rpm), each with two decimals.
            Assert.Equal(("S120MM", "SINAMICS S", "异步电机", "400.00V/90.00A/55.00KW/50.00Hz/1480.00rpm", "无编码器"),
                (mm["矢量类型"], mm["功率单元类型"], mm["电机类型"], mm["电机数据2"], mm["电机数据3"]));
        }

        [Fact]
        public void FixedParametersOfMotorModuleAreStored()
        {
            var r = Row("SELECT * FROM inverterparameter WHERE `设备名称`=@p0");
            // Only the motor module gets an inverterparameter row, as the Single check below
            // confirms. For example, c4 380 is its p296, c14 90.00 its p305, and c27 4250.00 the
            // control unit's 9976.
            Assert.Equal(("MM-A", "380", "4080300", "7", "90.00", "600", "4250.00"), (r[2], r["c4"], r["c6"], r["c7"], r["c14"], r["c26"], r["c27"]));
            Assert.Single(TestDb.Query("SELECT * FROM inverterparameter").Rows);
        }

        [Fact]
        public void FaultAndAlarmHistoryIsRecorded()
        {
            var info = Row("SELECT * FROM inforecord WHERE `设备名称`=@p0 AND `变频器名称`='MM-A'");
            // c4 and c5 follow the fault case at index 8 (code 7900 in 945, 500 ms in 948), which
            // is why NewFaultCaseUpdatesLastFaultAndIsRecorded writes at that index.
            Assert.Equal(("7900", "500", "7980", "7965", "3", "1"), (info["c4"], info["c5"], info["c6"], info["c7"], info["c10"], info["c11"]));
            var f1 = Row("SELECT * FROM faultrecord WHERE `设备名称`=@p0 AND c5='F7802'");
            Assert.Equal(("26", "50.00"), (f1["c6"], f1["c11"]));
            var at = DateTime.ParseExact(f1[3] + " " + ((string)f1[4]).Split(' ')[0], "yyyy/MM/dd HH:mm:ss", null);
            // The counter stands at day 8000, 50000000 ms, and F7802 came at day 7990, 1000000 ms.
            // That is 10 days and 49000000 ms, which is 13:36:40, before the row's time taken from
            // columns 3 and 4.
            Assert.Equal(at - new TimeSpan(10, 13, 36, 40), DateTime.Parse((string)f1["c7"]), TimeSpan.FromSeconds(2));
            // The fault case at index 8, with value 12.
            Row("SELECT * FROM faultrecord WHERE `设备名称`=@p0 AND c5='F7900' AND c6='12'");
            Assert.Equal("10.00", Row("SELECT * FROM faultrecord WHERE `设备名称`=@p0 AND c5='A7965'")["c11"]);
        }

        [Fact]
        public void RealtimePollingFillsMonthlyTables()
        {
            DataRow T(string t) => Row($"SELECT * FROM `{t}{TestDb.Month}` WHERE `设备名称`=@p0");
            // c6 joins the fault code with r949's value in binary, decimal and hex, so 26 appears
            // as 11010/26/1A.
            var mm = T("realdata");
            // c24/c25: r68 over r207 and over p305; SLM c10: r70 50 % of p2001 1000 as p505 = 2
            Assert.Equal(("MM-A", "F7802-11010/26/1A", "4663", "540.00", "0.75", "1.33", "22.50"), (mm[2], mm["c6"], mm["c9"], mm["c10"], mm["c24"], mm["c25"], mm["c28"]));
            // The CU's c5 is r2 (10); the ALM and BLM c10 are their r70 values as they stand.
            Assert.Equal(("10", "42.50", "540.00", "500.00", "560.00"), (T("realdata_cu")["c5"], T("realdata_cu")["c8"], T("realdata_alm")["c10"], T("realdata_slm")["c10"], T("realdata_blm")["c10"]));
        }

        [Fact]
        public void DriveStateEventsAreRecorded()
        {
            string t = "SELECT * FROM `eventrecord" + TestDb.Month + "` WHERE `设备名称`=@p0 AND `变频器名称`=";
            Assert.Equal(("运行就绪", "Ready"), (Row(t + "'CU-A'")["c5"], Row(t + "'CU-A'")["c6"]));
            Assert.Equal("运行", Row(t + "'LM-A'")["c5"]);
            Assert.Equal("2", Row(t + "'MM-A' AND c7='F7802-11010/26/1A'")["c9"]);
            // AuxEvent runs once with the pollers held, and its Fault event must then appear
            // within 5 s.
            S7Fixture.Paused(() => P.AuxEvent(P.DataToThread));
            Assert.Equal("Fault", Row(t + "'MM-A' AND c7='F7802'", 5)["c6"]);
        }

        [Fact]
        public void AssetRowsOfEveryModuleAreRefreshedOnRestart()
        {
            // Marks every asset row stale, so any module that AessettoMySQL does not rewrite is
            // left with 'old'.
            TestDb.Exec("UPDATE assetrecord SET `固件版本`='old'");
            S7Fixture.Paused(() => P.AessettoMySQL(P.DataToThread));
            // Names are selected so that a failure lists the modules that were not refreshed.
            Assert.Empty(TestDb.Query("SELECT `变频器名称` FROM assetrecord WHERE `固件版本`='old'").Rows.Cast<DataRow>().Select(r => r[0]));
        }

        [Fact]
        public void NewFaultCaseUpdatesLastFaultAndIsRecorded()
        {
            try
            {
                // Index 8 is the fault case that inforecord tracks. The finally writes back 7900
                // and reruns FaultAlarmRecord, so other tests see the fixture's data.
                S7Fixture.Write(5, "945", 8, "7901");
                S7Fixture.Paused(() => P.FaultAlarmRecord(P.DataToThread));
                Assert.Equal("7901", Row("SELECT * FROM inforecord WHERE `设备名称`=@p0", 5)["c4"]);
                // The last-fault row is updated in place, not added.
                Assert.Single(TestDb.Query("SELECT * FROM inforecord").Rows);
                Row("SELECT * FROM faultrecord WHERE `设备名称`=@p0 AND c5='F7901'", 5);
            }
            finally
            {
                S7Fixture.Write(5, "945", 8, "7900");
                S7Fixture.Paused(() => P.FaultAlarmRecord(P.DataToThread));
            }
        }

        /// <summary>Intialization over a configuration ("type address" per row) and asset table of its own, the pollers held
        /// and the statics the running program uses put back.</summary>
        static InverterEdgeV32.ThreadParameterStruct[][] Discover(params string[] rows)
        {
            InverterEdgeV32.ThreadParameterStruct[][] found = null;
            // LIKE copies the real tables' structure, so Intialization sees the same columns under
            // other names.
            TestDb.Exec("DROP TABLE IF EXISTS s7a_config, s7a_asset; CREATE TABLE s7a_config LIKE inverterconfig; CREATE TABLE s7a_asset LIKE assetrecord");
            foreach (var r in rows.Select(r => r.Split(' ')))
                TestDb.Exec("INSERT INTO s7a_config (device,type,address,cu,drive1,drive2,drive3,drive4,drive5,drive6,drive7,remark,UpdateFlag,traceon,collect) " +
                    "VALUES ('S7A-T',@p0,@p1,'CU-T','LM-T','MM-2','MM-3','MM-4','MM-5','MM-6','MM-7','','0','false','true')", r[0], r[1]);
            // Intialization changes these statics; they are restored while the gate is still
            // closed, so the pollers never run with the test's table names.
            var saved = (P.SQLInverterConfig, P.SQLAsset, P.CUnumber, P.dataon, P.Auxnumber, P.Auxnumber2);
            try
            {
                S7Fixture.Paused(() =>
                {
                    (P.SQLInverterConfig, P.SQLAsset) = ("s7a_config", "s7a_asset");
                    try { found = P.Intialization(); }
                    finally { (P.SQLInverterConfig, P.SQLAsset, P.CUnumber, P.dataon, P.Auxnumber, P.Auxnumber2) = saved; }
                });
            }
            finally { TestDb.Exec("DROP TABLE s7a_config, s7a_asset"); }
            return found;
        }

        [Fact]
        public void DiscoveryKeepsEachModuleOfAFullControllerOnce()
        {
            // 14 slots in use (no 0 terminator), a GM150 motor module (code 13) among them, terminal modules (200) skipped
            File.WriteAllLines(Path.Combine(S7Fixture.Dir, "127.0.0.77.txt"), new[] { "1 107 0 1 10 11 13 11 200 200 200 200 200 200 200 200 11",
                "1 101 0 1 2 3 4 5 6 7 8 9 10 11 12 13 14" });
            // Codes 1, 10, 11, 13, 11, eight 200s and 11 over objects 1 to 14 keep objects 1 to 5
            // and 14. Names are handed out in the order of kept modules, so object 14 gets MM-5
            // and drive6 and drive7 stay unused.
            var d = Assert.Single(Discover("S120 127.0.0.77"));
            Assert.Equal(new[] { "S120CU", "ALM", "S120MM", "GM150MM", "S120MM", "S120MM" }, d.Select(x => x.VectorType));
            Assert.Equal(new[] { "CU-T", "LM-T", "MM-2", "MM-3", "MM-4", "MM-5" }, d.Select(x => x.VectorName));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 14 }, d.Select(x => x.parameters[0].InverterNo));
        }

        [Fact]
        public void DiscoveryReturnsWithoutReachableDriveOrWhenDetectionFails()
        {
            // no S7 row, only an offline drive: one entry marked NoAxis
            Assert.True(Assert.Single(Assert.Single(Discover("Simotion 127.0.0.1"))).NoAxis);
            // An S120 address without a memory file fails to connect and is marked the same way.
            Assert.True(Assert.Single(Assert.Single(Discover("S120 127.0.0.79"))).NoAxis);
            // a line module listed before the control unit ends detection: the controller is left without modules
            File.WriteAllLines(Path.Combine(S7Fixture.Dir, "127.0.0.78.txt"), new[] { "1 107 0 10 1 11 0", "1 101 0 2 1 3 0" });
            // p107 starts with code 10 before the control unit's 1.
            Assert.Empty(Assert.Single(Discover("S120 127.0.0.78")));
        }

        [Fact]
        public void S7ReadDecodesEachDataTypeAndFailsOnMissingItem()
        {
            var c = S7Fixture.Client("127.0.0.76");
            MethodLibrary.ParameterStruct Par(string no, string type) => new() { InverterNo = 1, ParameterNo = no, ParameterDataType = type };
            var r = MethodLibrary.ReadInverterParameterwithIndexbyS7(c, new[] { Par("10", "i16"), Par("11", "u16"), Par("12", "u32"), Par("13", "i32"), Par("14", "float"), Par("4720", "float") });
            Assert.True(r.success);
            // The float 1.5 comes back as 1.50, while 0.125 keeps its three decimals.
            Assert.Equal(new[] { "-5", "65535", "4000000000", "-2", "1.50", "0.125" }, r.Readresult);
            // p99 is not in the file, so the whole read fails and even the valid p10 comes back
            // null.
            r = MethodLibrary.ReadInverterParameterwithIndexbyS7(c, new[] { Par("99", "u16"), Par("10", "i16") });
            Assert.False(r.success);
            Assert.All(r.Readresult, x => Assert.Null(x));
        }

        /// <summary>
        /// Values go to consecutive indices from 0 in one write.
        /// </summary>
        static void WriteU32(int obj, string par, params string[] values) => MethodLibrary.WriteInverterParameterwithIndexbyS7(S7Fixture.Client(S7Fixture.Host),
            values.Select((v, i) => new MethodLibrary.ParameterStruct { InverterNo = obj, ParameterNo = par, ParameterIndex = i, ParameterDataType = "u32", ParameterValue = v }).ToArray());

        [Fact]
        public void BlmFaultValueWithTopBitSetIsRecorded()
        {
            WriteU32(4, "947", "7802", "0", "0", "0", "0", "0", "0", "0");
            // 2147483649 is 0x80000001, a u32 with its top bit set.
            WriteU32(4, "949", "2147483649", "0", "0", "0", "0", "0", "0", "0");
            try
            {
                // Putting the fault code into the BLM's r2131 is what makes its realtime row carry
                // a fault; the finally clears it.
                S7Fixture.Write(4, "2131", 0, "7802");
                // The value in binary is a 1, thirty 0s and a 1 (32 bits), followed by its decimal
                // and hex forms.
                Row($"SELECT * FROM `realdata_blm{TestDb.Month}` WHERE `设备名称`=@p0 AND c6='F7802-1{new string('0', 30)}1/2147483649/80000001'");
            }
            finally { S7Fixture.Write(4, "2131", 0, "0"); }
        }

        [Fact]
        public void ReadingsAfterAnAlmEntryKeepTheirOwnMqttTopic()
        {
            TestDb.Reset("protocoloptions");
            // Only MQTT is active, pointed at the local broker on port 1883 that the subscriber
            // below also uses.
            TestDb.Exec("INSERT INTO protocoloptions (protocol,isactive,cycle,parameter1) VALUES ('HTTP','0','0s',''),('MQTT','1','0s','127.0.0.1:1883')");
            var factory = new MqttClientFactory();
            using var sub = factory.CreateMqttClient();
            var got = new TaskCompletionSource<bool>();
            sub.ApplicationMessageReceivedAsync += e =>
            {
                // The first message naming MM-A completes the wait; TrySetResult ignores any later
                // ones.
                if (e.ApplicationMessage.ConvertPayloadToString().Contains("MM-A")) got.TrySetResult(true);
                return Task.CompletedTask;
            };
            try
            {
                sub.ConnectAsync(new MqttClientOptionsBuilder().WithTcpServer("127.0.0.1", 1883).Build()).Wait();
                sub.SubscribeAsync(factory.CreateSubscribeOptionsBuilder().WithTopicFilter("realdata" + TestDb.Month).Build()).Wait();
                Assert.True(got.Task.Wait(30000));
            }
            finally
            {
                TestDb.Exec("DELETE FROM protocoloptions");
                // Gives the publisher up to 30 s to see that MQTT is off, so later tests start
                // without it.
                for (var end = DateTime.Now.AddSeconds(30); EventPublish.MQTTstart && DateTime.Now < end; ) Thread.Sleep(20);
            }
        }

        [Fact]
        public void FixParametersOfAnOfflineEntryOnlyLogs()
        {
            // A default entry has no address or parameters; the test passes as long as
            // FixParameters does not throw.
            P.FixParameters(new[] { new[] { new InverterEdgeV32.ThreadParameterStruct() } });
        }

        [Fact]
        public void FaultTimeOfAFaultLongAgo()
        {
            // the drive's counter is day 8000, 50000000 ms; the fault came and went 1000 days before
            var t = P.FaultTime(S7Fixture.Client(S7Fixture.Host), "S120", "7000", "7000", "50000000", "50000000");
            Assert.Equal(DateTime.Now.AddDays(-1000), DateTime.Parse(t[0]), TimeSpan.FromSeconds(2));
            // Come and go are equal, so the third result is 0.00.
            Assert.Equal("0.00", t[2]);
        }

        [Fact]
        public void StaleAssetRowIsDeletedWhenConfigurationHasMoreNames()
        {
            TestDb.Exec("DELETE FROM assetrecord WHERE `变频器名称`='LM-A'");
            TestDb.Exec("UPDATE assetrecord SET `变频器名称`='OLD-MM' WHERE `变频器名称`='MM-A'");
            // The renamed row no longer matches any configured name and LM-A has no row, so
            // AessettoMySQL must delete OLD-MM and write MM-A afresh.
            S7Fixture.Paused(() => P.AessettoMySQL(P.DataToThread));
            Assert.Empty(TestDb.Query("SELECT id FROM assetrecord WHERE `变频器名称`='OLD-MM'").Rows);
            Row("SELECT * FROM assetrecord WHERE `设备名称`=@p0 AND `变频器名称`='MM-A'");
        }

        [Fact]
        public void ReorganizeDataDealsOutRowsLongerThanTheFirst()
        {
            // Rows of 1 and 3 entries, 4 in all, become 2 groups of 2, so the longer row's extra
            // entries are dealt out, not dropped.
            var groups = P.ReorganizeData(new[] { new InverterEdgeV32.ThreadParameterStruct[1], new InverterEdgeV32.ThreadParameterStruct[3] }, 2);
            Assert.Equal(new[] { 2, 2 }, groups.Select(g => g.Length));
        }
    }
}
