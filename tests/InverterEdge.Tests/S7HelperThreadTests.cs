using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using InverterEdge.Tests;
using InverterEdgeV32netcore;
using MySql.Data.MySqlClient;
using Sharp7;
using Xunit;
using P = InverterEdgeV32netcore.InverterEdgeV32.Program;

namespace InverterEdge.Tests
{
    /// <summary>Thread(...) never returns, its helpers spin and its watch ends the process, so the program
    /// runs in a child: this assembly started by dotnet with itself as startup hook (StartupHook below).</summary>
    public sealed class S7ProgramChild : IDisposable
    {
        /// <summary>
        /// The _s7b suffix keeps the child's tables apart from this process's database. Dir becomes
        /// the child's working directory and its S7_DRIVE_DIR.
        /// </summary>
        public readonly string Db = TestDb.Name + "_s7b", Dir = S7HelperThreadTests.NewDir();
        /// <summary>
        /// The log length at start lets the capacitor test read only text appended after the child
        /// began.
        /// </summary>
        public readonly int LogStart = TestDb.Log().Length;
        readonly Process child;

        public S7ProgramChild() => child = S7HelperThreadTests.StartChild(Db, Dir);

        /// <summary>Acts as the drive: "object parameter index value" sets an i16 in the child's drive memory.</summary>
        public void Drive(string line) => File.AppendAllText(Path.Combine(Dir, "drive.cmd"), line + "\n");

        public void Dispose()
        {
            // The child is killed if still running and then waited for, so it has stopped before
            // its directory is deleted.
            if (!child.HasExited) child.Kill();
            child.WaitForExit();
            Directory.Delete(Dir, true);
        }
    }

    public class S7HelperThreadTests : IClassFixture<S7ProgramChild>
    {
        internal const string Addr = "127.0.0.81";
        static readonly string M = TestDb.Month;
        readonly S7ProgramChild fx;

        public S7HelperThreadTests(S7ProgramChild fx) => this.fx = fx;

        /// <summary>
        /// Sample value of a trace channel. Channel 3, sample 5 gives 30005.5, and every channel
        /// and sample pair gives a different value, so rows can be matched exactly.
        /// </summary>
        internal static double V(int channel, int sample) => channel * 10000 + sample + 0.5;

        static string DriveFile()
        {
            // Starts from s7-example.txt and adds the entries these tests rely on. These include
            // 4705 starting at 2, and 2114 index 1 set to 123456, which the userdefined row reads
            // back.
            var s = File.ReadAllText(Path.Combine(TestDb.Root, "stubs", "s7-example.txt"))
                + "\n1 4705 0 2 0\n1 4710 0 0\n2 70 0 540.0\n3 70 0 540.0\n3 311 0 1480.0\n1 2114 1 123456\n3 899 0 6\n";
            // Twelve channels of 1024 samples each. Channels 0 to 7 sit on parameters 4740 to 4747
            // and channels 8 to 11 on 4750 to 4753, because 4742 + c skips 4748 and 4749.
            for (int c = 0; c < 12; c++)
                s += $"1 {(c < 8 ? 4740 + c : 4742 + c)} 0 " + string.Join(" ", Enumerable.Range(0, 1024).Select(i => V(c, i).ToString("0.0", CultureInfo.InvariantCulture))) + "\n";
            return s;
        }

        internal static MethodLibrary.ParameterStruct Par(int no, string p, int i, string type) =>
            new MethodLibrary.ParameterStruct { InverterNo = no, ParameterNo = p, ParameterIndex = i, ParameterDataType = type };

        internal static MethodLibrary.S7Struct Connect(string address)
        {
            var c = new MethodLibrary.S7Struct { client = new S7Client() };
            c.s7multivar = new S7MultiVar(c.client);
            c.client.ConnectTo(address, 0, 0);
            return c;
        }

