/*
 * Wraps MySQL access for the program in static helpers. Most public methods open their own
 * connection from the static host, user and password, run one statement and close it again.
 * Exceptions are logged to Logpath, and the caller gets an empty or default result rather than an
 * exception. Table and column names are back-quoted, while values are bound as @p0, @p1 … in list
 * order. Several methods address columns by position from GetTableFieldNameListFromMysql: index 0
 * is skipped as the id, index 3 is read as the date column and index 5 as the status column.
 * Monthly tables are named base plus yyyy_MM and copy the base table's structure.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace InverterEdgeV32netcore
{
    class MySQL
    {
        public static string Logpath;
        public static string SQLhost;
        public static string SQLpassword = "<SQL_ROOT_PASSWORD>";
        public static string SQLrootPassword;
        public static string user;

        public class MySQLReturnDate
        {
        }

        public class GetTableData
        {
            public bool ContainSheetName;
            public int TableNumber;
            public List<string> TableNames = new List<string>();
        }

        public class SQLExistDay
        {
            public string LastDay = "";
        }

        /// <summary>
        /// Port 3306 is fixed. SQLhost, user and SQLpassword must be set before the first call, and
        /// the caller owns the opened connection and must dispose it.
        /// </summary>
        static MySqlConnection Connect(string sqlName)
        {
            MySqlConnection conn = new MySqlConnection($"server={SQLhost};port=3306;user={user};password={SQLpassword};database={sqlName}");
            conn.Open();
            return conn;
        }

        static string Quote(string name)
        {
            // Trailing whitespace is trimmed before quoting, so "name " and "name" address the
            // same table or column.
            return "`" + name.TrimEnd() + "`";
        }

        static MySqlCommand Command(MySqlConnection conn, string sql, IList values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i < values.Count; i++)
            {
                // Each value is bound by its position, so the SQL text must use @p0 for values[0],
                // @p1 for values[1] and so on; a null is sent as SQL NULL.
                cmd.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return cmd;
        }

        static int Execute(string sqlName, string sql, params object[] values)
        {
            using (MySqlConnection conn = Connect(sqlName))
            using (MySqlCommand cmd = Command(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        static object Scalar(string sqlName, string sql, params object[] values)
        {
            using (MySqlConnection conn = Connect(sqlName))
            using (MySqlCommand cmd = Command(conn, sql, values))
            {
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// The connection closes when the using block ends, and the filled DataTable stays usable
        /// after that.
        /// </summary>
        static DataTable Query(string sqlName, string sql, params object[] values)
        {
            DataTable dt = new DataTable();
            using (MySqlConnection conn = Connect(sqlName))
            using (MySqlCommand cmd = Command(conn, sql, values))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
            {
                adapter.Fill(dt);
            }
            return dt;
        }

        static string Placeholders(int start, int count)
        {
            // Placeholders(0, 3) gives "@p0,@p1,@p2".
            return string.Join(",", Enumerable.Range(start, count).Select(i => "@p" + i));
        }

        static string SetList(List<string> columns, int count)
        {
            // Column 0 is skipped as the id: for columns [id, a, b] and count 2 this gives
            // "`a`=@p0,`b`=@p1". A count above columns.Count - 1 throws.
            return string.Join(",", Enumerable.Range(0, count).Select(i => Quote(columns[i + 1]) + "=@p" + i));
        }

        static string LastDate(string sqlName, string tableName)
        {
            // Column index 3 is taken as the date column; a table with fewer than four columns
            // throws here, which callers catch.
            string column = Quote(GetTableFieldNameListFromMysql(sqlName, tableName)[3]);
            // Returns the date text of the row with the highest id, or "" when the table is empty
            // because the null scalar converts to "".
            return Convert.ToString(Scalar(sqlName, $"SELECT CAST({column} AS CHAR) FROM {Quote(tableName)} ORDER BY id DESC LIMIT 1"));
        }

        static string Left(string text, int length)
        {
            return text.Length > length ? text.Substring(0, length) : text;
        }

        public static void WriteLogMySQL(string logPath, string message)
        {
            MethodLibrary.WriteLog(logPath, message);
        }

        public static DataTable ReadDataFromSQL(string sqlName, string tableName)
        {
            try
            {
                return Query(sqlName, "SELECT * FROM " + Quote(tableName));
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取数据库错误," + tableName + "," + ex.Message);
                // On failure an empty table with no rows is returned, so callers that loop over
                // Rows simply do nothing.
                return new DataTable();
            }
        }

        public static void UpdateLifeDays(string sqlName, string tableName, string column, string id, string value)
        {
            try
            {
                string sql = $"UPDATE {Quote(tableName)} SET {Quote(column)}=@p0 WHERE ";
                if (id == "id")
                {
                    // Passing the literal "id" makes the condition id=id, which holds for every
                    // row with a non-null id, so the column is set on all of them.
                    Execute(sqlName, sql + "id=id", value);
                }
                else
                {
                    Execute(sqlName, sql + "id=@p1", value, id);
                }
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "更新数据库错误," + tableName + "," + column + "," + ex.Message);
            }
        }

        public static void WriteInverterDataToMysql(string sqlName, string tableName, ArrayList values)
        {
            try
            {
                List<string> columns = GetTableFieldNameListFromMysql(sqlName, tableName);
                // Values map by position onto the columns after the id. Only as many placeholders
                // as names are written, so values beyond the last column are bound but not used.
                List<string> names = columns.Skip(1).Take(values.Count).ToList();
                using (MySqlConnection conn = Connect(sqlName))
                using (MySqlCommand cmd = Command(conn, $"INSERT INTO {Quote(tableName)} ({string.Join(",", names.Select(Quote))}) VALUES ({Placeholders(0, names.Count)})", values))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "写入数据库错误," + tableName + "," + ex.Message);
            }
        }

        public static void UpdateInverterDataToMysql(string sqlName, string tableName, ArrayList values, string deviceName, string inverterName)
        {
            try
            {
                List<string> columns = GetTableFieldNameListFromMysql(sqlName, tableName);
                // The device and inverter names follow the values as the two last parameters: with
                // 13 values they are @p13 and @p14, matching the WHERE clause.
                ArrayList parameters = new ArrayList(values) { deviceName, inverterName };
                // Math.Min keeps SetList within the table's columns when more values are given
                // than the table has columns after the id.
                string sql = $"UPDATE {Quote(tableName)} SET {SetList(columns, Math.Min(values.Count, columns.Count - 1))} WHERE `设备名称`=@p{values.Count} AND `变频器名称`=@p{values.Count + 1}";
                using (MySqlConnection conn = Connect(sqlName))
                using (MySqlCommand cmd = Command(conn, sql, parameters))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "更新数据库错误," + tableName + "," + deviceName + "," + inverterName + "," + ex.Message);
            }
        }

        public static void UpdateTryDataToMysql(string sqlName, string tableName, ArrayList values)
        {
            try
            {
                List<string> columns = GetTableFieldNameListFromMysql(sqlName, tableName);
                // The statement has no WHERE clause, so every row of the table receives these
                // values.
                using (MySqlConnection conn = Connect(sqlName))
                using (MySqlCommand cmd = Command(conn, $"UPDATE {Quote(tableName)} SET {SetList(columns, values.Count)}", values))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "更新试用数据错误," + tableName + "," + ex.Message);
            }
        }

        public static void TruncateTable(string sqlName, string tableName)
        {
            try
            {
                Execute(sqlName, "TRUNCATE TABLE " + Quote(tableName));
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "清空表错误," + tableName + "," + ex.Message);
            }
        }

        public static void BatchSQL(string sqlName, string tableName, List<string> rows)
        {
            try
            {
                List<string> columns = GetTableFieldNameListFromMysql(sqlName, tableName);
                using (MySqlConnection conn = Connect(sqlName))
                using (MySqlTransaction tran = conn.BeginTransaction())
                {
                    foreach (string row in rows)
                    {
                        // Each row is one comma-separated text whose fields are bound as strings
                        // to the first columns after the id; a null row becomes a single empty
                        // field.
                        string[] fields = (row ?? "").Split(',');
                        string names = string.Join(",", columns.Skip(1).Take(fields.Length).Select(Quote));
                        using (MySqlCommand cmd = Command(conn, $"INSERT INTO {Quote(tableName)} ({names}) VALUES ({Placeholders(0, fields.Length)})", fields))
                        {
                            cmd.Transaction = tran;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    // All inserts share one transaction. An exception before Commit leaves it
                    // uncommitted, and disposal then rolls it back, so either every row is stored
                    // or none.
                    tran.Commit();
                }
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "批量写入数据库错误," + tableName + "," + ex.Message);
            }
        }

        public static void DelSQLFiledvalue(string sqlName, string tableName, string column, string value, string type)
        {
            try
            {
                Execute(sqlName, $"DELETE FROM {Quote(tableName)} WHERE {Quote(column)}=@p0", value);
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "删除数据错误," + tableName + "," + column + "," + value + "," + ex.Message);
            }
        }

        public static List<string> GetTableFieldNameListFromMysql(string sqlName, string tableName)
        {
            List<string> names = new List<string>();
            try
            {
                // Column names come back in their table order, so list index 3 is the fourth
                // column; on any error the list is empty.
                DataTable dt = Query(sqlName, "SELECT COLUMN_NAME FROM information_schema.COLUMNS WHERE TABLE_SCHEMA=@p0 AND TABLE_NAME=@p1 ORDER BY ORDINAL_POSITION", sqlName, tableName);
                foreach (DataRow row in dt.Rows)
                {
                    names.Add(row[0].ToString());
                }
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取表字段错误," + tableName + "," + ex.Message);
            }
            return names;
        }

        public static GetTableData GetAllTableName(string sqlName, string tableName)
        {
            GetTableData data = new GetTableData();
            try
            {
                foreach (DataRow row in Query(sqlName, "SHOW TABLES").Rows)
                {
                    data.TableNames.Add(row[0].ToString());
                }
                data.TableNumber = data.TableNames.Count;
                // tableName is used only for this check; TableNames lists every table of the
                // database.
                data.ContainSheetName = data.TableNames.Contains(tableName);
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取表名错误," + tableName + "," + ex.Message);
            }
            return data;
        }

        public static void CreatNewTable(string sqlName, string newTableName, string baseName)
        {
            try
            {
                Execute(sqlName, $"CREATE TABLE IF NOT EXISTS {Quote(newTableName)} LIKE {Quote(baseName)}");
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "创建表错误," + newTableName + "," + ex.Message);
            }
        }

        public static void CreatNewTableOneYear(string baseName)
        {
            for (int i = 0; i < 12; i++)
            {
                // Creates the current month's table and the next eleven, each a copy of the base
                // table's structure; IF NOT EXISTS makes repeated calls harmless.
                CreatNewTable(InverterEdgeV32.Program.SQLname, baseName + DateTime.Now.AddMonths(i).ToString("yyyy_MM"), baseName);
            }
        }

        public static void DelHistoryTable(string baseName, int monthsToKeep)
        {
            string sqlName = InverterEdgeV32.Program.SQLname;
            DateTime keepFrom = DateTime.Now.AddMonths(-monthsToKeep);
            // The cut-off is the first day of the month monthsToKeep back. With 3 and current
            // month M, the table of M-3 is kept and tables of M-4 and earlier are dropped.
            keepFrom = new DateTime(keepFrom.Year, keepFrom.Month, 1);
            foreach (string name in GetAllTableName(sqlName, baseName).TableNames)
            {
                // Only names of the base name plus exactly 7 characters that parse as yyyy_MM
                // qualify, so the base table itself and other tables are never dropped here.
                if (name.Length == baseName.Length + 7 && name.StartsWith(baseName, StringComparison.Ordinal)
                    && DateTime.TryParseExact(name.Substring(baseName.Length), "yyyy_MM", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime month)
                    && month < keepFrom)
                {
                    WriteLogMySQL(Logpath, "删除数据库：" + name);
                    DropTable(sqlName, name);
                }
            }
        }

        public static void DropTable(string sqlName, string tableName)
        {
            try
            {
                Execute(sqlName, "DROP TABLE " + Quote(tableName));
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "删除表错误," + tableName + "," + ex.Message);
            }
        }

        public static string GetDateForSendRealdatarecord(string sqlName, string tableName)
        {
            try
            {
                // Gives the first 7 characters of the last date text, or all of it when it is
                // shorter.
                return Left(LastDate(sqlName, tableName), 7);
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取日期错误," + tableName + "," + ex.Message);
                return "";
            }
        }

        public static string GetDateForSendDatarecord(string sqlName, string tableName)
        {
            try
            {
                return LastDate(sqlName, tableName);
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取日期错误," + tableName + "," + ex.Message);
                return "";
            }
        }

        public static DataTable GetDatarecord(string sqlName, string tableName, string date)
        {
            try
            {
                string column = Quote(GetTableFieldNameListFromMysql(sqlName, tableName)[3]);
                // Matches rows whose date column text starts with the first 10 characters of date,
                // that is, one whole day when the text starts with the day.
                return Query(sqlName, $"SELECT * FROM {Quote(tableName)} WHERE LEFT(CAST({column} AS CHAR),10)=@p0", Left(date, 10));
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取数据记录错误," + tableName + "," + ex.Message);
                return new DataTable();
            }
        }

        public static bool ChangePassword()
        {
            try
            {
                // Opens a connection with no database named and closes it again; true only when
                // the server accepts the stored credentials.
                using (Connect(""))
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                MethodLibrary.WriteLog(MethodLibrary.MethodLibLogpath, "数据库连接失败," + ex.Message);
                return false;
            }
        }

        public static bool MySQLStatus(string sqlName)
        {
            try
            {
                Scalar(sqlName, "SELECT 1");
                return true;
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "数据库状态错误," + ex.Message);
                return false;
            }
        }

        public static string GetMySqlInstallPath(string sqlName)
        {
            try
            {
                string path = Convert.ToString(Scalar(sqlName, "SELECT @@basedir"));
                // A path separator is appended when missing, so callers can append file names
                // directly.
                return path.EndsWith("/") || path.EndsWith("\\") ? path : path + Path.DirectorySeparatorChar;
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取数据库路径错误," + ex.Message);
                return "";
            }
        }

        public static SQLExistDay SQLDataExistDay(string sqlName, string tableName)
        {
            SQLExistDay day = new SQLExistDay();
            try
            {
                // LastDay stays "" when the table is empty or reading fails.
                day.LastDay = Left(LastDate(sqlName, tableName), 10);
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "读取数据日期错误," + tableName + "," + ex.Message);
            }
            return day;
        }

        public static void DelWrongStatus(string sqlName, string tableName, string day)
        {
            try
            {
                List<string> columns = GetTableFieldNameListFromMysql(sqlName, tableName);
                string date = Quote(columns[3]), status = Quote(columns[5]);
                // Deletes only rows of the given day whose status column, index 5, is NULL or
                // empty; rows of other days stay.
                Execute(sqlName, $"DELETE FROM {Quote(tableName)} WHERE LEFT(CAST({date} AS CHAR),10)=@p0 AND ({status} IS NULL OR {status}='')", day);
            }
            catch (Exception ex)
            {
                WriteLogMySQL(Logpath, "删除无效数据错误," + tableName + "," + ex.Message);
            }
        }
    }
}
