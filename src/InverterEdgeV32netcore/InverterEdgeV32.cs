/*
 * Starts the edge program and brings up the data collection threads for the configured drives.
 * ThreadMain sets log, database host and credential settings per operating system, then stops any
 * other running copy of the program. It then loops until configok is set, checking the license and
 * reading the inverter configuration table. Rows are handed to the Simotion OPC UA path or split
 * into USS and S7 tables. S7 devices go through Intialization, parameter writing and alarm setup
 * before Thread starts the main collection loop with the stored start hour and minute.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using InverterEdgeNetCore;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        /// <summary>
        /// Starts with hour 0 and minute 0, which ThreadMain stores in hourstart and minitestart
        /// and later passes on to Thread.
        /// </summary>
        static void Main() => Program.ThreadMain(0, 0);

        public partial class Program
        {
            /// <summary>
            /// Static state shared by the rest of the partial Program class; ThreadMain fills the
            /// start time and log path before any worker thread starts.
            /// </summary>
            public static int CUnumber;
            public static int hourstart;
            public static int minitestart;
            public static string Currentpath;
            public static string LogPath;
            public static string ConfigPath;
            public static string KeyPath;

            public static int[] TraceNumber;
            public static int[] Auxnumber;
            public static int[] Trace2Number;
            public static int[] Auxnumber2;
            public static string Currentday;
            public static DateTime RealdateBackupDay;
            public static bool IsBackup;

            /// <summary>
            /// Read after Intialization; when it is false, startup logs that data collection is not
            /// activated and skips the S7 collection path.
            /// </summary>
            public static bool dataon;
            public static bool windowsSystem;
            public static bool Havesimotion;

            /// <summary>
            /// Set only in the Windows branch, to false and 300000.
            /// </summary>
            public static bool trylicense;
            public static int tryinterval;

            /// <summary>
            /// Result of the latest license check; it is passed to the Simotion OPC UA startup so
            /// that path uses the same license state.
            /// </summary>
            public static CheckLisence.Licesences LicenseStatus;

            public static void ThreadMain(int hour, int minite)
            {
                hourstart = hour;
                minitestart = minite;
                var IsTest = false;
                Havesimotion = true;
                // On Linux, log paths are fixed mount paths and the database is reached by the
                // host name "datamysql".
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                {
                    LogPath = "/mnt/InverterEdge/20_log";
                    MethodLibrary.MethodLibLogpath = "/mnt/InverterEdge/20_log";
                    MySQL.user = "root";
                    MySQL.SQLhost = "datamysql";
                    bool flags = false;
                    // Retries ChangePassword every 3000 ms until it returns true, so startup
                    // blocks here until the database accepts the change.
                    while (!flags)
                    {
                        flags = MySQL.ChangePassword();
                        MethodLibrary.Delayms(3000);
                    }
                    MethodLibrary.WriteLog(LogPath, "操作系统:system:Ubuntu");

                }
                else
                {
                    trylicense = false;
                    tryinterval = 300000;
                    // The path is built with a backslash separator, matching the Windows-only
                    // branch.
                    LogPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\20_log";
                    MethodLibrary.MethodLibLogpath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\20_log";
                    MySQL.SQLhost = "localhost";
                    MethodLibrary.WriteLog(LogPath, "windows操作系统:system:Windows");
                    Console.WriteLine("system:Windows InverterEdge已经启动，请勿关闭此窗口！");
                }

                MethodLibrary.WriteLog(LogPath, "version:4.0.0" + System.Environment.OSVersion);
                foreach (var process in Process.GetProcesses())
                {
                    // This count covers every process with this name, the current one included, so
                    // it is above 1 whenever any other copy runs; the loop then kills every
                    // other matching process and leaves this one running.
                    if (Process.GetProcessesByName("InverterEdgeNetCore").ToList().Count > 1)
                    {
                        if (process.ProcessName.Contains("InverterEdgeNetCore") && process.Id != Environment.ProcessId)
                        {
                            try
                            {
                                // WaitForExit makes sure the other copy has exited before startup
                                // goes on; a failed kill is only logged, and this copy keeps
                                // running.
                                process.Kill();
                                process.WaitForExit();
                                MethodLibrary.WriteLog(LogPath, "旧程序结束正常");
                            }
                            catch (Exception e)
                            {
                                MethodLibrary.WriteLog(LogPath, e + "杀掉旧程序失败");
                            }
                        }

                    }
                }

                MySQL.Logpath = LogPath;
                MySQL.SQLpassword = "<SQL_PASSWORD>";
                MySQL.SQLrootPassword = "<SQL_ROOT_PASSWORD>";
                MySQL.user = "root";
                if (MySQL.user == "root")
                {
                    MySQL.SQLpassword = "<SQL_ROOT_PASSWORD>";
                }
                else
                {
                    MySQL.SQLpassword = "<SQL_PASSWORD>";
                }
                // The whole license and configuration sequence is repeated until configok becomes
                // true. If the license check fails or the table is empty, the next pass starts at
                // once. An exception before configok is set is logged and retried. An exception
                // after it is set, while starting devices, is logged and ends the loop.
                while (!configok)
                {
                    try
                    {
                        LicenseStatus = CheckLisence.CheckLicenseOK(LogPath);
                        if (LicenseStatus.LicesenceOK)
                        {
                            DataTable dt = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);
                            if (dt.Rows.Count == 0)
                            {
                                configok = false;
                                MethodLibrary.WriteLog(LogPath, "无配置文件");
                            }
                            else
                            {
                                MySQL.UpdateLifeDays(SQLname, SQLInverterConfig, "UpdateFlag", "id", "0");
                                configok = true;

                                // Clone copies only the column schema, so rows added through
                                // ItemArray fit the same columns as the source table.
                                DataTable USSdt = dt.Clone();
                                DataTable S7dt = dt.Clone();
                                // Column 1 picks Simotion, and column 2 decides between USS and
                                // S7. For example, "3:5" contains a colon and goes to USSdt, while
                                // "12" goes to S7dt. The first Simotion row stops the scan, so
                                // later rows are never sorted. Rows before it stay in the USS and
                                // S7 tables, and Havesimotion becomes the result returned by the
                                // OPC UA startup.
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    if (dt.Rows[i][1].ToString() == "Simotion")
                                    {
                                        Havesimotion = SimotionOPCUA.Prgram.OPCUAThreadMain(LicenseStatus);
                                        break;
                                    }
                                    else
                                    {
                                        Havesimotion = false;
                                        if (dt.Rows[i][1].ToString() != "Simotion" && dt.Rows[i][2].ToString().Contains(":"))
                                        {
                                            USSdt.Rows.Add(dt.Rows[i].ItemArray);
                                        }
                                        if (!dt.Rows[i][2].ToString().Contains(":"))
                                        {
                                            S7dt.Rows.Add(dt.Rows[i].ItemArray);
                                        }
                                    }
                                }

                                // USS devices are started before the S7 path, whatever the S7
                                // outcome.
                                if (USSdt.Rows.Count != 0)
                                {
                                    MethodLibrary.WriteLog(LogPath, "有uss设备进入uss线程");
                                    InverterEdgeNetCore.USS.USSMain(USSdt);
                                }
                                bool haveS7 = false;
                                if (S7dt.Rows.Count != 0)
                                {
                                    haveS7 = true;
                                }
                                // Runs whenever a configuration was read, even when no S7 device
                                // exists.
                                CreatNewAllTableOneYear();
                                if (haveS7)
                                {
                                    MethodLibrary.WriteLog(LogPath, "初始化");
                                    DataToThread = Intialization();

                                    if (dataon)
                                    {
                                        MethodLibrary.WriteLog(LogPath, "初始化完成" + Havesimotion.ToString());
                                        // The S7 setup only continues when the database reports a
                                        // good status; otherwise the failure is logged with the
                                        // Simotion state and the axis count of the first entry.
                                        bool dbOK = MySQL.MySQLStatus(SQLname);
                                        if (dbOK)
                                        {
                                            MethodLibrary.WriteLog(LogPath, "自定义参数");
                                            MethodLibrary.WriteLog(LogPath, "写入固定参数");
                                            FixParameters(DataToThread);
                                            MethodLibrary.WriteLog(LogPath, "故障报警处理");
                                            FaultAlarmRecord(DataToThread);

                                            if (IsTest)
                                            {
                                                IXVIVAN.DataCollect.Datacollect();
                                            }
                                            MethodLibrary.WriteLog(LogPath, "开始主线程");
                                            // FixParameters and FaultAlarmRecord work on the array
                                            // as Intialization returned it; only the main thread
                                            // gets the reorganized array.
                                            DataToThread = ReorganizeArray(DataToThread);
                                            Thread(hourstart, minitestart, 0);
                                        }
                                        else
                                        {
                                            MethodLibrary.WriteLog(LogPath, "数据库状态：" + dbOK.ToString() + "simotion状态：" + Havesimotion.ToString() + "没有可以连接的CU：" + DataToThread[0][0].NoAxis.ToString());
                                        }
                                    }
                                    else
                                    {
                                        MethodLibrary.WriteLog(MySQL.Logpath, "配置页面中，系统状态设置中未激活数据采集");
                                    }
                                }
                                else
                                {
                                    MethodLibrary.WriteLog(LogPath, "没有S7设备");
                                }

                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Logs the stack trace and message; whether the loop retries depends on
                        // whether configok had already been set to true.
                        MethodLibrary.WriteLog(MySQL.Logpath, "主程序报错：" + e.StackTrace + e.Message);
                    }
                }
            }
        }
    }
}
