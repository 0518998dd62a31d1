/*
 * Polls groups of drive clients on separate threads. Each reading becomes a record handed to
 * EventPublish.DataToProtocols with a database and table name. USSMain sets the log folder and
 * builds the client array from a configuration table. USSThread starts one thread per client
 * group, each running ThreadReadRealData: it connects its clients, publishes asset and
 * fixed-parameter records once per connection through AssetRecod and FixRecod, then loops forever
 * publishing one realtime row per client visit. Each visit feeds value monitors whose handlers
 * write fault and alarm records, and the loop periodically reads a configuration flag that makes
 * the process restart itself; FaultRecord and CurrentFaultToSQL build last-fault and fault-history
 * rows.
 */
using Dec;
using InverterEdgeV32netcore;
using static InverterEdgeV32netcore.InverterEdgeV32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using static InverterEdgeNetCore.PNUSS;
using static InverterEdgeNetCore.USSthread;
using static InverterEdgeV32netcore.EventPublish;

namespace InverterEdgeNetCore
{
    class USSthread
    {
        /// <summary>
        /// Folder for connection, configuration and restart messages. It is set only by USSMain, so
        /// USSMain must run before polling threads start, or they pass a null path to WriteLog.
        /// </summary>
        public static string LogPath;
        /// <summary>
        /// Starts unsignalled. Each polling thread sets it once its first connection pass ends, and
        /// nothing in this class resets it. So after the first thread gets there, every WaitOne on
        /// it returns at once.
        /// </summary>
        private static readonly ManualResetEvent enventUSS = new ManualResetEvent(false);
        /// <summary>
        /// Client array built by USSMain, one entry per configuration row, in row order.
        /// </summary>
        public static USSClientStruct[] DataToThread;
        public static void USSMain(DataTable dtuss)
        {

        // On Linux the log folder and database host are fixed values, pushed into MethodLibrary
        // and MySQL as well. Elsewhere only LogPath is set, to a folder under the application
        // base, and those statics keep whatever values they had.
        if(System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
        {
        LogPath = "/mnt/InverterEdge/20_log";
        MethodLibrary.MethodLibLogpath = "/mnt/InverterEdge/20_log";
        MySQL.SQLhost= "datamysql";
        }
        else
        {
        LogPath=AppDomain.CurrentDomain.SetupInformation.ApplicationBase+"\\20_log";
        }
            // Runs after the paths are set; a second call replaces the array built by the first.
            DataToThread=Intialization(dtuss);
        }
        /// <summary>
        /// Maps each configuration row to a client by column: 0 device name, 1 inverter type, 2
        /// host and port, 3 CUName, 5 inverter name. No other column is read, and an empty table
        /// gives an empty array.
        /// </summary>
        public static USSClientStruct[] Intialization(DataTable dtuss)
        {
            USSClientStruct[] ClientToAssign = new USSClientStruct[dtuss.Rows.Count];
            for (int i = 0; i < dtuss.Rows.Count; i++)
            {
                ClientToAssign[i] = new USSClientStruct();
                // Column 2 must contain a colon, or Contents[1] throws IndexOutOfRangeException;
                // text after a second colon is dropped. Example: "drive01:3" gives HostIP
                // "drive01" and HostPort "3".
                string[] Contents = dtuss.Rows[i][2].ToString().Split(':');
                ClientToAssign[i].HostPort = Contents[1];
                ClientToAssign[i].HostIP = Contents[0];
                ClientToAssign[i].InverterType= dtuss.Rows[i][1].ToString();
                ClientToAssign[i].DeviceName= dtuss.Rows[i][0].ToString();
                ClientToAssign[i].InverterName = dtuss.Rows[i][5].ToString();
                ClientToAssign[i].CUName= dtuss.Rows[i][3].ToString();
            }
            return ClientToAssign;
        }
        /// <summary>
        /// Builds size clients from random values instead of configuration. The IP shares a fixed
        /// three-octet prefix with a last octet of 0 to 200, the port is "1" to "8", the type is
        /// one of the three listed strings, names run "test1" to "test100" and "Drive1" to
        /// "Drive100", and Connected is already true. CUName is never set. A size of 0 returns an
        /// empty array; a negative size makes the array creation throw OverflowException.
        /// </summary>
        public static USSClientStruct[] CreateUSSThreadStructCollection(int size)
        {
            // Random.Next excludes its upper bound, so Next(0, 201) yields 0 to 200 and Next(1, 9)
            // yields 1 to 8.
            Random random = new Random();
            USSClientStruct[] result = new USSClientStruct[size];
            USSClientStruct data;
            for (int i = 0; i < size; i++)
            {
                //创建USSClientStruct类型的变量，并赋值给返回值变量
                data = new USSClientStruct();

                // 生成随机IP地址
                int ip1 = 192;
                int ip2 = 168;
                int ip3 = 169;
                int ip4 = random.Next(0, 201); // 最后一个八位位组在0到200之间
                data.HostIP = $"{ip1}.{ip2}.{ip3}.{ip4}";

                // 生成随机端口号，1到8之间
                data.HostPort = random.Next(1, 9).ToString();

                // 生成随机数据类型
                string[] types = { "6SE70", "G120", "DCM" };
                data.InverterType = types[random.Next(0, types.Length)];
                data.Connected = true;

                // 生成随机名称
                data.DeviceName = $"test{random.Next(1, 101)}";
                data.InverterName = $"Drive{random.Next(1, 101)}";
                // 将完成的数据结构体添加到返回值集合中
                result[i] = data;
            }
            return result;
        }
         /// <summary>
         /// Starts one thread per non-null list, each given an array copy of its list; a null entry
         /// gets no thread. The threads are neither kept after this method nor joined, and new
         /// Thread objects are foreground threads by default, so they keep the process alive. This
         /// method returns right after starting them.
         /// </summary>
         public static void USSThread(List<USSClientStruct>[] ussdata)
        {
            Thread[] usssthread = new Thread[ussdata.Count()];
            USSThreadStruct USSDataStruct = new USSThreadStruct();
            USSClientStruct[][] clientfordevices = new USSClientStruct[ussdata.Length][];
            for (int i = 0; i < ussdata.Count(); i++)
          {
                if(ussdata[i]!=null)
                {
                    clientfordevices[i]=ussdata[i].ToArray();
                    // Every thread runs ThreadReadRealData on this one USSThreadStruct instance,
                    // which declares no fields.
                    usssthread[i] = new Thread(USSDataStruct.ThreadReadRealData);
                    usssthread[i].Start(clientfordevices[i]);
                }
             }
        }
        public class USSThreadStruct
        {
            /// <summary>
            /// Runs for one client group and has no exit from its loop. The first pass connects
            /// every client and wires its three monitors. Each later pass visits the clients in
            /// order: it reconnects those marked disconnected, publishes asset and fixed records
            /// once per connection, and after that publishes a realtime row on every visit. Nothing
            /// in the loop sleeps, so its pace is set by the device calls.
            /// </summary>
            public void ThreadReadRealData(Object data)
            {
                // The cast throws InvalidCastException unless a client array is passed; USSThread
                // always passes one.
                USSClientStruct[] ThreadData = (USSClientStruct[])data;
                string[] parameterp500;
                // The arrays are indexed in parallel with ThreadData, so r2monitor[i], faultsqlmonitor[i]
                // and alarmsqlmonitor[i] always belong to client i.
                Program.MyClass[] r2monitor = new Program.MyClass[ThreadData.Count()];
                DataToSQLMonitor[] faultsqlmonitor = new DataToSQLMonitor[ThreadData.Count()];
                DataToSQLMonitor[] alarmsqlmonitor = new DataToSQLMonitor[ThreadData.Count()];
                for (int i = 0; i < ThreadData.Count(); i++)
                {
                    r2monitor[i] = new Program.MyClass();
                    faultsqlmonitor[i] = new DataToSQLMonitor();
                    alarmsqlmonitor[i] = new DataToSQLMonitor();
                    // Handlers are attached once here and never detached. The fault monitor's
                    // handler is bound to this client's own USSpro object, while the alarm handler
                    // is the static PNUSS.AlarmToLastFaultrecord.
                    r2monitor[i].OnMyValueChanged += new Program.MyClass.MyValueChanged(Program.r2Changed);
                    // ConnectToDevice returning "0" counts as success below. Any other text marks
                    // the client disconnected, and the main loop retries it.
                    string rstconn = ThreadData[i].USSpro.ConnectToDevice(ThreadData[i].HostIP,ThreadData[i].HostPort);
                    faultsqlmonitor[i].OnMyValueChanged += new DataToSQLMonitor.MyValueChanged(ThreadData[i].USSpro.FaultToLastFaultrecord);
                    alarmsqlmonitor[i].OnMyValueChanged+= new DataToSQLMonitor.MyValueChanged(PNUSS.AlarmToLastFaultrecord);
                    if (rstconn == "0")
                    {
                        ThreadData[i].Connected = true;
                        MethodLibrary.WriteLog(LogPath, "连接成功" + ThreadData[i].HostIP + "端口号" + ThreadData[i].HostPort);
                    }
                    else { ThreadData[i].Connected = false; MethodLibrary.WriteLog(LogPath, "连接不成功" + ThreadData[i].HostIP + "端口号" + ThreadData[i].HostPort); }
                }
                // Counts visits to connected, already-initialised clients across the whole group,
                // not per client, and paces the configuration-flag check below.
                int n = 0;
                USSthread.enventUSS.Set();
                while (true)
                {
                    for (int i = 0; i < ThreadData.Count(); i++)
                    {
                        if(ThreadData[i].Connected==true)
                        {
                        // P500 is reread for every connected client on every pass, before either
                        // branch. Scaling therefore uses the latest values; entry 0 equal to "2"
                        // turns scaling on, and entries 1 and 2 are the realtime percentages.
                        parameterp500 = ThreadData[i].USSpro.ParameterP500();
                        // InforDone is cleared on each reconnect attempt, so the asset and fixed
                        // records are published again after every reconnect.
                        if (!ThreadData[i].InforDone)
                        {
                            // Only a type containing "G120", in any letter case, is handled. For
                            // any other type InforDone stays false, so the default branch logs on
                            // every pass.
                            switch (ThreadData[i].InverterType)
                            {
                                case string type when type.IndexOf("G120", StringComparison.OrdinalIgnoreCase) >= 0:
                                    // AssetInfo must return at least 17 entries, as the copies
                                    // below read them: 0 to 1 for the order number, 2 to 9 for
                                    // motor data, 10 to 16 for the asset type.
                                    string[]assetinfo = ThreadData[i].USSpro.AssetInfo();
                                    string[] orderNumberValues=new string[2];
                                    Array.Copy(assetinfo, 0, orderNumberValues, 0, 2);
                                    string[] strOrderNumber = Program.OrderNumber(orderNumberValues);
                                    string[] r964 = new string[7];
                                    Array.Copy(assetinfo, 10, r964, 0, 7);
                                    string[] strAessetType = Program.AessetType(r964);
                                    // Asset row layout: device, drive, date with slashes, IP,
                                    // CUName, "--", type, up to three asset-type values, "1",
                                    // order-number values, "-", motor data, "0". AssetRecod
                                    // matches existing rows by the first two entries.
                                    ArrayList assetdata = new ArrayList();
                                    string[] assetmotor = new string[8];
                                    Array.Copy(assetinfo, 2, assetmotor, 0, 8);
                                    string[] motordata=Program.MotorData(assetmotor);
                                    assetdata.Add(ThreadData[i].DeviceName);
                                    assetdata.Add(ThreadData[i].InverterName);
                                    DateTime nowtime = DateTime.Now;
                                    nowtime=nowtime.ToLocalTime();
                                    // The date is formatted with underscores, and Replace turns
                                    // them into slashes for the record.
                                    string dt = nowtime.ToString("yyyy_MM_dd");//更改时间格式时需要修改此处格式
                                    string ym = dt.Substring(0, 7);
                                    assetdata.Add(dt.Replace("_", "/"));
                                    assetdata.Add(ThreadData[i].HostIP);
                                    assetdata.Add(ThreadData[i].CUName);
                                    assetdata.Add("--");
                                    assetdata.Add(ThreadData[i].InverterType);
                                    assetdata.AddRange(strAessetType.Take(3).ToList());
                                    assetdata.Add("1");
                                    assetdata.AddRange(strOrderNumber);
                                    assetdata.Add("-");
                                    assetdata.AddRange(motordata);
                                    assetdata.Add("0");
                                    AssetRecod(assetdata);
                                    
                                    // Inside AssetRecod, assetTomysql.DatatoMySQL was given this
                                    // same list object, so clearing and refilling it here changes
                                    // the list that reference points to.
                                    assetdata.Clear();
                                    assetdata.Add(ThreadData[i].DeviceName);
                                    assetdata.Add(ThreadData[i].InverterName);
                                    assetdata.Add(dt.Replace("_", "/"));
                                    // The fixed record is device, drive and date, the 24 fixed
                                    // parameters ("500" in the column before the last three, as
                                    // USS.FixRecod puts it) and then the P500 values, whose first
                                    // element lands at index 27, where FixRecod splits the record.
                                    assetdata.AddRange(ThreadData[i].USSpro.FixedParameter(ThreadData[i].InverterType));
                                    assetdata.Insert(assetdata.Count - 3, "500");
                                    assetdata.AddRange(parameterp500);
                                    FixRecod(assetdata);
                                    assetdata.Clear();
                                    ThreadData[i].USSpro.CUTime();
                                    ThreadData[i].InforDone = true;
                                    break;
                                default:
                                    MethodLibrary.WriteLog(MySQL.Logpath, "无法区分出类型");
                                    break;
                            }
                        }
                        else
                        {
                            // This thread set the event before entering the loop, so this wait
                            // returns immediately.
                            enventUSS.WaitOne();
                            try
                            {
                                // Trace: n first reaches 1001 on the 1002nd visit, so the first
                                // check happens then. After a check n is reset to 0 and
                                // incremented to 1, so later checks come every 1001 visits. If the
                                // read throws, n is not reset and the check repeats on every visit
                                // until a read succeeds.
                                if (n > 1000)
                                {
                                    // Column 15 of the first configuration row is the update flag. An
                                    // empty configuration table (or a database error) makes Rows[0]
                                    // throw; the catch below logs it and the loop goes on.
                                    string Flag = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLInverterConfig).Rows[0][15].ToString();
                                    n = 0;
                                    // The flag is written back to "0" before the restart, so the
                                    // new process does not restart again for the same change. The
                                    // asset table is also emptied before the restart.
                                    if (Flag == "1")
                                    {
                                        MySQL.UpdateLifeDays(Program.SQLname, Program.SQLInverterConfig, "UpdateFlag", "id", "0");
                                        MySQL.TruncateTable(Program.SQLname, Program.SQLAsset);
                                        MethodLibrary.WriteLog(LogPath,"配置发生变化");
                                        if(!Program.windowsSystem)
                                        {
                                        // Outside Windows the program file in the working directory is
                                        // started and the current process is killed; threads are not
                                        // stopped and pending publishes are not flushed first.
                                        var executablePath=Path.Combine(Environment.CurrentDirectory,"InverterEdgeNetCore");
                                        // Starts the file named InverterEdgeNetCore in the current
                                        // working directory, not the application base, so the
                                        // working directory must hold it.
                                        Process.Start(executablePath);
                                        Process.GetCurrentProcess().Kill();
                                        }
                                        else
                                        {
                                        MethodLibrary.WriteLog(LogPath,"配置发生变化，程序退出");
                                        // On Windows the executable in the application base folder
                                        // is started minimized, then this process is killed.
                                        string newprograaddr= AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe";
                                        Process.Start(new ProcessStartInfo { FileName = newprograaddr, Arguments = "", WindowStyle = ProcessWindowStyle.Minimized });
                                        Process.GetCurrentProcess().Kill();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                MethodLibrary.WriteLog(LogPath, "检查配置变化出错" + ex);
                            }
                            n++;
                            if (ThreadData[i].Connected==true)
                            {
                                switch (ThreadData[i].InverterType)
                                {
                                    case string type when type.IndexOf("G120", StringComparison.OrdinalIgnoreCase) >= 0:
                                        // Realtime row layout: 0 device, 1 drive, 2 date, 3 time,
                                        // 4 to 22 realtime entries 0 to 18, then 23 to 27 the two
                                        // hour figures and entries 21 to 23. For k from 4 to 22,
                                        // realtimerow[k] is realtime entry k minus 4.
                                        ArrayList realtimerow = new ArrayList();
                                        DataToProtocolStruct dd = new DataToProtocolStruct();
                                        try
                                        {
                                            realtimerow.Add(ThreadData[i].DeviceName);
                                            realtimerow.Add(ThreadData[i].InverterName);
                                            DateTime nowtime = DateTime.Now;
                                            nowtime=nowtime.ToLocalTime();
                                            // ym is the first seven characters of the underscore
                                            // date, four-digit year, underscore, two-digit month,
                                            // and names a separate realtime table for each month.
                                            string dt = nowtime.ToString("yyyy_MM_dd");//更改时间格式时需要修改此处格式
                                            string ym = dt.Substring(0, 7);
                                            realtimerow.Add(dt.Replace("_", "/"));
                                            // Milliseconds are appended without padding: a time of
                                            // 14:03:07 with 5 ms gives "14:03:07 5ms".
                                            realtimerow.Add(string.Format("{0:HH:mm:ss}",DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+"ms");
                                            Stopwatch stopwatch = new Stopwatch();
                                            stopwatch.Start(); // 记录开始时间

                                            string[] realtimedata = ThreadData[i].USSpro.RealTimeData();

                                            stopwatch.Stop(); // 记录结束时间
                                            // Copies RealTimeData entries 0 to 18 into realtimerow
                                            // positions 4 to 22, after the four leading columns.
                                            // Entries 19 to 23 are read separately below, so
                                            // RealTimeData must return at least 24 entries.
                                            for (int j = 0; j < 19; j++)
                                            {
                                                realtimerow.Add(realtimedata[j].ToString());
                                            }
                                            // realtimerow[7] is real-time entry 3. Status, fault and
                                            // alarm monitors are only updated while it is
                                            // non-zero.
                                            if (realtimerow[7].ToString() != "0")
                                            {
                                                ArrayList faultrow = new ArrayList();
                                                // faultrow is another reference to realtimerow, not a copy, so
                                                // writing a fault string into faultrow[5] also replaces
                                                // the value later published from realtimerow and tested by
                                                // the fault monitor.
                                                faultrow = realtimerow;
                                            // realtimerow[5] is realtime entry 1. When it is not
                                            // "0" it is replaced by a text list of the current
                                            // faults.
                                            if(realtimerow[5].ToString() != "0")
                                            {
                                                faultrow[5] = "";
                                                // FaultCurrent must return at least 16 entries:
                                                // fault numbers in 0 to 7, their values in 8 to 15,
                                                // paired by index. A "0" number ends the list. Each
                                                // pair becomes number-binary/decimal/HEX, so number
                                                // "30001" with value "10" gives "30001-1010/10/A",
                                                // and pairs are joined by ':'. A value int.Parse
                                                // cannot read throws, the catch below logs it, and
                                                // the row is not published.
                                                string[]faultcu=ThreadData[i].USSpro.FaultCurrent();
                                                for(int j=0;j < 8; j++)
                                                {
                                                    if(faultcu[j]=="0") { break; }
                                                    string binaryValue = Convert.ToString(int.Parse(faultcu[j + 8]), 2);
                                                    string decimalValue = faultcu[j + 8];
                                                    string hexValue = Convert.ToString(int.Parse(faultcu[j + 8]), 16).ToUpper();
                                                    string formattedString = $"{faultcu[j]}-{binaryValue}/{decimalValue}/{hexValue}";
                                                    faultrow[5] += formattedString + ":";
                                                }
                                                // Removes the trailing ':'. If the first fault
                                                // number is already "0" nothing was added, and the
                                                // string stays empty.
                                                faultrow[5] = faultrow[5].ToString().TrimEnd(':');
                                            }
                                            // Realtime entry 0 feeds r2monitor, whose data also
                                            // receives faultrow, which is the realtimerow list
                                            // itself, and the inverter type.
                                            r2monitor[i].r2Data.r2status = realtimerow[4].ToString();
                                                r2monitor[i].r2Data.DataToSQL = faultrow;
                                                r2monitor[i].r2Data.VectorType = ThreadData[i].InverterType;
                                                r2monitor[i].MyValue = realtimerow[4].ToString();
                                                // Only the names are set in the fault monitor's
                                                // data, and that data is what its handler receives
                                                // when the fault value drops to "0".
                                                faultsqlmonitor[i].r2Data.DeviceName = ThreadData[i].DeviceName;
                                                faultsqlmonitor[i].r2Data.InverterName = ThreadData[i].InverterName;
                                                // The alarm handler reads the drive through its client
                                                // and names its row by the drive's names.
                                                alarmsqlmonitor[i].r2Data = ThreadData[i];
                                                // The fault monitor fires only on a change to "0"
                                                // from a value other than "0". Because faultrow aliases
                                                // realtimerow, this receives the formatted fault string
                                                // whenever faults were present.
                                                faultsqlmonitor[i].MyValue = realtimerow[5].ToString();
                                                // Realtime entry 2 feeds the alarm monitor. Its
                                                // handler runs with this client when the value drops
                                                // to "0" from something other than "0".
                                                alarmsqlmonitor[i].MyValue = realtimerow[6].ToString();
                                        }
                                            // Realtime entries 19 and 20 are the divisors for the
                                            // two hour figures; entries 21 to 23 are appended
                                            // unchanged.
                                            string r207 = realtimedata[19];
                                            string p305 = realtimedata[20];
                                            float r207Ratio = 0;
                                            float p305Ratio = 0;
                                            // 增加工作时间
                                            if(parameterp500[0].ToString()=="2")
                                            {
                                            // The working-time base realtimerow[12] is scaled by P500[1]
                                            // before the r207 and p305 divisions, so both hour
                                            // figures use the scaled value.
                                            realtimerow[12] = (Convert.ToSingle(realtimerow[12])*Convert.ToSingle(parameterp500[1]) / 100).ToString("0.00");
                                            }
                                            // Example: realtimerow[12] "1200" and r207 "600" give
                                            // "2.00"; a zero divisor leaves the figure at 0,
                                            // written "0.00". Convert.ToSingle and ToString use
                                            // the current culture, so the decimal separator in
                                            // device text and output follows it.
                                            if (Convert.ToSingle(r207) != 0)
                                            {
                                                r207Ratio = Convert.ToSingle(realtimerow[12]) / Convert.ToSingle(r207);
                                            }
                                            if (Convert.ToSingle(p305) != 0)
                                            {
                                                p305Ratio = Convert.ToSingle(realtimerow[12]) / Convert.ToSingle(p305);
                                            }
                                            // These five values are appended at realtimerow positions 23
                                            // to 27, after the 19 real-time entries.
                                            realtimerow.Add(r207Ratio.ToString("0.00"));
                                            realtimerow.Add(p305Ratio.ToString("0.00"));
                                            realtimerow.Add(realtimedata[21]);
                                            realtimerow.Add(realtimedata[22]);
                                            realtimerow.Add(realtimedata[23]);
                                            // With P500 entry 0 "2", columns 9, 13 and 14
                                            // (realtime entries 5, 9, 10) are scaled by P500[2],
                                            // and columns 10, 11, 19 and 20 (entries 6, 7, 15, 16)
                                            // by P500[1]. Each becomes value times percent divided
                                            // by 100, to two decimals: 50 with P500[1] "80" gives
                                            // "40.00".
                                            if(parameterp500[0].ToString()=="2") 
                                                {
                                                realtimerow[9] = (Convert.ToSingle(realtimerow[9]) * Convert.ToSingle(parameterp500[2]) / 100).ToString("0.00");
                                                realtimerow[10] = (Convert.ToSingle(realtimerow[10]) * Convert.ToSingle(parameterp500[1]) / 100).ToString("0.00");
                                                realtimerow[11] = (Convert.ToSingle(realtimerow[11]) * Convert.ToSingle(parameterp500[1]) / 100).ToString("0.00");
                                                realtimerow[13] = (Convert.ToSingle(realtimerow[13]) * Convert.ToSingle(parameterp500[2]) / 100).ToString("0.00");
                                                realtimerow[14] = (Convert.ToSingle(realtimerow[14]) * Convert.ToSingle(parameterp500[2]) / 100).ToString("0.00");
                                                realtimerow[19] = (Convert.ToSingle(realtimerow[19]) * Convert.ToSingle(parameterp500[1]) / 100).ToString("0.00");
                                                realtimerow[20] = (Convert.ToSingle(realtimerow[20]) * Convert.ToSingle(parameterp500[1]) / 100).ToString("0.00");
                                            dd.DatatoMySQL = realtimerow;
                                            }
                                            else
                                            {
                                            dd.DatatoMySQL = realtimerow;
                                            }
                                            // Update false is the same choice AssetRecod and
                                            // FixRecod make when no stored row matches the names.
                                            dd.SQLname = Program.SQLname;
                                            dd.SQLTableName = Program.SQLRealDataSheetName + ym ;
                                            dd.Update = false;
                                            dd.DeviceName = realtimerow[0].ToString();
                                            dd.InverterName = realtimerow[1].ToString();
                                            EventPublish.DataToProtocols(dd);
                                            // dd.DatatoMySQL holds this same list object, so after
                                            // Clear that reference sees an empty list. The next
                                            // visit builds a new list.
                                            realtimerow.Clear();
                                        }
                                        catch (Exception ex)
                                        {
                                            // Any failure while reading, formatting or publishing
                                            // this client's row is logged with its stack trace and
                                            // the row is dropped. The loop goes on with the next
                                            // client.
                                            MethodLibrary.WriteLog(MySQL.Logpath, "读取实时数据有误" + ex.StackTrace + "---" + ex);
                                        }
                                        break;
                                    default:
                                        MethodLibrary.WriteLog(MySQL.Logpath, "无法区分出类型");
                                        break;
                                }

                            }
                        }
                        }
                        else
                        {
                        // Retried on every pass with no delay in between. InforDone is cleared so
                        // a successful reconnect publishes the asset and fixed records again.
                        string rstconn = ThreadData[i].USSpro.ConnectToDevice(ThreadData[i].HostIP, ThreadData[i].HostPort);
                        ThreadData[i].InforDone= false;
                        if (rstconn == "0")
                        {
                            ThreadData[i].Connected = true;
                        }
                        else
                        {
                            ThreadData[i].Connected = false;
                        }
                    }
                    }
                }
            }
        }
        /// <summary>
        /// Raises OnMyValueChanged with r2Data when MyValue changes to "0" from any other value,
        /// including the initial null. Setting "0" again does nothing, and the event is invoked
        /// only when a handler is attached.
        /// </summary>
        public class FaultClass
        {
            public delegate void MyValueChanged(CurrentFaultDataToSQL currentFault);
            public CurrentFaultDataToSQL r2Data;
            public event MyValueChanged OnMyValueChanged;

            private void WhenMyValueChange(CurrentFaultDataToSQL currentFault)
            {
                if (OnMyValueChanged != null)
                    OnMyValueChanged(currentFault);
            }
            private string myValue;
            public string MyValue
            {
                get { return myValue; }
                set
                {
                    if (value != myValue)
                    {
                        if (value == "0")
                        {
                            WhenMyValueChange(r2Data);
                        }
                    }

                    myValue = value;
                }
            }
        }
        /// <summary>
        /// Edge-triggered like FaultClass, but the previous value must also differ from "0".
        /// Because myValue starts null, the first "0" assigned also fires. "5" then "0" fires; "0"
        /// then "0" does not. WhenMyValueChange has no null check, so a handler must be attached
        /// before any set that fires.
        /// </summary>
        public class DataToSQLMonitor
        {
            public delegate void MyValueChanged(USSClientStruct ussClient);
            public USSClientStruct r2Data;
            public event MyValueChanged OnMyValueChanged;

            private void WhenMyValueChange(USSClientStruct ussClient)
            {
                OnMyValueChanged(ussClient);
            }
            private string myValue;
            public string MyValue
            {
                get { return myValue; }
                set
                {
                    if (value != myValue && myValue != "0")
                    {
                        if (value == "0")
                        {
                            WhenMyValueChange(r2Data);
                        }
                    }
                    myValue = value;
                }
            }
        }

        /// <summary>
        /// Publishes one asset row: an update when the asset table has a row whose columns 1 and 2
        /// equal the row's device and drive names, an insert otherwise. First it collects
        /// configured device names from column 0 and drive names from columns 3 to 10, with blanks
        /// removed. It compares these with the asset table's names through Program.Assetisrepeat
        /// and deletes rows by the names that call returns.
        /// </summary>
        public static void AssetRecod(ArrayList assetdata)
        {
            DataToProtocolStruct assetTomysql = new DataToProtocolStruct();
            // This read is outside the try below, so an exception from it is not caught in this
            // method.
            DataTable configdata = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLInverterConfig);
            List<string> devicename = new List<string>();
            List<string> invertername = new List<string>();
            try
            {
                for (int i = 0; i < configdata.Rows.Count; i++)
                {
                    devicename.Add(configdata.Rows[i][0].ToString());
                    for (int j = 0; j < 8; j++)
                    {
                        invertername.Add(configdata.Rows[i][3 + j].ToString());
                    }
                    // 移除空值和 NULL
                    for(int j = 0,k=0; j < invertername.Count+k; j++)
                    {
                        // Removes blanks in place: k counts removals, so j - k stays on the
                        // current item. Trace for [a, "", b]: j=0 keeps a; j=1 removes "" and k
                        // becomes 1; j=2 checks index 1, now b; the loop stops at j=3. DBNull
                        // cells give "" from ToString and are removed too.
                        if (invertername[j - k] == "" || invertername[j - k] is null)
                        {
                            invertername.RemoveAt(j-k);
                            k++;
                        }
                    }
                }

                DataTable nowasset = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLAsset);
                List<string> nowassetdevicename = new List<string>();
                List<string> nowassetinvername = new List<string>();
                // Only device names are de-duplicated below; drive names keep one entry per asset
                // row.
                if (nowasset.Rows.Count > 0)
                {
                    for (int j = 0; j < nowasset.Rows.Count; j++)
                    {
                        nowassetdevicename.Add(nowasset.Rows[j][1].ToString());
                        nowassetinvername.Add(nowasset.Rows[j][2].ToString());
                    }


                    // 使用 Distinct 方法去重
                    nowassetdevicename = nowassetdevicename.Distinct().ToList();
                }

                //从数据库中出现与设备名称与变频器名称相同的删除
                List<string> deviceisrepeat = Program.Assetisrepeat(devicename, nowassetdevicename);
                // Each name returned for devices or drives is passed to MySQL.DelSQLFiledvalue
                // with the matching column name and "功率单元类型" as the last argument.
                List<string> inverterisrepeat = Program.Assetisrepeat(invertername, nowassetinvername);
                if (deviceisrepeat.Count > 0)
                {
                    for (int i = 0; i < deviceisrepeat.Count; i++)
                    {
                        MySQL.DelSQLFiledvalue(Program.SQLname, Program.SQLAsset, "设备名称", deviceisrepeat[i], "功率单元类型");
                    }
                }
                if (inverterisrepeat.Count > 0)
                {
                    for (int i = 0; i < inverterisrepeat.Count; i++)
                    {
                        MySQL.DelSQLFiledvalue(Program.SQLname, Program.SQLAsset, "变频器名称", inverterisrepeat[i], "功率单元类型");
                    }
                }
                //查询出重复的则更新
                bool lochangecus = false;
                // nowasset was read before the deletions above, so matching uses the rows as they
                // were then. Every matching row triggers its own update publish.
                for (int i = 0; i < nowasset.Rows.Count; i++)
                {
                    if (nowasset.Rows[i][1].ToString() == assetdata[0].ToString() && nowasset.Rows[i][2].ToString() == assetdata[1].ToString())
                    {
                        assetTomysql.SQLname = Program.SQLname;
                        assetTomysql.SQLTableName = Program.SQLAsset;
                        assetTomysql.DatatoMySQL = assetdata;
                        assetTomysql.Update = true;
                        assetTomysql.DeviceName = assetdata[0].ToString();
                        assetTomysql.InverterName = assetdata[1].ToString();
                        EventPublish.DataToProtocols(assetTomysql);
                        lochangecus = true;
                    }
                }
                if (!lochangecus)
                {
                    assetTomysql.SQLname = Program.SQLname;
                    assetTomysql.SQLTableName = Program.SQLAsset;
                    assetTomysql.DatatoMySQL = assetdata;
                    assetTomysql.Update = false;
                    EventPublish.DataToProtocols(assetTomysql);
                }
            }
            catch (Exception ex)
            {
                MethodLibrary.WriteLog(MySQL.Logpath, "资产信息出错" + ex);
            }
        }
        /// <summary>
        /// Splits the fixed record into its first 27 columns and the P500 values after them. When
        /// P500[0] is "2" it scales some columns, then publishes only the 27 columns: an update for
        /// each parameter-table row whose columns 1 and 2 match the names, otherwise an insert. The
        /// record needs at least 27 entries, or GetRange throws before the try. P500[0] must exist,
        /// and P500[2] to P500[5] must exist when it is "2".
        /// </summary>
        public static void FixRecod(ArrayList fixdata)
        {

            DataToProtocolStruct fixdatatoMysql = new DataToProtocolStruct();
            ArrayList fixedColumns = fixdata.GetRange(0, 27);
            // GetRange returns a view, so the scaled values change fixdata as well; P500 is a
            // copy, because a second view would be invalid once the scaling writes into fixdata.
            ArrayList P500 = new ArrayList(fixdata.GetRange(27, fixdata.Count - 27));
            try
            {
                DataTable fixdatasql = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLInverterParameter);

                fixdatatoMysql.SQLname = Program.SQLname;
                fixdatatoMysql.SQLTableName = Program.SQLInverterParameter;
                fixdatatoMysql.DeviceName = fixdata[0].ToString();
                fixdatatoMysql.InverterName = fixdata[1].ToString();
                // Each scaled column becomes value times the P500 percentage divided by 100, to
                // two decimals: column 12 by P500[2], 15 and 16 by P500[5], 17 and 18 by P500[4],
                // 19 and 20 by P500[3]. Example: 120 with "50" gives "60.00".
                if (P500[0].ToString() == "2")
                {
                    fixedColumns[12] = (Convert.ToSingle(fixedColumns[12]) * Convert.ToSingle(P500[2]) / 100).ToString("0.00");//额定输入电流
                    fixedColumns[15] = (Convert.ToSingle(fixedColumns[15]) * Convert.ToSingle(P500[5]) / 100).ToString("0.00");//额定输入有功功率
                    fixedColumns[16] = (Convert.ToSingle(fixedColumns[16]) * Convert.ToSingle(P500[5]) / 100).ToString("0.00");//额定输入无功功率
                    fixedColumns[17] = (Convert.ToSingle(fixedColumns[17]) * Convert.ToSingle(P500[4]) / 100).ToString("0.00");//额定输出视在功率
                    fixedColumns[18] = (Convert.ToSingle(fixedColumns[18]) * Convert.ToSingle(P500[4]) / 100).ToString("0.00");//额定输出有功功率
                    fixedColumns[19] = (Convert.ToSingle(fixedColumns[19]) * Convert.ToSingle(P500[3]) / 100).ToString("0.00");//额定输出有功功率
                    fixedColumns[20] = (Convert.ToSingle(fixedColumns[20]) * Convert.ToSingle(P500[3]) / 100).ToString("0.00");//额定输出有功功率
                    fixdatatoMysql.DatatoMySQL = fixedColumns;
                }
                else
                {
                    fixdatatoMysql.DatatoMySQL = fixedColumns;
                }
                // Each matching parameter row triggers one update publish with the same record.
                bool lochangefix = false;
                for (int i = 0; i < fixdatasql.Rows.Count; i++)
                {
                    if (fixdatasql.Rows[i][1].ToString() == fixdata[0].ToString() && fixdatasql.Rows[i][2].ToString() == fixdata[1].ToString())
                    {
                        fixdatatoMysql.Update = true;
                        EventPublish.DataToProtocols(fixdatatoMysql);
                        lochangefix = true;
                    }
                }
                // With no row for this device and drive, the record is inserted.
                if (!lochangefix)
                {
                    fixdatatoMysql.Update = false;
                    EventPublish.DataToProtocols(fixdatatoMysql);
                }
            }
            catch (Exception ex)
            {
                MethodLibrary.WriteLog(MySQL.Logpath, "获取固定参数出错" + ex);
            }
        }
        /// <summary>
        /// Compares entry 0 of a drive's fault and alarm lists with its stored last-fault row. It
        /// updates or inserts that row, then publishes history rows for the entries ahead of the
        /// stored fault. FaultInput lists are indexed in parallel, and entry 0 is the one compared
        /// with the stored row.
        /// </summary>
        public static void FaultRecord(FaultInput faultdata)
        {
            // Single quotes in the names are doubled so the DataTable.Select filter stays valid.
            // Only the first selected row is used below.
            DataRow[] lastfault =  MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLLastFaultSheetName).Select("设备名称 = '" + faultdata.DeviceName?.Replace("'", "''") + " ' and 变频器名称 = '" + faultdata.VectorName?.Replace("'", "''") + "'");
            DataToProtocolStruct lastfaulttoMysql = new DataToProtocolStruct();
            DataToProtocolStruct faulttoMysql = new DataToProtocolStruct();
            ArrayList lastfaultdata = new ArrayList();
            ArrayList faultrow = new ArrayList();
            string lchangefaultnum, lchangefaulttimems, lchangefaulttimedayold, lchangealarmnum, lchangealarmtimems, lchangealarmday;
            bool lscontinue = false;
            if (lastfault.Count() != 0)
            {
                // Stored row columns: 4 fault number, 5 fault time in ms, 6 fault day, 7 alarm
                // number, 8 alarm time in ms, 9 alarm day.
                lchangefaultnum = lastfault[0].ItemArray[4].ToString();
                lchangefaulttimedayold = lastfault[0].ItemArray[6].ToString();
                lchangefaulttimems = lastfault[0].ItemArray[5].ToString();
                lchangealarmnum = lastfault[0].ItemArray[7].ToString();
                lchangealarmday = lastfault[0].ItemArray[9].ToString();
                lchangealarmtimems = lastfault[0].ItemArray[8].ToString();
            }
            else
            {
                // With no stored row, the values compared below are fault and alarm number "1" and
                // times "0". The alarm day is left unassigned and is not read.
                lchangefaultnum = "1";
                lchangefaulttimedayold = "0";
                lchangefaulttimems = "0";
                lchangealarmnum = "1";
                lchangealarmtimems = "0";
            }


            // Last-fault row, 13 columns, all from entry 0: device, drive, timestamp, fault value,
            // its ms time and day, alarm value, its ms time and day, fault number, alarm number,
            // then "0" and "0".
            if (faultdata.FaultValue[0] is not null)
            {
                lastfaultdata.Add(faultdata.DeviceName);
                lastfaultdata.Add(faultdata.VectorName);
                lastfaultdata.Add(string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime()));
                lastfaultdata.Add(faultdata.FaultValue[0]);
                lastfaultdata.Add(faultdata.FaultCometimems[0]);
                lastfaultdata.Add(faultdata.FaultCometimeDay[0]);
                lastfaultdata.Add(faultdata.AlarmValue[0]);
                lastfaultdata.Add(faultdata.AlarmCometimems[0]);
                lastfaultdata.Add(faultdata.AlarmCometimeDay[0]);
                lastfaultdata.Add(faultdata.FaultNumber[0]);
                lastfaultdata.Add(faultdata.AlarmNumber[0]);
                lastfaultdata.Add("0");
                lastfaultdata.Add("0");
            }

