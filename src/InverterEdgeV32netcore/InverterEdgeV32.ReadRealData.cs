/*
 * Runs an endless acquisition loop over the entries of a ThreadParameterStruct array. On each pass
 * it waits on envent, reads an S7 parameter block for each entry chosen by its VectorType, puts
 * device name, vector name, date and time in front of the values, and hands the row to
 * EventPublish.DataToProtocols under a sheet name with a month suffix. Status and fault values are
 * pushed into MyClass and FaultClass watchers, which are wired to r2Changed and FaultAlarmRecord
 * before the loop starts. CapacitorVoltage and Activitytrace1 persist across entries and passes,
 * and they gate trace activation and read-out in the CU branch. One row list is reused and cleared
 * after each entry, and exceptions are logged so the loop keeps running.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net.Sockets;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Dynamic;
using MySql.Data.MySqlClient;
using static InverterEdgeV32netcore.InverterEdgeV32.Program;
using Dec;
using System.Diagnostics.CodeAnalysis;
using MQTTnet;
using Microsoft.Win32;

namespace InverterEdgeV32netcore
{
    internal partial class InverterEdgeV32
    {

        #region 主线程
        /// <summary>
        /// 主线程
        /// </summary>
        public partial class Program
        {
            /// <summary>
            /// 线程执行函数,动态变量，放在主线程，Calss同级
            /// </summary>
            public partial class ThreadStruct
            {
                /// <summary>
                /// 大循环读数据
                /// </summary>
                /// <param name="data"></param>
                public void ThreadReadRealData(Object data)
                {

                    // The thread argument must be a ThreadParameterStruct[], or this cast throws.
                    // RealArr gets one list per entry, each seeded with that entry's r2 value.
                    ThreadParameterStruct[] DispathInfo = (ThreadParameterStruct[])data;//线程函数传入的结构体数组
                    ArrayList[] RealArr = new ArrayList[DispathInfo.Count()];//采集数据

                    // Carries the trace arming state between passes. The CU branch sets it when
                    // parameter 4705 index 0 reads "2" and 4710 reads "8" or "6", or takes it from
                    // Trace1Active's return. It is cleared once the trace data has been read after
                    // 4705 index 0 reaches "4".
                    bool Activitytrace1 = false;

                    // Starts at "100", which is below the 500 threshold the CU branch checks, so
                    // no trace is activated until a BLM, SLM, ALM, MM or SL150MM entry has stored
                    // its slot 9 value here. The CU branch sees whatever the latest such entry
                    // left. On the first pass that depends on whether such an entry comes before
                    // the CU entry in the array.
                    string CapacitorVoltage = "100";//存储BLM,SLM的电压，发送修改电容指令时，需要修改电容的数值

                    // Counts the passes through the disconnected branch for the whole life of the
                    // thread. Nothing resets it on reconnect, so the reconnect log line is written
                    // only while the count is below 100, which means for the first 99 such checks.
                    int cycle = 0;
                    for (int j = 0; j < DispathInfo.Count(); j++)
                    {
                        RealArr[j] = new ArrayList();
                        RealArr[j].Add(DispathInfo[j].r2);
                    }


                    // One status watcher per single-instance branch: r2go for
                    // S120CU/G130CU/G150CU, r2gql for the L-series CU types, and r2BlmGo, r2SlmGo
                    // and r2AlmGo for BLM/BLM_MV, SLM and ALM. All five report through r2Changed.
                    var r2go = new MyClass();
                    r2go.OnMyValueChanged += r2Changed;
                    var r2gql = new MyClass();
                    r2gql.OnMyValueChanged += r2Changed;
                    var r2BlmGo = new MyClass();
                    r2BlmGo.OnMyValueChanged += r2Changed;
                    var r2SlmGo = new MyClass();
                    r2SlmGo.OnMyValueChanged += r2Changed;
                    var r2AlmGo = new MyClass();
                    r2AlmGo.OnMyValueChanged += r2Changed;

                    // MM entries get one watcher per array position, indexed by inumber, so each
                    // MM unit keeps its own last value. G-series MM entries use r2go_MM and
                    // SL150MM entries use r2gql_MM_.
                    var r2go_MM = new MyClass[DispathInfo.Count()];

                    for (int j = 0; j < DispathInfo.Count(); j++)
                    {
                        r2go_MM[j] = new MyClass();
                        r2go_MM[j].OnMyValueChanged += r2Changed;
                    }
                    var r2gql_MM_ = new MyClass[DispathInfo.Count()];
                    for (int j = 0; j < DispathInfo.Count(); j++)
                    {
                        r2gql_MM_[j] = new MyClass();
                        r2gql_MM_[j].OnMyValueChanged += r2Changed;
                    }

                    // Fault watchers reporting to FaultAlarmRecord: failgo_MM_S receives BLM
                    // faults, failgql_MM_S receives SLM faults and failgo_ALM receives ALM faults.
                    // The per-position arrays below are used crosswise: G-series MM faults go to
                    // failgql_MM_[inumber] and SL150MM faults go to failgo_MM_[inumber].
                    var failgo_MM_S = new FaultClass();
                    failgo_MM_S.OnMyValueChanged += FaultAlarmRecord;
                    var failgo_ALM = new FaultClass();
                    failgo_ALM.OnMyValueChanged += FaultAlarmRecord;
                    var failgql_MM_S = new FaultClass();
                    failgql_MM_S.OnMyValueChanged += FaultAlarmRecord;

                    var failgo_MM_ = new FaultClass[DispathInfo.Count()];
                    for (int j = 0; j < DispathInfo.Count(); j++)
                    {
                        failgo_MM_[j] = new FaultClass();
                        failgo_MM_[j].OnMyValueChanged += FaultAlarmRecord;
                    }
                    var failgql_MM_ = new FaultClass[DispathInfo.Count()];
                    for (int j = 0; j < DispathInfo.Count(); j++)
                    {
                        failgql_MM_[j] = new FaultClass();
                        failgql_MM_[j].OnMyValueChanged += FaultAlarmRecord;
                    }
                    // Signals envent once, so the first WaitOne at the top of the loop returns at
                    // once. After that, each pass starts when WaitOne on envent returns.
                    envent.Set();
                    while (true)
                    {
                        envent.WaitOne();

                        // The row list is new on every pass but shared by all entries within the
                        // pass, and it is emptied after each entry, so each entry's row starts
                        // with the four header items. DataToProtocol is likewise shared within the
                        // pass. Fields that only some branches set, such as DeviceName and
                        // InverterName, therefore keep an earlier entry's value when a later
                        // branch does not set them.
                        ArrayList DatatoMySQL = new ArrayList();
                        EventPublish.DataToProtocolStruct DataToProtocol = new EventPublish.DataToProtocolStruct();
                        try
                        {
                            #region CU


                            for (int inumber = 0; inumber < DispathInfo.Count(); inumber++)
                            {
                                // Connection state is taken from the first entry's client for
                                // every entry in the array. When that client reports disconnected,
                                // the else branch below tries to reconnect it, and no read is done
                                // for this entry.
                                if (DispathInfo[0].Client.client.Connected)
                                {
                                    System.Diagnostics.Stopwatch swch_Activate = new System.Diagnostics.Stopwatch();
                                    swch_Activate.Start();
                                    MethodLibrary.ReadWriteResult result;
                                    MethodLibrary.ParameterStruct[] p = new MethodLibrary.ParameterStruct[DispathInfo[inumber].parameters.Count()];

                                    // Header slots: 0 is the device name, 1 the vector name, 2 the
                                    // date as yyyy/MM/dd, and 3 the time as HH:mm:ss followed by
                                    // the millisecond count and "ms". The milliseconds are not
                                    // zero-padded, so 5 ms shows as "5ms". Read values therefore
                                    // start at slot 4, and every branch takes slot 4 as the status
                                    // value.
                                    DatatoMySQL.Add(DispathInfo[inumber].DeviceName);

                                    DatatoMySQL.Add(DispathInfo[inumber].VectorName);

                                    String currentDate = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");//当前年月
                                    // The first seven characters of yyyy_MM_dd are yyyy_MM, so
                                    // each sheet name below gets a per-month suffix, and rows go
                                    // to a new table from the first pass of a new month.
                                    String monthSuffix = currentDate.Substring(0, 7);

                                    DatatoMySQL.Add(currentDate.Replace("_", "/"));
                                    DatatoMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");




                                    #region G系列CU读取
                                    // VectorType is compared case-sensitively against fixed names.
                                    // A type that matches none of the branches leaves only the
                                    // header in the row, which is cleared at the end of the entry
                                    // without being published.
                                    if (DispathInfo[inumber].VectorType == "S120CU" || DispathInfo[inumber].VectorType == "G130CU" || DispathInfo[inumber].VectorType == "G150CU")
                                    {

                                        try
                                        {
                                            p = DispathInfo[inumber].parameters;
                                            result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                            // A null first result counts as a failed read: the
                                            // read values are not added and the failure is logged
                                            // with the connection state. The scaled last value
                                            // below is still appended, so such a row holds the
                                            // header plus one value.
                                            if (result.Readresult[0] == null)
                                            {
                                                MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "CU读写错误," + DispathInfo[inumber].Client.client.Connected);

                                            }
                                            else
                                            {
                                                // Stops one short of the end because the final value
                                                // is appended separately, divided by 100 and
                                                // formatted with two decimals. A raw 2345 becomes
                                                // "23.45".
                                                for (int j = 0; j < result.Readresult.Count() - 1; j++)
                                                {
                                                    DatatoMySQL.Add(result.Readresult[j]);

                                                }

                                            }
                                            DatatoMySQL.Add((Convert.ToSingle(result.Readresult[result.Readresult.Count() - 1]) / 100).ToString("0.00"));
                                            // r2Data is filled before MyValue is assigned, so the
                                            // watcher already holds this row and vector type when
                                            // its value changes. Slot 4 is the first value read.
                                            r2go.r2Data.DataToSQL = DatatoMySQL;
                                            r2go.r2Data.VectorType = DispathInfo[inumber].VectorType;
                                            r2go.r2Data.r2status = DatatoMySQL[4].ToString();
                                            r2go.MyValue = DatatoMySQL[4].ToString();

                                            DataToProtocol.SQLname = Program.SQLname;
                                            DataToProtocol.SQLTableName = Program.SQLRealData_CUSheetName + monthSuffix;
                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                            DataToProtocol.Update = false;
                                            // DataToProtocol.DatatoMySQL holds a reference to the
                                            // live list, not a copy, and that list is cleared a
                                            // few lines below. cuValues keeps a snapshot for the
                                            // alarm log further down.
                                            EventPublish.DataToProtocols(DataToProtocol);

                                            // Slot 6 is the third value read, Readresult[2]. When
                                            // it shows either listed value, 0 is written to
                                            // parameter 4700 index 0 on inverter 1 through the
                                            // same client, and this repeats on every pass while
                                            // the value stays.
                                            if (DatatoMySQL[6].ToString() == "2050" || DatatoMySQL[6].ToString() == "2070")//如果在第6柜上出现了2050或者2070报警，认为是ALM报警，进行复位
                                            {
                                                MethodLibrary.ParameterStruct[] alm_igbt_reset = new MethodLibrary.ParameterStruct[1];
                                                alm_igbt_reset[0].ParameterValue = "0";
                                                alm_igbt_reset[0].InverterNo = 1;
                                                alm_igbt_reset[0].ParameterIndex = 0;
                                                alm_igbt_reset[0].ParameterNo = "4700";
                                                alm_igbt_reset[0].ParameterDataType = "i16";
                                                MethodLibrary.WriteInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, alm_igbt_reset);
                                            }


                                            ArrayList cuValues;
                                            // A snapshot of the CU row taken before the clear. It
                                            // is used only by the log written when 4705 index 0
                                            // reads "0" and CapacitorVoltage is above 500.
                                            cuValues = new ArrayList(DatatoMySQL);
                                            //读写其他项目前，清零
                                            DatatoMySQL.Clear();

                                            //下面是否为D柜，读取trace1的状态
                                            MethodLibrary.ParameterStruct[] p_D = new MethodLibrary.ParameterStruct[3];
                                            // Builds a three-item read on the first entry's
                                            // inverter number. Items 0 and 1 are parameter 4705 at
                                            // indices 0 and 1, and item 2 is parameter 4710 at
                                            // index 0, so result_D.Readresult[0], [1] and [2]
                                            // follow that order.
                                            for (int i = 0; i < 2; i++)
                                            {
                                                p_D[i].InverterNo = DispathInfo[0].parameters[0].InverterNo;
                                                p_D[i].ParameterNo = "4705";
                                                p_D[i].ParameterDataType = "i16";
                                                p_D[i].ParameterIndex = i;//注意
                                            }
                                            p_D[2].InverterNo = DispathInfo[0].parameters[0].InverterNo;
                                            p_D[2].ParameterNo = "4710";
                                            p_D[2].ParameterDataType = "i16";
                                            p_D[2].ParameterIndex = 0;//注意
                                            MethodLibrary.ReadWriteResult result_D = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p_D);
                                            // Arming step: 4705 index 0 at "2" together with 4710
                                            // at "8" or "6" sets Activitytrace1. The flag stays
                                            // set over later passes until the read-out step or a
                                            // Trace1Active call replaces it.
                                            if (result_D.Readresult[0] == "2")
                                            {
                                                if (result_D.Readresult[2] == "8" || result_D.Readresult[2] == "6")//彩机情况下，红色trace2启动，4710是8
                                                {
                                                    Activitytrace1 = true;

                                                }
                                            }
                                            // Read-out step: once 4705 index 0 reaches "4" while
                                            // the flag is set, the flag is cleared and the trace
                                            // data is recorded once. A "4" with no prior arming
                                            // does nothing here.
                                            if (result_D.Readresult[0] == "4")
                                            {
                                                if (Activitytrace1)
                                                {
                                                    System.Diagnostics.Stopwatch swch_1 = new System.Diagnostics.Stopwatch();
                                                    swch_1.Start();

                                                    MethodLibrary.WriteLog(MySQL.Logpath, "读取trace数据");

                                                    Activitytrace1 = false;

                                                    // The recording uses the first entry's client and
                                                    // device name, with the trace1 vector name and type
                                                    // at position Program.Auxnumber[inumber], so
                                                    // Auxnumber needs an element for every entry index
                                                    // that can reach this branch.
                                                    RecordInverterFaultTriggerTraceDataByAll(
                                                DispathInfo[0].Client,
                                                DispathInfo[0].DeviceName,
                                                DispathInfo[0].trace1.VectorName[Program.Auxnumber[inumber]].ToString(),
                                                DispathInfo[0].trace1.VectorType[Program.Auxnumber[inumber]].ToString());
                                                    swch_1.Stop();
                                                }


                                            }

                                            // When 4710 reads "2" and the stored voltage exceeds
                                            // 500, the trace is activated again through
                                            // Trace1Active after a pause, and its return becomes
                                            // the new arming flag.
                                            if (result_D.Readresult[2] == "2")
                                            {

                                                if (Convert.ToSingle(CapacitorVoltage) > 500)
                                                {
                                                    // This 5 s pause blocks the whole loop, so every
                                                    // later entry of the pass is read 5 s late.
                                                    MethodLibrary.Delayms(5000);//有读取trace数据因此，需要等待数据读完，不然可能会受到之前的值影响
                                                    Activitytrace1 = Trace1Active(DispathInfo[inumber].Client, Convert.ToInt16(DispathInfo[0].trace1.TraceInverterNo[Program.Auxnumber[inumber]]), DispathInfo[0].trace1.VectorType[Program.Auxnumber[inumber]].ToString(), DispathInfo[0].VectorName);
                                                    MethodLibrary.WriteLog(MySQL.Logpath, "更改了电容trace，主线程激活trace" + Activitytrace1.ToString());
                                                }
                                            }
                                            else
                                            {
                                                // In any other 4710 state, the trace is activated
                                                // only when 4705 index 0 is none of "1", "2" or "3",
                                                // the entry has traceon set, and the voltage exceeds
                                                // 500. Each attempt logs the state, vector name,
                                                // host, Auxnumber position and voltage.
                                                if (result_D.Readresult[0] != "1" && result_D.Readresult[0] != "2" && result_D.Readresult[0] != "3" && DispathInfo[inumber].traceon && Convert.ToSingle(CapacitorVoltage) > 500)//如果不读写，触发器状态还不正常，则进行激活,为读写是为了值发一次
                                                {
                                                    MethodLibrary.WriteLog(Program.LogPath, "主线程trace的状态：" + result_D.Readresult[0] + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].HostIP + "," + Program.Auxnumber[inumber].ToString() + ",电压" + CapacitorVoltage);

                                                    if (Convert.ToSingle(CapacitorVoltage) > 500)
                                                    {
                                                        MethodLibrary.Delayms(5000);//有读取trace数据因此，需要等待数据读完，不然可能会受到之前的值影响
                                                        Activitytrace1 = Trace1Active(DispathInfo[inumber].Client, Convert.ToInt16(DispathInfo[0].trace1.TraceInverterNo[Program.Auxnumber[inumber]]), DispathInfo[0].trace1.VectorType[Program.Auxnumber[inumber]].ToString(), DispathInfo[0].VectorName);
                                                        MethodLibrary.WriteLog(MySQL.Logpath, "主线程激活trace" + Activitytrace1.ToString());
                                                    }

                                                }
                                            }


                                            //读G电流trace并点击上传
                                            if (result_D.Readresult[1] == "4")
                                            {
                                                //读G电流trace并点击上传
                                                RecordCurrentTraceData(DispathInfo[0].Client, DispathInfo[0].trace1.DeviceName, DispathInfo[0].trace2.VectorName[Program.Auxnumber2[inumber]].ToString(), DispathInfo[0].trace2.VectorType[Program.Auxnumber2[inumber]].ToString());
                                                //记录trace完，将ip251(CU) r4700 2070有功电流复位
                                                MethodLibrary.ParameterStruct[] p1 = new MethodLibrary.ParameterStruct[1];
                                                // After recording, 0 is written to parameter 4700
                                                // index 1 on inverter 1, the second index of the
                                                // parameter the alarm reset above clears at index 0.
                                                p1[0].InverterNo = 1;
                                                p1[0].ParameterIndex = 1;
                                                p1[0].ParameterValue = "0";
                                                p1[0].ParameterDataType = "i16";
                                                p1[0].ParameterNo = "4700";
                                                MethodLibrary.WriteInverterParameterwithIndexbyS7(DispathInfo[0].Client, p1);
                                            }
                                            // With 4705 index 0 at "0" and the voltage above 500,
                                            // the snapshot row is logged. The cast to string[]
                                            // needs every item in cuValues to be a string.
                                            if (result_D.Readresult[0] == "0" && Convert.ToSingle(CapacitorVoltage) > 500)//报警时，记录参数值
                                            {
                                                MethodLibrary.WriteLog(Program.LogPath, "r4705=0,看看其他参数" + string.Join(",", (string[])cuValues.ToArray(typeof(string))));
                                            }

                                        }
                                        catch (Exception ex1)
                                        {

                                            // Exceptions in the G-series CU branch stop here, so
                                            // the remaining entries of the pass are still read.
                                            MethodLibrary.WriteLog(Program.LogPath, "读写CU参数有误1" + ex1.ToString());

                                        }


                                    }
                                    #endregion
                                    #region L系列CU读取
                                    // Repeats the G-series CU read and the /100 scaling of the
                                    // last value, but reports to r2gql and has no alarm reset or
                                    // trace handling. Its row is cleared right after publishing.
                                    if (DispathInfo[inumber].VectorType == "SL150CU" || DispathInfo[inumber].VectorType == "GL150CU" || DispathInfo[inumber].VectorType == "GM150CU" || DispathInfo[inumber].VectorType == "GH150CU")
                                    {

                                        try
                                        {
                                            p = DispathInfo[inumber].parameters;
                                            result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                            if (result.Readresult[0] == null)
                                            {
                                                MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "CU读写错误," + DispathInfo[inumber].Client.client.Connected);

                                            }
                                            else
                                            {
                                                for (int j = 0; j < result.Readresult.Count() - 1; j++)
                                                {
                                                    DatatoMySQL.Add(result.Readresult[j]);

                                                }

                                            }
                                            DatatoMySQL.Add((Convert.ToSingle(result.Readresult[result.Readresult.Count() - 1]) / 100).ToString("0.00"));
                                            r2gql.r2Data.DataToSQL = DatatoMySQL;
                                            r2gql.r2Data.VectorType = DispathInfo[inumber].VectorType;
                                            r2gql.r2Data.r2status = DatatoMySQL[4].ToString();
                                            r2gql.MyValue = DatatoMySQL[4].ToString();

                                            DataToProtocol.SQLname = Program.SQLname;
                                            DataToProtocol.SQLTableName = Program.SQLRealData_CUSheetName + monthSuffix;
                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                            DataToProtocol.Update = false;
                                            EventPublish.DataToProtocols(DataToProtocol);

                                            DatatoMySQL.Clear();

                                        }
                                        catch (Exception e)
                                        {

                                            MethodLibrary.WriteLog(Program.LogPath, "写入SL150CU出错" + e);
                                        }

                                    }
                                    #endregion
                                    #region G系列BLM/BLM MV读取
                                    // BLM and BLM_MV reads have no try of their own. An exception
                                    // here goes to the outer catch and ends the whole pass, and
                                    // later entries wait for the next pass.
                                    if (DispathInfo[inumber].VectorType == "BLM" || DispathInfo[inumber].VectorType == "BLM_MV")
                                    {
                                        p = DispathInfo[inumber].parameters;
                                        result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                        // Null results are skipped, not replaced, so one missing
                                        // value moves every later value down a slot. If
                                        // Readresult[2] is null, Readresult[3] lands in slot 6
                                        // instead of slot 7.
                                        for (int j = 0; j < result.Readresult.Count(); j++)//返回值有问题就弃用不读
                                        {
                                            if (result.Readresult[j] == null)
                                            {
                                                MethodLibrary.WriteLog(Program.LogPath, result.log);
                                                continue;
                                            }
                                            else
                                            {
                                                DatatoMySQL.Add(result.Readresult[j]);
                                            }
                                        }
                                        //不读报警故障虽然有报警和故障值
                                        if (DatatoMySQL[7].ToString() != "0")
                                        {
                                            // Reached only when slot 7, the fourth value read, is
                                            // not "0". Slots 5 and 6 then decide whether fault
                                            // text and an alarm prefix are added.
                                            ArrayList eventRecord = new ArrayList();
                                            // eventRecord is the same list as DatatoMySQL, not a copy.
                                            // Writing the fault text into eventRecord[5] and the "A"
                                            // prefix into eventRecord[6] changes the record that is sent
                                            // further down. It also changes the DatatoMySQL[5]
                                            // value that failgo_MM_S.MyValue receives.
                                            eventRecord = DatatoMySQL;

                                            // Fault text is built only for a non-zero slot 5, and
                                            // it replaces slot 5's number with the formatted fault
                                            // entries.
                                            if (DatatoMySQL[5].ToString() != "0")//第一次B柜和C柜没有故障，只有A柜有故障。第二次D,E也会有故障
                                            {

                                                eventRecord[5] = ("");

                                                // Reads parameter 947 at indices 0 to 7 and then
                                                // parameter 949 at indices 0 to 7, all u32, on the
                                                // entry's own inverter number. Position j of the 947
                                                // result is paired with position j of the 949
                                                // result.
                                                MethodLibrary.ParameterStruct[] fault_number = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_number[ii].ParameterNo = "947";
                                                    fault_number[ii].ParameterIndex = ii;
                                                    fault_number[ii].ParameterDataType = "u32";
                                                    fault_number[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_number);//报警值

                                                MethodLibrary.ParameterStruct[] fault_value = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_value[ii].ParameterNo = "949";
                                                    fault_value[ii].ParameterIndex = ii;
                                                    fault_value[ii].ParameterDataType = "u32";
                                                    fault_value[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault_value = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_value);//故障值

                                                // Collects pairs until the first 947 value of "0".
                                                // Each pair becomes "F", the 947 value, a dash, then
                                                // the 949 value in binary, decimal and upper-case
                                                // hex, separated by slashes. A 947 value of 123 with
                                                // a 949 value of 10 gives "F123-1010/10/A". Each
                                                // entry is followed by ":".
                                                for (int j = 0; j < 8; j++)
                                                {

                                                    if (result_fault.Readresult[j] == "0")
                                                    {

                                                        break;
                                                    }
                                                    string binaryString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 2);
                                                    string decimalString = result_fault_value.Readresult[j];
                                                    string hexString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 16).ToUpper();
                                                    string faultEntry = "F" + result_fault.Readresult[j] + "-" + binaryString + "/" + decimalString + "/" + hexString;

                                                    eventRecord[5] += faultEntry + ":";
                                                }

                                                // Drops the trailing ":" left by the loop, so two
                                                // entries end up as "F1-1/1/1:F2-10/2/2".
                                                eventRecord[5] = eventRecord[5].ToString().Substring(0, eventRecord[5].ToString().Length - 1);


                                            }


                                            // A non-zero slot 6 gets an "A" prefix, so "5" is
                                            // stored and sent as "A5".
                                            if (DatatoMySQL[6].ToString() != "0")//第一次没有报警，第二次有报警
                                            {
                                                eventRecord[6] = "A" + eventRecord[6];


                                            }



                                            // The BLM watcher gets the annotated row.
                                            // failgo_MM_S.r2Data is set to a one-element jagged
                                            // array whose element is DispathInfo itself, before
                                            // MyValue is assigned the fault text.
                                            r2BlmGo.r2Data.DataToSQL = eventRecord;
                                            r2BlmGo.r2Data.VectorType = DispathInfo[inumber].VectorType;
                                            r2BlmGo.r2Data.r2status = DatatoMySQL[4].ToString();
                                            r2BlmGo.MyValue = DatatoMySQL[4].ToString();

                                            ThreadParameterStruct[][] entrySet = new ThreadParameterStruct[1][];
                                            entrySet[0] = new ThreadParameterStruct[DispathInfo.Count()];
                                            entrySet[0] = DispathInfo;
                                            failgo_MM_S.r2Data = entrySet;

                                            failgo_MM_S.MyValue = DatatoMySQL[5].ToString();
                                            



                                        }


                                        DataToProtocol.SQLname = Program.SQLname;
                                        DataToProtocol.SQLTableName = Program.SQLRealData_BLMSheetName + monthSuffix;

                                        // When P505 is "2", slot 9 is rescaled by P2000[1] as a
                                        // percentage: 50 with P2000[1] at 600 becomes 50 * 600 /
                                        // 100 = "300.00". Otherwise the raw value is sent.
                                        if (DispathInfo[inumber].P505 == "2")
                                        {
                                            DatatoMySQL[9] = (Convert.ToSingle(DatatoMySQL[9]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                        }
                                        else
                                        {
                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                        }

                                        DataToProtocol.Update = false;
                                        // Slot 9, after any scaling, becomes CapacitorVoltage,
                                        // which the CU branch compares against 500 later in this
                                        // pass or on the next one.
                                        CapacitorVoltage = DatatoMySQL[9].ToString();
                                        EventPublish.DataToProtocols(DataToProtocol);


                                        DatatoMySQL.Clear();
                                    }
                                    #endregion
                                    #region G系列SLM读取
                                    // Follows the BLM steps, including skipping nulls and ending
                                    // the pass on an exception. Watchers are r2SlmGo and
                                    // failgql_MM_S, and DeviceName and InverterName are also set
                                    // on DataToProtocol.
                                    if (DispathInfo[inumber].VectorType == "SLM")
                                    {
                                        p = DispathInfo[inumber].parameters;
                                        result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                        for (int j = 0; j < result.Readresult.Count(); j++)//返回值有问题就弃用不读
                                        {
                                            if (result.Readresult[j] == null)
                                            {
                                                MethodLibrary.WriteLog(Program.LogPath, result.log);
                                                continue;
                                            }
                                            else
                                            {
                                                DatatoMySQL.Add(result.Readresult[j]);
                                            }
                                        }
                                        //不读报警故障虽然有报警和故障值
                                        if (DatatoMySQL[7].ToString() != "0")
                                        {
                                            ArrayList eventRecord = new ArrayList();
                                            eventRecord = DatatoMySQL;

                                            // Same fault text and "A" alarm prefix as the BLM
                                            // branch, read on this entry's inverter number.
                                            if (DatatoMySQL[5].ToString() != "0")//第一次B柜和C柜没有故障，只有A柜有故障。第二次D,E也会有故障
                                            {

                                                eventRecord[5] = ("");

                                                MethodLibrary.ParameterStruct[] fault_number = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_number[ii].ParameterNo = "947";
                                                    fault_number[ii].ParameterIndex = ii;
                                                    fault_number[ii].ParameterDataType = "u32";
                                                    fault_number[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_number);//报警值

                                                MethodLibrary.ParameterStruct[] fault_value = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_value[ii].ParameterNo = "949";
                                                    fault_value[ii].ParameterIndex = ii;
                                                    fault_value[ii].ParameterDataType = "u32";
                                                    fault_value[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault_value = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_value);//故障值

                                                for (int j = 0; j < 8; j++)
                                                {

                                                    if (result_fault.Readresult[j] == "0")
                                                    {

                                                        break;
                                                    }
                                                    string binaryString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 2);
                                                    string decimalString = result_fault_value.Readresult[j];
                                                    string hexString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 16).ToUpper();
                                                    string faultEntry = "F" + result_fault.Readresult[j] + "-" + binaryString + "/" + decimalString + "/" + hexString;

                                                    eventRecord[5] += faultEntry + ":";
                                                }

                                                eventRecord[5] = eventRecord[5].ToString().Substring(0, eventRecord[5].ToString().Length - 1);


                                            }


                                            if (DatatoMySQL[6].ToString() != "0")//第一次没有报警，第二次有报警
                                            {
                                                eventRecord[6] = "A" + eventRecord[6];


                                            }


                                            r2SlmGo.r2Data.DataToSQL = eventRecord;
                                            r2SlmGo.r2Data.VectorType = DispathInfo[inumber].VectorType;
                                            r2SlmGo.r2Data.r2status = DatatoMySQL[4].ToString();
                                            r2SlmGo.MyValue = DatatoMySQL[4].ToString();
                                            ThreadParameterStruct[][] entrySet = new ThreadParameterStruct[1][];
                                            entrySet[0] = new ThreadParameterStruct[DispathInfo.Count()];
                                            entrySet[0] = DispathInfo;
                                            failgql_MM_S.r2Data = entrySet;
                                            failgql_MM_S.MyValue = DatatoMySQL[5].ToString();

                                        }


                                        DataToProtocol.SQLname = Program.SQLname;
                                        DataToProtocol.SQLTableName = Program.SQLRealData_SLMSheetName + monthSuffix;

                                        // With P505 at "2", six slots are rescaled as value *
                                        // P2000[k] / 100: slots 9, 14 and 15 use P2000[1], slot 10
                                        // uses P2000[0], slot 11 uses P2000[2] and slot 12 uses
                                        // P2000[4]. P2000 must hold at least five entries for this
                                        // path.
                                        if (DispathInfo[inumber].P505 == "2")
                                        {
                                            DatatoMySQL[9] = (Convert.ToSingle(DatatoMySQL[9]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                            DatatoMySQL[10] = (Convert.ToSingle(DatatoMySQL[10]) * Convert.ToSingle(DispathInfo[inumber].P2000[0]) / 100).ToString("0.00");
                                            DatatoMySQL[11] = (Convert.ToSingle(DatatoMySQL[11]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");
                                            DatatoMySQL[12] = (Convert.ToSingle(DatatoMySQL[12]) * Convert.ToSingle(DispathInfo[inumber].P2000[4]) / 100).ToString("0.00");
                                            DatatoMySQL[14] = (Convert.ToSingle(DatatoMySQL[14]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                            DatatoMySQL[15] = (Convert.ToSingle(DatatoMySQL[15]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                        }
                                        else
                                        {
                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                        }
                                        DataToProtocol.Update = false;

                                        // These names stay on the shared DataToProtocol and carry
                                        // over to any later CU or BLM entry of the same pass,
                                        // since those branches do not set them.
                                        DataToProtocol.DeviceName = DatatoMySQL[0].ToString();
                                        DataToProtocol.InverterName = DatatoMySQL[1].ToString();

                                        CapacitorVoltage = DatatoMySQL[9].ToString();
                                        EventPublish.DataToProtocols(DataToProtocol);

                                        DatatoMySQL.Clear();
                                    }
                                    #endregion
                                    #region G系列ALM读取
                                    // ALM reads have their own try, and null results are not
                                    // skipped one by one. The whole result is appended, or nothing
                                    // is when the first value is null; in that case the slot 7
                                    // read below throws and the catch logs the header-only row.
                                    if (DispathInfo[inumber].VectorType == "ALM")
                                    {
                                        try
                                        {

                                            p = DispathInfo[inumber].parameters;
                                            result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                            if (result.Readresult[0] == null)
                                            {
                                                MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "alm读写错误," + DispathInfo[inumber].Client.client.Connected);

                                            }
                                            else
                                            {
                                                for (int j = 0; j < result.Readresult.Count(); j++)
                                                {
                                                    DatatoMySQL.Add(result.Readresult[j]);
                                                }
                                            }


                                            // Same fault text and alarm prefix logic as the BLM
                                            // branch, reported through r2AlmGo and failgo_ALM.
                                            if (DatatoMySQL[7].ToString() != "0")
                                            {
                                                ArrayList eventRecord = new ArrayList();
                                                eventRecord = DatatoMySQL;

                                                if (DatatoMySQL[5].ToString() != "0")//第一次B柜和C柜没有故障，只有A柜有故障。第二次D,E也会有故障
                                                {

                                                    eventRecord[5] = ("");

                                                    MethodLibrary.ParameterStruct[] fault_number = new MethodLibrary.ParameterStruct[8];
                                                    for (int ii = 0; ii < 8; ii++)
                                                    {

                                                        fault_number[ii].ParameterNo = "947";
                                                        fault_number[ii].ParameterIndex = ii;
                                                        fault_number[ii].ParameterDataType = "u32";
                                                        fault_number[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                    }
                                                    MethodLibrary.ReadWriteResult result_fault = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_number);//报警值

                                                    MethodLibrary.ParameterStruct[] fault_value = new MethodLibrary.ParameterStruct[8];
                                                    for (int ii = 0; ii < 8; ii++)
                                                    {

                                                        fault_value[ii].ParameterNo = "949";
                                                        fault_value[ii].ParameterIndex = ii;
                                                        fault_value[ii].ParameterDataType = "u32";
                                                        fault_value[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                    }
                                                    MethodLibrary.ReadWriteResult result_fault_value = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_value);//故障值

                                                    for (int j = 0; j < 8; j++)
                                                    {

                                                        if (result_fault.Readresult[j] == "0")
                                                        {

                                                            break;
                                                        }
                                                        string binaryString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 2);
                                                        string decimalString = result_fault_value.Readresult[j];
                                                        string hexString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 16).ToUpper();
                                                        string faultEntry = "F" + result_fault.Readresult[j] + "-" + binaryString + "/" + decimalString + "/" + hexString;

                                                        eventRecord[5] += faultEntry + ":";
                                                    }
                                                    eventRecord[5] = eventRecord[5].ToString().Substring(0, eventRecord[5].ToString().Length - 1);

                                                }
                                                if (DatatoMySQL[6].ToString() != "0")//第一次没有报警，第二次有报警
                                                {
                                                    eventRecord[6] = "A" + eventRecord[6];
                                                }


                                                r2AlmGo.r2Data.DataToSQL = eventRecord;
                                                r2AlmGo.r2Data.VectorType = DispathInfo[inumber].VectorType;
                                                r2AlmGo.r2Data.r2status = DatatoMySQL[4].ToString();
                                                r2AlmGo.MyValue = DatatoMySQL[4].ToString();


                                                ThreadParameterStruct[][] entrySet = new ThreadParameterStruct[1][];
                                                entrySet[0] = new ThreadParameterStruct[DispathInfo.Count()];
                                                entrySet[0] = DispathInfo;
                                                failgo_ALM.r2Data = entrySet;
                                                failgo_ALM.MyValue = DatatoMySQL[5].ToString();


                                            }


                                            DataToProtocol.SQLname = Program.SQLname;
                                            DataToProtocol.SQLTableName = Program.SQLRealData_ALMSheetName + monthSuffix;

                                            // Same rescaling as the SLM branch, plus slot 17
                                            // scaled by P2000[1].
                                            if (DispathInfo[inumber].P505 == "2")
                                            {
                                                DatatoMySQL[9] = (Convert.ToSingle(DatatoMySQL[9]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                                DatatoMySQL[10] = (Convert.ToSingle(DatatoMySQL[10]) * Convert.ToSingle(DispathInfo[inumber].P2000[0]) / 100).ToString("0.00");
                                                DatatoMySQL[11] = (Convert.ToSingle(DatatoMySQL[11]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");
                                                DatatoMySQL[12] = (Convert.ToSingle(DatatoMySQL[12]) * Convert.ToSingle(DispathInfo[inumber].P2000[4]) / 100).ToString("0.00");
                                                DatatoMySQL[14] = (Convert.ToSingle(DatatoMySQL[14]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                                DatatoMySQL[15] = (Convert.ToSingle(DatatoMySQL[15]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                                DatatoMySQL[17] = (Convert.ToSingle(DatatoMySQL[17]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");
                                                DataToProtocol.DatatoMySQL = DatatoMySQL;
                                            }
                                            else
                                            {
                                                DataToProtocol.DatatoMySQL = DatatoMySQL;
                                            }
                                            DataToProtocol.Update = false;

                                            DataToProtocol.DeviceName = DatatoMySQL[0].ToString();
                                            DataToProtocol.InverterName = DatatoMySQL[1].ToString();

                                            CapacitorVoltage = DatatoMySQL[9].ToString();

                                            // DataToProtocol is shared by every entry of the pass,
                                            // so the topic is cleared again once the ALM record
                                            // is sent; later entries keep their table name.
                                            DataToProtocol.MQTTtopic = "Realdata_ALM";
                                            EventPublish.DataToProtocols(DataToProtocol);
                                            DataToProtocol.MQTTtopic = null;

                                            DatatoMySQL.Clear();

                                        }
                                        catch (Exception e)
                                        {

                                            // Logs the partial row together with the exception.
                                            // The clear inside the try is skipped in that case, so
                                            // the row is emptied by the clear that follows all
                                            // branch blocks.
                                            MethodLibrary.WriteLog(Program.LogPath, "ALM读写有误," + string.Join(",", (string[])DatatoMySQL.ToArray(typeof(string))) + e.ToString());
                                        }


                                    }
                                    #endregion
                                    #region G系列MM（四条协议）读取
                                    // G-series MM types read their parameter list in two calls,
                                    // first parameters 0 to 14 and then the rest. The first copy
                                    // loop needs at least 15 configured parameters.
                                    if (DispathInfo[inumber].VectorType == "S120MM" || DispathInfo[inumber].VectorType == "G120" || DispathInfo[inumber].VectorType == "G130MM" || DispathInfo[inumber].VectorType == "G150MM" || DispathInfo[inumber].VectorType == "GL150MM" || DispathInfo[inumber].VectorType == "GM150MM" || DispathInfo[inumber].VectorType == "GH150MM")
                                    {




                                        p = new MethodLibrary.ParameterStruct[15];

                                        for (int j = 0; j < 15; j++)//把结构体中获取的读写参数传到新的方法的参数中
                                        {
                                            p[j] = DispathInfo[inumber].parameters[j];
                                        }
                                        result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                        // When the first read succeeds, all 15 values are appended
                                        // and fill slots 4 to 18. Slot 8 is then the fifth value
                                        // and slot 9 the sixth.
                                        if (result.Readresult[0] == null)
                                        {
                                            MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "MM1读写错误," + DispathInfo[inumber].Client.client.Connected);

                                        }
                                        else
                                        {
                                            for (int j = 0; j < result.Readresult.Count(); j++)
                                            {
                                                DatatoMySQL.Add(result.Readresult[j]);
                                            }
                                        }

                                        // Sized to whatever follows the first 15 parameters. The
                                        // split keeps each read to part of the list, and the
                                        // values still land in the row in configured order.
                                        p = new MethodLibrary.ParameterStruct[DispathInfo[inumber].parameters.Count() - 15];//参数数组容量设定为总量减去已取值的参数量，参数数组为DispathInfo[inumber].parameters保留每一条协议的数据

                                        for (int j = 15; j < DispathInfo[inumber].parameters.Count(); j++)//把结构体中获取的读写参数传到新的方法的参数中
                                        {
                                            p[j - 15] = DispathInfo[inumber].parameters[j];
                                        }

                                        result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                        if (result.Readresult[0] == null)
                                        {
                                            MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "MM2读写错误," + DispathInfo[inumber].Client.client.Connected);

                                        }
                                        else
                                        {
                                            // The last five results of the second read are kept
                                            // out of this loop. Indices 3 and 4 of the same result
                                            // become divisors below, and indices 5 to 7 are
                                            // appended after the two factors.
                                            for (int j = 0; j < result.Readresult.Count() - 5; j++)
                                            {
                                                DatatoMySQL.Add(result.Readresult[j]);

                                            }

                                        }


                                        // A "0" in slot 8 makes the loop disconnect this entry's
                                        // client and reconnect it to the first entry's host. It
                                        // then carries on with the values already read for this
                                        // entry.
                                        if (DatatoMySQL[8].ToString() == "0")//r0002==0 full,判断如果控制地址有问题，就重新连接
                                        {
                                            MethodLibrary.WriteLog(Program.LogPath, "断线了，重新连接一次,IP地址" + DispathInfo[0].HostIP + "," + DatatoMySQL[0] + "," + DatatoMySQL[1]);
                                            DispathInfo[inumber].Client.client.Disconnect();
                                            DispathInfo[inumber].Client.client.ConnectTo(DispathInfo[0].HostIP, 0, 0);
                                        }


                                        // Divisors for the two factors below, taken from the
                                        // second read. Neither one is rescaled by P2000.
                                        string resultr207 = result.Readresult[3];
                                        string resultp305 = result.Readresult[4];



                                        // Same fault text and alarm prefix logic as the BLM
                                        // branch, on this entry's own inverter number.
                                        if (DatatoMySQL[7].ToString() != "0")
                                        {
                                            ArrayList eventRecord = new ArrayList();
                                            eventRecord = DatatoMySQL;

                                            if (DatatoMySQL[5].ToString() != "0")//第一次B柜和C柜没有故障，只有A柜有故障。第二次D,E也会有故障
                                            {

                                                eventRecord[5] = ("");

                                                MethodLibrary.ParameterStruct[] fault_number = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_number[ii].ParameterNo = "947";
                                                    fault_number[ii].ParameterIndex = ii;
                                                    fault_number[ii].ParameterDataType = "u32";
                                                    fault_number[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_number);//报警值

                                                MethodLibrary.ParameterStruct[] fault_value = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_value[ii].ParameterNo = "949";
                                                    fault_value[ii].ParameterIndex = ii;
                                                    fault_value[ii].ParameterDataType = "u32";
                                                    fault_value[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault_value = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_value);//故障值

                                                for (int j = 0; j < 8; j++)
                                                {

                                                    if (result_fault.Readresult[j] == "0")
                                                    {

                                                        break;
                                                    }
                                                    string binaryString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 2);
                                                    string decimalString = result_fault_value.Readresult[j];
                                                    string hexString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 16).ToUpper();
                                                    string faultEntry = "F" + result_fault.Readresult[j] + "-" + binaryString + "/" + decimalString + "/" + hexString;

                                                    eventRecord[5] += faultEntry + ":";
                                                }
                                                eventRecord[5] = eventRecord[5].ToString().Substring(0, eventRecord[5].ToString().Length - 1);

                                            }
                                            if (DatatoMySQL[6].ToString() != "0")//第一次没有报警，第二次有报警
                                            {
                                                eventRecord[6] = "A" + eventRecord[6];
                                            }


                                            // Uses the per-position watchers r2go_MM[inumber] and
                                            // failgql_MM_[inumber], so each MM unit is tracked on
                                            // its own.
                                            r2go_MM[inumber].r2Data.r2status = DatatoMySQL[4].ToString();
                                            r2go_MM[inumber].r2Data.DataToSQL = eventRecord;
                                            r2go_MM[inumber].r2Data.VectorType = DispathInfo[inumber].VectorType;
                                            r2go_MM[inumber].MyValue = DatatoMySQL[4].ToString();

                                            ThreadParameterStruct[][] entrySet = new ThreadParameterStruct[1][];
                                            entrySet[0] = new ThreadParameterStruct[DispathInfo.Count()];
                                            entrySet[0] = DispathInfo;
                                            failgql_MM_[inumber].r2Data = entrySet;
                                            failgql_MM_[inumber].MyValue = DatatoMySQL[5].ToString();

                                        }

                                        //读取故障是第几个故障,读2000
                                        MethodLibrary.ParameterStruct[] pp = new MethodLibrary.ParameterStruct[Program.QualityParameter.Length / 2];
                                        MethodLibrary.ReadWriteResult wresult = new MethodLibrary.ReadWriteResult();

                                        for (int j = 0; j < Program.QualityParameter.Length / 2; j++)//把结构体中获取的读写参数传到新的方法的参数中
                                        {
                                            pp[j].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                            pp[j].ParameterNo = Program.QualityParameter[j, 0];
                                            pp[j].ParameterDataType = Program.QualityParameter[j, 1];
                                            pp[j].ParameterIndex = 0;
                                        }
                                        wresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, pp);

                                        if (wresult.success)
                                        {
                                            DatatoMySQL.Add(wresult.Readresult[0]);
                                        }
                                        else
                                        {
                                            DatatoMySQL.Add("0");
                                        }



                                        float cosfi0 = 0;
                                        float cosfi1 = 0;

                                        // Slot 12 is rescaled before the factors are computed, so
                                        // both factors use the scaled value. It is left out of the
                                        // later rescaling block so that it is not scaled twice.
                                        if (DispathInfo[inumber].P505 == "2")
                                        {
                                            DatatoMySQL[12] = (Convert.ToSingle(DatatoMySQL[12]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");
                                        }


                                        if (Convert.ToSingle(resultr207) != 0)
                                        {
                                            // Slot 12 divided by the r207 reading, formatted to
                                            // two decimals, e.g. 300 / 400 gives "0.75". A zero
                                            // divisor leaves the factor at 0.
                                            cosfi0 = (Convert.ToSingle(DatatoMySQL[12]) / Convert.ToSingle(resultr207));
                                        }
                                        // Second factor: the same slot 12 value over the
                                        // resultp305 reading, so 300 / 500 gives "0.60". A zero
                                        // divisor leaves it at 0.
                                        if (Convert.ToSingle(resultp305) != 0)
                                        {
                                            cosfi1 = (Convert.ToSingle(DatatoMySQL[12]) / Convert.ToSingle(resultp305));
                                        }

                                        // Appended after the quality value in this order: factor
                                        // 0, factor 1, then indices 5, 6 and 7 of the second read.
                                        DatatoMySQL.Add(cosfi0.ToString("0.00"));
                                        DatatoMySQL.Add(cosfi1.ToString("0.00"));
                                        DatatoMySQL.Add(result.Readresult[5]);
                                        DatatoMySQL.Add(result.Readresult[6]);
                                        DatatoMySQL.Add(result.Readresult[7]);


                                        MethodLibrary.ParameterStruct[] p_modulation = new MethodLibrary.ParameterStruct[1];
                                        p_modulation[0].ParameterNo = "252";
                                        p_modulation[0].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                        p_modulation[0].ParameterDataType = "u32";
                                        p_modulation[0].ParameterIndex = 0;
                                        MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p_modulation);


                                        DataToProtocol.SQLname = Program.SQLname;
                                        DataToProtocol.SQLTableName = Program.SQLRealDataSheetName + monthSuffix;

                                        // With P505 at "2", slots 9, 10, 11, 13, 14, 19 and 20 are
                                        // rescaled as value * P2000[k] / 100 with the indices
                                        // shown. The factors already appended keep their unscaled
                                        // inputs except slot 12.
                                        if (DispathInfo[inumber].P505 == "2")
                                        {
                                            
                                            DatatoMySQL[9] = (Convert.ToSingle(DatatoMySQL[9]) * Convert.ToSingle(DispathInfo[inumber].P2000[1]) / 100).ToString("0.00");//网侧相电压
                                            DatatoMySQL[10] = (Convert.ToSingle(DatatoMySQL[10]) * Convert.ToSingle(DispathInfo[inumber].P2000[0]) / 100).ToString("0.00");//网侧相电流
                                            DatatoMySQL[11] = (Convert.ToSingle(DatatoMySQL[11]) * Convert.ToSingle(DispathInfo[inumber].P2000[0]) / 100).ToString("0.00");//网侧相有功
                                            DatatoMySQL[13] = (Convert.ToSingle(DatatoMySQL[13]) * Convert.ToSingle(DispathInfo[inumber].P2000[3]) / 100).ToString("0.00");//网侧相电压
                                            DatatoMySQL[14] = (Convert.ToSingle(DatatoMySQL[14]) * Convert.ToSingle(DispathInfo[inumber].P2000[3]) / 100).ToString("0.00");//网侧相电流
                                            DatatoMySQL[19] = (Convert.ToSingle(DatatoMySQL[19]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");//僚机输出功率
                                            DatatoMySQL[20] = (Convert.ToSingle(DatatoMySQL[20]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");//僚机有功功率


                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                        }
                                        else
                                        {

                                            DataToProtocol.DatatoMySQL = DatatoMySQL;
                                        }



                                        DataToProtocol.Update = false;

                                        DataToProtocol.DeviceName = DatatoMySQL[0].ToString();
                                        DataToProtocol.InverterName = DatatoMySQL[1].ToString();

                                        // Slot 9 after scaling becomes the voltage the CU branch
                                        // checks against 500.
                                        CapacitorVoltage = DatatoMySQL[9].ToString();
                                        EventPublish.DataToProtocols(DataToProtocol);

                                        DatatoMySQL.Clear();

                                    }
                                    #endregion
                                    #region L系列MM（四条协议）读取
                                    // Uses the same two-stage read, reconnect check and fault text
                                    // as the G-series MM branch. It reports through
                                    // r2gql_MM_[inumber] and failgo_MM_[inumber], and its scaling
                                    // below works differently.
                                    if (DispathInfo[inumber].VectorType == "SL150MM")
                                    {




                                        p = new MethodLibrary.ParameterStruct[15];

                                        for (int j = 0; j < 15; j++)
                                        {
                                            p[j] = DispathInfo[inumber].parameters[j];
                                        }
                                        result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                        if (result.Readresult[0] == null)
                                        {
                                            MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "MM1读写错误," + DispathInfo[inumber].Client.client.Connected);

                                        }
                                        else
                                        {
                                            for (int j = 0; j < result.Readresult.Count(); j++)
                                            {
                                                DatatoMySQL.Add(result.Readresult[j]);
                                            }
                                        }

                                        p = new MethodLibrary.ParameterStruct[DispathInfo[inumber].parameters.Count() - 15];

                                        for (int j = 15; j < DispathInfo[inumber].parameters.Count(); j++)
                                        {
                                            p[j - 15] = DispathInfo[inumber].parameters[j];
                                        }

                                        result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p);

                                        if (result.Readresult[0] == null)
                                        {
                                            MethodLibrary.WriteLog(Program.LogPath, result.log + "," + DispathInfo[inumber].VectorName + "," + DispathInfo[inumber].DeviceName + "MM2读写错误," + DispathInfo[inumber].Client.client.Connected);

                                        }
                                        else
                                        {
                                            for (int j = 0; j < result.Readresult.Count() - 5; j++)
                                            {
                                                DatatoMySQL.Add(result.Readresult[j]);

                                            }

                                        }


                                        // Same reconnect rule as the G-series MM branch: a "0" in
                                        // slot 8 reconnects this entry's client to the first
                                        // entry's host.
                                        if (DatatoMySQL[8].ToString() == "0")//r0002==0 full,判断如果控制地址有问题，就重新连接
                                        {
                                            MethodLibrary.WriteLog(Program.LogPath, "断线了，重新连接一次,IP地址" + DispathInfo[0].HostIP + "," + DatatoMySQL[0] + "," + DatatoMySQL[1]);
                                            DispathInfo[inumber].Client.client.Disconnect();
                                            DispathInfo[inumber].Client.client.ConnectTo(DispathInfo[0].HostIP, 0, 0);
                                        }


                                        string resultr207 = result.Readresult[3];
                                        string resultp305 = result.Readresult[4];

                                        if (DatatoMySQL[7].ToString() != "0")
                                        {
                                            ArrayList eventRecord = new ArrayList();
                                            eventRecord = DatatoMySQL;
                                            if (DatatoMySQL[5].ToString() != "0")//第一次B柜和C柜没有故障，只有A柜有故障。第二次D,E也会有故障
                                            {

                                                eventRecord[5] = ("");

                                                MethodLibrary.ParameterStruct[] fault_number = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_number[ii].ParameterNo = "947";
                                                    fault_number[ii].ParameterIndex = ii;
                                                    fault_number[ii].ParameterDataType = "u32";
                                                    fault_number[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_number);//报警值

                                                MethodLibrary.ParameterStruct[] fault_value = new MethodLibrary.ParameterStruct[8];
                                                for (int ii = 0; ii < 8; ii++)
                                                {

                                                    fault_value[ii].ParameterNo = "949";
                                                    fault_value[ii].ParameterIndex = ii;
                                                    fault_value[ii].ParameterDataType = "u32";
                                                    fault_value[ii].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                                }
                                                MethodLibrary.ReadWriteResult result_fault_value = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, fault_value);//故障值

                                                for (int j = 0; j < 8; j++)
                                                {

                                                    if (result_fault.Readresult[j] == "0")
                                                    {

                                                        break;
                                                    }
                                                    string binaryString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 2);
                                                    string decimalString = result_fault_value.Readresult[j];
                                                    string hexString = Convert.ToString(UInt32.Parse(result_fault_value.Readresult[j]), 16).ToUpper();
                                                    string faultEntry = "F" + result_fault.Readresult[j] + "-" + binaryString + "/" + decimalString + "/" + hexString;

                                                    eventRecord[5] += faultEntry + ":";
                                                }

                                                eventRecord[5] = eventRecord[5].ToString().Substring(0, eventRecord[5].ToString().Length - 1);

                                            }

                                            if (DatatoMySQL[6].ToString() != "0")//第一次没有报警，第二次有报警
                                            {
                                                eventRecord[6] = "A" + eventRecord[6];


                                            }

                                            // Per-position watchers again, so each SL150MM unit
                                            // keeps its own status and fault value.
                                            r2gql_MM_[inumber].r2Data.r2status = DatatoMySQL[4].ToString();
                                            r2gql_MM_[inumber].r2Data.DataToSQL = eventRecord;
                                            r2gql_MM_[inumber].r2Data.VectorType = DispathInfo[inumber].VectorType;
                                            r2gql_MM_[inumber].MyValue = DatatoMySQL[4].ToString();
                                            ThreadParameterStruct[][] entrySet = new ThreadParameterStruct[1][];
                                            entrySet[0] = new ThreadParameterStruct[DispathInfo.Count()];
                                            entrySet[0] = DispathInfo;
                                            failgo_MM_[inumber].r2Data = entrySet;

                                            failgo_MM_[inumber].MyValue = DatatoMySQL[5].ToString();
                                        }

                                        //读取故障是第几个故障,读2000
                                        MethodLibrary.ParameterStruct[] pp = new MethodLibrary.ParameterStruct[Program.QualityParameter.Length / 2];
                                        MethodLibrary.ReadWriteResult wresult = new MethodLibrary.ReadWriteResult();

                                        for (int j = 0; j < Program.QualityParameter.Length / 2; j++)//把结构体中获取的读写参数传到新的方法的参数中
                                        {
                                            pp[j].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                            pp[j].ParameterNo = Program.QualityParameter[j, 0];
                                            pp[j].ParameterDataType = Program.QualityParameter[j, 1];
                                            pp[j].ParameterIndex = 0;
                                        }
                                        // Unlike the G-series MM branch, CapacitorVoltage is taken
                                        // here from the raw slot 9 value, before slot 9 is
                                        // overwritten with "0" further down.
                                        CapacitorVoltage = DatatoMySQL[9].ToString();
                                        wresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, pp);

                                        if (wresult.success)
                                        {
                                            DatatoMySQL.Add(wresult.Readresult[0]);
                                        }
                                        else
                                        {
                                            DatatoMySQL.Add("0");
                                        }


                                        float cosfi0 = 0;
                                        float cosfi1 = 0;
                                        // The factors use the unscaled slot 12 value, because slot
                                        // 12 is rescaled only after they have been appended.
                                        if (Convert.ToSingle(resultr207) != 0)
                                        {
                                            cosfi0 = (Convert.ToSingle(DatatoMySQL[12]) / Convert.ToSingle(resultr207));
                                        }
                                        if (Convert.ToSingle(resultp305) != 0)
                                        {
                                            cosfi1 = (Convert.ToSingle(DatatoMySQL[12]) / Convert.ToSingle(resultp305));
                                        }

                                        DatatoMySQL.Add(cosfi0.ToString("0.00"));
                                        DatatoMySQL.Add(cosfi1.ToString("0.00"));
                                        DatatoMySQL.Add(result.Readresult[5]);
                                        DatatoMySQL.Add(result.Readresult[6]);
                                        DatatoMySQL.Add(result.Readresult[7]);


                                        MethodLibrary.ParameterStruct[] p_modulation = new MethodLibrary.ParameterStruct[1];
                                        p_modulation[0].ParameterNo = "252";
                                        p_modulation[0].InverterNo = DispathInfo[inumber].parameters[0].InverterNo;
                                        p_modulation[0].ParameterDataType = "u32";
                                        p_modulation[0].ParameterIndex = 0;
                                        string result_modulation = MethodLibrary.ReadInverterParameterwithIndexbyS7(DispathInfo[inumber].Client, p_modulation).Readresult[0];//调制比


                                        DataToProtocol.SQLname = Program.SQLname;
                                        DataToProtocol.SQLTableName = Program.SQLRealDataSheetName + monthSuffix;

                                        // This scaling ignores P505 and runs every time. Slot 9 is
                                        // sent as "0"; slots 10 to 14, 19 and 20 use value *
                                        // P2000[k] / 100 with the indices shown. Slots 23 and 24
                                        // are multiplied by P2000[2] with no division, so 0.5 with
                                        // P2000[2] at 800 gives "400.00". Slot 25 is sent as "0".
                                        DatatoMySQL[9] = (0).ToString();

                                        DatatoMySQL[10] = (Convert.ToSingle(DatatoMySQL[10]) * Convert.ToSingle(DispathInfo[inumber].P2000[0]) / 100).ToString("0.00");//网侧相电流
                                        DatatoMySQL[11] = (Convert.ToSingle(DatatoMySQL[11]) * Convert.ToSingle(DispathInfo[inumber].P2000[0]) / 100).ToString("0.00");//网侧相有功
                                        DatatoMySQL[12] = (Convert.ToSingle(DatatoMySQL[12]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");//整机有功
                                        DatatoMySQL[13] = (Convert.ToSingle(DatatoMySQL[13]) * Convert.ToSingle(DispathInfo[inumber].P2000[3]) / 100).ToString("0.00");//网侧相电压
                                        DatatoMySQL[14] = (Convert.ToSingle(DatatoMySQL[14]) * Convert.ToSingle(DispathInfo[inumber].P2000[3]) / 100).ToString("0.00");//网侧相电流
                                        DatatoMySQL[19] = (Convert.ToSingle(DatatoMySQL[19]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");//僚机输出功率
                                        DatatoMySQL[20] = (Convert.ToSingle(DatatoMySQL[20]) * Convert.ToSingle(DispathInfo[inumber].P2000[2]) / 100).ToString("0.00");//僚机有功功率
                                        DatatoMySQL[23] = (Convert.ToSingle(DatatoMySQL[23]) * Convert.ToSingle(DispathInfo[inumber].P2000[2])).ToString("0.00");//故障行进整机有功
                                        DatatoMySQL[24] = (Convert.ToSingle(DatatoMySQL[24]) * Convert.ToSingle(DispathInfo[inumber].P2000[2])).ToString("0.00");//故障行进僚机有功
                                        DatatoMySQL[25] = "0";

                                        DataToProtocol.DatatoMySQL = DatatoMySQL;



                                        DataToProtocol.Update = false;

                                        DataToProtocol.DeviceName = DatatoMySQL[0].ToString();
                                        DataToProtocol.InverterName = DatatoMySQL[1].ToString();

                                        EventPublish.DataToProtocols(DataToProtocol);

                                        DatatoMySQL.Clear();

                                    }
                                    #endregion



                                    // Empties the row after every entry whichever branch ran,
                                    // including when a branch's own catch fired before its clear,
                                    // so the next entry starts at slot 0.
                                    DatatoMySQL.Clear();



                                }
                                else
                                {
                                    // Runs when the first entry's client is not connected. Each
                                    // time it raises cycle, logs while cycle is under 100, and
                                    // calls ConnectTo with the first entry's host, so with several
                                    // entries one pass can try several reconnects.
                                    cycle++;
                                    if (cycle < 100)
                                    {
                                        MethodLibrary.WriteLog(Program.LogPath, "断线重新连接" + DispathInfo[0].HostIP);

                                    }

                                    DispathInfo[0].Client.client.ConnectTo(DispathInfo[0].HostIP, 0, 0);
                                }

                            }

                        }
                        catch (Exception ex)
                        {

                            // Any exception that escapes a branch lands here and ends the current
                            // pass. The partly filled row is logged, and the next pass starts with
                            // a fresh row list.
                            MethodLibrary.WriteLog(Program.LogPath, ex.ToString() + "---" + ex.StackTrace + "采集数据" + string.Join(",", (string[])DatatoMySQL.ToArray(typeof(string))));

                        }
                        #endregion

                        // Short pause after each pass, before the loop waits on envent again.
                        MethodLibrary.Delayms(1);    // 等待
                    }//while;

                }







            }






        }



        #endregion


    }
}
