/*
 * Collects drive data from S7 PLCs listed in a MySQL configuration table and writes it to monthly
 * MySQL tables. Datacollect sets the log path and database connection, then loops until the config
 * table has rows. On each pass it creates a year of monthly tables and calls Initalization, which
 * connects to each PLC, discovers drives in up to 14 slots and builds a parameter set for each
 * drive. Thread then starts one low-speed polling thread per PLC and one high-speed thread per
 * drive. Each high-speed thread watches one value through MyClass, whose change event runs
 * r2Changed to capture a burst of samples and batch-insert them. Static fields such as LogPath,
 * CUnumber and configok are shared by all these steps and threads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sharp7;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Data;
using InverterEdgeV32netcore;


namespace IXVIVAN
{
    /// <summary>
    /// Holds shared settings in static fields and runs the collection flow; the nested ThreadStruct
    /// and MyClass carry the per-thread loops and the change event.
    /// </summary>
    class DataCollect
    {
        /// <summary>
        /// Database and table names; the two realdata names are prefixes, and a year_month suffix
        /// (the first seven characters of yyyy_MM_dd, that is yyyy_MM) is appended to pick the
        /// monthly table.
        /// </summary>
        public static string SQLname = "bmwinverteredgev1";
        public static string SQLInverterConfig = "inverterconfig";
        public static string SQLLowParameter = "lowrealdataparameters";
        public static string SQLHighParameter = "hightrealdataparameters";
        public static string SQLLowRealdata = "lowrealdata";
        public static string SQLHighRealdata = "hightrealdata";
        /// <summary>
        /// Set by Datacollect according to the OS before anything else logs; the threads and
        /// r2Changed all write their logs here.
        /// </summary>
        public static string LogPath;

        /// <summary>
        /// Cleared by Initalization on an empty config or an exception, which makes the loop in
        /// Datacollect read the config and initialise again.
        /// </summary>
        public static bool configok = false;
        /// <summary>
        /// Starts as the config row count and drops by one for each PLC that fails to connect, so
        /// it sizes the array Initalization returns.
        /// </summary>
        public static int CUnumber;
        /// <summary>
        /// Replaced by the result of Initalization before that result is passed to Thread.
        /// </summary>
        public static MethodLibrary.ThreadParameterStruct[][] DataToThread = new MethodLibrary.ThreadParameterStruct[CUnumber][];

        /// <summary>
        /// 主体流程
        /// </summary>
        public static void Datacollect()
        {
            #region 初始化SQL

            // Linux selects a fixed log directory and the database host datamysql; any other OS
            // logs under the application base directory and uses localhost.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                LogPath = @"/mnt/InverterEdge/20_log";
                MethodLibrary.MethodLibLogpath = @"/mnt/InverterEdge/20_log";
                MySQL.SQLhost = "datamysql";
                MethodLibrary.WriteLog(LogPath, $"windows操作系统:system:Ubuntu");
            }
            else
            {
                LogPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\20_log";
                MethodLibrary.MethodLibLogpath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\20_log";
                MySQL.SQLhost = "localhost";
                MethodLibrary.WriteLog(LogPath, "windows操作系统:system:Windows");
            }
            // MySQL gets the same log path, so database messages go to the same directory.
            MySQL.Logpath = DataCollect.LogPath;
            MySQL.SQLpassword = "<SQL_PASSWORD>";
            MySQL.SQLrootPassword = "<SQL_ROOT_PASSWORD>";
            MySQL.user = "root";


            // user is set to root just above, so the root password is the one used.
            if (MySQL.user == "root")
            {
                MySQL.SQLpassword = MySQL.SQLrootPassword;
            }
            else
            {
                MySQL.SQLpassword = "<SQL_PASSWORD>";
            }
            #endregion


            #region 读取配置表

            // This keeps polling until the config table has at least one row and initialisation
            // succeeds. Once rows are found, the tables are created and the collection threads are
            // started in the same pass; a failed initialisation clears configok again.
            while (!configok)
            {
                // Each pass rereads the whole config table; with zero rows it logs and the loop
                // body has no delay, so the next read follows at once.
                if (MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig).Rows.Count == 0)
                {
                    configok = false;
                    MethodLibrary.WriteLog(LogPath, "无配置文件");
                }
                else
                {
                    configok = true;
                    //新建表，小于对应表的月份，日子大于对应月份会提前创建,月初月份变化会导致函数写入多个表
                    CreatNeTableOneYear();
                    MethodLibrary.WriteLog(LogPath, "初始化");
                    // If Initalization sets configok back to false, the loop runs again, rereading
                    // the config and calling Thread with the new result.
                    DataToThread = Initalization();
                    Thread(DataToThread);
                }
            }
            #endregion

        }

        /// <summary>
        /// 创建线程需要的数据
        /// </summary>
        /// <returns></returns>
        static MethodLibrary.ThreadParameterStruct[][] Initalization()
        {
            // Both arrays start empty, so an empty config or an early exception returns an empty
            // array, for which Thread starts no threads.
            MethodLibrary.ThreadParameterStruct[][] PLCSetupData = new MethodLibrary.ThreadParameterStruct[0][];
            MethodLibrary.ThreadParameterStruct[][] data = new MethodLibrary.ThreadParameterStruct[0][];
            DataTable dt = new DataTable();
            try
            {
                #region 读取PLC连接信息
                try
                {
                    // Config rows drive everything below: column 0 is the device name, column 2
                    // the PLC address, and columns from 5 on the names of discovered drives.
                    dt = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);
                    CUnumber = dt.Rows.Count;
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, "读取配置错误" + e);
                }
                #endregion
                if (CUnumber > 0)
                {
                    // Both parameter tables are copied into n-by-3 string arrays from columns 1 to
                    // 3; column 0 is not read, and every drive later gets the same list in this
                    // row order.
                    DataTable LowData = MySQL.ReadDataFromSQL(SQLname, SQLLowParameter);
                    DataTable HigData = MySQL.ReadDataFromSQL(SQLname, SQLHighParameter);
                    string[,] LowDataArrary = new string[LowData.Rows.Count, 3];
                    string[,] HigData2Arrary = new string[HigData.Rows.Count, 3];
                    for (int i = 0; i < LowData.Rows.Count; i++)
                    {
                        LowDataArrary[i, 0] = LowData.Rows[i][1].ToString(); //参数
                        LowDataArrary[i, 1] = LowData.Rows[i][2].ToString(); //数据类型
                        LowDataArrary[i, 2] = LowData.Rows[i][3].ToString(); //服务器序号
                    }
                    for (int i = 0; i < HigData.Rows.Count; i++)
                    {
                        HigData2Arrary[i, 0] = HigData.Rows[i][1].ToString(); //参数
                        HigData2Arrary[i, 1] = HigData.Rows[i][2].ToString(); //数据类型
                        HigData2Arrary[i, 2] = HigData.Rows[i][3].ToString(); //服务器序号
                    }
                    PLCSetupData = new MethodLibrary.ThreadParameterStruct[CUnumber][];
                    // Bounds the slot scan; each PLC is probed at slot indexes 0 to 13.
                    int maxInverter = 14; //最大转辙机数量
                    #region 初始化数据
                    // Two discovery parameters read at every slot index: row 0 yields a type code
                    // per slot, row 1 the drive number. This 2-by-2 array has Length 4, so Length
                    // / 2 gives the row count, 2.
                    string[,] InverterSum1 = new string[,] {
                       {"107","i16" },
                       {"101","u16" } };
                    MethodLibrary.ParameterStruct[][] ReadInverter1 = new MethodLibrary.ParameterStruct[InverterSum1.Length / 2][];
                    MethodLibrary.ReadWriteResult[] discoveryResults = new MethodLibrary.ReadWriteResult[maxInverter];
                    #endregion
                    MethodLibrary.S7Struct[] S7ConnectStruct = new MethodLibrary.S7Struct[CUnumber];

                    #region S7
                    for (int i = 0; i < S7ConnectStruct.Length; i++)
                    {
                        S7ConnectStruct[i].client = new S7Client();
                        // Connects with rack 0 and slot 0 to the address in config column 2; a
                        // failed connect leaves Connected false and takes the else branch below.
                        S7ConnectStruct[i].client.ConnectTo(dt.Rows[i][2].ToString().Trim(), 0, 0);
                        S7ConnectStruct[i].s7multivar = new S7MultiVar(S7ConnectStruct[i].client);
                        #region 初始化数据
                        if (S7ConnectStruct[i].client.Connected)
                        {
                            for (int ii = 0; ii < InverterSum1.Length / 2; ii++)
                            {
                                ReadInverter1[ii] = new MethodLibrary.ParameterStruct[maxInverter];
                                for (int j = 0; j < maxInverter; j++)
                                {
                                    // Discovery reads all address drive number 1 and use
                                    // ParameterIndex j, so each parameter yields one value per
                                    // slot index, 14 in all.
                                    ReadInverter1[ii][j].InverterNo = 1;
                                    ReadInverter1[ii][j].ParameterNo = InverterSum1[ii, 0];
                                    ReadInverter1[ii][j].ParameterDataType = InverterSum1[ii, 1];
                                    ReadInverter1[ii][j].ParameterIndex = j;
                                }
                            }
                            // discoveryResults[0] holds the type codes and discoveryResults[1] holds the drive
                            // numbers, in the same order as the rows of InverterSum1.
                            for (int l = 0; l < 2; l++)
                            {
                                discoveryResults[l] = new MethodLibrary.ReadWriteResult();
                                discoveryResults[l] = MethodLibrary.ReadInverterParameterwithIndexbyS7(S7ConnectStruct[i], ReadInverter1[l]);
                            }
                            // Indexed by slot j, so 100 entries cover the 14 slots.
                            MethodLibrary.ParameterStruct[][] SetLowpParameter = new MethodLibrary.ParameterStruct[100][];//保证固定
                            MethodLibrary.ParameterStruct[][] SetHigpParameter = new MethodLibrary.ParameterStruct[100][];//保证固定
                            // Counts drives found so far on this PLC; it selects the config column
                            // that holds each drive's name.
                            int Inverter = 0;
                            PLCSetupData[i] = new MethodLibrary.ThreadParameterStruct[maxInverter];
                            for (int j = 0; j < maxInverter; j++)
                            {
                                // A slot is kept as a drive only when its type code reads 11 or
                                // 12; any other slot stays a default entry with vectornumber 0 and
                                // is dropped by the compacting loop.
                                if (discoveryResults[0].Readresult[j] == "12" || discoveryResults[0].Readresult[j] == "11")//S120
                                {
                                    SetLowpParameter[j] = new MethodLibrary.ParameterStruct[LowDataArrary.Length / 3];
                                    for (int ii = 0; ii < LowDataArrary.Length / 3; ii++)
                                    {
                                        // Each low parameter for this slot addresses the drive
                                        // number from discovery row 1, and its index comes from
                                        // the table's third column; either value must parse as an
                                        // integer, or Convert throws and the outer catch ends
                                        // initialisation.
                                        SetLowpParameter[j][ii].InverterNo = System.Convert.ToInt32(discoveryResults[1].Readresult[j]);
                                        SetLowpParameter[j][ii].ParameterNo = LowDataArrary[ii, 0];
                                        SetLowpParameter[j][ii].ParameterDataType = LowDataArrary[ii, 1];
                                        SetLowpParameter[j][ii].ParameterIndex = System.Convert.ToInt32(LowDataArrary[ii, 2]);
                                    }
                                    // The slot holds this PLC's S7Struct; each collection thread
                                    // later gives its entry a new client of its own.
                                    PLCSetupData[i][j].Client = S7ConnectStruct[i];
                                    PLCSetupData[i][j].lowparameters = SetLowpParameter[j];
                                    SetHigpParameter[j] = new MethodLibrary.ParameterStruct[HigData2Arrary.Length / 3];
                                    for (int ii = 0; ii < HigData2Arrary.Length / 3; ii++)
                                    {
                                        SetHigpParameter[j][ii].InverterNo = System.Convert.ToInt32(discoveryResults[1].Readresult[j]);
                                        SetHigpParameter[j][ii].ParameterNo = HigData2Arrary[ii, 0];
                                        SetHigpParameter[j][ii].ParameterDataType = HigData2Arrary[ii, 1];
                                        SetHigpParameter[j][ii].ParameterIndex = System.Convert.ToInt32(HigData2Arrary[ii, 2]);
                                    }
                                    PLCSetupData[i][j].higparameters = SetHigpParameter[j];
                                    Inverter++;
                                    // Inverter is incremented first, so drives take names from
                                    // column 5 onwards in slot order, not by slot index. Example:
                                    // drives found in slots 3 and 7 take columns 5 and 6.
                                    PLCSetupData[i][j].VectorName = dt.Rows[i][4 + Inverter].ToString().Trim();
                                    PLCSetupData[i][j].DeviceName = dt.Rows[i][0].ToString().Trim();
                                    // Records slot index j; the compacting loop below drops
                                    // entries whose vectornumber is 0.
                                    PLCSetupData[i][j].vectornumber = j;
                                    PLCSetupData[i][j].VectorType = "S120MM";
                                    PLCSetupData[i][j].HostIP = dt.Rows[i][2].ToString().Trim();
                                }
                            }
                        }
                        else
                        {
                            // A PLC that fails to connect lowers CUnumber (the count of connected
                            // PLCs) and keeps no slot array, so the compacting loop below skips it.
                            CUnumber -= 1;
                            MethodLibrary.WriteLog(LogPath, "S7建立连接失败");
                        }
                        #endregion
                    }
                    #endregion

                    data = new MethodLibrary.ThreadParameterStruct[CUnumber][];
                    // This step compacts each PLC's 14 slots into only those with a non-zero
                    // vectornumber. Default slots have vectornumber 0, and so does slot index 0,
                    // because vectornumber is set to j. data[k] is the k-th connected PLC.
                    int k = 0;
                    for (int i = 0; i < PLCSetupData.Length; i++)//优化数据
                    {
                        // A PLC that failed to connect has no slot array and does not advance k,
                        // so k counts only connected PLCs and stays within CUnumber.
                        if (PLCSetupData[i] == null)
                        {
                            continue;
                        }
                        ArrayList arrayList = new ArrayList();
                        for (int j = 0; j < maxInverter; j++)//去除默认为0的信息
                        {
                            if (PLCSetupData[i][j].vectornumber != 0)
                            {
                                arrayList.Add(j);
                            }
                        }
                        // With no surviving slots, data[k] stays null.
                        if (arrayList.Count > 0)
                        {
                            data[k] = new MethodLibrary.ThreadParameterStruct[arrayList.Count];
                            for (int ii = 0; ii < arrayList.Count; ii++)
                            {
                                // arrayList holds boxed slot indexes, which are converted back to
                                // select the slot entry.
                                data[k][ii] = PLCSetupData[i][(System.Convert.ToInt16(arrayList[ii]))];//分配没有问题
                            }
                        }
                        // The discovery connection is closed here; each collection thread opens
                        // its own connection from HostIP.
                        S7ConnectStruct[i].client.Disconnect();
                        k++;
                    }
                }
                else
                {
                    // No config rows: the empty array is returned and configok false makes
                    // Datacollect retry.
                    configok = false;
                    MethodLibrary.WriteLog(LogPath, "检查配置文件");
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a non-numeric index or drive number, returns data as far
                // as it was built and triggers a retry through configok.
                configok = false;
                MethodLibrary.WriteLog(LogPath, "初始化出错" + ex);
            }

            return data;
        }

        /// <summary>
        /// 线程采集数据
        /// </summary>
        /// <param name="DataToThread"></param>
        static void Thread(MethodLibrary.ThreadParameterStruct[][] DataToThread)
        {
            // One entry per PLC; entries for PLCs with a null or empty drive array stay null.
            Thread[] threads1 = new Thread[DataToThread.Count()];
            Thread[] threads2 = new Thread[2];
            // ThreadStruct has no fields, so one instance serves every thread started here.
            ThreadStruct threadStruct = new ThreadStruct();
            MethodLibrary.ThreadParameterStruct[] Data4Thread = new MethodLibrary.ThreadParameterStruct[2];
            //线程开始
            for (int i = 0; i < DataToThread.Count(); i++)
            {
                if (DataToThread[i] != null && DataToThread[i].Count() != 0)//没有设备跳过
                {
                    // Each PLC's drives are copied into a new array, so every low-speed thread
                    // receives its own array object.
                    Data4Thread = new MethodLibrary.ThreadParameterStruct[DataToThread[i].Count()];
                    for (int j = 0; j < DataToThread[i].Count(); j++)
                    {
                        Data4Thread[j] = DataToThread[i][j];
                    }
                    threads1[i] = new Thread(new ParameterizedThreadStart(threadStruct.ThreadLowRealData));//参数化线程，用对象数组传递参数
                    // The array is passed as object and cast back in ThreadLowRealData.
                    threads1[i].Start(Data4Thread);
                }
            }

            // High-speed threads are started one per drive, for the drives of every PLC.
            for (int i = 0; i < DataToThread.Count(); i++)
            {
                if (DataToThread[i] != null && DataToThread[i].Count() != 0)
                {
                    Data4Thread = new MethodLibrary.ThreadParameterStruct[DataToThread[i].Count()];
                    for (int j = 0; j < DataToThread[i].Count(); j++)
                    {
                        Data4Thread[j] = DataToThread[i][j];
                    }
                    // threads2 is rebuilt for each PLC; threads already started keep running after
                    // their array entry is replaced.
                    threads2 = new Thread[Data4Thread.Count()];
                    for (int ii = 0; ii < Data4Thread.Count(); ii++)
                    {
                        threads2[ii] = new Thread(new ParameterizedThreadStart(threadStruct.ThreadHighRealData));
                        // Each high-speed thread receives a single drive entry rather than an
                        // array.
                        threads2[ii].Start(Data4Thread[ii]);
                    }
                }
            }
        }

        /// <summary>
        /// Entry points for the collection threads; both methods run an endless loop and do not
        /// return.
        /// </summary>
        public class ThreadStruct
        {
            /// <summary>
            /// Polls the low-speed parameters of each drive on one PLC in turn and writes one row
            /// per drive per pass to the current month's low table. Each entry gets a new S7 client
            /// before the loop starts. A drive found disconnected gets a new client and a connect
            /// attempt instead of a read, and is read again on a later pass. The loop has no delay,
            /// so passes follow each other as fast as the reads finish.
            /// </summary>
            public void ThreadLowRealData(object data)
            {
                MethodLibrary.WriteLog(LogPath, $"进入低速采集线程");
                MethodLibrary.ThreadParameterStruct[] DataArray = (MethodLibrary.ThreadParameterStruct[])data;//从线程取数据
                for (int i = 0; i < DataArray.Count(); i++)
                {
                    DataArray[i].Client.client = new S7Client();
                    DataArray[i].Client.s7multivar = new S7MultiVar(DataArray[i].Client.client);
                    DataArray[i].Client.client.ConnectTo(DataArray[i].HostIP, 0, 0);
                }
                while (true)
                {
                    ArrayList data2SQL = new ArrayList();
                    for (int i = 0; i < DataArray.Count(); i++)
                    {
                        if (DataArray[i].Client.client.Connected)
                        {
                            // Each row begins with VectorName, the date and the time, followed by
                            // the parameter values.
                            data2SQL.Add(DataArray[i].VectorName);//装载数据，矢量延时，矢量报警--数据表格的表头
                            MethodLibrary.ReadWriteResult lowResult;
                            string localDate =
                                DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
                            // The first seven characters of yyyy_MM_dd give yyyy_MM, the suffix of
                            // the monthly table.
                            string monthSuffix = localDate.Substring(0, 7);
                            data2SQL.Add(localDate.Replace("_", "/"));
                            // Time is HH:mm:ss, a space, then the millisecond count followed by
                            // ms.
                            data2SQL.Add($"{DateTime.Now.ToLocalTime():HH:mm:ss}" + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+"ms");
                            #region 矢量读数据

                            if (DataArray[i].VectorType == "S120MM")
                            {
                                lowResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(DataArray[i].Client, DataArray[i].lowparameters);
                                // A null first result counts as a failed read: the row is not
                                // written, and the log records success and result instead.
                                if (lowResult.Readresult[0] != null)
                                {
                                    for (int ii = 0; ii < DataArray[i].lowparameters.Count(); ii++)
                                    {
                                        data2SQL.Add(lowResult.Readresult[ii].ToString());
                                    }
                                    // Pads the row to 10 values with 0.00, so 7 low parameters get
                                    // 3 padding entries; with 10 or more parameters nothing is
                                    // added.
                                    for (int ii = 0; ii < 10 - DataArray[i].lowparameters.Count(); ii++)
                                    {
                                        data2SQL.Add("0.00");
                                    }
                                    // Writes to lowrealdata plus yyyy_MM, one of the monthly
                                    // tables CreatNewOneYear creates in advance.
                                    MySQL.WriteInverterDataToMysql(SQLname, SQLLowRealdata + monthSuffix, data2SQL);
                                }
                                else
                                {
                                    MethodLibrary.WriteLog(LogPath, "参数读取不成功" + lowResult.success.ToString() + lowResult.result);
                                }

                                #endregion
                            }
                            // Cleared so the next drive starts a new row.
                            data2SQL.Clear();
                        }
                        else
                        {
                            // A disconnected drive gets a new client and S7MultiVar before
                            // reconnecting, in the same way as at thread start.
                            DataArray[i].Client.client = new S7Client();
                            DataArray[i].Client.s7multivar = new S7MultiVar(DataArray[i].Client.client);
                            DataArray[i].Client.client.ConnectTo(DataArray[i].HostIP, 0, 0);
                        }
                    }
                }

            }

            /// <summary>
            /// Polls one value on one drive and hands it to MyClass; a change fires r2Changed
            /// synchronously on this thread, so polling pauses until the capture finishes.
            /// </summary>
            public void ThreadHighRealData(object data)
            {
                MethodLibrary.WriteLog(LogPath, $"进入高速采集线程");
                MethodLibrary.ThreadParameterStruct DataArray = (MethodLibrary.ThreadParameterStruct)data;//从线程取数据
                DataArray.Client.client = new S7Client();
                DataArray.Client.s7multivar = new S7MultiVar(DataArray.Client.client);
                DataArray.Client.client.ConnectTo(DataArray.HostIP, 0, 0);
                MyClass myClass = new MyClass();
                // r2Changed is the only subscriber, so every change of the watched value starts
                // one capture.
                myClass.OnMyValueChanged += new MyClass.MyValueChanged(r2Changed);
                while (true)
                {
                    Stopwatch stopw5 = new Stopwatch();
                    stopw5.Start();
                    try
                    {
                        ArrayList data2SQL = new ArrayList();
                        if (DataArray.Client.client.Connected)
                        {
                            // The watched parameter is fixed in code: number 32058, type u32,
                            // index 0, drive number 2, and none of these come from the entry.
                            MethodLibrary.ParameterStruct[] BussPhotoParameter = new MethodLibrary.ParameterStruct[1];
                            BussPhotoParameter[0].InverterNo = 2;
                            BussPhotoParameter[0].ParameterIndex = 0;
                            BussPhotoParameter[0].ParameterNo = "32058";
                            BussPhotoParameter[0].ParameterDataType = "u32";
                            MethodLibrary.ReadWriteResult r2Result = MethodLibrary.ReadInverterParameterwithIndexbyS7(DataArray.Client, BussPhotoParameter);
                            // DataToSQL gets three items in the order r2Changed reads them: host
                            // address, drive number of the first low parameter, and drive name.
                            data2SQL.Add(DataArray.HostIP);
                            data2SQL.Add(DataArray.lowparameters[0].InverterNo);
                            data2SQL.Add(DataArray.VectorName);
                            // r2Data is set before MyValue because the setter passes r2Data to the
                            // handler when the value changes.
                            myClass.r2Data.DataToSQL = data2SQL;
                            // Assigning a string that differs from the stored one fires the event;
                            // the stored value starts null, so the first successful read fires it.
                            myClass.MyValue = r2Result.Readresult[0].ToString();
                        }
                        else
                        {
                            DataArray.Client.client = new S7Client();
                            DataArray.Client.s7multivar = new S7MultiVar(DataArray.Client.client);
                            DataArray.Client.client.ConnectTo(DataArray.HostIP, 0, 0);
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions are logged and the loop carries on with the next poll.
                        MethodLibrary.WriteLog(LogPath, "高速采集判断程序错误" + e);
                    }
                    stopw5.Stop();
                }

            }


        }

        /// <summary>
        /// 接收r2得到的数据，读取采集数据，保存数据
        /// </summary>
        /// <param name="r2EventToSQL">r2到达个数和已刹车个数均是一</param>
        public static void r2Changed(MethodLibrary.DataToEvent r2EventToSQL)
        {
            // Runs inside the MyValue setter on a high-speed thread. It waits 1000 ms, reads two
            // counts from the drive, then reads one sample array per counted parameter and
            // batch-inserts one row per sample into the current month's high table.
            ArrayList data2SQL = new ArrayList();
            // These defaults of 2 are replaced once both counts are read.
            int bendwaysnumber = 2, isstopnumber = 2; //各种线性范围
            Stopwatch stopw = new Stopwatch();
            MethodLibrary.Delayms(1000);//等待高速信号稳定，可以读出正确地弯道数等，
            // Needs host, drive number and name in DataToSQL; with fewer items nothing is read or
            // written.
            if (r2EventToSQL.DataToSQL.Count > 2)
            {
                MethodLibrary.S7Struct ConnectedS7;
                ConnectedS7 = new MethodLibrary.S7Struct();
                try
                {
                    string hostip = r2EventToSQL.DataToSQL[0].ToString();
                    ConnectedS7.client = new S7Client();
                    ConnectedS7.s7multivar = new S7MultiVar(ConnectedS7.client);
                    // Each capture opens its own connection, separate from the polling thread's
                    // client, and closes it when the capture ends.
                    ConnectedS7.client.ConnectTo(hostip, 0, 0);
                    if(ConnectedS7.client.Connected)
                    {
                        // The two counts are read as u16 from the drive number in DataToSQL[1].
                        MethodLibrary.ParameterStruct[] PrearrayParameter = new MethodLibrary.ParameterStruct[2];
                        for (int i = 0; i < 2; i++)
                        {
                            PrearrayParameter[0].ParameterNo = "32045";
                            PrearrayParameter[1].ParameterNo = "32046";
                            PrearrayParameter[i].ParameterDataType = "u16";
                            PrearrayParameter[i].InverterNo = System.Convert.ToInt16(r2EventToSQL.DataToSQL[1]);                              
                        }
                        //读取数据
                        MethodLibrary.ReadWriteResult Prepara = MethodLibrary.ReadInverterParameterwithIndexbyS7(ConnectedS7,
                                                               PrearrayParameter);
                        // Only a two-value result goes on; any other count logs a message and
                        // writes nothing.
                        if(Prepara.Readresult.Count()==2)
                        {
                            //弯道数量
                            bendwaysnumber = System.Convert.ToInt16(Prepara.Readresult[0]);
                            //刹车数量
                            isstopnumber = System.Convert.ToInt16(Prepara.Readresult[1]);
                            //配置参数结构
                            MethodLibrary.ReadWriteResult[] Datainresult = new MethodLibrary.ReadWriteResult[bendwaysnumber + isstopnumber];
                            // The first bendwaysnumber parameters are consecutive numbers from
                            // 32060 as float, the rest consecutive from 32100 as u32. Example:
                            // counts 3 and 2 give 32060, 32061, 32062, then 32100, 32101.
                            MethodLibrary.ParameterStruct[] arrayparameter = new MethodLibrary.ParameterStruct[bendwaysnumber + isstopnumber];
                            for (int i = 0; i < bendwaysnumber; i++)
                            {
                                arrayparameter[i].ParameterNo = (32060 + i).ToString();//前8个32060,第二项为均值，第三项为限幅值
                                arrayparameter[i].ParameterDataType = "float";
                                arrayparameter[i].InverterNo = System.Convert.ToInt16(r2EventToSQL.DataToSQL[1]);
                            }
                            for (int i = bendwaysnumber; i < bendwaysnumber + isstopnumber; i++)
                            {
                                arrayparameter[i].ParameterNo = (32100 + i - bendwaysnumber).ToString();
                                arrayparameter[i].ParameterDataType = "u32";
                                arrayparameter[i].InverterNo = System.Convert.ToInt16(r2EventToSQL.DataToSQL[1]);
                            }



                            string localDate =          //timenow   
                               DateTime
                               .Now.ToLocalTime()
                               .ToString("yyyy_MM_dd");
                            string monthSuffix = localDate.Substring(0, 7);

                            #region 插入数据,报文头加三项

                            //确定mmr值，依次ReadInverterParameterMaxbyS7Single读取，抛弃32058数据
                            MethodLibrary.ParameterStruct[] arrayInputParameter = new MethodLibrary.ParameterStruct[4];
                            // Four single values are read at index 0; the last one, data32044,
                            // becomes both the sample count for each array read and the number of
                            // rows written.
                            for (int i = 0; i < 4; i++)
                            {
                                arrayInputParameter[i] = new MethodLibrary.ParameterStruct();
                                arrayInputParameter[i].ParameterIndex = 0;
                                arrayInputParameter[i].InverterNo = System.Convert.ToInt16(r2EventToSQL.DataToSQL[1]);
                            }
                            arrayInputParameter[0].ParameterDataType = "float";
                            arrayInputParameter[0].ParameterNo = "115";
                            arrayInputParameter[1].ParameterDataType = "i16";
                            arrayInputParameter[1].ParameterNo = "32041";
                            arrayInputParameter[2].ParameterDataType = "u32";
                            arrayInputParameter[2].ParameterNo = "32042";
                            arrayInputParameter[3].ParameterDataType = "u16";
                            arrayInputParameter[3].ParameterNo = "32044";

                            MethodLibrary.ReadWriteResult resultIn = MethodLibrary.ReadInverterParameterwithIndexbyS7(ConnectedS7, arrayInputParameter);

                            // Each result is converted from its string form; a non-numeric value
                            // throws, and the catch below logs it and the capture ends.
                            float inputcurrent = System.Convert.ToSingle(resultIn.Readresult[0]) / 1000;
                            float inputvoltage = System.Convert.ToSingle(resultIn.Readresult[1]);
                            float outputspeed = System.Convert.ToSingle(resultIn.Readresult[2]);
                            int data32044 = System.Convert.ToInt32(resultIn.Readresult[3]);

                            stopw.Start();
                            MethodLibrary.WriteLog(LogPath, "进入读取程序");
                            for (int i = 0; i < bendwaysnumber + isstopnumber; i++)
                            {
                                // Each parameter is read for data32044 samples from group 0, into
                                // Datainresult in the same order as arrayparameter.
                                Datainresult[i] = MethodLibrary.ReadInverterParameterMaxbyS7Single(
                                   ConnectedS7,
                                   arrayparameter[i], 0, data32044);//0，1读第几组
                            }
                            stopw.Stop();
                            MethodLibrary.WriteLog(LogPath, $"读取数据时间{stopw.ElapsedMilliseconds}");
                            stopw.Restart();
                            List<String> data4SQL = new List<string>();
                            // sampleTime starts from the moment after all array reads have
                            // finished.
                            DateTime sampleTime = DateTime.Now;
                            //读到配置表值，弯道才写，不然不写入数据,写32项数据
                            for (int i = 0; i < data32044; i++)
                            {
                                // sampleTime is stepped back with AddMilliseconds(-0.25) before
                                // each row, so row times run backwards from the end of the reads
                                // and are formatted to milliseconds.
                                sampleTime = sampleTime.AddMilliseconds(-0.25);
                                data2SQL.Add(r2EventToSQL.DataToSQL[2]);//进入该转辙机数据表
                                data2SQL.Add(localDate.Replace("_", "/"));//年月日
                                data2SQL.Add(sampleTime.ToString("HH:mm:ss.fff"));//时分秒，用循环变量
                                for (int j = 0; j < Datainresult.Count(); j++)
                                {
                                    // Sample i is taken from every array in parameter order, so
                                    // each Readresult needs at least data32044 values or indexing
                                    // throws.
                                    data2SQL.Add(Datainresult[j].Readresult[i].ToString());
                                }
                                // Pads each row to 13 fields with a dash: 3 header fields plus 4
                                // values gives 6 dashes; with more than 10 values n is negative
                                // and nothing is added.
                                int n = (13 - data2SQL.Count);
                                for (int j = 0; j < n; j++)
                                {
                                    data2SQL.Add("-");
                                }
                                // Fields are joined with commas into one string per row for
                                // BatchSQL.
                                data4SQL.Add(string.Join(",", (String[])data2SQL.ToArray(typeof(string))));
                                //清空数据
                                data2SQL.Clear();
                            }
                            MethodLibrary.WriteLog(LogPath, $"整理数据时间{stopw.ElapsedMilliseconds}");
                            stopw.Restart();
                            // All rows go in one batch to hightrealdata plus yyyy_MM.
                            MySQL.BatchSQL(SQLname, SQLHighRealdata + monthSuffix, data4SQL);
                            MethodLibrary.WriteLog(LogPath, $"写入数据时间{stopw.ElapsedMilliseconds}");

                            #endregion
                        }
                        else
                        {
                            MethodLibrary.WriteLog(LogPath, "读取32045,32046数量有误。");
                        }

                    }
                    stopw.Stop();
                    // stopw was last restarted before the batch write, so this logs that write's
                    // time; when the count read fails stopw never started and logs 0.
                    MethodLibrary.WriteLog(LogPath, "xa" + stopw.ElapsedMilliseconds.ToString());
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, "r2事件处理有误，," + e.ToString());
                }
                finally
                {
                    // Closes the capture connection on every path, including exceptions; the null
                    // check covers a failure before the client was created.
                    ConnectedS7.client?.Disconnect();
                }
            }
        }

        /// <summary>
        /// Keeps the last value of the watched parameter and raises OnMyValueChanged with r2Data
        /// whenever a different value is assigned.
        /// </summary>
        public class MyClass
        {
            public MethodLibrary.DataToEvent r2Data;
            private string myValue;
            public string MyValue
            {
                get { return myValue; }
                set
                {
                    // The handler runs synchronously and before myValue is updated; the new value
                    // is stored only after it returns, and not at all if it throws.
                    if (value != myValue)
                    {
                        WhenMyValueChange(r2Data);
                    }

                    myValue = value;
                }
            }

            public event MyValueChanged OnMyValueChanged;

            private void WhenMyValueChange(MethodLibrary.DataToEvent eventData)
            {
                // With no subscriber, a change only stores the new value.
                if (OnMyValueChanged != null)
                {
                    OnMyValueChanged(eventData);
                }
            }


            public delegate void MyValueChanged(MethodLibrary.DataToEvent eventData);
        }//自定义事件



        #region 数据库内容
        /// <summary>
        /// Creates the 12 monthly tables for both prefixes, then checks whether the low table from
        /// six months back exists; only then does MySQL.DelHistoryTable run for both prefixes,
        /// keeping 6 months.
        /// </summary>
        public static void CreatNeTableOneYear()
        {
            try
            {
                CreatNewOneYear(SQLLowRealdata);
                CreatNewOneYear(SQLHighRealdata);
                int StayMonthNumber = 6;
                // Built as lowrealdata plus the yyyy_MM of the date six months back; only the low
                // prefix is checked before deleting both.
                string sheetname1 = SQLLowRealdata + DateTime.Now.ToLocalTime().AddMonths(-StayMonthNumber).ToString("yyyy_MM_dd").Substring(0, 7);
                if (MySQL.GetAllTableName(SQLname, sheetname1).ContainSheetName)
                {
                    MySQL.DelHistoryTable(SQLLowRealdata, StayMonthNumber);
                    MySQL.DelHistoryTable(SQLHighRealdata, StayMonthNumber);
                }
            }
            catch (Exception e)
            {
                MethodLibrary.WriteLog(LogPath, "BMW创建一年的表格错误" + e.Message);
            }

        }
        /// <summary>
        /// 创建新的表格
        /// </summary>
        /// <param name="SheetName"></param>
        public static void CreatNewOneYear(string SheetName)
        {
            try
            {
                List<string> listTable = new List<string>();
                for (int i = 0; i < 12; i++)
                {
                    // Names for this month and the next 11, prefix plus yyyy_MM for i = 0 to 11;
                    // AddMonths clamps the day, so month-end dates still advance one month per
                    // step.
                    listTable.Add(SheetName + DateTime.Now.AddMonths(i).ToString("yyyy_MM_dd").Substring(0, 7));
                }
                for (int i = 0; i < 12; i++)
                {
                    // Existing tables are skipped, so repeated calls create only the missing
                    // months.
                    if (!MySQL.GetAllTableName(SQLname, listTable[i]).ContainSheetName)
                    {
                        MySQL.CreatNewTable(SQLname, listTable[i], SheetName);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining creations and is logged with its message.
                MethodLibrary.WriteLog(LogPath, "BMW创建表格错误" + e.Message);

            }
        }
        /// <summary>
        /// 删除历史表格
        /// </summary>
        /// <param name="SheetName"></param>
        /// <param name="StayMonthNumber"></param>
        public static void DelHistory(string SheetName, int StayMonthNumber)
        {
            try
            {
                // Collects tables whose names contain the prefix plus the first two digits of the
                // year, then drops them in list order until it reaches the table named for
                // StayMonthNumber months ago.
                List<string> listTable = new List<string>();
                string sheetname1 = SheetName + DateTime.Now.AddMonths(-StayMonthNumber).ToString("yyyy_MM_dd").Substring(0, 7);
                MySQL.GetTableData GetDatalist = new MySQL.GetTableData();
                GetDatalist = MySQL.GetAllTableName(SQLname, sheetname1);
                // Nothing is dropped unless the cutoff table exists.
                if (GetDatalist.ContainSheetName)
                {
                    //获得表格
                    for (int i = 0; i < GetDatalist.TableNumber; i++)
                    {
                        // Substring(0, 2) of yyyy_MM_dd is the first two digits of the year, and
                        // Contains tests a substring, not a prefix.
                        if (GetDatalist.TableNames[i].Contains(SheetName + DateTime.Now.ToString("yyyy_MM_dd").Substring(0, 2)))
                        {
                            listTable.Add(GetDatalist.TableNames[i]);
                        }
                    }
                    listTable.OrderByDescending(x => x).ToList();
                    for (int i = 0; i < listTable.Count; i++)
                    {
                        if (listTable[i] == sheetname1)
                        {
                            // Stops at the cutoff table; any tables after it in the list are kept.
                            break;
                        }
                        else
                        {
                            MySQL.WriteLogMySQL(LogPath, "删除数据库：" + listTable[i]);
                            MySQL.DropTable(SQLname, listTable[i]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception ends the deletion pass and logs a fixed message without the
                // exception text.
                MethodLibrary.WriteLog(LogPath, "删除");
            }
        }
        #endregion




    }
}
