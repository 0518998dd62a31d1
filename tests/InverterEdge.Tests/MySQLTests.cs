/*
 * Runs the MySQL helpers and the JSON importer against the database named by TestDb.Name, then
 * checks the results with direct SQL through TestDb.Query. Each test first empties the tables it
 * touches with TestDb.Reset, so no test depends on rows left by another. The cases cover JSON
 * objects mapped onto fixed columns, positional inserts and updates, single-column updates by id,
 * the creation, listing and pruning of month-suffixed tables, and batch inserts of comma-joined
 * rows.
 */
using System.Collections;
using System.Data;
using InverterEdgeNetCore;
using InverterEdgeV32netcore;
using Xunit;

namespace InverterEdge.Tests
{
    public class MySQLTests
    {
        static string Db => TestDb.Name;

        /// <summary>
        /// Gives the yyyy_MM suffix of the current month shifted by months: M(0) is this month and
        /// M(-1) is last month.
        /// </summary>
        static string M(int months) => DateTime.Now.AddMonths(months).ToString("yyyy_MM");

        static bool Exists(string table) =>
            TestDb.Query("SELECT 1 FROM information_schema.tables WHERE table_schema=@p0 AND table_name=@p1", Db, table).Rows.Count == 1;

        [Fact]
        public void JsonImport_TwoProtocolOptionsRows_StandInTable()
        {
            TestDb.Reset("protocoloptions");
            string[] fields = { "id", "protocol", "isactive", "cycle", "parameter1", "parameter2", "parameter3", "parameter4",
                "parameter5", "parameter6", "parameter7", "parameter8", "parameter9", "parameter10" };
            string json = "[{\"Id\":\"1\",\"protocol\":\"HTTP\",\"isactive\":\"1\",\"cycle\":\"2m\",\"parameter1\":\"http://127.0.0.1:8080/post\",\"parameter2\":\"json\"}," +
                          "{\"Id\":\"2\",\"protocol\":\"MQTT\",\"isactive\":\"0\",\"cycle\":\"30s\",\"parameter1\":\"127.0.0.1:1883\"}]";

            // The second object has no parameter2, so its column is expected to be DBNull. The
            // JSON key "Id" differs in case from the field "id", yet the ids 1 and 2 are still
            // expected.
            checkconstantmysql.JsonImporter.ImportFromJson("protocoloptions", json, fields, "protocoloptions");

            var dt = TestDb.Query("SELECT * FROM protocoloptions ORDER BY id");
            TestDb.Reset("protocoloptions"); // an active row would forward the readings of later tests
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(new object[] { 1, "HTTP", "1", "2m", "http://127.0.0.1:8080/post", "json" }, dt.Rows[0].ItemArray.Take(6));
            Assert.Equal(new object[] { 2, "MQTT", "0", "30s", "127.0.0.1:1883", DBNull.Value }, dt.Rows[1].ItemArray.Take(6));
        }

        [Fact]
        public void WriteInverterData_FillsColumnsAfterId_EvenForRowSizedByColumnCount()
        {
            TestDb.Reset("licensekeyculifeday", "assetrecord");

            // Values fill the columns after id in order, and the int 123 comes back as the text
            // "123".
            MySQL.WriteInverterDataToMysql(Db, "licensekeyculifeday", new ArrayList { "CUlifedays", 123, "2024-01-02" });
            var day = TestDb.Query("SELECT * FROM licensekeyculifeday").Rows[0];
            Assert.Equal(new object[] { "CUlifedays", "123", "2024-01-02" }, day.ItemArray.Skip(1));

            // The array is as long as the whole column list, one more than the columns after id.
            // Its last element stays null, and only the first Length-1 values are expected in the
            // row, with no error.
            var row = new string[MySQL.GetTableFieldNameListFromMysql(Db, "assetrecord").Count];
            for (int i = 0; i < row.Length - 1; i++) row[i] = "v" + i;
            MySQL.WriteInverterDataToMysql(Db, "assetrecord", new ArrayList(row));
            var asset = TestDb.Query("SELECT * FROM assetrecord");
            Assert.Single(asset.Rows);
            Assert.Equal(row.Take(row.Length - 1), asset.Rows[0].ItemArray.Skip(1));
        }

