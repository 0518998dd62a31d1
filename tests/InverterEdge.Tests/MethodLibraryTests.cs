/*
 * Tests MethodLibrary's S7 parameter reads and writes over an S7Client connected to 127.0.0.91.
 * That address gets its drive memory from a text file in the directory named by S7_DRIVE_DIR. The
 * constructor writes that file before it connects, so each test starts with parameters 10 and 20
 * of inverter 1 at their first values. Par builds a parameter record, and Read passes records to
 * ReadInverterParameterwithIndexbyS7 on the shared client.
 */
using InverterEdgeV32netcore;
using Sharp7;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>MethodLibrary's S7 reads and writes against a stand-in drive of its own (127.0.0.91).</summary>
    public class MethodLibraryTests
    {
        const string Addr = "127.0.0.91";
        readonly MethodLibrary.S7Struct c;

        public MethodLibraryTests()
        {
            MethodLibrary.MethodLibLogpath = TestDb.LogDir;
            // An existing S7_DRIVE_DIR is reused so that every test class writing drive files in
            // this process shares one directory; otherwise a new directory is made and set in the
            // environment.
            string dir = Environment.GetEnvironmentVariable("S7_DRIVE_DIR") ?? S7HelperThreadTests.NewDir();
            Environment.SetEnvironmentVariable("S7_DRIVE_DIR", dir);
            // Lines take the "object parameter index value" form, so parameter 10 starts at -5 and
            // parameter 20 at 0.
            File.WriteAllLines(Path.Combine(dir, Addr + ".txt"), new[] { "1 10 0 -5", "1 20 0 0" });
            c = new MethodLibrary.S7Struct { client = new S7Client() };
            c.client.ConnectTo(Addr, 0, 0);
            c.s7multivar = new S7MultiVar(c.client);
        }

        static MethodLibrary.ParameterStruct Par(string no, string type, string value = null) => new() { InverterNo = 1, ParameterNo = no, ParameterDataType = type, ParameterValue = value };

        MethodLibrary.ReadWriteResult Read(params MethodLibrary.ParameterStruct[] p) => MethodLibrary.ReadInverterParameterwithIndexbyS7(c, p);

        [Fact]
        public void ReadThatThrowsStillGivesOneEmptyValuePerParameter()
        {
            // An empty parameter number fails the read, but Readresult still holds one null slot
            // per requested parameter.
            var r = Read(Par("", "u16"));
            Assert.False(r.success);
            Assert.Equal(new string[1], r.Readresult);
        }

        [Fact]
        public void SecondReadOnTheSameClientGetsOnlyItsOwnItems()
        {
            // The failed read must leave nothing behind on the shared S7MultiVar, so the next read
            // returns only its own value.
            Assert.False(Read(Par("99", "i16")).success);
            Assert.Equal(new[] { "-5" }, Read(Par("10", "i16")).Readresult);
        }

        [Fact]
        public void WriteStoresU16ValueAbove32767()
        {
            // 40000 lies above the i16 range, so this checks that a u16 write and read-back keep
            // the value unsigned.
            Assert.True(MethodLibrary.WriteInverterParameterwithIndexbyS7(c, new[] { Par("20", "u16", "40000") }).success);
            Assert.Equal(new[] { "40000" }, Read(Par("20", "u16")).Readresult);
        }
    }
}
