/*
 * Checks DataCollect's private set-up and thread start through reflection, against drive data
 * files in a temp folder and a test database reset before and after each case. The constructor
 * points DataCollect at that database and log folder, writes the Host and Idle files and removes
 * Off's. Each case then only adds inverterconfig rows for its PLCs and calls Initalization, or
 * Thread with its result.
 */
using System.Reflection;
using InverterEdgeV32netcore;
using IXVIVAN;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>The separate S7 collector (IXVIVAN.DataCollect): its set-up of the PLC list and the start of its threads,
    /// against stubs/Sharp7.cs data files. Its threads loop for good, so no case here lets it start one.</summary>
    public class DataCollectTests : IDisposable
    {
        // Host: S120 drives in slots 1 and 2 (p107 11, 12; p101 2, 3). Idle: only its CU. Off: no data file.
        const string Host = "127.0.0.111", Off = "127.0.0.112", Idle = "127.0.0.113";

        static readonly string Dir = Path.Combine(Path.GetTempPath(), "ixv-drives");

        /// <summary>
        /// Gives n zeros joined by spaces; after the values before them, each line fills indices 0
        /// to 13 of its parameter.
        /// </summary>
        static string Z(int n) => string.Join(" ", Enumerable.Repeat("0", n));

        public DataCollectTests()
        {
            TestDb.Reset("inverterconfig", "lowrealdataparameters", "hightrealdataparameters");
            DataCollect.SQLname = TestDb.Name;
            DataCollect.LogPath = TestDb.LogDir;
            Directory.CreateDirectory(Dir);
            Environment.SetEnvironmentVariable("S7_DRIVE_DIR", Dir);
            File.WriteAllLines(Path.Combine(Dir, Host + ".txt"), new[] { "1 107 0 1 11 12 " + Z(11), "1 101 0 1 2 3 " + Z(11) });
            File.WriteAllLines(Path.Combine(Dir, Idle + ".txt"), new[] { "1 107 0 1 " + Z(13), "1 101 0 1 " + Z(13) });
            File.Delete(Path.Combine(Dir, Off + ".txt"));
            TestDb.Exec("INSERT INTO lowrealdataparameters (parameter,datatype,parameterindex) VALUES ('63','float','0')");
            TestDb.Exec("INSERT INTO hightrealdataparameters (parameter,datatype,parameterindex) VALUES ('32058','u32','0')");
        }

        public void Dispose() => TestDb.Reset("inverterconfig", "lowrealdataparameters", "hightrealdataparameters");

        static void Config(params string[] addresses)
        {
            // @p0 fills both device and address, so each PLC's device name is its IP address, as
            // the DeviceName assertions expect.
            foreach (var a in addresses)
                TestDb.Exec("INSERT INTO inverterconfig (device,type,address,cu,drive1,drive2,drive3) VALUES (@p0,'S120',@p0,'CU','D1','D2','D3')", a);
        }

        /// <summary>
        /// Reaches the non-public static members of DataCollect; an exception they throw comes back
        /// wrapped in a TargetInvocationException.
        /// </summary>
        static object Call(string method, params object[] args) =>
            typeof(DataCollect).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);

        static MethodLibrary.ThreadParameterStruct[][] Initalization() => (MethodLibrary.ThreadParameterStruct[][])Call("Initalization");

        [Fact]
        public void PLCThatFailsToConnectIsLeftOutAndTheNextKeepsItsDrivesWithItsSetupConnectionClosed()
        {
            Config(Off, Host);
            var d = Assert.Single(Initalization());
            // Host's slot 1 (p107 11, p101 2) yields D2 with InverterNo 2 and slot 2 yields D3
            // with 3, while Off leaves no entry.
            Assert.Equal(new[] { Host + "|D2|1|2", Host + "|D3|2|3" }, d.Select(x => $"{x.DeviceName}|{x.VectorName}|{x.vectornumber}|{x.higparameters[0].InverterNo}"));
            Assert.False(d[0].Client.client.Connected);
        }

        [Fact]
        public void PLCWithoutDrivesIsSkippedWhenThreadsStart()
        {
            Config(Idle);
            var data = Initalization();
            Assert.Null(Assert.Single(data));
            // The array is wrapped so params does not spread its rows as separate arguments; the
            // case passes when Thread takes the null entry without throwing.
            Call("Thread", new object[] { data });
        }

        [Fact]
        public void FailedInitialisationLeavesConfigurationNotOk()
        {
            Config(Host);
            // An empty parameterindex makes set-up fail; configok is set true first, so the
            // assertion shows Initalization cleared it.
            TestDb.Exec("UPDATE lowrealdataparameters SET parameterindex=''");
            DataCollect.configok = true;
            Assert.Empty(Initalization());
            Assert.False(DataCollect.configok);
        }
    }
}
