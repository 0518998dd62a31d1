/*
 * Starts the built program as its own process and reads only the log text written after the test
 * began. The program runs first with an empty licensekey table, then with a key that cannot be
 * decrypted, and the test checks it is still running. The finally kills the process and empties
 * licensekey again.
 */
using System.Diagnostics;
using Xunit;

namespace InverterEdge.Tests
{
    /// <summary>Job 1: the program starts, sets up its log and database, and waits at the licence gate.</summary>
    public class StartTests
    {
        /// <summary>
        /// Polls every 300 ms, looking only at text after offset from. It returns that part even on
        /// timeout, so a failing assert shows what was logged.
        /// </summary>
        static string WaitForLog(int from, string text, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            string log;
            do
            {
                log = TestDb.Log();
                log = log.Length > from ? log.Substring(from) : "";
                if (log.Contains(text)) break;
                Thread.Sleep(300);
            } while (DateTime.Now < end);
            return log;
        }

        [Fact]
        public void ProgramStartsAndStaysAtTheLicenceGate()
        {
            TestDb.Init();
            TestDb.Exec("TRUNCATE TABLE licensekey");
            // Lines already in today's log from earlier runs are not counted.
            int from = TestDb.Log().Length;
            var program = Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "InverterEdgeNetCore"))
            {
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardOutput = true,
            });
            try
            {
                string log = WaitForLog(from, "无授权");
                Assert.Contains("操作系统:system:Ubuntu", log);
                Assert.Contains("version:4.0.0", log);
                Assert.Contains("无授权", log);

                TestDb.Exec("INSERT INTO licensekey (licensekey) VALUES (@p0)", "0AFEDC80760B2F62CDDA");
                log = WaitForLog(from, "读取授权有误");
                Assert.Contains("读取授权有误", log);
                Assert.Contains("licence decryption is not available", log);
                Assert.False(program.HasExited);
            }
            finally
            {
                program.Kill();
                program.WaitForExit();
                TestDb.Exec("TRUNCATE TABLE licensekey");
            }
        }
    }
}
