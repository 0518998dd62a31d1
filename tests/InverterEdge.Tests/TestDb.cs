/*
 * Gives the tests one shared database and the program's log. Init points the program's static
 * settings at the database and, once per process, creates it and loads the repository's schema
 * script. Exec and Query open a fresh connection on each call and bind values as @p0, @p1 and so
 * on, and Reset, WaitFor and Log build on them. The assembly attribute turns off parallel tests,
 * since they all share this database and the program's statics.
 */
using System.Data;
using System.Runtime.CompilerServices;
using InverterEdgeV32netcore;
using MySql.Data.MySqlClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace InverterEdge.Tests
{
    /// <summary>
    /// The MariaDB that setup.sh starts, reached as the program reaches it. IE_TEST_DB names
    /// another database made from the same schema, so that two runs need not share one.
    /// </summary>
    static class TestDb
    {
        public const string Password = "<SQL_ROOT_PASSWORD>";
        public const string LogDir = "/mnt/InverterEdge/20_log";
        public static readonly string Name = Environment.GetEnvironmentVariable("IE_TEST_DB") ?? "inverteredge_v4_0_0";
        static bool ready;

        /// <summary>Points the program's settings at the test database, as ThreadMain does.</summary>
        public static void Init()
        {
            MySQL.SQLhost = "127.0.0.1";
            MySQL.user = "root";
            MySQL.SQLpassword = Password;
            MySQL.Logpath = LogDir;
            MethodLibrary.MethodLibLogpath = LogDir;
            InverterEdgeV32.Program.LogPath = LogDir;
            InverterEdgeV32.Program.SQLname = Name;
            SimotionOPCUA.Prgram.SQLname = Name;
            // The settings are set on every call, but the schema runs only once per process.
            if (ready) return;
            using (var conn = new MySqlConnection($"server=127.0.0.1;port=3306;user=root;password={Password}"))
            {
                conn.Open();
                new MySqlCommand($"CREATE DATABASE IF NOT EXISTS `{Name}` CHARACTER SET utf8mb4", conn).ExecuteNonQuery();
                conn.ChangeDatabase(Name);
                new MySqlScript(conn, File.ReadAllText(Path.Combine(Root, "src", "inverteredge_v4_0_0.sql"))).Execute();
            }
            ready = true;
        }

        /// <summary>The repository's root, found from this source file's place.</summary>
        public static string Root => Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourceFile()), "..", ".."));

        static string SourceFile([CallerFilePath] string path = "") => path;

        public static void Exec(string sql, params object[] values)
        {
            using var conn = new MySqlConnection($"server=127.0.0.1;port=3306;user=root;password={Password};database={Name}");
            conn.Open();
            var cmd = new MySqlCommand(sql, conn);
            // Values bind by position: the first is @p0, the second @p1.
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.ExecuteNonQuery();
        }

        public static DataTable Query(string sql, params object[] values)
        {
            using var conn = new MySqlConnection($"server=127.0.0.1;port=3306;user=root;password={Password};database={Name}");
            conn.Open();
            var cmd = new MySqlCommand(sql, conn);
            for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
            var dt = new DataTable();
            new MySqlDataAdapter(cmd).Fill(dt);
            return dt;
        }

        /// <summary>Empties the tables and drops the monthly ones made from them.</summary>
        public static void Reset(params string[] tables)
        {
            Init();
            foreach (var t in tables)
            {
                // The pattern is anchored, so for realdata it matches four digits, an underscore
                // and two digits right after the name, and never the realdata_cu tables.
                foreach (DataRow r in Query("SELECT table_name FROM information_schema.tables WHERE table_schema=@p0 AND table_name REGEXP @p1", Name, "^" + t + "[0-9]{4}_[0-9]{2}$").Rows)
                    Exec($"DROP TABLE `{r[0]}`");
                Exec($"TRUNCATE TABLE `{t}`");
            }
        }

        /// <summary>Waits until the query gives at least one row, or the time is up.</summary>
        public static DataTable WaitFor(string sql, int seconds = 60, params object[] values)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            DataTable dt;
            do
            {
                // A failing query, such as one on a monthly table not yet made, counts as no rows.
                try { dt = Query(sql, values); } catch (MySqlException) { dt = new DataTable(); }
                if (dt.Rows.Count > 0) return dt;
                Thread.Sleep(500);
            } while (DateTime.Now < end);
            // On timeout the last empty table is returned, and callers assert on it.
            return dt;
        }

        /// <summary>Today's program log.</summary>
        public static string Log()
        {
            var file = Path.Combine(LogDir, $"Data_{DateTime.Now:yyyyMMdd}.txt");
            if (!File.Exists(file)) return "";
            // FileShare.ReadWrite lets the file open while the program still has it open for
            // writing.
            using var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            return new StreamReader(fs).ReadToEnd();
        }

        /// <summary>
        /// The same suffix the monthly tables carry.
        /// </summary>
        public static string Month => DateTime.Now.ToString("yyyy_MM");
    }
}