        [Fact]
        public void UpdateInverterData_ChangesOnlyThatDeviceAndInverter()
        {
            TestDb.Reset("assetrecord");
            TestDb.Exec("INSERT INTO assetrecord (`设备名称`,`变频器名称`,`型号`) VALUES ('D1','I1','old'),('D1','I2','old'),('D2','I1','old')");
            var values = new ArrayList { "D1", "I1" };
            // values holds 19 items: the device and inverter names, then n2 to n18. The assertions
            // expect 型号 to get n7 and 备注 to get n18.
            for (int i = 2; i < 19; i++) values.Add("n" + i);

            MySQL.UpdateInverterDataToMysql(Db, "assetrecord", values, "D1", "I1");

            var dt = TestDb.Query("SELECT `设备名称`,`变频器名称`,`型号`,`备注` FROM assetrecord ORDER BY id");
            Assert.Equal(new object[] { "D1", "I1", "n7", "n18" }, dt.Rows[0].ItemArray);
            Assert.Equal("old", dt.Rows[1][2]);
            Assert.Equal("old", dt.Rows[2][2]);
        }

        [Fact]
        public void UpdateLifeDays_ById_OrEveryRowWithLiteralId()
        {
            TestDb.Reset("inverterconfig");
            TestDb.Exec("INSERT INTO inverterconfig (device,UpdateFlag) VALUES ('A','1'),('B','1'),('C','1')");

            // Id "2" changes only the second row. Passing the literal "id" as the id is then
            // expected to update every row.
            MySQL.UpdateLifeDays(Db, "inverterconfig", "UpdateFlag", "2", "0");
            Assert.Equal(new[] { "1", "0", "1" }, Flags());

            MySQL.UpdateLifeDays(Db, "inverterconfig", "UpdateFlag", "id", "0");
            Assert.Equal(new[] { "0", "0", "0" }, Flags());

            static string[] Flags() => TestDb.Query("SELECT UpdateFlag FROM inverterconfig ORDER BY id").Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        [Fact]
        public void MonthlyTables_MadeAYearAhead_ListedAndOldOnesPruned()
        {
            TestDb.Reset("realdata", "realdata_cu");

            // Expected to create tables for this month and the next eleven, but none for last
            // month or for twelve months ahead.
            MySQL.CreatNewTableOneYear("realdata");
            Assert.All(Enumerable.Range(0, 12), i => Assert.True(Exists("realdata" + M(i)), M(i)));
            Assert.False(Exists("realdata" + M(-1)));
            Assert.False(Exists("realdata" + M(12)));

            foreach (int m in new[] { -5, -8, -20 }) MySQL.CreatNewTable(Db, "realdata" + M(m), "realdata");
            MySQL.CreatNewTable(Db, "realdata_cu" + M(-8), "realdata_cu");
            // GetAllTableName returns every table name in the database, plus a flag telling
            // whether the given name is among them.
            var list = MySQL.GetAllTableName(Db, "realdata" + M(-5));
            Assert.True(list.ContainSheetName);
            Assert.Contains("assetrecord", list.TableNames);
            Assert.Contains("realdata" + M(-8), list.TableNames);
            Assert.False(MySQL.GetAllTableName(Db, "realdata" + M(-6)).ContainSheetName);

            // With 6 months, the -8 and -20 realdata tables go. The -5 table, future months, the
            // base table and tables of another prefix such as realdata_cu all stay.
            MySQL.DelHistoryTable("realdata", 6);

            Assert.False(Exists("realdata" + M(-8)));
            Assert.False(Exists("realdata" + M(-20)));
            Assert.True(Exists("realdata" + M(-5)));
            Assert.True(Exists("realdata" + M(11)));
            Assert.True(Exists("realdata"));
            Assert.True(Exists("realdata_cu" + M(-8)));
        }

        [Fact]
        public void BatchSQL_InsertsEachCommaJoinedRow()
        {
            TestDb.Reset("currentrecord");
            // The second row has a null field, which string.Join turns into an empty string, so an
            // empty column value is expected for it.
            var rows = new List<string> { "D1,I1,2024/01/02,10:00:00 5ms,1,2,3,4", string.Join(",", "D1", "I1", "2024/01/02", "10:00:00 6ms", null, "2.5", "3", "4") };

            MySQL.BatchSQL(Db, "currentrecord", rows);

            var dt = TestDb.Query("SELECT * FROM currentrecord ORDER BY id");
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal(new object[] { "D1", "I1", "2024/01/02", "10:00:00 5ms", "1", "2", "3", "4" }, dt.Rows[0].ItemArray.Skip(1));
            Assert.Equal(new object[] { "10:00:00 6ms", "", "2.5" }, dt.Rows[1].ItemArray.Skip(4).Take(3));
        }
    }
}