            if (lastfault.Count() != 0)
            {
                    if (faultdata.FaultNumber[0] is not null)
                    {
                        // A change in fault or alarm number, or in either ms time, rewrites the
                        // stored row; day values are not compared here. No change sets lscontinue,
                        // which skips the history step below.
                        if ( lchangefaultnum!= faultdata.FaultNumber[0].ToString() || lchangefaulttimems != faultdata.FaultCometimems[0].ToString() || lchangealarmnum.ToString() != faultdata.AlarmNumber[0].ToString() || lchangealarmtimems != faultdata.AlarmCometimems[0].ToString())
                        {
                            lastfaulttoMysql.SQLname = Program.SQLname;
                            lastfaulttoMysql.SQLTableName = Program.SQLLastFaultSheetName;
                            lastfaulttoMysql.DatatoMySQL = lastfaultdata;
                            lastfaulttoMysql.Update = true;
                            lastfaulttoMysql.InverterName = faultdata.VectorName;
                            lastfaulttoMysql.DeviceName = faultdata.DeviceName;
                            EventPublish.DataToProtocols(lastfaulttoMysql);
                            lastfaultdata.Clear();
                        }
                        else { lscontinue = true; }
                    }

            }
            else
            {
                if (faultdata.FaultNumber[0] is not null)
                {
                    lastfaulttoMysql.SQLname = Program.SQLname;
                    lastfaulttoMysql.SQLTableName = Program.SQLLastFaultSheetName;
                    lastfaulttoMysql.DatatoMySQL = lastfaultdata;
                    lastfaulttoMysql.Update = false;
                    EventPublish.DataToProtocols(lastfaulttoMysql);
                    lastfaultdata.Clear();
                }
            }


