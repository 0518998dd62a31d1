/*
 * Turns raw drive parameter values into display strings, keeps the asset table in line with the
 * inverter configuration, and maintains the MySQL data. The maintenance covers a disk-space check
 * that drops the oldest monthly tables, mysqldump backups and the purge of bad-status rows. It
 * also checks a licence, either from an encrypted key file or from encrypted rows in MySQL. All
 * database work goes through the MySQL helper, using the shared database name SQLname and the
 * table-name fields, and messages go to MethodLibrary.WriteLog. Monthly tables are named by a base
 * name plus a "yyyy_MM" suffix, which both the table cleanup and the bad-status purge rely on. The
 * two licence checks retry in a loop, matching each controller's serial number and operating time
 * from the ThreadParameterStruct array against the decrypted key values; the MySQL variant writes
 * the remaining days, CU count and a validity flag back to its table.
 */
using Dec;
using MySqlX.XDevAPI;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace InverterEdgeV32netcore
{
    internal partial class InverterEdgeV32
    {
        public partial class Program
        {
            #region 电机参数比较解密
            ///< summary>
            ///介绍 : 电机参数比较解密
            ///</summary>
            public static string[] MotorData(string[] motordata)
            {
                // Expects at least eight entries: [0] motor type code, [1] copied through,
                // [2]..[6] rated voltage, current, power, frequency and speed, and [7] encoder
                // code. A shorter array throws IndexOutOfRangeException. The result always has
                // exactly four entries.
                var powetrcollection = new string[4];
                string powertar;
                // Codes are matched as exact strings, so "01" or " 1" fall through to the default
                // "-". Some labels keep leading or trailing spaces exactly as written, and codes
                // 10 and 100 produce the same text apart from a trailing space.
                switch (motordata[0])
                {
                    case "0":
                        powertar = "没有电机";
                        break;

                    case "1":
                        powertar = "异步电机";
                        break;

                    case "2":
                        powertar = "同步电机";
                        break;

                    case "5":
                        powertar = "他励同步电机";
                        break;

                    case "10":
                        powertar = "1LE1 异步电机 ";
                        break;

                    case "11":
                        powertar = "1LA1 异步电机";
                        break;

                    case "12":
                        powertar = "1LE2 异步电机";
                        break;

                    case "13":
                        powertar = "1LG6 异步电机";
                        break;

                    case "15":
                        powertar = "1LA5 异步电机 ";
                        break;

                    case "16":
                        powertar = "1LA6 异步电机";
                        break;

                    case "17":
                        powertar = "1LA7 异步电机";
                        break;

                    case "100":
                        powertar = "1LE1 异步电机";
                        break;

                    case "101":
                        powertar = "1PC1 异步电机";
                        break;

                    case "102":
                        powertar = "1PH2 异步电机";
                        break;

                    case "104":
                        powertar = "1PH4 异步电机";
                        break;

                    case "105":
                        powertar = "1LE5 异步电机";
                        break;

                    case "106":
                        powertar = "1LE6 异步电机";
                        break;

                    case "107":
                        powertar = "1PH7 异步电机";
                        break;

                    case "108":
                        powertar = "1PH8 异步电机";
                        break;

                    case "10000":
                        powertar = " 带有 DRIVE-CLiQ 的电机";
                        break;

                    case "10001":
                        powertar = " 带 DRIVE-CLiQ 第 2 数据组的电机";
                        break;

                    default:
                        powertar = "-";
                        break;
                }

                // Entry 0 is the type label, or "-" when the code is unknown.
                powetrcollection[0] = powertar;

                // Entry 1 is passed through unchanged, without any lookup.
                powetrcollection[1] = motordata[1];

                // Joins the five rated values with their units. For example
                // {"1","x","400","10.5","5.5","50","1450",...} yields
                // "400V/10.5A/5.5KW/50Hz/1450rpm". A null element concatenates as an empty string,
                // leaving just the unit.
                powetrcollection[2] = motordata[2] + "V/" + motordata[3] + "A/" + motordata[4] + "KW/" + motordata[5] + "Hz/" + motordata[6] + "rpm";

                var mocollection = "";
                // Encoder codes use their own table. "10000" here means something different from
                // "10000" in the motor switch above. Codes 10000 and 10100 share a label, as do
                // 3083 and 3088, and anything unlisted becomes "-".
                switch (motordata[7])
                {
                    case "0":
                        mocollection = "无编码器";
                        break;

                    case "9999":
                        mocollection = "第三方编码器";
                        break;

                    case "202":
                        mocollection = "DRIVE-CLiQ 编码器 AS20 单圈";
                        break;

                    case "204":
                        mocollection = "DRIVE-CLiQ 编码器 AM20 多圈 4096";
                        break;

                    case "212":
                        mocollection = "DRIVE-CLiQ 编码器 AS21 单圈";
                        break;

                    case "214":
                        mocollection = "DRIVE-CLiQ 编码器 AM21 多圈 4096";
                        break;

                    case "222":
                        mocollection = "DRIVE-CLiQ 编码器 AS22 单圈";
                        break;

                    case "224":
                        mocollection = "DRIVE-CLiQ 编码器 AM22 多圈 4096";
                        break;

                    case "242":
                        mocollection = "DRIVE-CLiQ 编码器 AS24 单圈";
                        break;

                    case "244":
                        mocollection = "DRIVE-CLiQ 编码器 AM24 多圈 4096";
                        break;

                    case "1001":
                        mocollection = "旋转变压器 1 速度";
                        break;

                    case "1002":
                        mocollection = "旋转变压器 2 速度";
                        break;

                    case "1003":
                        mocollection = "旋转变压器 3 速度";
                        break;

                    case "1004":
                        mocollection = "旋转变压器 4 速度";
                        break;

                    case "3001":
                        mocollection = "1024 HTL A/B R";
                        break;

                    case "3002":
                        mocollection = "1024 TTL A/B R";
                        break;

                    case "3003":
                        mocollection = "2048 HTL A/B R";
                        break;

                    case "3005":
                        mocollection = "1024 HTL A/B";
                        break;

                    case "3006":
                        mocollection = "1024 TTL A/B";
                        break;

                    case "3007":
                        mocollection = "2048 HTL A/B";
                        break;

                    case "3008":
                        mocollection = "2048 TTL A/B";
                        break;

                    case "3009":
                        mocollection = "1024 HTL A/B 单极";
                        break;

                    case "3011":
                        mocollection = " 2048 HTL A/B 单极";
                        break;

                    case "3020":
                        mocollection = "2048 TTL A/B R 带传感";
                        break;

                    case "3081":
                        mocollection = "SSI 单圈  24 V";
                        break;

                    case "3082":
                        mocollection = "SSI 多圈 4096 24 V";
                        break;

                    case "3083":
                        mocollection = "1024 HTL A/B SSI 单圈";
                        break;

                    case "3088":
                        mocollection = "1024 HTL A/B SSI 单圈";
                        break;

                    case "3090":
                        mocollection = "4096 HTL A/B SSI 单圈";
                        break;

                    case "3109":
                        mocollection = "2000 nm TTL A/B R 距离编码";
                        break;

                    case "10000":
                        mocollection = "检测编码器";
                        break;

                    case "10050":
                        mocollection = "检测出带 EnDat2.x 接口的编码器";
                        break;

                    case "10051":
                        mocollection = "检测出的 DRIVE-CLiQ 编码器";
                        break;

                    case "10058":
                        mocollection = "检测出的数字量绝对编码器";
                        break;

                    case "10059":
                        mocollection = "检测出的数字量增量编码器";
                        break;

                    case "10100":
                        mocollection = "检测编码器";
                        break;

                    case "2001":
                        mocollection = "2048 1Vpp A/B C/D R";
                        break;

                    case "2002":
                        mocollection = "2048 1 Vpp A/B R";
                        break;

                    case "2003":
                        mocollection = "256 1 Vpp A/B R";
                        break;

                    case "2004":
                        mocollection = " 400 1 Vpp A/B R";
                        break;

                    case "2005":
                        mocollection = " 512 1 Vpp A/B R";
                        break;

                    case "2006":
                        mocollection = "192 1 Vpp A/B R";
                        break;

                    case "2007":
                        mocollection = "480 1 Vpp A/B R";
                        break;

                    case "2008":
                        mocollection = "800 1 Vpp A/B R";
                        break;

                    case "2010":
                        mocollection = "18000 1 Vpp A/B R 距离编码的";
                        break;

                    case "2012":
                        mocollection = "420 1 Vpp A/B R";
                        break;

                    case "2013":
                        mocollection = "675 1 Vpp A/B R";
                        break;

                    case "2051":
                        mocollection = "2048 1 Vpp A/B EnDat 多圈 4096";
                        break;

                    case "2052":
                        mocollection = "32 1 Vpp A/B EnDat 多圈 4096";
                        break;

                    case "2053":
                        mocollection = "512 1 Vpp A/B EnDat 多圈 4096";
                        break;

                    case "2054":
                        mocollection = "16 1 Vpp A/B EnDat 多圈 4096";
                        break;

                    case "2055":
                        mocollection = "2048 1 Vpp A/B EnDat 单圈";
                        break;

                    case "2081":
                        mocollection = "2048 1 Vpp A/B SSI 单圈";
                        break;

                    case "2082":
                        mocollection = "2048 1 Vpp A/B SSI 多圈 4096";
                        break;

                    case "2083":
                        mocollection = "2048 1 Vpp A/B SSI 单圈  故障位";
                        break;

                    case "2084":
                        mocollection = "2048 1 Vpp A/B SSI 多圈 4096 故障位";
                        break;

                    case "2110":
                        mocollection = "4000 nm 1 Vpp A/B R 距离编码的";
                        break;

                    case "2111":
                        mocollection = "20000 nm 1 Vpp A/B R 距离编码的";
                        break;

                    case "2112":
                        mocollection = "40000 nm 1 Vpp A/B R 距离编码的";
                        break;

                    case "2151":
                        mocollection = "16000 nm 1 Vpp A/B, EnDat 分辨率 100 nm";
                        break;

                    default:
                        mocollection = "-";
                        break;
                }
                // Entry 3 is the encoder label.
                powetrcollection[3] = mocollection;
                return powetrcollection;
            }
            #endregion

            /// <summary>
            /// 介绍 : 重复的资产删除
            /// </summary>
            public static void CleanAesset()
            {
                // Column 0 of the configuration table holds the device name, column 1 its type,
                // and columns 3 to 10 eight unit names. Rows are split into two groups depending
                // on whether the type column equals the one literal tested below.
                var sqldatainm = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);  //CleanAesset
                // All four lists collect values from every row of the table. They are not reset
                // for each row.
                var INVEIP = new List<string>();
                var INVEPORT = new List<string>();
                var INVEIP_1 = new List<string>();
                var INVEPORT_1 = new List<string>();
                for (int i = 0; i < sqldatainm.Rows.Count; i++)
                {
                    if (sqldatainm.Rows[i][1].ToString() != "Simotion")
                    {
                        INVEIP.Add(sqldatainm.Rows[i][0].ToString());
                        // Adds exactly eight entries per row (j+3 covers columns 3..10), so the
                        // table needs at least eleven columns.
                        for (int j = 0; j < 8; j++)
                        {
                            INVEPORT.Add(sqldatainm.Rows[i][j + 3].ToString());
                        }
                        // Removes empty entries while scanning. The loop bound grows by one for
                        // each removal and k - removedCount is the current index, so every
                        // original position is visited once. For example, with ["a","","b"]: k=0
                        // keeps "a"; k=1 removes "" and the count becomes 1; the bound stays 3;
                        // k=2 reads index 1, which is "b", and keeps it.
                        var removedCount = 0;
                        for (int k = 0; k < INVEPORT.Count() + removedCount; k++)
                        {
                            if (INVEPORT[k - removedCount] == "" || INVEPORT[k - removedCount] == null)
                            {
                                INVEPORT.RemoveAt(k - removedCount);
                                removedCount++;
                            }
                        }
                    }
                    else
                    {
                        INVEIP_1.Add(sqldatainm.Rows[i][0].ToString());
                        for (int j = 0; j < 8; j++)
                        {
                            INVEPORT_1.Add(sqldatainm.Rows[i][j + 3].ToString());
                        }
                        // Same compaction as above, applied to the second group's unit names.
                        var removedCount = 0;
                        for (int k = 0; k < INVEPORT_1.Count() + removedCount; k++)
                        {
                            if (INVEPORT_1[k - removedCount] == "" || INVEPORT_1[k - removedCount] == null)
                            {
                                INVEPORT_1.RemoveAt(k - removedCount);
                                removedCount++;
                            }
                        }
                    }
                }


                //查询资产表
                var sqldataAsset_t = MySQL.ReadDataFromSQL(SQLname, SQLAsset);
                // Column 1 of the asset table is the device name, column 2 the inverter name, and
                // column 12 the type that selects the group.
                var inname = new List<string>(); var aesname = new List<string>();
                var inname_SI = new List<string>(); var aesname_SI = new List<string>();
                if (sqldataAsset_t.Rows.Count > 0)
                {
                    for (int i = 0; i < sqldataAsset_t.Rows.Count; i++)
                    {
                        if (sqldataAsset_t.Rows[i][12].ToString() != "Simotion")
                        {
                            inname.Add(sqldataAsset_t.Rows[i][1].ToString());
                            aesname.Add(sqldataAsset_t.Rows[i][2].ToString());
                        }
                        else
                        {
                            inname_SI.Add(sqldataAsset_t.Rows[i][1].ToString());
                            aesname_SI.Add(sqldataAsset_t.Rows[i][2].ToString());
                        }
                    }
                    // Only the device-name lists are de-duplicated. The inverter-name lists keep
                    // repeats.
                    inname = inname.Distinct().ToList();
                    inname_SI = inname_SI.Distinct().ToList();
                }

                // Each configured list is compared with the matching asset list, keeping the two
                // type groups apart. Every value in the four results is then deleted from the
                // asset table.
                var inversame = Assetisrepeat(INVEIP, inname);
                var aesucame = Assetisrepeat(INVEPORT, aesname);

                var inversame_SI = Assetisrepeat(INVEIP_1, inname_SI);
                var aesucame_SI = Assetisrepeat(INVEPORT_1, aesname_SI);
                if (inversame.Count > 0)
                {//删除IP 资产重复
                    for (int i = 0; i < inversame.Count; i++)
                    {
                        // Deletes by the "设备名称" column. The last argument is "" for the first
                        // group and the type literal for the second group, so the two groups are
                        // deleted separately.
                        MySQL.DelSQLFiledvalue(SQLname, SQLAsset, "设备名称", inversame[i], "");
                    }
                }
                if (aesucame.Count > 0)
                {//删除PORT 资产重复
                    for (int i = 0; i < aesucame.Count; i++)
                    {
                        // Same as above, but matches on the "变频器名称" column for unit names.
                        MySQL.DelSQLFiledvalue(SQLname, SQLAsset, "变频器名称", aesucame[i], "");
                    }
                }

                if (inversame_SI.Count > 0)
                {//删除IP 资产重复
                    for (int i = 0; i < inversame_SI.Count; i++)
                    {
                        // Second group: device names, passing the type literal so only that group
                        // is touched.
                        MySQL.DelSQLFiledvalue(SQLname, SQLAsset, "设备名称", inversame_SI[i], "Simotion");
                    }
                }
                if (aesucame_SI.Count > 0)
                {//删除PORT 资产重复
                    for (int i = 0; i < aesucame_SI.Count; i++)
                    {
                        // Second group: unit names, again passing the type literal.
                        MySQL.DelSQLFiledvalue(SQLname, SQLAsset, "变频器名称", aesucame_SI[i], "Simotion");
                    }
                }
            }


            #region 关闭所有主线程
            ///< summary>
            ///介绍 : 关闭所有主线程
            ///</summary>
            public static void CloseAllThread()
            {
                //读取变频器个数
                for (int i = 0; i < CUnumber; i++)
                {
                }
                // Environment.Exit ends the whole process with code 0, even while other foreground
                // threads are running. Nothing after a call to this method runs.
                System.Environment.Exit(0);
            }
            #endregion

            #region 自动备份数据库,删除3个月前的数据
            ///< summary>
            ///介绍 : 自动备份数据库,删除3个月前的数据
            ///</summary>
            public static void Backup()
            {
                // Threshold in GB. Below 30 GB free a warning is logged. Table dropping, once
                // started, continues until free space reaches expat + 20 = 50 GB.
                int expat = 30;
                // Same backup folder layout that BackUpSQL builds under the MySQL data directory.
                string path = 
                    MySQL.GetMySqlInstallPath(SQLname) + SQLDataPath + "\\" + SQLBackupPath + "\\";
                string mysqlpath =//获取mysql安装目录
                    MySQL.GetMySqlInstallPath(SQLname);
                long Directopry = 0;
                try
                {
                    #region 获取数据库文件所在磁盘的总大小和剩余量

                    // Integer division truncates at each step, so a folder smaller than 1 GB gives
                    // 0, which the next check guards against.
                    Directopry = GetDirectoryLength(mysqlpath) / 1024 / 1024 / 1024; //单位为GB

                    if (Directopry != 0)
                    {
                        // Divides the whole free GB on the drive named by the path's first
                        // character by the folder size in GB. The nonzero check above avoids a
                        // DivideByZeroException.
                        var rest = GetHardDiskSpace(mysqlpath.Substring(0, 1)) / Directopry;
                    }

                    // DriveInfo accepts a full path and uses its root drive.
                    DriveInfo drive = new DriveInfo(mysqlpath);

                    long freeBytes = drive.AvailableFreeSpace;

                    // For example, 25 GB free is under 30, so the warning is logged and the loop
                    // below runs.
                    if (freeBytes / 1024 / 1024 / 1024 < expat)
                    {
                        MethodLibrary.WriteLog(MySQL.Logpath, "数据库所在盘空间不足30G");
                    }

                    #endregion
                    #region 删除数据

                    // Looks six months back. The date's "yyyy_MM" prefix is appended to the
                    // real-data table base name.
                    int LastPossibeMonth = 6;

                    DateTime dt = DateTime.Now;
                    // DateTime.Now already has Kind Local, so ToLocalTime returns the same value.
                    dt = dt.ToLocalTime();


                    dt = dt.AddMonths(-LastPossibeMonth);

                    // "yyyy_MM_dd".Substring(0, 7) keeps just the "yyyy_MM" part.
                    var sqlname = SQLRealDataSheetName + dt.ToString("yyyy_MM_dd").Substring(0, 7);

                    var Tablequeryinfo = MySQL.GetAllTableName(SQLname, sqlname);//获取所有表

                    //根据表名找到最早的表，然后依次删除表
                    var Sortinfo = Tablequeryinfo.TableNames.Where(s => Regex.IsMatch(s, @"\d{4}_\d{2}$"))
      .OrderBy(s => GetDateTimeFromSuffix(s)).ToList();
                    int num = 0;
                    // Free space is read again after each drop, so tables are removed one at a
                    // time only until 50 GB is free. An exception from any step goes to the catch
                    // below, is logged, and the method returns.
                    while (freeBytes / 1024 / 1024 / 1024 < expat + 20)
                    {
                        //删除数据
                        MySQL.DropTable(SQLname, Sortinfo[num]);
                        freeBytes = drive.AvailableFreeSpace;
                        num++;
                    }

                    #endregion
                }
                catch (Exception ex) { MethodLibrary.WriteLog(LogPath, "删除数据错误" + ex?.ToString() + "_________" + ex.StackTrace); }
            }

            private static DateTime GetDateTimeFromSuffix(string str)
            {
                // The anchored pattern takes the trailing "yyyy_MM" of a table name. A name
                // without it throws ArgumentException, and a non-existent month such as 13 makes
                // ParseExact throw FormatException.
                string pattern = @"\d{4}_\d{2}$";
                Match match = Regex.Match(str, pattern);
                if (!match.Success)
                {
                    throw new ArgumentException("Invalid string format");
                }
                // A null provider means the current culture is used for parsing.
                return DateTime.ParseExact(match.Value, "yyyy_MM", null);
            }
            #region 获取磁盘剩余容量

            ///< summary>
            /// c#获取磁盘剩余容量
            /// 磁盘容量
            /// 使用情况consume
            /// 磁盘剩余free(返回这个值)
            ///</summary>
            public static long GetHardDiskSpace(string str_HardDiskName)
            {
                // Takes just a drive letter and appends ":\" to match DriveInfo.Name on Windows.
                // If no drive matches, 0 is returned.
                long free = new long();
                str_HardDiskName = str_HardDiskName + ":\\";
                System.IO.DriveInfo[] drives = System.IO.DriveInfo.GetDrives();
                foreach (System.IO.DriveInfo drive in drives)
                {
                    if (drive.Name == str_HardDiskName)
                    {
                        // Returns whole GB, truncated. TotalFreeSpace ignores per-user quotas,
                        // unlike the AvailableFreeSpace used in Backup.
                        free = drive.TotalFreeSpace / (1024 * 1024 * 1024);
                    }
                }
                return free;
            }
            #endregion
            #region 获取最早备份的文件对应的时间距离上次数据的时间差
            /// <summary>
            /// For each path, takes the absolute day gap between the file's creation time and
            /// LastSQLDate, then returns the smallest. Duration() makes files created after the
            /// date count the same as before it. Days truncates, so 1 day 23 hours gives 1. An
            /// empty list makes Min throw InvalidOperationException. Convert.ToDateTime parses the
            /// date with the current culture.
            /// </summary>
            public static int GetBackupFileTime(ArrayList path, string LastSQLDate)
            {
                List<int> shuzu = new List<int>();
                TimeSpan[] Time = new TimeSpan[path.Count];
                for (int i = 0; i < path.Count; i++)
                {
                    System.IO.FileInfo FI = new System.IO.FileInfo(path[i].ToString());
                    DateTime createdTime = FI.CreationTime;
                    DateTime lastDate = Convert.ToDateTime(LastSQLDate);
                    Time[i] = lastDate.Subtract(createdTime).Duration();
                    shuzu.Add(Time[i].Days);
                }
                return shuzu.Min();
            }

            #region 获取文件夹大小。
            /// <summary>
            /// Recursively sums the sizes of all files in bytes. A path that is not an existing
            /// directory is measured as a single file and logged, and FileSize throws
            /// FileNotFoundException if it is not a file either.
            /// </summary>
            public static long GetDirectoryLength(string dirPath)
            {
                long len = 0;
                if (!(System.IO.Directory.Exists(dirPath)))
                {
                    len = FileSize(dirPath);
                    MethodLibrary.WriteLog(LogPath, "找不到数据库文件" + dirPath);
                }
                else
                {
                    DirectoryInfo di = new DirectoryInfo(dirPath);//定义一个DirectoryInfo对象
                    foreach (System.IO.FileInfo fi in di.GetFiles())
                    {//通过GetFiles方法，获取di目录中的所有文件的大小
                        len += fi.Length;
                    }
                    System.IO.DirectoryInfo[] dis = di.GetDirectories();
                    if (dis.Length > 0)
                    {
                        for (int i = 0; i < dis.Length; i++)
                        {
                            // Subfolders with a LinkTarget (symbolic links or junctions) are
                            // skipped, so linked trees are not counted and link cycles cannot
                            // recurse forever.
                            if (dis[i].LinkTarget == null) len += GetDirectoryLength(dis[i].FullName);
                        }
                    }
                }
                return len;
            }
            #endregion


            public static long FileSize(string filePath)
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(filePath);
                // FileInfo.Length throws FileNotFoundException when the file does not exist.
                return fi.Length;
            }
            #endregion
            #region 备份数据
            public static void BackUpSQL()
            {
                StringBuilder stringBuilder = new StringBuilder();
                StringBuilder stingB = new StringBuilder();

                DateTime now = DateTime.Now;
                now = now.ToLocalTime();

                // The "G" format depends on the current culture. Removing "-", ":", spaces and "/"
                // leaves mostly digits for the file name, but culture text such as AM/PM markers
                // would remain.
                stingB.AppendFormat("{0}", now.ToString("G")).
                    Replace("-", "").//去除“-”
                Replace(":", "").//去除“：”
                Replace(" ", "").//去除空格
                Replace("/", "");//去除“/”
                string timeStamp = stingB.ToString();

                // The folder must exist first, because mysqldump -r writes the file directly to
                // that path.
                if (!System.IO.Directory.Exists(MySQL.GetMySqlInstallPath(SQLname) + SQLDataPath + "\\" + SQLBackupPath + "\\"))//判断所指目录是否存在
                    System.IO.Directory.CreateDirectory(MySQL.GetMySqlInstallPath(SQLname) + SQLDataPath + "\\" + SQLBackupPath + "\\");

                string backupFile = MySQL.GetMySqlInstallPath(SQLname) + SQLDataPath + "\\" + SQLBackupPath + "\\" + timeStamp + ".sql";

                // --quick streams rows, --lock-tables locks tables while dumping, and --force
                // continues past errors. The -r target is quoted so paths containing spaces work.
                // Connects to localhost port 3306 as root with the configured password, using gbk
                // encoding.
                stringBuilder.AppendFormat("mysqldump --quick --host=localhost --default-character-set=gbk --lock-tables --verbose  --force --port=3306 --user=root --password=" + MySQL.SQLpassword + " " + SQLname + " -r " + "\"{0}\"", backupFile);
                // Runs the command from the bin folder of the MySQL install.
                Cmd.StartCmd(MySQL.GetMySqlInstallPath(SQLname) + "bin", stringBuilder.ToString());
            }
            #endregion 备份数据库


            #region key包含授权
            private static void CheckLicenceFromKey(ThreadParameterStruct[][] KeyInfo)
            {
                #region Key文件授权
                var checkLicens = false;//检查软件授权是否到期
                int checktimes = 0;
                while (checkLicens == false)
                {
                    // The reader and writer share one stream. Once the reader has consumed the
                    // file, anything the writer writes lands after the existing content.
                    FileStream fs = new FileStream(KeyPath, FileMode.Open);
                    StreamReader sr = new StreamReader(fs);
                    StreamWriter sw = new StreamWriter(fs);
                    try
                    {
                        if (File.Exists(KeyPath))
                        {
                            var nullEncrypted = enc.DesEncrypt(null);
                            List<string> sb = new List<string>();
                            string s;
                            while ((s = sr.ReadLine()) != null)
                            {
                                sb.Add(s);
                            }
                            var d1 = sb[0].ToString();
                            var d2 = sb[1].ToString();
                            string d3 = null;
                            var Dec = enc.DesDecrypt(d1).Substring(enc.DesDecrypt(d1).Length - 8);
                            var SN = enc.DesDecrypt(d1).Substring(0, enc.DesDecrypt(d1).Length - 8);
                            var Encry = enc.DesDecrypt(d2).Substring(0, 8);
                            var EndTime = enc.DesDecrypt(d2).Substring(8, 10);
                            int EncryTime = Convert.ToInt32(enc.DesDecrypt(d2).Substring(18, enc.DesDecrypt(d2).Length - 18));
                            DateTime DT1;
                            var LocalTime = DateTime.Now;
                            LocalTime = LocalTime.ToLocalTime();

                            // DT1 is today at midnight, so SJI is the whole number of days left
                            // until the end date.
                            DT1 = Convert.ToDateTime(LocalTime.ToString("yyyy-MM-dd"));
                            LocalTime = Convert.ToDateTime(EndTime);
                            var DT3 = LocalTime.Subtract(DT1);//获取相差天数
                            int SJI = Convert.ToInt32(DT3.TotalDays);
                            // Between 1 and 30 days left logs a warning but still allows
                            // validation. Zero or fewer days means expired.
                            if (SJI <= 30 && SJI > 0)
                            {
                                MethodLibrary.WriteLog(LogPath, "授权还有" + SJI + "天即将到期，请重新购买授权");
                            }
                            if (SJI > 0)
                            {
                                for (int i = 0; i < KeyInfo.Count(); i++)
                                {
                                    var SNnumber = KeyInfo[i][0].SNnumber;
                                    var CUOperateTime = KeyInfo[i][0].CUOperateTime;
                                    if (SNnumber == SN)
                                    {
                                        int DF;
                                        // A third line is the saved baseline. Without one, the
                                        // controller's current operating time is encrypted and
                                        // appended as that line, so the first run starts from zero
                                        // elapsed time.
                                        if (sb.Count > 2)
                                        {

                                            d3 = sb[2];
                                            DF = Convert.ToInt32(enc.DesDecrypt(d3));

                                        }
                                        else
                                        {
                                            sb.Add(enc.DesEncrypt(CUOperateTime));
                                            d3 = sb[2];
                                            sw.Write(Environment.NewLine);
                                            sw.Write(sb[2]);
                                            DF = Convert.ToInt32(CUOperateTime);
                                        }
                                        // Valid when the operating time used since the baseline is
                                        // below the allowance. For example, 1500 - 1000 = 500 <
                                        // 800 passes.
                                        if (Convert.ToInt32(CUOperateTime) - DF < EncryTime)
                                        {
                                            checkLicens = true;
                                            MethodLibrary.WriteLog(LogPath, "授权正确");
                                            break;
                                        }

                                    }
                                }
                            }
                            if (SJI <= 0)
                            {
                                MethodLibrary.WriteLog(LogPath, "授权到期，请重新购买授权");
                                checkLicens = false;
                            }
                            // Streams are closed at the end of each pass and a fresh stream is
                            // opened on the next pass.
                            sw.Close();
                            sr.Close();
                            fs.Close();
                        }
                        else
                        {
                            MethodLibrary.WriteLog(LogPath, "没有key文件，请检查配置目录下key文件");
                            // Thrown so that the catch below logs the message and closes the
                            // streams.
                            throw new ArgumentNullException() { };
                        }
                    }
                    catch (Exception ex)
                    {
                        MethodLibrary.WriteLog(LogPath, ex + "key文件不正确，请检查key文件，程序已退出");
                        sw.Close();
                        sr.Close();
                        fs.Close();
                    }


                    // After the 51st failed pass, logs and returns. The caller cannot tell this
                    // apart from success.
                    checktimes++;
                    if (checktimes > 50)
                    {
                        MethodLibrary.WriteLog(LogPath, "无法通过key验证，程序已退出"); return;
                    }
                }
                #endregion Key文件授权
            }
            #endregion

            #region mysql包含授权
            /// <summary>
            /// licensekey row 0 column 1 decrypts to: characters 0..3, whose fourth character is
            /// stored as CUnumber; 4..9 an expiry as yyMMdd, read as "20yy-MM-dd"; 10..12 a
            /// three-digit operating-time allowance; and 13 onward the serial number. Text shorter
            /// than 13 characters throws and is caught. The loop has no attempt limit, so the
            /// method returns only true, or keeps looping.
            /// </summary>
            private static bool CheckLicenceFromMySQL(ThreadParameterStruct[][] KeyInfo)
            {
                bool checkLicens = false;
                int checktimes = 0;

                string SQLTableName = "licensekey";
                string SQLTableNameculifeday = "licensekeyculifeday";
                ArrayList argument = new ArrayList();
                string currecttoday = "";
                string storedtoday = "";
                int count = 0;
                while (checkLicens == false)
                {
                    try
                    {
                        // count only limits the progress messages to the first pass.
                        count++;
                        if (count < 2)
                        {
                            MethodLibrary.WriteLog(MySQL.Logpath, "开始读取授权");
                        }
                        var sqldata1m = MySQL.ReadDataFromSQL(SQLname, SQLTableName);

                        // licensekeyculifeday row 0 holds the operating-time baseline in column 2
                        // and the date it was last validated in column 3.
                        var sqldata1A = MySQL.ReadDataFromSQL(SQLname, SQLTableNameculifeday);//合并授权表                                               
                        if (sqldata1m.Rows.Count != 0)
                        {
                            var d1 = sqldata1m.Rows[0][1].ToString();
                            var d2 = enc.DesDecrypt(d1);
                            var Srlettencide = d2.Length;
                            // For example, a 20-character decrypted text gives a 7-character
                            // serial number.
                            var SN = d2.Substring(13, d2.Length - 13);
                            var Encry = Convert.ToInt32(d2.Substring(10, 3));
                            var str = "20" + d2.Substring(4, 2) + "-" + d2.Substring(6, 2) + "-" + d2.Substring(8, 2);
                            string str1 = d2.Substring(0, 4);
                            string str2 = str1.Substring(str1.Length - 1, 1);
                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "CUnumber", "1", str2);
                            DateTime DT1;
                            var LocalTime = DateTime.Now;
                            LocalTime = LocalTime.ToLocalTime();
                            DT1 = Convert.ToDateTime(LocalTime.ToString("yyyy-MM-dd"));
                            LocalTime = Convert.ToDateTime(str);
                            var DT3 = LocalTime.Subtract(DT1);//获取相差天数
                            // Days from today to the expiry date. This value is written to
                            // lifedays on every pass.
                            int SJI = Convert.ToInt32(DT3.TotalDays);
                            LocalTime = DateTime.Now;
                            LocalTime = LocalTime.ToLocalTime();
                            storedtoday = LocalTime.ToString("yyyy-MM-dd");
                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "lifedays", "1", SJI.ToString());
                            if (count < 2)
                            {
                                MethodLibrary.WriteLog(MySQL.Logpath, "更新授权天数");
                            }
                            if (SJI > 0)
                            {
                                for (int i = 0; i < KeyInfo.Count(); i++)
                                {
                                    if (count < 2)
                                    {
                                        MethodLibrary.WriteLog(MySQL.Logpath, "查看SN," + i);
                                    }
                                    var SNnumber = "";
                                    // Uses SNnumber when it is set. Otherwise takes the last
                                    // SN.Length characters of r7843SNnumber; if that value is
                                    // shorter, Substring throws and the pass is retried.
                                    if (KeyInfo[i][0].SNnumber != "")
                                    {
                                        SNnumber = KeyInfo[i][0].SNnumber; 
                                    }
                                    else
                                    {
                                        SNnumber = KeyInfo[i][0].r7843SNnumber;
                                        SNnumber = SNnumber.Substring(SNnumber.Length - SN.Length);
                                    }
                                   
                                    if (count < 2)
                                    {
                                        MethodLibrary.WriteLog(MySQL.Logpath, "SN:" + SNnumber+","+i + "," + SN);
                                    }
                                    var CUOperateTime = KeyInfo[i][0].CUOperateTime;
                                    if (SNnumber == SN)
                                    {

                                        MethodLibrary.WriteLog(MySQL.Logpath, "SN正常");
                                        // More than 360 days left counts as valid without any
                                        // operating-time check, and lifedays is shown as 999.
                                        // continue keeps scanning the other controllers.
                                        if (SJI > 360)
                                        {
                                            checkLicens = true;
                                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "lifedays", "1", "999");
                                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "1");
                                            continue;
                                        }
                                        //检查购买授权合并授权或授权时间小于授权一年以内
                                        if (sqldata1A.Rows.Count > 0)
                                        {
                                            int DF = Convert.ToInt32(sqldata1A.Rows[0][2]);
                                            currecttoday = sqldata1A.Rows[0][3].ToString();

                                            if (DateTime.TryParse(currecttoday, out DateTime valueTime))
                                            {

                                                var DT4 = DT1.Subtract(Convert.ToDateTime(currecttoday));
                                                // Today must be on or after the stored date. An
                                                // earlier today is treated as a wrong system clock:
                                                // the flag is set to 0 and the pass ends without
                                                // validating.
                                                if (Convert.ToInt32(DT4.TotalDays) >= 0)
                                                {
                                                    // Same rule as the key file: the operating time used
                                                    // since the stored baseline must be below the
                                                    // three-digit allowance. On success, today's date is
                                                    // stored.
                                                    if (Convert.ToInt32(CUOperateTime) - DF < Encry)
                                                    {
                                                        checkLicens = true;
                                                        MethodLibrary.WriteLog(LogPath, "授权正确");
                                                        checktimes = 0;
                                                        MySQL.UpdateLifeDays(SQLname, SQLTableNameculifeday, "day", "1", storedtoday);
                                                        MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "1");
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    checkLicens = false;
                                                    MethodLibrary.WriteLog(LogPath, "系统时间不正确");
                                                    MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "0");
                                                    checktimes = 0;
                                                    break;
                                                }
                                            }

                                            // Reached both when the stored date does not parse and
                                            // when it parses and is not in the future but the
                                            // operating-time check fails. In either case today's
                                            // date is stored, the flag is written, and scanning
                                            // moves to the next controller.
                                            MethodLibrary.WriteLog(MySQL.Logpath, "时间格式错误，" + DF + "," + currecttoday);

                                            LocalTime = DateTime.Now;
                                            LocalTime = LocalTime.ToLocalTime();
                                            string Td = LocalTime.ToString("yyyy-MM-dd");
                                            MySQL.UpdateLifeDays(SQLname, SQLTableNameculifeday, "day", "1", Td);
                                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "1");
                                            continue;
                                        }
                                        else
                                        {
                                            //update最后使用时间并写入第一次使用时间
                                            argument.Add("CUlifedays");
                                            argument.Add(CUOperateTime);
                                            argument.Add(storedtoday);
                                            if (!DateTime.TryParse(storedtoday, out DateTime valueTime))
                                            {
                                                break;
                                            }
                                            MySQL.WriteInverterDataToMysql(SQLname, SQLTableNameculifeday, argument);
                                            checkLicens = true;
                                            MethodLibrary.WriteLog(LogPath, "授权正确");
                                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "1");
                                            checktimes = 0;
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        if (count < 2)
                                        {
                                            MethodLibrary.WriteLog(MySQL.Logpath, "SN不正常，" + SNnumber + "," + i + "," + SN);
                                        }
                                    }
                                }
                            }
                            // Expired licences write 0 to isvalidate on every failing pass.
                            if (SJI <= 0)
                            {
                                if (checktimes > 5)
                                {
                                    MethodLibrary.WriteLog(LogPath, "授权到期，请重新购买授权");
                                }
                                MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "0");
                                checkLicens = false;
                            }
                        }
                        else
                        {
                            if (checktimes > 5)
                            {
                                MethodLibrary.WriteLog(LogPath, "没有license，请检查数据库");
                            }
                            // An empty licence table also clears the validity flag, and the loop
                            // reads the table again.
                            MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "0");

                        }

                    }
                    catch (Exception ex)
                    {
                        // Errors from decryption, Substring or parsing are logged together with
                        // the last stored date. The loop retries immediately with no delay.
                        MethodLibrary.WriteLog(LogPath, ex + "无法通过key验证，程序无法执行,获取key程序报错" + currecttoday);
                        MySQL.UpdateLifeDays(SQLname, SQLTableName, "isvalidate", "1", "0");
                    }
                }

                count = 0;


                return checkLicens;
            }
            #endregion

            #region 变频器个数


            #region 变频器个数
            /// <summary>
            /// Reads licensekey until it has a row, then stores the fourth character of the
            /// decrypted key as CUnumber. While the table is empty, the loop keeps rereading it
            /// with no delay.
            /// </summary>
            private static void CUnumbers()
            {
                string SQLTableName = "licensekey";
                bool checkLicens = false;

                #region SQL授权

                while (checkLicens == false)
                {
                    var sqldata1m = MySQL.ReadDataFromSQL(SQLname, SQLTableName);
                    if (sqldata1m.Rows.Count != 0)
                    {
                        var d1 = sqldata1m.Rows[0][1].ToString();
                        var d2 = enc.DesDecrypt(d1);
                        var Srlettencide = d2.Length;
                        // Same key layout as CheckLicenceFromMySQL. The serial, allowance and date
                        // are parsed here, so a malformed key throws.
                        var SN = d2.Substring(13, d2.Length - 13);
                        var Encry = Convert.ToInt32(d2.Substring(10, 3));
                        var str = "20" + d2.Substring(4, 2) + "-" + d2.Substring(6, 2) + "-" + d2.Substring(8, 2);
                        string str1 = d2.Substring(0, 4);
                        string str2 = str1.Substring(str1.Length - 1, 1);
                        MySQL.UpdateLifeDays(SQLname, SQLTableName, "CUnumber", "1", str2);


                        checkLicens = true;
                    }
                }
                #endregion
            }
            #endregion
            #endregion


            #region 响

            /// <summary>
            /// 
            /// 删除连接失败的时间段
            /// </summary>
            public static void DelValidData()
            {                                //--查询有没有需要删除的数据
                // Works only on the current month's tables. LastDay from the real-data table is
                // passed to DelWrongStatus for it and for the three related monthly tables.
                string DelName = "";

                //RealData_20210721
                DateTime dt = DateTime.Now;
                dt = dt.ToLocalTime();
                // "yyyy_MM_dd".Substring(0, 7) gives the "yyyy_MM" table suffix.
                var monthSuffix = dt.ToString("yyyy_MM_dd").Substring(0, 7);


                DelName = MySQL.SQLDataExistDay(SQLname, SQLRealDataSheetName + monthSuffix).LastDay;
                MySQL.DelWrongStatus(SQLname, SQLRealDataSheetName + monthSuffix, DelName);
                MySQL.DelWrongStatus(SQLname, SQLRealData_ALMSheetName + monthSuffix, DelName);
                MySQL.DelWrongStatus(SQLname, SQLRealData_BLMSheetName + monthSuffix, DelName);
                MySQL.DelWrongStatus(SQLname, SQLRealData_SLMSheetName + monthSuffix, DelName);

            }
            #endregion

            #endregion
        }
    }
}
