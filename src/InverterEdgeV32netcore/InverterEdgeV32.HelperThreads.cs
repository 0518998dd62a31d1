/*
 * Runs the background jobs of ThreadStruct. A timer pass checks the licence, records events and
 * faults, writes fixed parameters and points each controller's two traces at a drive. Other timers
 * create monthly and yearly database tables. A set-up step turns the user parameter table into S7
 * connections and starts one endless reader thread per device and drive pair, and a trial counter
 * limits unlicensed use. AuxThread1 and the reader threads share the envent event: AuxThread1
 * resets it at the start of its pass and sets it at the end, and each reader waits on it before
 * every read cycle. The one-argument AuxThread methods build a timer whose Tag carries the
 * caller's argument and attach the matching Elapsed handler. Auxnumber and Auxnumber2 keep each
 * controller's trace selection between passes, while LicenseStatus and trylicense hold licence
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Timers;
using System.Threading;
using System.Diagnostics;
using Sharp7;
using static InverterEdgeV32netcore.MethodLibrary;
using System.Linq;

namespace InverterEdgeV32netcore
{
    internal partial class InverterEdgeV32
    {
        #region 主程序

        public partial class Program
        {
            #region 定义方法线程
            /// <summary>
            /// 线程结构体
            /// </summary>
            public partial class ThreadStruct
            {
                /// <summary>
                /// 数据请求池轮询
                /// </summary>
                /// <param name="sender"></param>
                public void AuxThread1(object sender, ElapsedEventArgs e)
                {
                    // The timer's Tag must hold a ThreadAuxSet; these casts run outside the try
                    // block, so a wrong Tag throws out of the handler before envent is touched.
                    MyTimer timer = (MyTimer)sender;
                    ThreadAuxSet cf = (ThreadAuxSet)timer.Tag;
                    // Resetting the shared event holds the ThreadDefined reader loops at their
                    // WaitOne until this pass calls Set, either after the trace set-up or in the
                    // catch block, so readers do not begin a new cycle while this pass runs.
                    envent.Reset();
                    MethodLibrary.Delayms(1000);
                    MethodLibrary.WriteLog(LogPath, "辅助线程1开始");
                    bool w = false;
                    try
                    {
                        // The licensekey table is read on every pass, but its row 0, column 2 is
                        // only looked at when Havesimotion is false; an empty table then throws on
                        // Rows[0] and the pass ends in the catch block.
                        DataTable dt = MySQL.ReadDataFromSQL(SQLname, "licensekey");//读取数据中授权是否为一年
                        if (Havesimotion)
                        {
                            MethodLibrary.WriteLog(LogPath, "授权检测");
                            // With Havesimotion set, a temporary licence is checked again on each
                            // pass and LicenseStatus is replaced with the result, while a
                            // permanent one is only logged; w stays false in this branch, so going
                            // on depends solely on LicenseStatus.PermanentLicesence.
                            if (LicenseStatus.TempLicesence)
                            {
                                MethodLibrary.WriteLog(LogPath, "非永久授权");
                                LicenseStatus = InverterEdgeNetCore.CheckLisence.CheckLicenseOK(LogPath);
                            }
                            else
                            {
                                MethodLibrary.WriteLog(LogPath, "永久授权");
                            }
                        }
                       else if(dt.Rows[0][2].ToString() == "1")
                        {
                            // Without Havesimotion the stored flag decides: only the exact text
                            // "1" in column 2 lets the pass go on, unless LicenseStatus already
                            // reports a permanent licence.
                            w = true;
                        }
                        else
                        {
                            w = false;
                        }

                        if (w || LicenseStatus.PermanentLicesence)
                        {
                            // md is indexed by controller position in its first dimension; only
                            // element [0] of each inner array is used in this method, and md[0][0]
                            // also carries the list of offline positions.
                            ThreadParameterStruct[][] md = cf.DataToAux;
                            MethodLibrary.WriteLog(LogPath, "事件记录");
                            // AuxEvent, FaultAlarmRecord and FixParameters get the same md array
                            // and run before DelValidData and before the trace set-up; an
                            // exception in any of them skips the rest of the pass and goes to the
                            // catch block.
                            AuxEvent(md);//读报警状态并存数据库
                            MethodLibrary.WriteLog(LogPath, "辅助1故障记录");
                            FaultAlarmRecord(md);//故障记录
                            MethodLibrary.WriteLog(LogPath, "辅助1固定参数写入");
                            FixParameters(md);//固定参数
                            MethodLibrary.WriteLog(LogPath, "删除无效数据");
                            DelValidData();

                            // The drive configuration table is read fresh on each pass and then
                            // trimmed in memory only; nothing in this method writes it back.
                            DataTable dx = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);
                            if (md[0][0].OfflineNO.Count != 0)
                            {
                                // Offline positions are removed from the last entry to the first,
                                // so that with positions stored in ascending order each removal
                                // leaves the smaller positions still pointing at the same rows;
                                // positions outside 0..Rows.Count-1 are skipped. Example: offline
                                // {1, 3} on five rows removes row 3, then row 1, leaving original
                                // rows 0, 2 and 4.
                                for (int i = md[0][0].OfflineNO.Count - 1; i >= 0; i--)
                                {
                                    int index = (int)md[0][0].OfflineNO[i];
                                    if (index >= 0 && index < dx.Rows.Count)
                                    {
                                        dx.Rows.RemoveAt(index);
                                    }
                                }
                            }

                            // Clone copies only the columns, so WittenData starts empty and
                            // receives every remaining row whose column 1 is not "Simotion". The
                            // trace loop treats row i of this table as controller i in md,
                            // Auxnumber and Auxnumber2, so those must follow the same order and be
                            // at least as long.
                            DataTable WittenData = dx.Clone();

                            for (int i = 0; i < dx.Rows.Count; i++)
                            {
                                if (dx.Rows[i][1].ToString() != "Simotion")
                                {
                                    WittenData.ImportRow(dx.Rows[i]);
                                }
                            }

                            MethodLibrary.WriteLog(LogPath, "切换trace轴");
                            int[] num = new int[WittenData.Rows.Count];
                            if (WittenData != null)
                            {

                                for (int i = 0; i < WittenData.Rows.Count; i++)//获取可写的变频器
                                {
                                    if (md[i][0].trace1.VectorType.ToString() == "S120MM")
                                    {
                                        num[i] += 1;
                                    }
                                }

                                string[] trace1number = new string[WittenData.Rows.Count];
                                string[] trace2number = new string[WittenData.Rows.Count];
                                string[] trace2Sampling = new string[WittenData.Rows.Count];
                                for (int i = 0; i < WittenData.Rows.Count; i++)
                                {
                                    // Column 16 switches tracing on for a row unless it holds the
                                    // text "false"; columns 12 and 13 name the drive for trace 1
                                    // and trace 2, and column 14 is the trace 2 sampling text,
                                    // passed on unchanged.
                                    if (WittenData.Rows[i][16].ToString() != "false")
                                    {
                                        trace1number[i] = WittenData.Rows[i][12].ToString();
                                        trace2number[i] = WittenData.Rows[i][13].ToString();
                                        trace2Sampling[i] = WittenData.Rows[i][14].ToString();
                                        // "roll" or an empty name moves trace 1 to the next drive
                                        // on every pass. Example with three drives in
                                        // TraceInverterNo: a counter of 1 becomes 2 and stays,
                                        // while a counter of 2 becomes 3, which is not below 3, so
                                        // it wraps to 0. With an empty TraceInverterNo the counter
                                        // is only incremented.
                                        if (trace1number[i] == "roll" || trace1number[i] == "")
                                        {
                                            Auxnumber[i] = Auxnumber[i] + 1;
                                            if (md[i][0].trace1.TraceInverterNo.Count != 0)
                                            {
                                                if (Auxnumber[i] < md[i][0].trace1.TraceInverterNo.Count)
                                                {
                                                    Auxnumber[i] = Auxnumber[i];
                                                }
                                                else
                                                {
                                                    Auxnumber[i] = 0;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A fixed name selects the first drive in VectorName
                                            // whose text equals it and stores that position in
                                            // both TraceByCustomer and Auxnumber; with no match,
                                            // both keep their values from the previous pass.
                                            for (int j = 0; j < md[i][0].trace1.VectorName.Count; j++)
                                            {
                                                if (md[i][0].trace1.VectorName[j].ToString() == trace1number[i])
                                                {
                                                    md[i][0].trace1.TraceByCustomer = j;
                                                    Auxnumber[i] = j;
                                                    break;
                                                }
                                            }

                                        }

                                        // Trace 2 rotates or is fixed by name in the same way,
                                        // using its own counter Auxnumber2 and the drive lists in
                                        // trace2.
                                        if (trace2number[i] == "roll" || trace2number[i] == "")
                                        {
                                            Auxnumber2[i] = Auxnumber2[i] + 1;
                                            if (md[i][0].trace2.TraceInverterNo.Count != 0)
                                            {
                                                if (Auxnumber2[i] < md[i][0].trace2.TraceInverterNo.Count)
                                                {

                                                    Auxnumber2[i] = Auxnumber2[i];
                                                }
                                                else
                                                {
                                                    Auxnumber2[i] = 0;
                                                }
                                            }
                                        }
                                        else
                                        {

                                            for (int j = 0; j < md[i][0].trace2.VectorName.Count; j++)
                                            {
                                                if (md[i][0].trace2.VectorName[j].ToString() == trace2number[i])
                                                {
                                                    md[i][0].trace2.TraceByCustomer = j;
                                                    Auxnumber2[i] = j;
                                                    break;
                                                }
                                            }

                                        }
                                        // The selected position indexes TraceInverterNo,
                                        // VectorType and VectorName of trace1 together, so these
                                        // lists must be parallel; the drive number is narrowed
                                        // with Convert.ToInt16, which throws for values outside
                                        // the Int16 range.
                                        MethodLibrary.WriteLog(LogPath, "trace设置," + Auxnumber[i].ToString() + "," + md[i][0].trace1.VectorName[Auxnumber[i]].ToString());
                                        Trace1Active(md[i][0].trace1.TraceS7Client, Convert.ToInt16(md[i][0].trace1.TraceInverterNo[Auxnumber[i]]), md[i][0].trace1.VectorType[Auxnumber[i]].ToString(), md[i][0].trace1.VectorName[Auxnumber[i]].ToString());

                                        // Trace 2 is only set up when the drive just chosen for
                                        // trace 1 has type "S120MM"; it then uses the trace 2
                                        // selection and the raw sampling text from column 14.
                                        if (md[i][0].trace1.VectorType[Auxnumber[i]].ToString() == "S120MM")
                                        {
                                            Trace2Active(md[i][0].trace2.TraceS7Client, Convert.ToInt16(md[i][0].trace2.TraceInverterNo[Auxnumber2[i]]), md[i][0].trace2.VectorType[Auxnumber2[i]].ToString(), trace2Sampling[i]);
                                            MethodLibrary.WriteLog(LogPath, "trace2设置，" + Auxnumber2[i].ToString() + "," + md[i][0].trace2.VectorName[Auxnumber2[i]].ToString() + "，自定义速度：" + trace2Sampling[i]);

                                        }
                                    }
                                }
                            }
                            else
                            {
                                MethodLibrary.WriteLog(LogPath, "请检查配置数据库");
                            }

                            // After five more seconds the event is set again and the waiting
                            // reader threads resume; a pass that reaches this point keeps readers
                            // waiting for at least six seconds in all.
                            Delayms(5000);
                            envent.Set();
                        }
                        else
                        {
                            // On a failed licence check the companion executable in the
                            // application base folder is started minimized with no arguments, and
                            // the current process is killed right after, so nothing later in this
                            // handler runs.
                            MethodLibrary.WriteLog(LogPath, "授权不正确");
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe",
                                Arguments = "",
                                WindowStyle = ProcessWindowStyle.Minimized,
                            });
                            Process.GetCurrentProcess().Kill();


                        }
                        MethodLibrary.WriteLog(LogPath, "辅助线程1结束");
                    }
                    catch (Exception ex)
                    {
                        // Any exception in the pass, including the database reads and S7 trace
                        // calls, is logged; after five seconds the event is set, so reader threads
                        // are not left blocked by the Reset at the start.
                        MethodLibrary.WriteLog(LogPath, ex.ToString() + "辅助线程1错误");
                        System.Threading.Thread.Sleep(5000);
                        envent.Set();


                    }


                }


                /// <summary>
                /// 报警信息
                /// </summary>
                /// <param name="sender"></param>
                public void AuxThread2(object sender)
                {
                        // The timer carries the caller's argument in Tag and fires every 60 ×
                        // 60000 ms, which is 3,600,000 ms or one hour.
                        MyTimer timer = new MyTimer(1)
                        {
                            Tag = sender,
                            Enabled = true,
                            Interval = 60 * 60000,
                        };
                        timer.Start();
                        // The delegate binds to the two-argument AuxThread2 overload, which
                        // matches ElapsedEventHandler; this one-argument method only sets up the
                        // timer.
                        timer.Elapsed += new ElapsedEventHandler(AuxThread2);
                }

                /// <summary>
                /// 建立月度数据库
                /// </summary>
                public void AuxThread2(object sender, ElapsedEventArgs e)
                {
                    MethodLibrary.WriteLog(LogPath, "进入辅助线程2");
                    try
                    {
                        string datenowforSheet;
                        int datenowforSheetnext;
                        DateTime now = DateTime.Now;

                        now = now.ToLocalTime();
                        datenowforSheet = now.ToString("yyyy_MM_dd");

                        // Works out next month as two digits from the "yyyy_MM_dd" string. Month
                        // 03 gives "yyyy_04". Month 12 gives 13, which goes to the else branch and
                        // becomes next year plus "_01".
                        datenowforSheetnext = Convert.ToInt32(datenowforSheet.Substring(5, 2)) + 1;
                        // The resulting suffix has the form yyyy_MM, the same shape as the month
                        // suffix of the user-defined table name built in ThreadDefined.
                        string datenowforSheetnext2 = "0";
                        if (datenowforSheetnext <= 12)
                        {
                            datenowforSheetnext2 = datenowforSheet.Substring(0, 5) + datenowforSheetnext.ToString("00");
                        }
                        else
                        {
                            datenowforSheetnext2 = (now.Year + 1).ToString() + "_01";
                        }

                        // Only next month's real-data table is checked. While it is missing, all
                        // nine table groups below are created through CreatNewTableOneYear, so the
                        // check runs hourly but creation only happens while that table is absent.
                        if (MySQL.GetAllTableName(SQLname, SQLRealDataSheetName + datenowforSheetnext2).ContainSheetName == false)
                        {
                            MySQL.CreatNewTableOneYear(SQLRealDataSheetName);//建立表头（实时数据表格）
                            MySQL.CreatNewTableOneYear(SQLRealData_ALMSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_BLMSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_CUSheetName);
                            MySQL.CreatNewTableOneYear(SQLRealData_SLMSheetName);
                            MySQL.CreatNewTableOneYear(SQLUserDefined);//建立月度自定义数据表格
                            MySQL.CreatNewTableOneYear(SQLInfeedFaultSheetName);
                            MySQL.CreatNewTableOneYear(SQLinverterFaultSheetName);
                            MySQL.CreatNewTableOneYear(SQLEventDataSheetName);
                        }
                    }
                    catch (Exception ex)
                    {
                        MethodLibrary.WriteLog(LogPath, "添加月份表格有误" + ex.ToString());
                    }
                }

                /// <summary>
                /// 建立新的数据表格
                /// </summary>
                public void AuxThread3(object sender)
                {
                        // 48 × 60 × 60000 ms is 172,800,000 ms, so this handler runs every 48
                        // hours with the caller's argument in Tag.
                        MyTimer timer = new MyTimer(1)
                        {
                            Tag = sender,
                            Enabled = true,
                            Interval = 48 * 60 * 60000,
                        };
                        timer.Start();
                        timer.Elapsed += new ElapsedEventHandler(AuxThread3);
                }

                /// <summary>
                /// 建立新的数据表格
                /// </summary>
                public void AuxThread3(object sender, ElapsedEventArgs e)
                {
                    // Backup runs before CreatNewAllTableOneYear, and the stopwatch times both
                    // together; neither call is inside a try block here, so an exception from
                    // either is not caught by this handler.
                    MethodLibrary.WriteLog(LogPath, "进入辅助线程3，建立数据表格");
                    Stopwatch sw4 = Stopwatch.StartNew();
                    Backup();//备份数据表格

                    CreatNewAllTableOneYear();//建立年度数据表格数据表格

                    sw4.Stop();
                    MethodLibrary.WriteLog(LogPath, "建立数据表格时间" + sw4.ElapsedMilliseconds.ToString());

                }

                /// <summary>
                /// 处理故障变频器
                /// </summary>
                public void AuxThread4(object sender)
                {
                        // 120 × 60000 ms is 7,200,000 ms, a two-hour interval.
                        MyTimer timer = new MyTimer(1)
                        {
                            Tag = sender,
                            Enabled = true,
                            Interval = 120 * 60000,
                        };
                        timer.Start();
                        timer.Elapsed += new ElapsedEventHandler(AuxThread4);
                }

                /// <summary>
                /// 处理故障变频器
                /// </summary>
                public void AuxThread4(object sender, ElapsedEventArgs e)
                {
                }
            
            /// <summary>
            /// 用户自定义线程
            /// </summary>
            /// <param name="data">变频器状态实例</param>
            public void ThreadCustomerDefined(object data)
            {
                MyTimer aTimer = new MyTimer(1)
                {
                    Enabled = true,
                    AutoReset = true
                };

                aTimer.Start();


                // data must be a ThreadAuxSet; its DataToAux supplies the offline list read from
                // deviceInfo[0][0].
                ThreadParameterStruct[][] deviceInfo = ((ThreadAuxSet)data).DataToAux;
         
                // Both tables are read once when this method runs; the threads started below work
                // from the structures built here, so later edits to the user configuration do not
                // reach them.
                DataTable userConfig = MySQL.ReadDataFromSQL(SQLname, SQLUserConfig);
                DataView dv = new DataView(userConfig);
                DataTable inverterConfig = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);
                // Offline positions are removed in the same reverse order as in AuxThread1, so an
                // offline controller's row is absent from the IP lookup by column 3 below.
                if (deviceInfo[0][0].OfflineNO.Count != 0)
                    {
                        for (int i = deviceInfo[0][0].OfflineNO.Count - 1; i >= 0; i--)
                        {
                            int index = (int)deviceInfo[0][0].OfflineNO[i];
                            if (index >= 0 && index < inverterConfig.Rows.Count)
                            {
                                inverterConfig.Rows.RemoveAt(index);
                            }
                        }
                    }

                // With no user-defined rows nothing is built and no reader thread starts.
                if (userConfig.Rows.Count != 0)
                {
                    try
                    {
                        // ToTable(true, …) keeps one row per distinct pair of the two named
                        // columns; each pair becomes one UserDefinedData entry and later one
                        // thread, and its values are matched against userConfig columns 1 and 2.
                        DataTable dt = dv.ToTable(true, "设备名称", "变频器名称");
                        UserDefinedStruct[] UserDefinedData = new UserDefinedStruct[dt.Rows.Count];
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            List<string> UserCUName = new List<string>();
                            UserDefinedData[i].DeviceName = dt.Rows[i][0].ToString();
                            UserDefinedData[i].VectorName = dt.Rows[i][1].ToString();
                            // Collects the control unit names (column 5) of all user rows for this
                            // pair; Distinct then leaves one entry per unit, so a unit gets one S7
                            // client however many parameters it has.
                            for (int j = 0; j < userConfig.Rows.Count; j++)
                            {
                                if (UserDefinedData[i].DeviceName == userConfig.Rows[j][1].ToString() && UserDefinedData[i].VectorName == userConfig.Rows[j][2].ToString())
                                {
                                    UserCUName.Add(userConfig.Rows[j][5].ToString());
                                }
                            }

                            UserCUName = UserCUName.Distinct().ToList();
                        UserDefinedData[i].UserCU = new UserParameters[UserCUName.Count];

                        for (int l = 0; l < UserCUName.Count; l++)
                        {
                            // Each unit gets its own S7Client and an S7MultiVar bound to it; the
                            // client and its connection are created here once and reused by the
                            // reader thread for its whole life.
                            UserDefinedData[i].UserCU[l].UserS7Client.client = new Sharp7.S7Client();
                            UserDefinedData[i].UserCU[l].UserS7Client.s7multivar = new Sharp7.S7MultiVar(UserDefinedData[i].UserCU[l].UserS7Client.client);
                            UserDefinedData[i].UserCU[l].CUName = UserCUName[l].ToString();
                            // The unit's IP is taken from column 2 of the drive configuration row
                            // whose column 3 equals the unit name, and ConnectTo uses rack 0 and
                            // slot 0. If no row matches, CUIP stays unset and no connection is
                            // attempted; if several match, each connects in turn and the last IP
                            // is kept.
                            for (int k = 0; k < inverterConfig.Rows.Count; k++)
                            {
                                if (UserCUName[l] == inverterConfig.Rows[k][3].ToString())
                                {
                                    UserDefinedData[i].UserCU[l].CUIP = inverterConfig.Rows[k][2].ToString();
                                    UserDefinedData[i].UserCU[l].UserS7Client.client.ConnectTo(UserDefinedData[i].UserCU[l].CUIP, 0, 0);

                                }
                            }
                            //读取参数，首先判断有几个参数，和参数host号
                            MethodLibrary.UserDefindParameters cuParameters = new MethodLibrary.UserDefindParameters();
                            cuParameters.parameterNo = new List<string>();
                            cuParameters.InverterNO = new List<int>();
                            cuParameters.parameterIndex = new List<int>();
                            cuParameters.parameterDataType = new List<string>();

                            cuParameters.IsBool = new List<bool>();
                            cuParameters.BoolBit = new List<int>();

                            // Gathers the parameters of user rows matching device, drive and unit:
                            // column 7 is the parameter number, column 6 the drive number and
                            // column 8 the index, the last two narrowed with Convert.ToInt16. A
                            // value outside the Int16 range throws, the outer catch logs it, and
                            // no thread starts at all, because threads are only created after
                            // every entry is built.
                            for (int j = 0; j < userConfig.Rows.Count; j++)
                            {
                                if (UserDefinedData[i].VectorName == userConfig.Rows[j][2].ToString() && UserDefinedData[i].DeviceName == userConfig.Rows[j][1].ToString() && UserDefinedData[i].UserCU[l].CUName == userConfig.Rows[j][5].ToString())
                                {
                                    cuParameters.parameterNo.Add(userConfig.Rows[j][7].ToString());
                                    cuParameters.InverterNO.Add(Convert.ToInt16(userConfig.Rows[j][6]));
                                    cuParameters.parameterIndex.Add(Convert.ToInt16(userConfig.Rows[j][8]));

                                    // Column 9 names the data type. The six lists are filled in
                                    // step, so position k in each describes the same parameter,
                                    // and every case adds exactly one item to parameterDataType,
                                    // IsBool and BoolBit.
                                    switch (userConfig.Rows[j][9].ToString())
                                    {
                                        case "Float":
                                            cuParameters.parameterDataType.Add("float");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        // 8-bit signed and unsigned types are read with the 16-bit
                                        // codes i16 and u16.
                                        case "Int8":
                                            cuParameters.parameterDataType.Add("i16");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        case "Int16":
                                            cuParameters.parameterDataType.Add("i16");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        case "Int32":
                                            cuParameters.parameterDataType.Add("i32");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        case "Uint8":
                                            cuParameters.parameterDataType.Add("u16");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        case "Uint16":
                                            cuParameters.parameterDataType.Add("u16");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        case "Uint32":
                                            cuParameters.parameterDataType.Add("u32");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            break;
                                        // A Bool is read as a u16 word, and column 11 gives the
                                        // bit number that ThreadDefined later picks out of it.
                                        case "Bool":
                                            cuParameters.parameterDataType.Add("u16");
                                            cuParameters.IsBool.Add(true);
                                            cuParameters.BoolBit.Add(Convert.ToInt32(userConfig.Rows[j][11]));
                                            break;
                                        // Unknown type names fall back to u16, and the name is
                                        // logged.
                                        default:
                                            cuParameters.parameterDataType.Add("u16");
                                            cuParameters.IsBool.Add(false);
                                            cuParameters.BoolBit.Add(0);
                                            MethodLibrary.WriteLog(LogPath, "数据类型不对:" + userConfig.Rows[j][9].ToString());
                                            break;
                                    }
                                }
                            }
                            // The ParameterStruct array copies the lists by position; IsBool and
                            // BitBool are only assigned for Bool rows, so the other entries keep
                            // their initial values.
                            UserDefinedData[i].UserCU[l].parameters = new MethodLibrary.ParameterStruct[cuParameters.parameterNo.Count];
                            for (int k = 0; k < cuParameters.parameterNo.Count; k++)
                            {
                                UserDefinedData[i].UserCU[l].parameters[k].ParameterNo = cuParameters.parameterNo[k];
                                UserDefinedData[i].UserCU[l].parameters[k].ParameterIndex = cuParameters.parameterIndex[k];
                                UserDefinedData[i].UserCU[l].parameters[k].InverterNo = cuParameters.InverterNO[k];
                                UserDefinedData[i].UserCU[l].parameters[k].ParameterDataType = cuParameters.parameterDataType[k];
                                if (cuParameters.IsBool[k])
                                {
                                    UserDefinedData[i].UserCU[l].parameters[k].IsBool = true;
                                    UserDefinedData[i].UserCU[l].parameters[k].BitBool = cuParameters.BoolBit[k];
                                }
                            }
                        }
                        }


                        // One thread is started per device and drive pair. All of them run
                        // ThreadDefined on the same new ThreadStruct instance, each with its own
                        // UserDefinedData element, and the Thread objects are held only in these
                        // local arrays.
                        ParameterizedThreadStart[] thz = new ParameterizedThreadStart[(UserDefinedData.Count())];
                        Thread[] th = new Thread[UserDefinedData.Count()];
                        ThreadStruct ths = new ThreadStruct();
                        for (int i = 0; i < UserDefinedData.Count(); i++)
                        {
                            thz[i] = new ParameterizedThreadStart(ths.ThreadDefined);
                            th[i] = new Thread(thz[i]);
                            th[i].Start(UserDefinedData[i]);
                        }
                    }
                    catch (Exception e)
                    {
                        MethodLibrary.WriteLog(LogPath, "获取自定义数据失败" + e);
                    }


                }
            }

            /// <summary>
            /// 自定义线程定义
            /// </summary>
            /// <param name="sender"></param>
            public void ThreadDefined(object sender)
            {
                // sender must be a UserDefinedStruct built by ThreadCustomerDefined; the cast
                // replaces the freshly created value at once.
                MethodLibrary.UserDefinedStruct UserDefinedData = new MethodLibrary.UserDefinedStruct();
                UserDefinedData = (MethodLibrary.UserDefinedStruct)sender;
                
                // Setting the event before the first WaitOne lets a newly started reader run its
                // first cycle without waiting for AuxThread1.
                envent.Set();
                while (true)
                {
                    // Each cycle waits on the shared event, so while AuxThread1 has it reset the
                    // reader stops here; the loop has no break.
                    envent.WaitOne();
                    
                    // A 400 ms pause after the wait, together with the S7 read time, sets the pace
                    // between cycles.
                    Delayms(400);
                  
                    MethodLibrary.ReadWriteResult[] UserDefinedResult = new MethodLibrary.ReadWriteResult[UserDefinedData.UserCU.Count()];

                            EventPublish.DataToProtocolStruct Udata = new EventPublish.DataToProtocolStruct();
                    UserDefinedResult = new MethodLibrary.ReadWriteResult[UserDefinedData.UserCU.Count()];
                    ArrayList DatatoUserDefinedSQL = new ArrayList();
                            DatatoUserDefinedSQL.Add(UserDefinedData.DeviceName);
                            DatatoUserDefinedSQL.Add(UserDefinedData.VectorName);

                    // The date is formatted as yyyy/MM/dd and reused below for the table name; the
                    // time field holds HH:mm:ss, a space, then the millisecond count followed by
                    // "ms".
                    string datetimedefine = DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd");
                            DatatoUserDefinedSQL.Add(datetimedefine);
                            DatatoUserDefinedSQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");

                    for (int j = 0; j < UserDefinedData.UserCU.Count(); j++)
                            {
                        UserDefinedResult[j] = new MethodLibrary.ReadWriteResult();

                        // Each unit's parameters are read in one call through its S7 client; a
                        // failed read adds no numeric values for that unit, so later values shift
                        // left in the row.
                        UserDefinedResult[j] = MethodLibrary.ReadInverterParameterwithIndexbyS7(UserDefinedData.UserCU[j].UserS7Client, UserDefinedData.UserCU[j].parameters);

                        if (UserDefinedResult[j].success)
                            {
                            for (int i = 0; i < UserDefinedResult[j].Readresult.Count(); i++)
                            {
                                // Numeric (non-Bool) values go first, straight after the four
                                // header fields.
                                if (!UserDefinedData.UserCU[j].parameters[i].IsBool)
                                {
                                    DatatoUserDefinedSQL.Add(UserDefinedResult[j].Readresult[i]);
                                }
                            }

                        }
                        }

                    // The row is padded with "0" up to 12 entries: 4 header fields plus room for 8
                    // numeric values. Example: 3 numeric values give 7 entries and 5 zeros. With
                    // more than 8 numeric values the count is negative, the loop adds nothing and
                    // the row simply grows.
                    int numericPadding = (12 - DatatoUserDefinedSQL.Count);
                    for (int j = 0; j < numericPadding; j++)
                    {
                        DatatoUserDefinedSQL.Add("0");
                    }


                    for (int j = 0; j < UserDefinedData.UserCU.Count(); j++)
                    {
                        for (int i = 0; i < UserDefinedResult[j].Readresult.Count(); i++)
                        {
                            if (UserDefinedData.UserCU[j].parameters[i].IsBool)
                            {    
                                // Bit values follow in unit and parameter order; each Bool word is
                                // converted to int and passed with its configured bit number to
                                // GetbitValue, and the result is stored as text.
                                int bitValue = GetbitValue(Convert.ToInt32(UserDefinedResult[j].Readresult[i]), UserDefinedData.UserCU[j].parameters[i].BitBool);
                                DatatoUserDefinedSQL.Add(bitValue.ToString());
                            }
                        }
                    }

                    // Padding then brings the row to 20 entries. Example: 12 entries plus 2 bit
                    // values gives 14, and 6 zeros make 20.
                    int rowPadding = (20 - DatatoUserDefinedSQL.Count);
                    for (int j = 0; j < rowPadding; j++)
                    {
                        DatatoUserDefinedSQL.Add("0");
                    }

                    Udata.SQLname = SQLname;
                    // The first 7 characters of the date, yyyy/MM, become the month suffix yyyy_MM
                    // of the user-defined table name.
                    Udata.SQLTableName = SQLUserDefined + datetimedefine.Substring(0, 7).Replace("/", "_");
                    Udata.DatatoMySQL = DatatoUserDefinedSQL;
                    // These rows are sent with Update set to false, unlike the trial counter
                    // writes below, which set it true; DeviceName and InverterName repeat the
                    // first two row fields.
                    Udata.Update = false;
                    Udata.DeviceName = DatatoUserDefinedSQL[0].ToString();
                    Udata.InverterName = DatatoUserDefinedSQL[1].ToString();

                    // The filled struct is handed to DataToProtocols, after which the list is
                    // cleared; a new list is made at the top of the next cycle.
                    EventPublish.DataToProtocols(Udata);
                    DatatoUserDefinedSQL.Clear();
                }
            }

            /// <summary>
            /// 自定义线程定义备份
            /// </summary>
            /// <param name="sender"></param>
            public void ThreadCustomerDefinedBackup(object sender, ElapsedEventArgs e)
            {
                MyTimer timer = (MyTimer)sender;

                // SignalTime is the time the tick was raised, so the condition holds for ticks
                // from 00:00:00 to 00:00:59.
                int h = e.SignalTime.Hour;
                int m = e.SignalTime.Minute;

                if (h == 0 && m==0)
                {
                }
            }


            public static void IsBackupUserDefined()
            {
                string timeStamp;
                DateTime ds = DateTime.Now;

                ds = ds.ToLocalTime();
                // Takes yyyy-MM from the date and turns it into yyyy/MM (a month part of 07 gives
                // "yyyy/07") to compare with the text GetDateForSendRealdatarecord returns for the
                // user-defined table.
                string currentMonth = ds.ToString("yyyy-MM-dd").Substring(0, 7).Replace("-", "/");
                timeStamp = MySQL.GetDateForSendRealdatarecord(SQLname, SQLUserDefined);

                if (currentMonth != timeStamp)
                {
                }
            }




            /// <summary>
            /// 电容辅助线程
            /// </summary>
            /// <param name="send"></param>
            public void AuxThreadCapacitor(object send)
            {

                // The start message goes to MethodLibLogpath, while an exception is written to
                // LogPath.
                MethodLibrary.WriteLog(MethodLibrary.MethodLibLogpath, "电容辅助线程");
                try
                {
                    // The capacitor work runs inside Main_entry of the external Capacitor class on
                    // the caller's thread; any exception it throws is logged, and the method then
                    // returns.
                    var capa = new capacitor_alone_dll.Capacitor();
                    capa.Main_entry();
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, "电容：" + e);
                }

            }


            public void AuxThreadTry(object sender)
            {
                    // tryinterval sets how often the trial counter advances; the timer starts
                    // before the stored count is checked, and AuxTry is only attached while the
                    // count is 30 or less.
                    MyTimer timer = new MyTimer(1)
                    {
                        
                        Tag = sender,
                        Enabled = true,
                        Interval = tryinterval,
                    };
                    ThreadAuxSet info = (ThreadAuxSet)sender;
                    timer.Start();
                    int isOK = 0;
                    EventPublish.DataToProtocolStruct DataToSQL1 = new EventPublish.DataToProtocolStruct();

                    DataToSQL1.SQLname = SQLname;
                    DataToSQL1.Update = true;
                    DataToSQL1.SQLTableName = "trylicense";
                    DataToSQL1.DatatoMySQL = new ArrayList();
                    //读试用次数
                    try
                    {
                        // Row 0, column 2 of trylicense holds the count of elapsed trial ticks; a
                        // non-numeric value or an empty table throws and is logged in the catch,
                        // leaving the timer running without a handler.
                        isOK = Convert.ToInt16(MySQL.ReadDataFromSQL(SQLname, "trylicense").Rows[0][2]);
                        MethodLibrary.WriteLog(LogPath, "读到的试用时长" + isOK.ToString());
                        if (isOK > 30)
                        {
                            // Above 30, the row is written back with "0" and the unchanged count,
                            // trylicense is cleared, the companion executable is launched
                            // minimized, and this process is killed.
                            DataToSQL1.DatatoMySQL.Add("0");
                            DataToSQL1.DatatoMySQL.Add(isOK);
                            MySQL.UpdateTryDataToMysql(SQLname, "trylicense", DataToSQL1.DatatoMySQL);
                            trylicense = false;
                            MethodLibrary.WriteLog(LogPath, "试用期结束，请购买正式版本");
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe",
                                Arguments = "",//填写打开软件的参数
                                WindowStyle = ProcessWindowStyle.Minimized,
                            });
                            Process.GetCurrentProcess().Kill(); //terminates this process

                        }
                        else
                        {
                            timer.Elapsed += new ElapsedEventHandler(AuxTry);
                        }

                    }
                    catch (Exception e)
                    {
                        MethodLibrary.WriteLog(MethodLibrary.MethodLibLogpath, "测试线程出错。" + e);
                    }
            }

            public void AuxTry(object sender, ElapsedEventArgs e)
            {
                MethodLibrary.WriteLog(LogPath, "进入试用");
                MyTimer timer = (MyTimer)sender;
                object cl = timer.Tag;
                ThreadAuxSet info = (ThreadAuxSet)timer.Tag;
                EventPublish.DataToProtocolStruct DataToSQL1 = new EventPublish.DataToProtocolStruct();

                DataToSQL1.SQLname = SQLname;
                DataToSQL1.Update = true;
                DataToSQL1.SQLTableName = "trylicense";
                DataToSQL1.DatatoMySQL = new ArrayList();

                int isOK;
                try
                {
                    // Each tick reads the count again from the database instead of keeping it in
                    // memory, so the stored value alone decides when the trial ends.
                    isOK = Convert.ToInt16(MySQL.ReadDataFromSQL(SQLname, "trylicense").Rows[0][2]);
                    MethodLibrary.WriteLog(LogPath, "读到的试用时长" + isOK.ToString());
                    if (isOK > 30)
                    {
                        DataToSQL1.DatatoMySQL.Add("0");
                        DataToSQL1.DatatoMySQL.Add(isOK);
                        MySQL.UpdateTryDataToMysql(SQLname, "trylicense", DataToSQL1.DatatoMySQL);

                        trylicense = false;
                        MethodLibrary.WriteLog(LogPath, "试用期结束，请购买正式版本");
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe",
                            Arguments = "",//填写打开软件的参数
                            WindowStyle = ProcessWindowStyle.Minimized,
                        });
                        Process.GetCurrentProcess().Kill(); //terminates this process

                    }
                    else
                    {
                        // A count of 30 or less is incremented and stored with "1". Example
                        // starting at 0: the ticks store 1 through 31, 31 ticks in all, and the
                        // 32nd tick reads 31, which is above 30, and ends the trial.
                        isOK++;
                        DataToSQL1.DatatoMySQL.Add("1");
                        DataToSQL1.DatatoMySQL.Add(isOK.ToString());
                        MySQL.UpdateTryDataToMysql(SQLname, "trylicense", DataToSQL1.DatatoMySQL);
                    }
                    MethodLibrary.WriteLog(LogPath, "试用时长" + isOK.ToString());

                }
                catch (Exception ex)
                {
                    MethodLibrary.WriteLog(MethodLibrary.MethodLibLogpath, "试用线程出错。" + ex);
                }
            }
            }


            #endregion
        }
        #endregion
    }
}
