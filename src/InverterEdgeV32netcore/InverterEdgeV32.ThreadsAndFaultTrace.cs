/*
 * Starts the polling and helper threads of the inverter edge service, then watches a configuration
 * row and restarts the process when a flag in it is set. It also arms trace recording on a drive
 * over S7 and copies the recorded trace into MySQL. Thread gives each non-empty group of
 * DataToThread its own ThreadReadRealData thread and gives one shared ThreadAuxSet to five helper
 * threads, then stays in its check loop. Trace1Active stops the trace, writes the trigger and
 * setting parameters, starts the trace again and reads its state back. The two recording methods
 * read 1024 samples per signal: one reads a single index per call and publishes each row, the
 * other reads whole blocks through ReadInverterParameterMaxbyS7Single and writes every row in one
 * batch.
 */
using Opc.Ua;
using Org.BouncyCastle.Ocsp;
using System;
using System.Buffers.Text;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using static InverterEdgeV32netcore.InverterEdgeV32;
using static InverterEdgeV32netcore.InverterEdgeV32.Program;
using static InverterEdgeV32netcore.MethodLibrary;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {


        public partial class Program
        {
            /// <summary>
            /// In normal running this never returns: after starting the threads it loops forever on
            /// the config check. It only returns when an exception reaches the catch at the end,
            /// which ends the config watch while the threads already started keep running.
            /// </summary>
            public static void Thread(int hour, int minute, int second)
            {

                // One ThreadAuxSet instance goes to all five started helper threads, so they share
                // the same hour, minute, second and DataToAux reference.
                ThreadAuxSet threadAuxSet = new ThreadAuxSet();
                threadAuxSet.hour = hour;
                threadAuxSet.minute = minute;
                threadAuxSet.second = second;
                // Indexed by group, so readerThreads[k] stays null for any empty group.
                Thread[] readerThreads = new Thread[DataToThread.Count()];//设备前缀轮询
                ThreadStruct threadStruct = new ThreadStruct();
                ParameterizedThreadStart[] ParStart = new ParameterizedThreadStart[6];
                Thread[] helperThreads = new Thread[6]; //设备应答线程
                try
                {
                    for (int k = 0; k < DataToThread.Count(); k++)
                    {


                        // An empty group gets no reader thread and no log line.
                        if (DataToThread[k].Count() != 0)
                        {
                            // Each non-empty group gets a fresh array sized to the group, and it
                            // becomes the only start argument of that group's reader thread.
                            ThreadParameterStruct[] groupEntries = new ThreadParameterStruct[DataToThread[k].Count()];

                            for (int m = 0; m < DataToThread[k].Count(); m++)
                            {

                                // Each entry is stamped with its group index before the copy. The
                                // copy in groupEntries therefore carries the same ThreadNumber as
                                // the group.
                                DataToThread[k][m].ThreadNumber = k;
                                groupEntries[m] = DataToThread[k][m];

                            }
                            // The same reference is assigned on every non-empty group, and it is
                            // set before any helper thread starts. If every group is empty,
                            // DataToAux is never set here.
                            threadAuxSet.DataToAux = DataToThread;
                            // All reader threads and helper threads use one ThreadStruct instance,
                            // so any instance fields it holds are shared among them.
                            readerThreads[k] = new Thread(new ParameterizedThreadStart(threadStruct.ThreadReadRealData));
                            // Readers run below normal priority, so the helper threads and this
                            // loop, at normal priority, are scheduled ahead of them when the CPU
                            // is busy.
                            readerThreads[k].Priority = ThreadPriority.BelowNormal;
                            readerThreads[k].Start(groupEntries);
                            WriteLog(LogPath, "线程" + k);
                        }
                    }
                    // The helper threads start only after every reader thread has been started,
                    // and each receives the same threadAuxSet.
                    ParStart[0] = new ParameterizedThreadStart(threadStruct.AuxThread);
                    helperThreads[0] = new Thread(ParStart[0]);
                    helperThreads[0].Start(threadAuxSet);
                    ParStart[1] = new ParameterizedThreadStart(threadStruct.AuxThread2);
                    helperThreads[1] = new Thread(ParStart[1]);
                    helperThreads[1].Start(threadAuxSet);
                    ParStart[2] = new ParameterizedThreadStart(threadStruct.AuxThread3);
                    helperThreads[2] = new Thread(ParStart[2]);
                    helperThreads[2].Start(threadAuxSet);
                    //custome defined
                    ParStart[3] = new ParameterizedThreadStart(threadStruct.ThreadCustomerDefined);
                    helperThreads[3] = new Thread(ParStart[3]);
                    helperThreads[3].Start(threadAuxSet);
                    //capacitor
                    ParStart[4] = new ParameterizedThreadStart(threadStruct.AuxThreadCapacitor);
                    helperThreads[4] = new Thread(ParStart[4]);
                    helperThreads[4].Start(threadAuxSet);

                    ParStart[5] = new ParameterizedThreadStart(threadStruct.AuxThread4);
                    helperThreads[5] = new Thread(ParStart[5]);

                    if (trylicense)
                    {
                        WriteLog(LogPath, "试用版本开始运行");
                    }


                    // passCount counts loop passes. The configuration row is only queried after 100
                    // passes, so the first passes after startup never trigger a restart.
                    int passCount = 0;
                    while (true)
                    {
                        // The && short-circuits, so the database is not queried while passCount is
                        // 100 or less. After that the query runs on every pass, with no wait
                        // between passes. Rows[0][15] is the sixteenth column of the first row.
                        // Only the exact text "1" triggers the restart. An empty result table
                        // makes Rows[0] throw, which leaves the loop through the outer catch.
                        if (passCount > 100 &&
                            MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig).Rows[0][15].ToString() == "1")
                        {





                            // UpdateFlag is set back to 0 before the restart, so the next process
                            // does not read "1" once it passes 100 loops and restart again.
                            MySQL.UpdateLifeDays(SQLname, SQLInverterConfig, "UpdateFlag", "id", "0");
                            // The truncation happens before any kill, so the asset table is
                            // already empty when the next process starts.
                            MySQL.TruncateTable(SQLname, SQLAsset);
                            configChanged = true;
                            WriteLog(LogPath, "配置发生变化");
                            // On Linux the process launches its program file from the working
                            // directory again and then kills itself. On other platforms it only kills processes and relies on
                            // something outside to start it again.
                            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                            {
                                //主进程重启
                                Process.Start(Path.Combine(System.Environment.CurrentDirectory, "InverterEdgeNetCore"));
                                // Kill ends this process at once, without waiting for the reader
                                // or helper threads. The new instance was launched just before, so
                                // for a moment both are running.
                                Process.GetCurrentProcess().Kill();
                            }
                            else
                            {
                                WriteLog(LogPath, "配置发生变化，程序退出");

                                // Matching is by substring and is case sensitive, so every process
                                // whose name contains "InverterEdge" is killed, this one included
                                // if its name matches. Kills follow the order in which
                                // GetProcesses returns the processes.
                                Process[] processes = Process.GetProcesses();
                                foreach (Process process in processes)
                                {
                                    // The try wraps each process separately, so one that has
                                    // already exited or cannot be read or killed is logged and the
                                    // loop moves on to the next.
                                    try
                                    {
                                        if (process.ProcessName.Contains("InverterEdge"))
                                        {
                                            process.Kill();
                                            WriteLog(LogPath, "进程 {0} 已被终止。" + process.ProcessName);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(LogPath, "发生异常：" + ex.Message);
                                    }
                                }
                            }


                        }
                        passCount++;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in thread creation or in the config loop ends up here. After the
                    // log line Thread returns and the restart check stops.
                    WriteLog(LogPath, ex.ToString() + "创建线程");
                }

            }
            /// <summary>
            /// Arms Trace 1 and returns true only if parameter 4705, read one second after the
            /// start command, reads "1" or "2". Write results are only logged and never change the
            /// return value. An inverterType other than S120MM, G150MM, G130MM, ALM or SLM writes
            /// nothing, logs a failure and returns false. Every request uses object number 1 on
            /// TraceS7client; inverterNO only enters the packed trigger values.
            /// </summary>
            public static bool Trace1Active(S7Struct TraceS7client, int inverterNO, string inverterType, string devicename)
            {
                bool openresult = false;
                bool writeresult1 = false;
                bool writeresult2 = false;
                // The order in this branch: stop trace (4700 = 0), write the trigger signals, read
                // 4720, write seven settings one at a time, write the trigger to 4711, start trace
                // (4700 = 1), wait, then read 4705.
                if (inverterType == "S120MM" || inverterType == "G150MM" || inverterType == "G130MM")
                {

                    //exit TRACE
                    ParameterStruct[] ParameterReadAndWriteS12 = new ParameterStruct[1];
                    ParameterReadAndWriteS12[0].InverterNo = 1;
                    ParameterReadAndWriteS12[0].ParameterNo = "4700";
                    ParameterReadAndWriteS12[0].ParameterDataType = "i16";
                    ParameterReadAndWriteS12[0].ParameterIndex = 0;
                    ParameterReadAndWriteS12[0].ParameterValue = "0";
                    ReadWriteResult ReadWriteResult4 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12);
                    WriteLog(LogPath, "MMP00," + ReadWriteResult4.success);

                    // There is one entry per item in inverterTrace1FaultTriggerMMParameterNo, but
                    // the number, type and index come from row k of
                    // inverterTrace1SettingSignalParameterNo. That table must have at least as
                    // many rows as the trigger list.
                    ParameterStruct[] ParameterReadAndWriteS12Write = new ParameterStruct[inverterTrace1FaultTriggerMMParameterNo.Count()];
                    for (int k = 0; k < inverterTrace1FaultTriggerMMParameterNo.Count(); k++)
                    {
                        ParameterReadAndWriteS12Write[k].InverterNo = 1;
                        ParameterReadAndWriteS12Write[k].ParameterNo = inverterTrace1SettingSignalParameterNo[k, 0];
                        ParameterReadAndWriteS12Write[k].ParameterDataType = inverterTrace1SettingSignalParameterNo[k, 1];
                        ParameterReadAndWriteS12Write[k].ParameterIndex = Convert.ToInt32(inverterTrace1SettingSignalParameterNo[k, 2]);
                        // The three binary strings join into one number: the trigger parameter
                        // number in the high bits, inverterNO in 6 bits and the index in the low
                        // 10 bits, which equals paramNo*65536 + inverterNO*1024 + index. Example:
                        // paramNo 2139, inverterNO 2, index 0 gives 140,181,504 + 2,048 =
                        // 140,183,552. The first string is not padded, so it uses only as many
                        // digits as it needs.
                        string num12bit = Convert.ToString(Convert.ToInt32(inverterTrace1FaultTriggerMMParameterNo[k]), 2);
                        // PadLeft only adds digits and never cuts them. An inverterNO above 63
                        // needs more than 6 digits and shifts the parameter number further left. A
                        // parameter number of 32768 or more reaches bit 31 and the result is
                        // negative, and more than 32 digits makes Convert.ToInt32 throw
                        // OverflowException.
                        string num6bit = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                        string num10bit = Convert.ToString(0, 2).PadLeft(10, '0');
                        string WriteValue = num12bit + num6bit + num10bit;
                        ParameterReadAndWriteS12Write[k].ParameterValue = Convert.ToInt32(WriteValue, 2).ToString();

                    }
                    // All trigger entries go out in one batch call, so its single success flag
                    // covers the whole array.
                    ReadWriteResult ReadWriteResult5 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12Write);
                    WriteLog(LogPath, "MMP30," + ReadWriteResult5.success);
                    //trace记录间隔
                    ParameterStruct[] ParameterReadAndWriteS12Write2 = new ParameterStruct[1];
                    ParameterReadAndWriteS12Write2[0] = new ParameterStruct();
                    ParameterReadAndWriteS12Write2[0].InverterNo = 1;
                    ParameterReadAndWriteS12Write2[0].ParameterDataType = "float";
                    ParameterReadAndWriteS12Write2[0].ParameterNo = "4720";
                    ParameterReadAndWriteS12Write2[0].ParameterIndex = 0;
                    ReadInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12Write2);


                    // Seven settings are written, one call each, all with index 0; unlike ALM and
                    // SLM, the third column of inverterTrace1SettingParameterNo is ignored here.
                    // Each result is logged, but none of them counts toward writeresult1. Both
                    // setting tables need at least seven entries.
                    for (int k = 0; k < 7; k++)
                    {
                        ParameterStruct[] ParameterReadAndWriteS13Write = new ParameterStruct[1];
                        ParameterReadAndWriteS13Write[0] = new ParameterStruct();
                        ParameterReadAndWriteS13Write[0].InverterNo = 1;
                        ParameterReadAndWriteS13Write[0].ParameterNo = inverterTrace1SettingParameterNo[k, 0];

                        ParameterReadAndWriteS13Write[0].ParameterDataType = inverterTrace1SettingParameterNo[k, 1];
                        ParameterReadAndWriteS13Write[0].ParameterIndex = 0;

                        ParameterReadAndWriteS13Write[0].ParameterValue = inverterTrace1SettingParameterValue[k];
                        ReadWriteResult ReadWriteResult6 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS13Write);
                        WriteLog(LogPath, "MMp10," + ParameterReadAndWriteS13Write[0].ParameterNo + ReadWriteResult6.success);
                    }

                    ParameterStruct[] ParameterReadAndWriteS11Write = new ParameterStruct[1];
                    ParameterReadAndWriteS11Write[0] = new ParameterStruct();
                    ParameterReadAndWriteS11Write[0].InverterNo = 1;
                    ParameterReadAndWriteS11Write[0].ParameterNo = "4711";
                    ParameterReadAndWriteS11Write[0].ParameterIndex = 0;
                    ParameterReadAndWriteS11Write[0].ParameterDataType = "u32";
                    // The trigger for 4711 uses the same packing with parameter 2139 and index 3,
                    // that is 2139*65536 + inverterNO*1024 + 3. For inverterNO 2 this is
                    // 140,183,555.
                    string triggerNum12bit = Convert.ToString(Convert.ToInt32("2139"), 2);
                    string triggerNum6bit = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                    string triggerNum10bit = Convert.ToString(3, 2).PadLeft(10, '0');
                    string triggerWriteValue = triggerNum12bit + triggerNum6bit + triggerNum10bit;
                    ParameterReadAndWriteS11Write[0].ParameterValue = Convert.ToInt32(triggerWriteValue, 2).ToString();
                    ReadWriteResult ReadWriteResult7 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS11Write);
                    WriteLog(LogPath, "MMtrace,11" + ReadWriteResult7.success);

                    // The stop array is reused with value 1 to start the trace. The result of this
                    // write is not checked.
                    ParameterReadAndWriteS12[0].ParameterValue = "1";
                    WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12);
                    // The one-second wait comes between the start command and the state read, so
                    // 4705 is read after the drive has had that long to change state.
                    Delayms(1000);
                    ParameterStruct[] ParameterReadAndWriteS14 = new ParameterStruct[1];
                    ParameterReadAndWriteS14[0] = new ParameterStruct();
                    ParameterReadAndWriteS14[0].InverterNo = 1;
                    ParameterReadAndWriteS14[0].ParameterNo = "4705";
                    ParameterReadAndWriteS14[0].ParameterDataType = "i16";
                    ParameterReadAndWriteS14[0].ParameterIndex = 0;
                    ReadWriteResult ReadWriteResult9Read = ReadInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS14);

                    WriteLog(LogPath, "MMr4705ok," + ReadWriteResult9Read.success + "," + ReadWriteResult9Read.Readresult[0]);
                    // Readresult[0] is compared as text. Any value other than "1" or "2" leaves
                    // openresult false.
                    if (ReadWriteResult9Read.Readresult[0] == "2" || ReadWriteResult9Read.Readresult[0] == "1") openresult = true;

                    // The start command is not part of this check.
                    if (ReadWriteResult4.success && ReadWriteResult7.success && ReadWriteResult5.success)
                    {
                        writeresult1 = true;
                    }
                }

                // Same order as the MM branch, with three differences: 4720 is not read, all
                // settings go out in one batch with their own indices, and the packed trigger
                // (2139, index 3) replaces the value of the last setting entry instead of being a
                // separate 4711 write.
                if (inverterType == "ALM")
                {
                    //退出TRACE模式
                    ParameterStruct[] ParameterReadAndWriteS12 = new ParameterStruct[1];
                    ParameterReadAndWriteS12[0].InverterNo = 1;
                    ParameterReadAndWriteS12[0].ParameterNo = "4700";
                    ParameterReadAndWriteS12[0].ParameterDataType = "i16";
                    ParameterReadAndWriteS12[0].ParameterIndex = 0;
                    ParameterReadAndWriteS12[0].ParameterValue = "0";
                    ReadWriteResult ReadWriteResult4 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12);
                    WriteLog(LogPath, "LMP4700," + ReadWriteResult4.success);
                    //2025-1-9写入触发信号
                    ParameterStruct[] ParameterReadAndWriteS10Write1 = new ParameterStruct[inverterTrace1FaultTriggerLMParameterNo.Count()];
                    for (int k = 0; k < inverterTrace1FaultTriggerLMParameterNo.Count(); k++)
                    {
                        ParameterReadAndWriteS10Write1[k].InverterNo = 1;
                        ParameterReadAndWriteS10Write1[k].ParameterNo = inverterTrace1SettingSignalParameterNo[k, 0];
                        ParameterReadAndWriteS10Write1[k].ParameterDataType = inverterTrace1SettingSignalParameterNo[k, 1];
                        ParameterReadAndWriteS10Write1[k].ParameterIndex = Convert.ToInt32(inverterTrace1SettingSignalParameterNo[k, 2]);
                        string num12bit = Convert.ToString(Convert.ToInt32(inverterTrace1FaultTriggerLMParameterNo[k]), 2);
                        string num6bit = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                        string num10bit = Convert.ToString(0, 2).PadLeft(10, '0');
                        string WriteValue = num12bit + num6bit + num10bit;
                        ParameterReadAndWriteS10Write1[k].ParameterValue = Convert.ToInt32(WriteValue, 2).ToString();

                    }
                    ReadWriteResult ReadWriteResult10Write1 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS10Write1);
                    WriteLog(LogPath, "LMP4730," + ReadWriteResult10Write1.success);
                    //3.5信号

                    ParameterStruct[] ParameterReadAndWriteS13Write = new ParameterStruct[inverterTrace1SettingParameterNo.Length / 3];
                    for (int k = 0; k < inverterTrace1SettingParameterNo.Length / 3; k++)
                    {
                        ParameterReadAndWriteS13Write[k].InverterNo = 1;
                        ParameterReadAndWriteS13Write[k].ParameterNo = inverterTrace1SettingParameterNo[k, 0];
                        ParameterReadAndWriteS13Write[k].ParameterDataType = inverterTrace1SettingParameterNo[k, 1];
                        ParameterReadAndWriteS13Write[k].ParameterIndex = Convert.ToInt32(inverterTrace1SettingParameterNo[k, 2]);
                        ParameterReadAndWriteS13Write[k].ParameterValue = inverterTrace1SettingParameterValue[k];
                    }

                    string triggerNum12bit = Convert.ToString(Convert.ToInt32("2139"), 2);
                    string triggerNum6bit = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                    string triggerNum10bit = Convert.ToString(3, 2).PadLeft(10, '0');
                    string triggerWriteValue = triggerNum12bit + triggerNum6bit + triggerNum10bit;
                    // This overwrites the value the loop took from
                    // inverterTrace1SettingParameterValue for the last row. That array still needs
                    // a value for every row, or the loop above throws first.
                    ParameterReadAndWriteS13Write[inverterTrace1SettingParameterNo.Length / 3 - 1].ParameterValue = Convert.ToInt32(triggerWriteValue, 2).ToString();

                    ReadWriteResult ReadWriteResult8Write = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS13Write);
                    WriteLog(LogPath, "LMp4710," + ReadWriteResult8Write.success);
                    ParameterReadAndWriteS12[0].ParameterValue = "1";
                    WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12);
                    //3.6 开始写入


                    Delayms(1000);
                    ParameterStruct[] ParameterReadAndWriteS14 = new ParameterStruct[1];
                    ParameterReadAndWriteS14[0] = new ParameterStruct();
                    ParameterReadAndWriteS14[0].InverterNo = 1;
                    ParameterReadAndWriteS14[0].ParameterNo = "4705";
                    ParameterReadAndWriteS14[0].ParameterDataType = "i16";
                    ParameterReadAndWriteS14[0].ParameterIndex = 0;
                    ReadWriteResult ReadWriteResult9Read = ReadInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS14);

                    WriteLog(LogPath, "ALMr4705ok," + ReadWriteResult9Read.success + ReadWriteResult9Read.Readresult[0]);
                    if (ReadWriteResult9Read.Readresult[0] == "2" || ReadWriteResult9Read.Readresult[0] == "1") openresult = true;
                    if (ReadWriteResult4.success && ReadWriteResult8Write.success && ReadWriteResult10Write1.success)
                    {
                        // ALM and SLM both set writeresult2; only one branch can run, because
                        // inverterType matches at most one of them.
                        writeresult2 = true;
                    }
                }

                // Like ALM, but with a fixed list of four trigger parameters, four zeroed trigger
                // slots, its own setting values, and the trigger packed with index 0 instead of 3.
                if (inverterType == "SLM")
                {
                    //退出TRACE模式
                    ParameterStruct[] ParameterReadAndWriteS12 = new ParameterStruct[1];
                    ParameterReadAndWriteS12[0].InverterNo = 1;
                    ParameterReadAndWriteS12[0].ParameterNo = "4700";
                    ParameterReadAndWriteS12[0].ParameterDataType = "i16";
                    ParameterReadAndWriteS12[0].ParameterIndex = 0;
                    ParameterReadAndWriteS12[0].ParameterValue = "0";
                    ReadWriteResult ReadWriteResult4 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12);
                    WriteLog(LogPath, "LMP4700," + ReadWriteResult4.success);
                    //2025-1-9写入触发信号
                    string[] TriggerInverterTrace1FaultTriggerParameterNo = { "3661", "3662", "68", "3405" };
                    ParameterStruct[] ParameterReadAndWriteS10Write1 = new ParameterStruct[8];
                    for (int k = 0; k < TriggerInverterTrace1FaultTriggerParameterNo.Count(); k++)
                    {
                        ParameterReadAndWriteS10Write1[k].InverterNo = 1;
                        ParameterReadAndWriteS10Write1[k].ParameterNo = inverterTrace1SettingSignalParameterNo[k, 0];
                        ParameterReadAndWriteS10Write1[k].ParameterDataType = inverterTrace1SettingSignalParameterNo[k, 1];
                        ParameterReadAndWriteS10Write1[k].ParameterIndex = Convert.ToInt32(inverterTrace1SettingSignalParameterNo[k, 2]);
                        string num12bit = Convert.ToString(Convert.ToInt32(TriggerInverterTrace1FaultTriggerParameterNo[k]), 2);
                        string num6bit = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                        string num10bit = Convert.ToString(0, 2).PadLeft(10, '0');
                        string WriteValue = num12bit + num6bit + num10bit;
                        ParameterReadAndWriteS10Write1[k].ParameterValue = Convert.ToInt32(WriteValue, 2).ToString();

                    }
                    // Slots 4 to 7 become parameters 4734 to 4737 (4730 + k), type u32, index 0,
                    // value 0, so the batch always holds eight entries.
                    for (int k = TriggerInverterTrace1FaultTriggerParameterNo.Count(); k < 8; k++)
                    {
                        ParameterReadAndWriteS10Write1[k].InverterNo = 1;
                        ParameterReadAndWriteS10Write1[k].ParameterNo = (4730 + k).ToString();
                        ParameterReadAndWriteS10Write1[k].ParameterDataType = "u32";
                        ParameterReadAndWriteS10Write1[k].ParameterIndex = 0;
                        ParameterReadAndWriteS10Write1[k].ParameterValue = "0";

                    }

                    ReadWriteResult ReadWriteResult10Write1 = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS10Write1);
                    WriteLog(LogPath, "LMP4730," + ReadWriteResult10Write1.success);
                    //3.5信号
                    ParameterStruct[] ParameterReadAndWriteS13Write = new ParameterStruct[inverterTrace1SettingParameterNo.Length / 3];
                    // This local array hides the field of the same name for the rest of the
                    // branch. It holds eight values, so inverterTrace1SettingParameterNo must have
                    // at most eight rows here, and the last value is overwritten by the trigger
                    // below.
                    string[] inverterTrace1SettingParameterValue = { "6", "8", "8", "4", "2000", "-1000", "4", "0" };
                    for (int k = 0; k < inverterTrace1SettingParameterNo.Length / 3; k++)
                    {
                        ParameterReadAndWriteS13Write[k].InverterNo = 1;
                        ParameterReadAndWriteS13Write[k].ParameterNo = inverterTrace1SettingParameterNo[k, 0];
                        ParameterReadAndWriteS13Write[k].ParameterDataType = inverterTrace1SettingParameterNo[k, 1];
                        ParameterReadAndWriteS13Write[k].ParameterIndex = Convert.ToInt32(inverterTrace1SettingParameterNo[k, 2]);
                        ParameterReadAndWriteS13Write[k].ParameterValue = inverterTrace1SettingParameterValue[k];
                    }

                    // SLM packs 2139 with index 0, giving 2139*65536 + inverterNO*1024; for
                    // inverterNO 2 that is 140,183,552.
                    string triggerNum12bit = Convert.ToString(Convert.ToInt32("2139"), 2);
                    string triggerNum6bit = Convert.ToString(inverterNO, 2).PadLeft(6, '0');
                    string triggerNum10bit = Convert.ToString(0, 2).PadLeft(10, '0');
                    string triggerWriteValue = triggerNum12bit + triggerNum6bit + triggerNum10bit;
                    ParameterReadAndWriteS13Write[inverterTrace1SettingParameterNo.Length / 3 - 1].ParameterValue = Convert.ToInt32(triggerWriteValue, 2).ToString();

                    ReadWriteResult ReadWriteResult8Write = WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS13Write);
                    WriteLog(LogPath, "LMp4710," + ReadWriteResult8Write.success);
                    ParameterReadAndWriteS12[0].ParameterValue = "1";
                    WriteInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS12);
                    //3.6 开始写入


                    Delayms(1000);
                    ParameterStruct[] ParameterReadAndWriteS14 = new ParameterStruct[1];
                    ParameterReadAndWriteS14[0] = new ParameterStruct();
                    ParameterReadAndWriteS14[0].InverterNo = 1;
                    ParameterReadAndWriteS14[0].ParameterNo = "4705";
                    ParameterReadAndWriteS14[0].ParameterDataType = "i16";
                    ParameterReadAndWriteS14[0].ParameterIndex = 0;
                    ReadWriteResult ReadWriteResult9Read = ReadInverterParameterwithIndexbyS7(TraceS7client, ParameterReadAndWriteS14);

                    WriteLog(LogPath, "SLMr4705ok," + ReadWriteResult9Read.success + ReadWriteResult9Read.Readresult[0]);
                    if (ReadWriteResult9Read.Readresult[0] == "2" || ReadWriteResult9Read.Readresult[0] == "1") openresult = true;
                    if (ReadWriteResult4.success && ReadWriteResult8Write.success && ReadWriteResult10Write1.success)
                    {
                        writeresult2 = true;
                    }
                }
                if (writeresult1 || writeresult2)
                {
                    WriteLog(LogPath, "Trace参数写入成功 S120MM" + writeresult1.ToString() + " LM" + writeresult2.ToString());
                }
                if (openresult)
                {
                    WriteLog(LogPath, "Trace1设置成功" + inverterType + " inverterNO=" + inverterNO + " " + devicename);
                }
                else
                {
                    WriteLog(LogPath, "Trace1设置失败" + inverterType + " inverterNO=" + inverterNO + " " + devicename);
                }
                return openresult;
            }
            /// <summary>
            /// Reads trace samples 0 to 1023 with one S7 read per sample; each read fetches all
            /// record parameters at that index, and each sample is published as its own row. The MM
            /// types go to SQLinverterFaultSheetName and all other types to
            /// SQLInfeedFaultSheetName. A failure at sample i stops the loop, rows already
            /// published stay published, and the closing log line is written either way.
            /// </summary>
            public static void RecordInverterFaultTriggerTraceData(S7Struct InverterS7client, string DeviceName, string InverterName, string InverterType)
            {
                Stopwatch timer = new Stopwatch();

                // 记录开始时间
                timer.Start();

                 // One list is reused for every row: it is filled, handed to DataToProtocols, then
                 // cleared.
                 ArrayList arrayList = new ArrayList();
                 EventPublish.DataToProtocolStruct DatatoPublish = new EventPublish.DataToProtocolStruct();


                try
                {
                    for (int i = 0; i < 1024; i++)
                    {

                        arrayList.Add(DeviceName);

                        arrayList.Add(InverterName);

                        // Date and time record when the row is read from the drive, not when the
                        // sample was recorded. DateTime.Now is read separately for each column.
                        arrayList.Add(DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd"));
                        arrayList.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                        // The array has eight slots. If inverterTrace1RecordParameterNo has fewer
                        // than eight entries, the remaining slots keep default values and are
                        // still sent; more than eight would go past the end of the array.
                        ParameterStruct[] ParameterReadAndWriteS11 = new ParameterStruct[8];


                        ReadWriteResult ReadWriteResult5 = new ReadWriteResult();
                        for (int j = 0; j < inverterTrace1RecordParameterNo.Length; j++)
                        {
                            ParameterReadAndWriteS11[j].InverterNo = 1;
                            ParameterReadAndWriteS11[j].ParameterNo = inverterTrace1RecordParameterNo[j];
                            ParameterReadAndWriteS11[j].ParameterDataType = "float";
                            // ParameterIndex is the sample number i, so each read returns the i-th
                            // recorded value of every signal.
                            ParameterReadAndWriteS11[j].ParameterIndex = i;
                        }
                        ReadWriteResult5 = ReadInverterParameterwithIndexbyS7(InverterS7client, ParameterReadAndWriteS11);
                        // This expects at least eight results from the read, so each row holds 4
                        // label columns plus 8 values.
                        for (int j = 0; j < 8; j++)
                        {

                            arrayList.Add(ReadWriteResult5.Readresult[j]);
                        }
                        

                        if (InverterType == "S120MM" || InverterType == "G150MM" || InverterType == "G130MM")
                        {

                            DatatoPublish.SQLname = SQLname;
                            DatatoPublish.SQLTableName = SQLinverterFaultSheetName;
                            DatatoPublish.DatatoMySQL = arrayList;
                            DatatoPublish.Update = false;
                            EventPublish.DataToProtocols(DatatoPublish);
                        }
                        else
                        {
                            DatatoPublish.SQLname = SQLname;
                            DatatoPublish.SQLTableName = SQLInfeedFaultSheetName;
                            DatatoPublish.DatatoMySQL = arrayList;
                            DatatoPublish.Update = false;
                            EventPublish.DataToProtocols(DatatoPublish);
                        }
                        // Clear runs after DataToProtocols returns, so anything that keeps a
                        // reference to arrayList sees it emptied and then refilled on the next
                        // pass.
                        arrayList.Clear();
                    }
                }
                catch (Exception ex)
                {
                    WriteLog(LogPath, ex.ToString() + "Trace数据记录有误");
                }
               
                WriteLog(LogPath, "写入trace数据" + DeviceName + " " + InverterName + " " + InverterType);
                 timer.Stop();
                // The elapsed time is not logged or returned.
                
                 //记录结束时间

               
            }
            /// <summary>
            /// Reads parameters 4740 to 4747, one per signal, each as a block of 1024 floats
            /// starting at index 0. Sample i of all eight signals then becomes one comma-joined
            /// row, and all rows are written with a single BatchSQL call to a table for the current
            /// month. An exception before BatchSQL means nothing is written, and only the log line
            /// remains.
            /// </summary>
            public static void RecordInverterFaultTriggerTraceDataByAll(S7Struct InverterS7client, string DeviceName, string InverterName, string InverterType)
            {
                ArrayList arrayList = new ArrayList();
                int nubmerTraceafter = 1024;


                ReadWriteResult[] ReadWriteResultCollection = new ReadWriteResult[8];
                ParameterStruct[] ParameterReadAndWriteS11 = new ParameterStruct[8];
                 List<string> dataList = new List<string>();


                try
                {
                    for (int j = 0; j < 8; j++)
                    {
                        ReadWriteResultCollection[j] = new ReadWriteResult();
                        ParameterReadAndWriteS11[j] = new ParameterStruct();
                        ParameterReadAndWriteS11[j].InverterNo = 1;
                        ParameterReadAndWriteS11[j].ParameterDataType = "float";
                        ParameterReadAndWriteS11[j].ParameterNo = (4740 + j).ToString();


                    }
                    // There is one block read per parameter. Below, results are indexed by
                    // parameter k and then by sample i.
                    for (int j = 0; j < 8; j++)
                    {
                        ReadWriteResultCollection[j] = ReadInverterParameterMaxbyS7Single(InverterS7client, ParameterReadAndWriteS11[j], 0, nubmerTraceafter);



                    }
                    for (int i = 0; i < nubmerTraceafter; i++)
                    {

                        arrayList.Add(DeviceName);

                        arrayList.Add(InverterName);

                        arrayList.Add(DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd"));

                        arrayList.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");

                        // A null value is skipped with a log line and no placeholder, so that row
                        // has fewer than twelve fields. ReadInverterParameterMaxbyS7Single leaves
                        // an entry null when the data type is not one it decodes.
                        for (int k = 0; k < 8; k++)
                        { if (ReadWriteResultCollection[k].Readresult[i] != null)
                            {
                                arrayList.Add(ReadWriteResultCollection[k].Readresult[i]);
                            }

                            else
                            {
                                WriteLog(MySQL.Logpath, "读取trace错误，" + (i).ToString());
                            }



                        }
                       

                     
                        // Every element is a string, so the cast holds. The row becomes one line
                        // such as "device,inverter,date,time,v0,…,v7", and BatchSQL receives these
                        // lines.
                        dataList.Add(String.Join(",", (string[])arrayList.ToArray(typeof(string))));
                        arrayList.Clear();



                    }
                    // The first seven characters of "yyyy_MM_dd" are the four-digit year, an
                    // underscore and the two-digit month. Rows therefore go to a table whose name
                    // is the sheet name followed by year and month, one table per month.
                    string yearMonth = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd").Substring(0, 7);
                    if (InverterType == "S120MM" || InverterType == "G150MM" || InverterType == "G130MM")
                    {


                        MySQL.BatchSQL(SQLname, SQLinverterFaultSheetName + yearMonth, dataList);

                    }

                    else
                    {
                        MySQL.BatchSQL(SQLname, SQLInfeedFaultSheetName + yearMonth, dataList);

                    }


                }
                catch (Exception ex)
                {
                    WriteLog(LogPath, "读取故障trace数据错误：" + ex);
                }



            }

            /// <summary>
            /// Reads indexnumber consecutive indices of one parameter, starting at StartIndex, in a
            /// single ReadDrvArea call with four bytes per index, and decodes each slot by
            /// ParameterDataType. Readresult is set only when ReadDrvArea returns 0. A nonzero code
            /// gives success false and result 1. An exception writes a log line only, and the
            /// fields keep the values a new ReadWriteResult has.
            /// </summary>
            public static ReadWriteResult ReadInverterParameterMaxbyS7Single(S7Struct ClientName, ParameterStruct Paramters, int StartIndex, int indexnumber)
            {


                ReadWriteResult readwriteresult = new ReadWriteResult();

                bool success;
                int resultReturn;
                // Four bytes per index, so 1024 indices need a 4096-byte buffer. A negative
                // indexnumber throws here, outside the try, to the caller.
                byte[] bytes = new byte[indexnumber * 4];
                try
                {
                    // ParameterNo must parse as an integer; otherwise Convert.ToInt32 throws and
                    // the catch logs it.
                    int result = ClientName.client.ReadDrvArea(Paramters.InverterNo,  Convert.ToInt32(Paramters.ParameterNo), StartIndex, indexnumber, 8, bytes);


                    if (result == 0)
                    { string[] buffers = new string[indexnumber];
                        resultReturn = 0;
                        success = true;
                        for (int i = 0; i < indexnumber; i++)
                        {
                            byte[] realDataBytes = new byte[4];
                            for (int j = 0; j < 4; j++)
                            {
                                // Slot i is bytes 4i to 4i+3 of the buffer; for example, index 2
                                // uses bytes 8 to 11.
                                realDataBytes[j] = bytes[j + (4 * i)];
                            }
                            // S7 sends the most significant byte first. Reversing each slot gives
                            // the little-endian order that BitConverter reads on a little-endian
                            // host.
                            Array.Reverse(realDataBytes);


                            // The 16-bit types read the first two reversed bytes, which are the
                            // low half of the 32-bit slot. Example: slot 00 00 01 2C reverses to
                            // 2C 01 00 00 and decodes as 300.
                            if (Paramters.ParameterDataType == "i16")
                            {
                                Int16 a = BitConverter.ToInt16(realDataBytes, 0);
                                buffers[i] = a.ToString();
                            }
                            if (Paramters.ParameterDataType == "u16")
                            {
                                UInt16 a = BitConverter.ToUInt16(realDataBytes, 0);
                                buffers[i] = a.ToString();

                            }
                            if (Paramters.ParameterDataType == "i32")
                            {
                                Int32 a = BitConverter.ToInt32(realDataBytes, 0);
                                buffers[i] = a.ToString();

                            }
                            if (Paramters.ParameterDataType == "u32")
                            {
                                UInt32 a = BitConverter.ToUInt32(realDataBytes, 0);
                                buffers[i] = a.ToString();

                            }
                            // The float is widened to double and printed with four decimals in the
                            // current culture. A type string outside the five handled here leaves
                            // buffers[i] null.
                            if (Paramters.ParameterDataType == "float")
                            {
                                double a = BitConverter.ToSingle(realDataBytes, 0);
                                buffers[i] = a.ToString("0.0000");

                            }
                        }
                        readwriteresult.Readresult = buffers;
                    }

                    else
                    {
                        success = false;
                        resultReturn = 1;
                        // The log line includes the client's text for the error code, the object
                        // number, the parameter number and the count requested.
                        WriteLog(LogPath, "批量读取参数失败，result值是：" + result + ClientName.client.ErrorText(result) + "对象号：" + Paramters.InverterNo + "参数号：" + Convert.ToInt32(Paramters.ParameterNo) + "数量，" + indexnumber);
                    }
                    readwriteresult.success = success;
                    readwriteresult.result = resultReturn;
                }
                catch (Exception ex)
                {
                    WriteLog(LogPath, "批量读参数错误" + ex + "," + ClientName.client);
                }
                return readwriteresult;
            }



        }

    }
}