        /// <summary>
        /// The Guid suffix gives each caller its own directory, so parallel children never share
        /// drive files.
        /// </summary>
        internal static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "s7b-" + Guid.NewGuid().ToString("N"))).FullName;

        internal static Process StartChild(string db, string dir)
        {
            // The drive file must exist before the child connects. Dropping the database means the
            // child starts with no rows from an earlier run.
            File.WriteAllText(Path.Combine(dir, Addr + ".txt"), DriveFile());
            Q("", $"DROP DATABASE IF EXISTS `{db}`");
            string dll = typeof(S7HelperThreadTests).Assembly.Location;
            // dotnet exec runs the test dll, and the startup hook runs Initialize before the dll's
            // entry point. The environment variables point the child at its database and drive
            // directory.
            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = dir, ArgumentList = { "exec", dll } };
            psi.Environment["DOTNET_STARTUP_HOOKS"] = dll;
            psi.Environment["IE_TEST_DB"] = db;
            psi.Environment["S7_DRIVE_DIR"] = dir;
            return Process.Start(psi);
        }

        static DataTable Q(string db, string sql)
        {
            using var conn = new MySqlConnection($"server=127.0.0.1;port=3306;user=root;password={TestDb.Password};database={db}");
            var dt = new DataTable();
            new MySqlDataAdapter(sql, conn).Fill(dt);
            return dt;
        }

        static DataRowCollection Wait(string db, string sql)
        {
            var dt = new DataTable();
            // Retries every 500 ms for up to 120 s and ignores MySqlException, since the database
            // or table may not exist yet. On time-out it returns the empty rows.
            for (var end = DateTime.Now.AddSeconds(120); dt.Rows.Count == 0 && DateTime.Now < end; Thread.Sleep(500))
                try { dt = Q(db, sql); } catch (MySqlException) { }
            return dt.Rows;
        }

        static void AssertRow(DataRow r, string drive, IEnumerable<string> values) =>
            Assert.Equal(new[] { "S7B", drive }.Concat(values), r.ItemArray.Skip(1).Take(2).Concat(r.ItemArray.Skip(5).Take(values.Count())).Select(v => v.ToString()));

        [Fact]
        public void Trace1_FaultTraceOfSelectedInfeedGoesToMonthlyInfeedTable()
        {
            // Waiting for a second realdata_cu row shows the child's collection loop is running
            // before the trace is set off.
            Assert.NotEmpty(Wait(fx.Db, $"SELECT id FROM `realdata_cu{M}` LIMIT 1 OFFSET 1"));
            // Object 1 parameter 4705 index 0 is set to 4 to start the trace. It is put back to 2
            // once rows exist, so the trace is not set off again for later tests.
            fx.Drive("1 4705 0 4");
            var rows = Wait(fx.Db, $"SELECT * FROM `infeedfaultrecord{M}` ORDER BY id");
            fx.Drive("1 4705 0 2");
            Assert.True(rows.Count >= 1024, rows.Count.ToString());
            foreach (int i in new[] { 0, 1023 })
                AssertRow(rows[i], "ALM1", Enumerable.Range(0, 8).Select(c => V(c, i).ToString("0.0000")));
        }

        [Fact]
        public void Trace2_CurrentTraceRowsNameTheDriveTrace2Records()
        {
            Assert.NotEmpty(Wait(fx.Db, $"SELECT id FROM `realdata_cu{M}` LIMIT 1"));
            // Trace 2 uses index 1 of 4705 and is reset to 0 afterwards.
            fx.Drive("1 4705 1 4");
            var rows = Wait(fx.Db, "SELECT * FROM currentrecord ORDER BY id");
            fx.Drive("1 4705 1 0");
            Assert.True(rows.Count >= 1024, rows.Count.ToString());
            foreach (int i in new[] { 0, 1023 })
                AssertRow(rows[i], "MM1", Enumerable.Range(8, 4).Select(c => V(c, i).ToString("0.00")));
        }

        [Fact]
        public void UserDefined_RowsHoldConfiguredValuesThenBits()
        {
            var rows = Wait(fx.Db, $"SELECT * FROM `userdefined{M}` ORDER BY id LIMIT 1");
            // First comes 3/70 as Float (540.0) with two decimals, then 1/2114[1] as Int32. The
            // remaining columns follow as listed.
            AssertRow(rows[0], "MM1", new[] { "540.00", "123456", "0", "0", "0", "0", "0", "0", "1", "0", "0", "0", "0", "0", "0", "0" });
        }

        [Fact]
        public void Capacitor_HelperThreadRunsTheAnalysis()
        {
            string log = "";
            // Polls the child's share of the log for up to 120 s, every 500 ms.
            for (var end = DateTime.Now.AddSeconds(120); !log.Contains("capacitor_alone_dll stand-in") && DateTime.Now < end; Thread.Sleep(500))
                log = TestDb.Log().Substring(fx.LogStart);
            Assert.Contains("电容辅助线程", log);
            Assert.Contains("capacitor_alone_dll stand-in: no capacitor analysis", log);
        }

        [Fact]
        public void ConfigWatch_UpdateFlagClearsItEmptiesAssetsAndRestarts()
        {
            // This test uses a child with its own database and directory because it makes the
            // child exit. The script named InverterEdgeNetCore in the working directory is what
            // the restart is expected to launch.
            string db = TestDb.Name + "_s7bw", dir = NewDir(), restart = Path.Combine(dir, "InverterEdgeNetCore");
            File.WriteAllText(restart, "#!/bin/sh\n# stands in for the restarted program\necho restarted > restarted.txt\n");
            File.SetUnixFileMode(restart, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            using var child = StartChild(db, dir);
            try
            {
                Assert.NotEmpty(Wait(db, $"SELECT id FROM `realdata_cu{M}` LIMIT 1"));
                // Setting UpdateFlag to 1 is expected to make the child clear the flag, empty
                // assetrecord and exit within 60 s.
                Q(db, "INSERT INTO assetrecord (`设备名称`) VALUES ('S7B'); UPDATE inverterconfig SET UpdateFlag='1'");
                Assert.True(child.WaitForExit(60000));
                Assert.Equal("0", Q(db, "SELECT UpdateFlag FROM inverterconfig").Rows[0][0]);
                Assert.Empty(Q(db, "SELECT id FROM assetrecord").Rows);
                // Waits up to 10 s (40 × 250 ms) for the restarted script to write its file.
                for (int i = 0; i < 40 && !File.Exists(Path.Combine(dir, "restarted.txt")); i++) Thread.Sleep(250);
                Assert.True(File.Exists(Path.Combine(dir, "restarted.txt")));
            }
            finally
            {
                if (!child.HasExited) child.Kill();
                Directory.Delete(dir, true);
            }
        }

        static string T(string table, int months) => table + DateTime.Now.AddMonths(months).ToString("yyyy_MM");

        static List<string> Tables() => TestDb.Query("SHOW TABLES").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();

        [Fact]
        public void TableUpkeep_CreatesTwelveMonthsAheadAndDropsTablesOlderThanSixMonths()
        {
            TestDb.Init();
            // The nine month-suffixed table families that CreatNewAllTableOneYear looks after.
            string[] monthly = { "realdata", "realdata_alm", "realdata_blm", "realdata_cu", "realdata_slm", "userdefined", "infeedfaultrecord", "inverterfaultrecord", "eventrecord" };
            foreach (var t in monthly)
                for (int m = 1; m < 12; m++) TestDb.Exec($"DROP TABLE IF EXISTS `{T(t, m)}`");
            foreach (var (t, m) in new[] { ("realdata", -6), ("realdata", -7), ("userdefined", -8), ("eventrecord", -6) })
                TestDb.Exec($"CREATE TABLE IF NOT EXISTS `{T(t, m)}` LIKE `{t}`");
            P.CreatNewAllTableOneYear();
            var tables = Tables();
            Assert.All(monthly.SelectMany(t => Enumerable.Range(0, 12).Select(m => T(t, m))).Append(T("realdata", -6)).Append(T("eventrecord", -6)), t => Assert.Contains(t, tables));
            Assert.DoesNotContain(T("realdata", -7), tables);
            Assert.DoesNotContain(T("userdefined", -8), tables);
        }

        [Fact]
        public void TableUpkeep_TimerHandlers_RecreateNextMonth_DeleteEmptyStatusOfLastDay_BackupKeepsTables()
        {
            TestDb.Init();
            P.CreatNewAllTableOneYear();
            TestDb.Exec($"DROP TABLE `{T("realdata", 1)}`");
            TestDb.Exec($"DROP TABLE `{T("userdefined", 1)}`");
            TestDb.Exec($"CREATE TABLE IF NOT EXISTS `realdata{DateTime.Now.Year}_01` LIKE realdata");
            // AuxThread2 is expected to recreate next month's userdefined table.
            new P.ThreadStruct().AuxThread2(null, null);
            Assert.Contains(T("userdefined", 1), Tables());

            string table = "realdata" + M, today = DateTime.Now.ToString("yyyy/MM/dd");
            TestDb.Exec($"DELETE FROM `{table}` WHERE `设备名称`='S7B-V'");
            // Three rows are inserted: an old one with empty status, today's with empty status,
            // and today's with status 0. DelValidData is expected to delete only today's empty
            // one.
            foreach (var (day, status) in new[] { ("2000/01/01", ""), (today, ""), (today, "0") })
                TestDb.Exec($"INSERT INTO `{table}` (`设备名称`,`日期`,`c5`) VALUES ('S7B-V',@p0,@p1)", day, status);
            P.DelValidData();
            var left = TestDb.Query($"SELECT `日期`,`c5` FROM `{table}` WHERE `设备名称`='S7B-V' ORDER BY id").Rows;
            Assert.Equal(new[] { "2000/01/01|", today + "|0" }, left.Cast<DataRow>().Select(r => r[0] + "|" + r[1]));

            // Integer division gives whole GiB, and the backup part runs only when the MySQL
            // install drive has at least 50 GiB free.
            if (new DriveInfo(MySQL.GetMySqlInstallPath(P.SQLname)).AvailableFreeSpace / 1024 / 1024 / 1024 < 50) return;
            TestDb.Exec($"CREATE TABLE IF NOT EXISTS `{T("realdata", -30)}` LIKE realdata");
            // The backup must finish within 60 s and leave the 30-month-old table in place.
            Assert.True(Task.Run(P.Backup).Wait(60000));
            Assert.Contains(T("realdata", -30), Tables());
        }

        [Fact]
        public void TraceRules_EmptySamplingTakesGainFromSpeed_MotorModuleFaultTraceGoesToInverterTable()
        {
            TestDb.Init();
            P.CreatNewAllTableOneYear();
            string dir = Environment.GetEnvironmentVariable("S7_DRIVE_DIR") ?? NewDir();
            Environment.SetEnvironmentVariable("S7_DRIVE_DIR", dir);
            // A separate address with its own drive file keeps these writes off the other drives'
            // memory.
            File.WriteAllText(Path.Combine(dir, "127.0.0.82.txt"), DriveFile());
            var c = Connect("127.0.0.82");

            // With empty sampling, 4712[1] is expected to read 14.80, which matches 1480.0 from
            // 3/311 divided by 100. 4711[1] is expected to read 63<<16 | 3<<10, that is 4131840.
            P.Trace2Active(c, 3, "S120MM", "");
            var read = MethodLibrary.ReadInverterParameterwithIndexbyS7(c, new[] { Par(1, "4712", 1, "float"), Par(1, "4711", 1, "u32") });
            Assert.Equal(new[] { "14.80", (63 << 16 | 3 << 10).ToString() }, read.Readresult);

            TestDb.Exec($"DELETE FROM `inverterfaultrecord{M}` WHERE `设备名称`='S7B-R'");
            // Expected to write 1024 rows. Row 5's c5 and c12 hold sample 5 of channels 0 and 7,
            // which are 5.5000 and 70005.5000.
            P.RecordInverterFaultTriggerTraceDataByAll(c, "S7B-R", "MM9", "G150MM");
            var rows = TestDb.Query($"SELECT `c5`,`c12` FROM `inverterfaultrecord{M}` WHERE `设备名称`='S7B-R' ORDER BY id").Rows;
            Assert.Equal(1024, rows.Count);
            Assert.Equal(new[] { V(0, 5).ToString("0.0000"), V(7, 5).ToString("0.0000") }, rows[5].ItemArray);
        }

        [Fact]
        public void StartExe_RunsTheAnalysisProgramInBin()
        {
            // A shell script under the exe's name in bin, which writes ran.txt to its working
            // directory.
            string bin = Path.Combine(AppContext.BaseDirectory, "bin"), exe = Path.Combine(bin, "AnalyzingMyDrive_V3.0.exe");
            Directory.CreateDirectory(bin);
            File.WriteAllText(exe, "#!/bin/sh\necho ran > ran.txt\n");
            File.SetUnixFileMode(exe, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            try
            {
                // ran.txt is looked for in bin, so startEXE is expected to run the program with
                // bin as its working directory.
                P.startEXE();
                Assert.True(File.Exists(Path.Combine(bin, "ran.txt")));
            }
            finally { Directory.Delete(bin, true); }
        }
    }
}