            lastfaultdata.Clear();
                if (!lscontinue)
                {
                    int olddatanum = 0;
                    // Finds the first entry matching the stored fault in number, ms time and day,
                    // and publishes the entries before it as history. A match at index 3 publishes
                    // entries 0, 1 and 2; no match leaves olddatanum at 0 and publishes nothing.
                    // FaultNumber, FaultCometimems and FaultCometimeDay need at least
                    // FaultValue.Count entries.
                    for (int i = 0; i < faultdata.FaultValue.Count; i++)
                    {
                        if (faultdata.FaultNumber[i].ToString() == lchangefaultnum && faultdata.FaultCometimems[i].ToString() == lchangefaulttimems && faultdata.FaultCometimeDay[i]?.ToString() == lchangefaulttimedayold)
                        {
                            olddatanum = i;
                            break;
                        }
                    }
                    for (int i = 0; i < olddatanum; i++)
                    {
                        // History row: device, drive, date, time with ms, "F" plus the fault
                        // number, fault value, "-". Date and time are taken when this runs, not
                        // from the entry's own time lists.
                        faultrow = new ArrayList();
                        faultrow.Add(faultdata.DeviceName);
                        faultrow.Add(faultdata.VectorName);
                        faultrow.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                        faultrow.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+"ms");
                        faultrow.Add("F" + faultdata.FaultNumber[i]);
                        faultrow.Add(faultdata.FaultValue[i].ToString());
                        faultrow.Add("-");
                        faulttoMysql.SQLname = Program.SQLname;
                        faulttoMysql.SQLTableName = Program.SQLFaultSheetName;
                        faulttoMysql.DatatoMySQL = faultrow;
                        faulttoMysql.Update = false;
                        EventPublish.DataToProtocols(faulttoMysql);
                    }
                }
        }
        /// <summary>
        /// Requires exactly 17 entries in DataToSQL, otherwise it only logs them. Entries 0 to 9,
        /// with the names and a timestamp, go to the last-fault table. Entries 10 to 16, with the
        /// names, date and time, go to the fault history table as an insert.
        /// </summary>
        public static void CurrentFaultToSQL(CurrentFaultDataToSQL currentFault)
        {
            DateTime nowtime = DateTime.Now;
            nowtime=nowtime.ToLocalTime();
            string dt = nowtime.ToString("yyyy_MM_dd");//更改时间格式时需要修改此处格式
            if (currentFault.DataToSQL.Count == 17)
            {
                DataToProtocolStruct lastfaultDatatomysql = new DataToProtocolStruct();
                DataTable lastfaultDatatomysqlnow = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLLastFaultSheetName);
                lastfaultDatatomysql.SQLname = Program.SQLname;
                lastfaultDatatomysql.SQLTableName = Program.SQLLastFaultSheetName;
                // Update ends true at the first row whose columns 1 and 2 match the names. If none
                // matches, the last pass leaves it false; an empty table leaves whatever value a
                // new DataToProtocolStruct starts with.
                for (int j = 0; j < lastfaultDatatomysqlnow.Rows.Count; j++)
                {
                    if (lastfaultDatatomysqlnow.Rows[j][1].ToString() == currentFault.DeviceName && lastfaultDatatomysqlnow.Rows[j][2].ToString() == currentFault.VectorName)
                    {
                        lastfaultDatatomysql.Update = true;
                        break;
                    }
                    else
                    {
                        lastfaultDatatomysql.Update = false;
                    }
                }
                lastfaultDatatomysql.DeviceName = currentFault.DeviceName;
                lastfaultDatatomysql.InverterName = currentFault.VectorName;
                lastfaultDatatomysql.DatatoMySQL = new ArrayList();
                lastfaultDatatomysql.DatatoMySQL.Add(currentFault.DeviceName);
                lastfaultDatatomysql.DatatoMySQL.Add(currentFault.VectorName);
                lastfaultDatatomysql.DatatoMySQL.Add(string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime()));
                // Last-fault record: device, drive, timestamp, then entries 0 to 9, giving 13
                // columns.
                for (int j = 0; j < 10; j++)
                {
                    lastfaultDatatomysql.DatatoMySQL.Add(currentFault.DataToSQL[j]);
                }
                EventPublish.DataToProtocols(lastfaultDatatomysql);



                DataToProtocolStruct faultDatatomysql = new DataToProtocolStruct();
                faultDatatomysql.SQLname = Program.SQLname;
                faultDatatomysql.SQLTableName = Program.SQLFaultSheetName;
                faultDatatomysql.DeviceName = currentFault.DeviceName;
                faultDatatomysql.InverterName = currentFault.VectorName;
                faultDatatomysql.DatatoMySQL = new ArrayList();
                faultDatatomysql.DatatoMySQL.Add(currentFault.DeviceName);
                faultDatatomysql.DatatoMySQL.Add(currentFault.VectorName);
                faultDatatomysql.DatatoMySQL.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                faultDatatomysql.DatatoMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+"ms");
                for (int j = 10; j < 17; j++)
                {
                    faultDatatomysql.DatatoMySQL.Add(currentFault.DataToSQL[j]);
                }
                // Index 10 holds entry 16 (four leading columns, then entries 10 to 15 at indexes
                // 4 to 9), reformatted to two decimals: "3.14159" gives "3.14". decimal.Parse uses
                // the current culture and throws on non-numeric text, which nothing in this method
                // catches.
                faultDatatomysql.DatatoMySQL[10] = decimal.Parse(faultDatatomysql.DatatoMySQL[10].ToString()).ToString("0.00");
                faultDatatomysql.DatatoMySQL.Add("-");
                EventPublish.DataToProtocols(faultDatatomysql);
            }
            else
            {
                MethodLibrary.WriteLog(MySQL.Logpath, "写入最后一次故障的数据不对" + string.Join(", ", currentFault.DataToSQL.ToArray()));
            }
        }

        /// <summary>
        /// Names plus the 17-entry list that CurrentFaultToSQL splits between the last-fault and
        /// history tables; FaultClass hands one to its handler.
        /// </summary>
        public struct CurrentFaultDataToSQL
        {
            public string DeviceName;
            public string VectorName;
            public ArrayList DataToSQL;//要写入的数据

        }
        /// <summary>
        /// A drive's fault and alarm buffers as parallel lists, one index per buffer entry.
        /// FaultRecord needs entry 0 of the fault number, value and arrival-time lists and of the
        /// alarm value, number and arrival-time lists.
        /// </summary>
        public struct FaultInput
        {
            public string DeviceName;
            public string VectorName;
            public string CUtype;
            public ArrayList FaultNumber;//故障号
            public ArrayList FaultValue;//故障值
            public ArrayList FaultCometimems;
            public ArrayList FaultCometimeDay;
            public ArrayList FaultGotimems;
            public ArrayList FaultGotimeDay;
            public ArrayList FaultGotimeCount;
            public ArrayList AlarmNumber;//报警号
            public ArrayList AlarmValue;//报警值
            public ArrayList AlarmCometimems;
            public ArrayList AlarmCometimeDay;
            public ArrayList AlarmGotimems;
            public ArrayList AlarmGotimeDay;
            public ArrayList AlarmGotimeCount;
            public ArrayList ObjectNumber;//对象编号
            public ArrayList Diagose;//7957的故障诊断
            public string[] CUtime;
        }


    }
}