/// <summary>Startup hook of the child: the program's steps after the licence gate, joined as ThreadMain joins them.</summary>
static class StartupHook
{
    /// <summary>
    /// Runs in the child before its entry point. It seeds the config tables, then starts
    /// collection.
    /// </summary>
    public static void Initialize()
    {
        TestDb.Init();
        // One S120 device at the drive address, with trace2 on MM1, trace1 empty and UpdateFlag 0.
        TestDb.Exec("INSERT INTO inverterconfig (device,type,address,cu,drive1,drive2,trace1,trace2,trace2sampling,UpdateFlag,traceon,collect) VALUES ('S7B','S120',@p0,'CU1','ALM1','MM1','','MM1','','0','true','true')", S7HelperThreadTests.Addr);
        // Three user-defined values of MM1: a Float, an Int32 and bit 2 of a Bool, read by the
        // userdefined test.
        foreach (var r in new[] { ("3", "70", "0", "Float", "0"), ("1", "2114", "1", "Int32", "0"), ("3", "899", "0", "Bool", "2") })
            TestDb.Exec("INSERT INTO userdataconfig (`设备名称`,`变频器名称`,cu,inverterno,parameter,parameterindex,datatype,bit) VALUES ('S7B','MM1','CU1',@p0,@p1,@p2,@p3,@p4)", r.Item1, r.Item2, r.Item3, r.Item4, r.Item5);
        // A background thread, so it does not keep the child alive when the program ends.
        new Thread(DriveCommands) { IsBackground = true }.Start();

        P.CreatNewAllTableOneYear();
        P.DataToThread = P.Intialization();
        // Collection starts only when data is enabled and MySQL answers.
        if (P.dataon && MySQL.MySQLStatus(P.SQLname))
        {
            P.FixParameters(P.DataToThread);
            P.FaultAlarmRecord(P.DataToThread);
            // ReorganizeArray is private, so it is called through reflection to reshape
            // DataToThread before P.Thread uses it.
            P.DataToThread = (InverterEdgeV32.ThreadParameterStruct[][])typeof(P).GetMethod("ReorganizeArray", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { P.DataToThread });
            P.Thread(P.hourstart, P.minitestart, 0);
        }
    }

    static void DriveCommands()
    {
        // Uses its own S7 connection to the drive address, apart from the program's clients.
        var d = S7HelperThreadTests.Connect(S7HelperThreadTests.Addr);
        for (int done = 0; ; Thread.Sleep(200))
        {
            // drive.cmd is resolved against the working directory, which StartChild set to the
            // fixture's directory.
            string text = File.Exists("drive.cmd") ? File.ReadAllText("drive.cmd") : "";
            // Text after the last newline is cut off, so a line still being appended waits for the
            // next pass. done counts the lines already sent, so each is written once.
            var lines = text.Substring(0, text.LastIndexOf('\n') + 1).Split('\n', StringSplitOptions.RemoveEmptyEntries);
            for (; done < lines.Length; done++)
            {
                var f = lines[done].Split(' ');
                // Fields give object, parameter and index, and f[3] is written as an i16.
                var w = S7HelperThreadTests.Par(int.Parse(f[0]), f[1], int.Parse(f[2]), "i16");
                w.ParameterValue = f[3];
                MethodLibrary.WriteInverterParameterwithIndexbyS7(d, new[] { w });
            }
        }
    }
}
