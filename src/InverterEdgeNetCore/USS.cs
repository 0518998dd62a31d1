/*
 * Polls drives through PNUSS clients, one client per data-table row, and writes what it reads to
 * SQL tables through DataToProtocols: assets, fixed parameters, fault and alarm history, and
 * realtime values. USSMain builds the clients and runs FaultRecord, Asset and FixParameters once,
 * in that order. It then groups the clients into lists and starts one polling thread per list.
 * Each thread loops forever: it checks a config flag that can restart the process, serves queued
 * parameter reads and writes, and stores one realtime row per device. A device's fault field
 * turning "0" raises a DataToSQLMonitor event, which runs FaultRecord again.
 */
using static InverterEdgeV32netcore.EventPublish;
using InverterEdgeV32netcore;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Diagnostics;
using static InverterEdgeNetCore.USS;
using static InverterEdgeV32netcore.MethodLibrary;
using static InverterEdgeV32netcore.MySQL;
using static InverterEdgeV32netcore.InverterEdgeV32.Program;
using System.Data;
using System.IO.Pipes;

namespace InverterEdgeNetCore
{
    internal class USS
    {
        /// <summary>
        /// Each dtuss row describes one drive (see Intialization). On Linux the two log paths and
        /// the SQL host get fixed values; elsewhere only LogPath is set, under the application
        /// base. The three one-shot record passes finish before any polling thread exists.
        /// </summary>
        public static void USSMain(DataTable dtuss)
        {                            
            if(RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                LogPath = "/mnt/InverterEdge/20_log";
                MethodLibLogpath = "/mnt/InverterEdge/20_log";
                SQLhost = "datamysql";
            }
            else
            {
                LogPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\20_log";
            }
            try
            {
                // An address without ':' makes Intialization throw; the catch below logs it, and
                // nothing after this line runs.
                USSClientStruct[] UssClient = Intialization(dtuss);
                
                FaultRecord(UssClient);
                Asset(UssClient);
                FixParameters(UssClient);
                // ReorganizeArrayByUSS decides how many threads start: one for each non-null list
                // it returns.
                USSThread(ReorganizeArrayByUSS(UssClient));
            }
            catch (Exception ex)
            {
                WriteLog(MySQL.Logpath, "USS主程序出错" + ex);
            }

        }
        /// <summary>
        /// Builds one client per row. Column 0 is the device name, 1 the inverter type, 2
        /// "ip:port", 3 the control-unit name and 5 the inverter name; column 4 is not read. An
        /// empty table gives an empty array.
        /// </summary>
        public static USSClientStruct[] Intialization(DataTable dtuss)
        {
            USSClientStruct[] clients = new USSClientStruct[dtuss.Rows.Count];
            for (int i = 0; i < dtuss.Rows.Count; i++)
            {
                clients[i] = new USSClientStruct();
                // The part before ':' becomes the IP and the part after it the port; any text
                // after a second ':' is dropped, because only parts 0 and 1 are read.
                string[] addressParts = dtuss.Rows[i][2].ToString().Split(':');
                clients[i].HostPort = addressParts[1];
                clients[i].HostIP = addressParts[0];
                clients[i].InverterType = dtuss.Rows[i][1].ToString();
                clients[i].DeviceName = dtuss.Rows[i][0].ToString();
                clients[i].InverterName = dtuss.Rows[i][5].ToString();
                clients[i].CUName = dtuss.Rows[i][3].ToString();
                clients[i].USSpro = new PNUSS(dtuss.Rows[i][1].ToString(), addressParts[0], addressParts[1]);
            }
            return clients;
        }
        /// <summary>
        /// Splits the clients into per-thread lists. With more than 10 clients, all clients sharing
        /// a host IP go into one list. With 10 or fewer, each client gets its own list whatever its
        /// IP.
        /// </summary>
        private static List<USSClientStruct>[] ReorganizeArrayByUSS(USSClientStruct[] clients)
        {
            // Keyed by HostIP; each group keeps the clients in input order.
            Dictionary<string, List<USSClientStruct>> USSDictionary = new Dictionary<string, List<USSClientStruct>>();
            foreach (USSClientStruct client in clients)
            {
                if (USSDictionary.ContainsKey(client.HostIP))
                {
                    USSDictionary[client.HostIP].Add(client);
                }
                else
                {
                    USSDictionary[client.HostIP] = new List<USSClientStruct> { client };
                }
            }
            // Sorts the groups by size, largest first, and rebuilds the dictionary in that order
            // for the packing loop.
            USSDictionary = USSDictionary.OrderByDescending(kv => kv.Value.Count).ToDictionary(kv => kv.Key, kv => kv.Value);
            List<USSClientStruct>[] ussdata;
            if (clients.Length > 10)
            {
                ussdata = new List<USSClientStruct>[10];
                int pageIndex = 0;
                int recordCount = 0;
                // Greedy packing: each group joins the current page, and once the page holds 10 or
                // more clients the next group opens a new page. A group is never split, so a page
                // can hold more than 10. Example: groups of 6, 5 and 3 give page 0 with 11 clients
                // and page 1 with 3; slots 2–9 stay null.
                foreach(KeyValuePair<string,List<USSClientStruct>> kv in USSDictionary)
                {
                    int count= kv.Value.Count;
                    // Grows the array by 10 slots when pageIndex runs past its end, copying the
                    // filled slots so the page numbers keep their positions.
                    if (pageIndex >= ussdata.Length)
                    {
                        List<USSClientStruct>[] newUss = new List<USSClientStruct>[ussdata.Length + 10];
                        Array.Copy(ussdata, newUss, ussdata.Length);
                        ussdata = newUss;
                    }
                    // recordCount is always below 10 when this runs, so recordCount / 10 is 0.
                    // pageIndex is below the length, so targetIndex equals pageIndex.
                    int targetIndex = (pageIndex + recordCount / 10) % ussdata.Length;
                    if (ussdata[targetIndex] == null)
                    {
                        ussdata[targetIndex] = kv.Value;
                    }
                    else
                    {
                        // AddRange appends into the list object of the first group placed on this
                        // page, which is also that group's list in USSDictionary.
                        ussdata[targetIndex].AddRange(kv.Value);
                    }
                    recordCount += count;
                    // Only the remainder is kept, e.g. 11 leaves 1, and the next page starts
                    // counting from it.
                    if(recordCount >= 10)
                    {
                        pageIndex += 1;
                        recordCount %= 10;
                    }
                }
            }
            else
            {
                // Ten or fewer clients: one single-client list each, in input order, so every
                // client gets its own thread.
                ussdata= new List<USSClientStruct>[clients.Length];
                for (int i= 0;i<clients.Length;i++)
                {
                    ussdata[i] = new List<USSClientStruct> { clients[i] };
                }
            }
            return ussdata;
        }
        /// <summary>
        /// Records one asset row per client, in order. The row holds device name, inverter name,
        /// date as yyyy/MM/dd, host IP, control-unit name, "--", inverter type, then AssetData's
        /// fields. The try wraps the whole loop, so an exception for one client skips every later
        /// client.
        /// </summary>
        static void Asset(USSClientStruct[] asset)
        {
            ArrayList assetdata = new ArrayList();
            string DateTimeStr;
            string[] assetinfo;
            DateTimeStr = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
            try
            {               
                for (int id = 0; id < asset.Count(); id++)
                {
                    // AssetInfo is read from every drive whatever its type, though AssetData uses
                    // the answer only for G120.
                    assetinfo = asset[id].USSpro.AssetInfo();
                    assetdata.Add(asset[id].DeviceName);//设备名称
                    assetdata.Add(asset[id].InverterName);//变频器名称
                    assetdata.Add(DateTimeStr.Replace("_", "/"));
                    assetdata.Add(asset[id].HostIP);
                    assetdata.Add(asset[id].CUName);//功率单元名称
                    assetdata.Add("--");
                    assetdata.Add(asset[id].InverterType);
                    assetdata.AddRange(AssetData(assetinfo, asset[id].InverterType));
                    AssetRecod(assetdata);
                    // AssetRecod was handed this same list object, not a copy; Clear empties it
                    // for the next client.
                    assetdata.Clear();
                }
            }
            catch (Exception ex)
            {
                WriteLog(MySQL.Logpath, "资产处理有误" +ex.Message);
            }
            
        }
        /// <summary>
        /// Maps the raw AssetInfo answer to asset columns, only for type "G120". Any other type
        /// gives an empty list, leaving the row with its seven header fields. Entries 0–1 go to
        /// OrderNumber, 2–9 to MotorData and 10–16 to AessetType. assetvalue therefore needs at
        /// least 17 entries, or Array.Copy throws.
        /// </summary>
        static ArrayList AssetData(string[] assetvalue, string vectortype)
        {
            ArrayList MotorDate = new ArrayList();
            if (vectortype == "G120")
            {
                string[] orderNumberValues = new string[2];
                Array.Copy(assetvalue, 0, orderNumberValues, 0, 2);
                string[] strOrderNumber = OrderNumber(orderNumberValues);
                string[] r964 = new string[7];
                Array.Copy(assetvalue, 10, r964, 0, 7);
                string[] strAessetType = AessetType(r964);
                string[] motorValues = new string[8];
                Array.Copy(assetvalue, 2, motorValues, 0, 8);
                string[] motordate = MotorData(motorValues);

                // Output order: the first three AessetType values, "1", the OrderNumber result,
                // "-", the MotorData result, "0".
                MotorDate.AddRange(strAessetType.Take(3).ToList());
                MotorDate.Add("1");
                MotorDate.AddRange(strOrderNumber);
                MotorDate.Add("-");
                MotorDate.AddRange(motordate);
                MotorDate.Add("0");
            }
            return MotorDate;
        }
        /// <summary>
        /// Prunes asset rows by name, then updates or inserts this row, matched on assetdata[0] and
        /// [1] (device and inverter names). The inverter-config and asset tables are read again on
        /// every call, so once per client from Asset.
        /// </summary>
        public static void AssetRecod(ArrayList assetdata)
        {
            DataToProtocolStruct assetrecodtoprotocol = new DataToProtocolStruct();
            // Config rows: column 0 holds the device name, and columns 3–10 hold up to eight
            // inverter names for that device.
            DataTable assetchecksql = ReadDataFromSQL(SQLname, SQLInverterConfig);
            List<string> Deviename = new List<string>();
            List<string> InverName = new List<string>();
            try
            {
                for (int i = 0; i < assetchecksql.Rows.Count; i++)
                {
                    
                    Deviename.Add(assetchecksql.Rows[i][0].ToString());
                    for (int j = 0; j < 8; j++)
                    {
                        InverName.Add(assetchecksql.Rows[i][3+j].ToString());
                    }
                    // Removes empty names in place. n counts removals, so q - n is the current
                    // index and the bound grows with n. Example: [A, "", B] drops index 1 at q=1,
                    // checks B at q=2 (index 1) and stops at q=3. It runs over the whole
                    // accumulated list after each config row.
                    for (int q = 0, n = 0; q < (InverName.Count + n); q++) //检测并移除空值
                    {
                        if (InverName[q - n] == "" || InverName[q - n] == null)
                        {
                            InverName.RemoveAt(q - n);
                            n++;
                        }
                    }
                }
                // Asset table rows: column 1 is the device name and column 2 the inverter name.
                // This snapshot is taken before the deletions below, and the update match further
                // down uses it.
                DataTable assetsql = ReadDataFromSQL(SQLname, SQLAsset);
                List<string> nowassetdevicename = new List<string>();
                List<string> nowassetinvername = new List<string>();
                if (assetsql.Rows.Count > 0)
                {
                    for (int i = 0; i < assetsql.Rows.Count; i++)
                    {
                        nowassetdevicename.Add(assetsql.Rows[i][1].ToString());
                        nowassetinvername.Add(assetsql.Rows[i][2].ToString());
                    }
                    nowassetdevicename = nowassetdevicename.Distinct().ToList();
                }
                // Assetisrepeat is given the configured names and the stored names. Every name in
                // its result is then deleted from the asset table through that name's column.
                List<string> DeviceNameIsRepeat = Assetisrepeat(Deviename, nowassetdevicename);
                List<string> InverNameIsRepeat = Assetisrepeat(InverName, nowassetinvername);
                if (DeviceNameIsRepeat.Count > 0)
                {
                    for (int i = 0; i < DeviceNameIsRepeat.Count; i++)
                    {
                        DelSQLFiledvalue(SQLname, SQLAsset, "设备名称", DeviceNameIsRepeat[i], "功率单元类型");
                    }
                }
                if (InverNameIsRepeat.Count > 0)
                {
                    for (int i = 0; i < InverNameIsRepeat.Count; i++)
                    {
                        DelSQLFiledvalue(SQLname, SQLAsset, "变频器名称", InverNameIsRepeat[i], "功率单元类型");
                    }
                }
                bool updated = false;
                // Each stored row matching both names gets its own update call, so duplicate rows
                // give repeated updates; with no match the row is inserted once.
                for (int i = 0; i < assetsql.Rows.Count; i++)
                {
                    if (assetsql.Rows[i][1].ToString() == assetdata[0].ToString() && assetsql.Rows[i][2].ToString() == assetdata[1].ToString())
                    {
                        assetrecodtoprotocol.SQLname = SQLname;
                        assetrecodtoprotocol.SQLTableName = SQLAsset;
                        assetrecodtoprotocol.DatatoMySQL = assetdata;
                        assetrecodtoprotocol.Update = true;
                        assetrecodtoprotocol.DeviceName = assetdata[0].ToString();
                        assetrecodtoprotocol.InverterName = assetdata[1].ToString();
                        DataToProtocols(assetrecodtoprotocol);
                        updated = true;
                    }
                }
                if (!updated)
                {
                    assetrecodtoprotocol.SQLname = SQLname;
                    assetrecodtoprotocol.SQLTableName = SQLAsset;
                    assetrecodtoprotocol.DatatoMySQL = assetdata;
                    assetrecodtoprotocol.Update = false;
                    DataToProtocols(assetrecodtoprotocol);
                }
            }
            catch(Exception ex)
            {
                WriteLog(MySQL.Logpath, "资产信息出错" + ex);
            }
        }
        /// <summary>
        /// For each G120 drive, reads the fixed parameters and the P500 answer and hands FixRecod
        /// one list: device name, inverter name, date and both answers. Other types are skipped. As
        /// in Asset, an exception stops the remaining clients.
        /// </summary>
        static void FixParameters(USSClientStruct[] fix)
        {
            ArrayList fixdata = new ArrayList();
            string DateTimeStr;
            DateTimeStr = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
            string[] fixedValues=new string[0];
            string[] p500Values = new string[0];
            try
            {
                for (int id = 0; id < fix.Count(); id++)
                {
                    if (fix[id].InverterType == "G120")
                    {
                        fixdata.Add(fix[id].DeviceName);//设备名称
                        fixdata.Add(fix[id].InverterName);//变频器名称
                        fixdata.Add(DateTimeStr.Replace("_", "/"));
                        // FixRecod splits the list at 26, so FixedParameter must supply 23 values
                        // (entries 3–25) and the P500 answer starts at entry 26.
                        fixedValues = fix[id].USSpro.FixedParameter(fix[id].InverterType);
                        p500Values = fix[id].USSpro.ParameterP500();
                        fixdata.AddRange(fixedValues);
                        fixdata.AddRange(p500Values);
                        FixRecod(fixdata);
                        fixdata.Clear();
                    }
                    fixdata.Clear();
                }
                
            }
            catch(Exception ex)
            {
                WriteLog(MySQL.Logpath, "写入固定参数有误" + ex.Message);
            }
            
        }
        /// <summary>
        /// Writes one fixed-parameter row to the inverter-parameter table. It updates when a stored
        /// row has the same device and inverter names in columns 1 and 2, and inserts otherwise.
        /// </summary>
        public static void FixRecod(ArrayList fixdata)
        {
            // Entries 0–25 are the stored columns. Everything from 26 on is the P500 answer, used
            // only for scaling. fixedColumns is a view of fixdata, so P500 is a copy: a second view would
            // be invalid once the scaling writes into fixdata.
            ArrayList fixedColumns = fixdata.GetRange(0,26);
            ArrayList P500 = new ArrayList(fixdata.GetRange(26,fixdata.Count-26));
            DataToProtocolStruct FixRecodtoprotocol = new DataToProtocolStruct();
            try
            {
                DataTable fixrecodcheck = ReadDataFromSQL(SQLname, SQLInverterParameter);
                FixRecodtoprotocol.SQLname = SQLname;
                FixRecodtoprotocol.SQLTableName = SQLInverterParameter;
                FixRecodtoprotocol.DeviceName = fixdata[0].ToString();
                FixRecodtoprotocol.InverterName = fixdata[1].ToString();
                // When P500[0] is "2", some fixed values are scaled as percentages of P500
                // entries. Example: 50.00 with a factor of 80 gives 40.00. Fields 15 and 16 (the
                // speed limits) use P500[5], the reference speed p2000.
                if (P500[0].ToString() == "2")
                {
                    // Pairings: field 12 uses P500[2], fields 17–18 use P500[4] and fields 19–20
                    // use P500[3]. Convert.ToSingle parses with the current culture. A non-number
                    // throws into the catch below, and then no row is written.
                    fixedColumns[12] = (Convert.ToSingle(fixedColumns[12]) * Convert.ToSingle(P500[2]) / 100).ToString("0.00");
                    fixedColumns[15] = (Convert.ToSingle(fixedColumns[15]) * Convert.ToSingle(P500[5]) / 100).ToString("0.00");
                    fixedColumns[16] = (Convert.ToSingle(fixedColumns[16]) * Convert.ToSingle(P500[5]) / 100).ToString("0.00");
                    fixedColumns[17] = (Convert.ToSingle(fixedColumns[17]) * Convert.ToSingle(P500[4]) / 100).ToString("0.00");
                    fixedColumns[18] = (Convert.ToSingle(fixedColumns[18]) * Convert.ToSingle(P500[4]) / 100).ToString("0.00");
                    fixedColumns[19] = (Convert.ToSingle(fixedColumns[19]) * Convert.ToSingle(P500[3]) / 100).ToString("0.00");
                    fixedColumns[20] = (Convert.ToSingle(fixedColumns[20]) * Convert.ToSingle(P500[3]) / 100).ToString("0.00");

                    FixRecodtoprotocol.DatatoMySQL = fixedColumns;
                }
                else
                {
                    FixRecodtoprotocol.DatatoMySQL = fixedColumns;
                }
                // "500" goes in before the last three fields. This runs on both branches, because
                // DatatoMySQL refers to fixedColumns.
                FixRecodtoprotocol.DatatoMySQL.Insert(FixRecodtoprotocol.DatatoMySQL.Count - 3, "500");
                bool updated = false;
                // fixdata[0] and [1] still hold the names, because the insert lands after them.
                // Each stored match gets its own update call.
                for (int i = 0; i < fixrecodcheck.Rows.Count; i++)
                {
                    if (fixrecodcheck.Rows[i][1].ToString() == fixdata[0].ToString() && fixrecodcheck.Rows[i][2].ToString() == fixdata[1].ToString())
                    {
                        FixRecodtoprotocol.Update = true;
                        DataToProtocols(FixRecodtoprotocol);
                        updated = true;
                    }
                }
                if (!updated)
                {
                    FixRecodtoprotocol.Update = false;
                    DataToProtocols(FixRecodtoprotocol);
                }
            }
            catch(Exception ex)
            {
                WriteLog(MySQL.Logpath, "获取固定参数出错" + ex);
            }   
        }

        /// <summary>
        /// Syncs the last-fault table and appends new fault and alarm history rows for each client.
        /// It runs once at startup and again, on the polling thread, when a DataToSQLMonitor fires.
        /// The last-fault table is read once per call, before any client. The try wraps the whole
        /// loop, so one failing client stops the rest.
        /// </summary>
        private static void FaultRecord(USSClientStruct[] faultdata)
        {
            try
            {
                DataTable faultrealrecodcheck = ReadDataFromSQL(SQLname, SQLLastFaultSheetName);
                for (int id = 0; id < faultdata.Count(); id++)
                {
                    DataToProtocolStruct LastFault = new DataToProtocolStruct();
                    DataToProtocolStruct FaultRecodtoprotocol = new DataToProtocolStruct();
                    string[] lastfault;
                    ArrayList FaultData = new ArrayList();
                    bool isupdatefault = false;
                    bool iswritefaultrecod = false;
                    // Finds the stored last-fault row for this client by device and inverter name;
                    // only the first hit is used.
                    DataRow[] faultsqlnow = faultrealrecodcheck.Select("设备名称 = '" + faultdata[id].DeviceName + " ' and 变频器名称 = '" + faultdata[id].InverterName + "'");
                    string faultnow;
                    string faulttimenow;
                    string alarmnow;
                    string alarmtimenow;
                    // Stored columns: 4 fault, 5 fault time, 7 alarm, 8 alarm time. Without a row,
                    // fault and alarm are "1" and both times "0". These are the values the history
                    // search below compares against.
                    if (faultsqlnow.Count() != 0)
                    {
                        faultnow = faultsqlnow[0].ItemArray[4].ToString();
                        faulttimenow = faultsqlnow[0].ItemArray[5].ToString();
                        alarmnow = faultsqlnow[0].ItemArray[7].ToString();
                        alarmtimenow = faultsqlnow[0].ItemArray[8].ToString();
                    }
                    else
                    {
                        faultnow = "1";
                        faulttimenow = "0";
                        alarmnow = "1";
                        alarmtimenow = "0";
                    }
                    // lastfault[0], [1], [3] and [4] are compared with stored columns 4, 5, 7 and
                    // 8; lastfault[7] is later passed to LastAlarm as the alarm count.
                    lastfault = LastFaultByUSS(faultdata[id]);
                    // When both [0] and [7] are "0", isupdatefault is set and no table is touched
                    // for this client.
                    if (lastfault[0] != "0" || lastfault[7] != "0")
                    {
                        //检查故障数据是否发生变化
                        FaultData.Add(faultdata[id].DeviceName);
                        FaultData.Add(faultdata[id].InverterName);
                        // Row layout: the two names, a timestamp, lastfault[0..7], then two "0"
                        // fields.
                        FaultData.Add(string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime()));
                        for (int i = 0; i < 8; i++)
                        {
                            FaultData.Add(lastfault[i]);
                        }
                        FaultData.Add("0");
                        FaultData.Add("0");
                        // No stored row: the row is inserted. The fault history step then runs
                        // against the default values above, and no alarms are written because
                        // iswritefaultrecod stays false.
                        if (faultsqlnow.Count() == 0)
                        {
                            LastFault.SQLname = SQLname;
                            LastFault.SQLTableName = SQLLastFaultSheetName;
                            LastFault.DatatoMySQL = FaultData;
                            LastFault.Update = false;
                            DataToProtocols(LastFault);
                            FaultData.Clear();
                        }
                        else
                        if (faultsqlnow[0].ItemArray[4].ToString() != lastfault[0].ToString() || faultsqlnow[0].ItemArray[5].ToString() != lastfault[1].ToString() || faultsqlnow[0].ItemArray[7].ToString() != lastfault[3].ToString() || faultsqlnow[0].ItemArray[8].ToString() != lastfault[4].ToString())
                        {
                            // Alarm history is written only when the alarm value or its time
                            // changed. A change in the fault alone updates the row and writes
                            // fault history only.
                            if (faultsqlnow[0].ItemArray[7].ToString() != lastfault[3].ToString() || faultsqlnow[0].ItemArray[8].ToString() != lastfault[4].ToString())
                                iswritefaultrecod = true;
                            LastFault.SQLname = SQLname;
                            LastFault.SQLTableName = SQLLastFaultSheetName;
                            LastFault.DatatoMySQL = FaultData;
                            LastFault.Update = true;
                            LastFault.InverterName = faultdata[id].InverterName;
                            LastFault.DeviceName = faultdata[id].DeviceName;
                            DataToProtocols(LastFault);
                            FaultData.Clear();
                        }
                        else
                        {
                            // isupdatefault true means nothing changed, so the history step below
                            // is skipped.
                            isupdatefault = true;
                        }
                        FaultData.Clear();
                    }
                    else
                    {
                        isupdatefault = true;
                    }
                    if (!isupdatefault)
                    {
                        // faultSlots holds fault codes at 0–6 and their times at 7–13. The loop
                        // has no break, so the last slot matching the stored fault and time wins.
                        // Example: a match at slot 2 gives length 24, three 8-field records; no
                        // match requests 63.
                        string[] faultSlots = faultdata[id].USSpro.LastFault();
                        int length = 0;
                        for (int i = 0; i < 7; i++)
                        {
                            if (faultSlots[i] == faultnow && faulttimenow == faultSlots[i + 7])
                            {
                                length = i * 8 + 8;
                            }
                        }
                        if (length == 0)
                        {
                            length = 63;
                        }
                        // FaultToRecord returns 8-field records: code, field 1, come ms, come day,
                        // go ms, go day, then fields 6 and 7, going by the arguments passed to
                        // FaultTimeUSS. Records whose code is "0" are skipped.
                        string[] faultToRecord = faultdata[id].USSpro.FaultToRecord(length);
                        for (int i = 0; i < faultToRecord.Length; i += 8)
                        {
                            if (faultToRecord[i] != "0")
                            {
                                ArrayList ForUpdate = new ArrayList();
                                ForUpdate.Add(faultdata[id].DeviceName);//设备名称                                
                                ForUpdate.Add(faultdata[id].InverterName);//变频器名称
                                string DateTimeStr;
                                DateTimeStr = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
                                ForUpdate.Add(DateTimeStr.Replace("_", "/"));
                                // The time text is HH:mm:ss, a space, the millisecond count
                                // without padding, then "ms". Each DateTime.Now call reads the
                                // clock anew.
                                ForUpdate.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString()+"ms");
                                ForUpdate.Add(faultToRecord[i]);
                                ForUpdate.Add(faultToRecord[i + 1]);
                                // The control-unit clock is read again for each record, so each
                                // age is measured against a fresh reading.
                                string[] cumstime = faultdata[id].USSpro.CUTime();
                                string[] faulttimeuss = FaultTimeUSS(faultdata[id].InverterType,faultToRecord[i + 3], faultToRecord[i + 5], faultToRecord[i + 2], faultToRecord[i + 4], cumstime);
                                ForUpdate.Add(faulttimeuss[0].ToString());
                                ForUpdate.Add(faulttimeuss[1].ToString());
                                ForUpdate.Add(faultToRecord[i + 6]);
                                ForUpdate.Add(faultToRecord[i + 7]);
                                ForUpdate.Add(faulttimeuss[2].ToString());
                                ForUpdate.Add("-");
                                // FaultRecodtoprotocol is reused for every record; each
                                // DataToProtocols call gets a new ForUpdate list, which Clear then
                                // empties.
                                FaultRecodtoprotocol.DatatoMySQL = ForUpdate;
                                FaultRecodtoprotocol.SQLname = SQLname;
                                FaultRecodtoprotocol.SQLTableName = SQLFaultSheetName;
                                FaultRecodtoprotocol.Update = false;
                                FaultRecodtoprotocol.DeviceName = faultdata[id].DeviceName;
                                FaultRecodtoprotocol.InverterName = faultdata[id].InverterName;
                                DataToProtocols(FaultRecodtoprotocol);
                                ForUpdate.Clear();
                            }
                        }

                        if (iswritefaultrecod)
                        {
                            // Convert.ToInt16 throws on text that is not a number, and the outer
                            // catch then ends FaultRecord for all remaining clients.
                            int alarmCount = Convert.ToInt16(lastfault[7]);
                            string[] alarms = faultdata[id].USSpro.LastAlarm(alarmCount);
                            // Alarms are laid out in columns, each alarmCount long: time at i,
                            // value at 2L+i, day/ms stamps at 2L–5L, and more at 6L and 7L. The
                            // loop stops at the first alarm already stored, so only newer ones are
                            // added.
                            for (int i = 0; i < alarms.Length / 8; i++)
                            {
                                if (alarms[i] == alarmnow && alarms[alarmCount * 2 + i] == alarmtimenow)
                                {
                                    break;
                                }
                                ArrayList ForUpdate = new ArrayList();
                                ForUpdate.Add(faultdata[id].DeviceName);//设备名称                                
                                ForUpdate.Add(faultdata[id].InverterName);//变频器名称
                                string DateTimeStr;
                                DateTimeStr = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
                                ForUpdate.Add(DateTimeStr.Replace("_", "/"));
                                ForUpdate.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                ForUpdate.Add(alarms[i]);
                                ForUpdate.Add(alarms[alarmCount * 2 + i]);
                                string[] V20cumstime = faultdata[id].USSpro.CUTime();
                                // With L = alarmCount, FaultTimeUSS gets come day 3L+i, go day
                                // 5L+i, come ms 2L+i and go ms 4L+i. With L = 4 and i = 1 it reads
                                // indexes 13, 21, 9 and 17.
                                string[] faulttimeuss = FaultTimeUSS(faultdata[id].InverterType, alarms[alarmCount * 3 + i], alarms[alarmCount * 5 + i], alarms[alarmCount * 2 + i], alarms[alarmCount * 4 + i], V20cumstime);
                                ForUpdate.Add(faulttimeuss[0].ToString());
                                ForUpdate.Add(faulttimeuss[1].ToString());
                                ForUpdate.Add(alarms[alarmCount * 6 + i]);
                                ForUpdate.Add(alarms[alarmCount * 7 + i]);
                                ForUpdate.Add(faulttimeuss[2].ToString());
                                ForUpdate.Add("-");
                                FaultRecodtoprotocol.DatatoMySQL = ForUpdate;
                                FaultRecodtoprotocol.SQLname = SQLname;
                                FaultRecodtoprotocol.SQLTableName = SQLFaultSheetName;
                                FaultRecodtoprotocol.Update = false;
                                FaultRecodtoprotocol.DeviceName = faultdata[id].DeviceName;
                                FaultRecodtoprotocol.InverterName = faultdata[id].InverterName;
                                DataToProtocols(FaultRecodtoprotocol);
                                ForUpdate.Clear();
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                WriteLog(LogPath, "记录故障数据出错" + ex);
            }
        }

        /// <summary>
        /// Returns the array from LastFaultPro. The eight-slot array made first is replaced, so the
        /// result has whatever length LastFaultPro gives.
        /// </summary>
        private static string[] LastFaultByUSS(USSClientStruct fault)
        {
            string[] lastfaultresult =new string[8];
            {
                lastfaultresult = fault.USSpro.LastFaultPro();
            }
            return lastfaultresult;
        }
        /// <summary>
        /// Turns come and go stamps, each a day count plus milliseconds on the control-unit clock,
        /// into wall-clock strings and a duration. Returns [come time, go time, minutes with two
        /// decimals].
        /// </summary>
        public static string[] FaultTimeUSS(string cutype, string cometimeday, string gotimeday, string comtimems, string gotimems, string[] cutime)
        {
            string[] faulttime = new string[3];
            try
            {
                
                string[] cumstime = cutime;
                // Age in ms is the control-unit clock (cutime[1] days, cutime[0] ms) minus the
                // event stamp. Example: 2 days and 1000 ms gives 172,801,000 ms = 2 d 0 h 0 m 1 s
                // before now. The sums are 64-bit, so an event of any age gives its real time.
                long timesub = ((Convert.ToInt64(cumstime[1]) - Convert.ToInt64(cometimeday)) * 86400000+ Convert.ToInt64(cumstime[0]) - Convert.ToInt64(comtimems));
                // Splits the value into whole days, hours, minutes and seconds and drops the
                // leftover milliseconds: 172,801,500 ms gives 2 d 0 h 0 m 1 s. A stamp later than
                // the clock gives negative parts and a time after now.
                long daydiff = timesub / 86400000;
                long hourdiff = timesub % 86400000 / 3600000;
                long minutediff = timesub % 86400000 % 3600000 / 60000;
                long secdiff = timesub % 86400000 % 3600000 % 60000 / 1000;
                
                // Subtracts the parts from local now. ToString uses the current culture's default
                // date-time format.
                faulttime[0] = DateTime.Now.ToLocalTime().AddDays(0L - daydiff).AddHours(0L - hourdiff).AddMinutes(0L - minutediff).AddSeconds(0L - secdiff).ToString();

                timesub = ((Convert.ToInt64(cumstime[1]) - Convert.ToInt64(gotimeday)) * 86400000 + Convert.ToInt64(cumstime[0]) - Convert.ToInt64(gotimems));
                daydiff = timesub / 86400000;
                hourdiff = timesub % 86400000 / 3600000;
                minutediff = timesub % 86400000 % 3600000 / 60000;
                secdiff = timesub % 86400000 % 3600000 % 60000 / 1000;
                faulttime[1] = DateTime.Now.ToLocalTime().AddDays(0L - daydiff).AddHours(0L - hourdiff).AddMinutes(0L - minutediff).AddSeconds(0L - secdiff).ToString();
               
                // Duration is go minus come, in ms, divided by 60000. Come at day 10, 0 ms and go
                // at day 10, 90,000 ms give 1.50.
                timesub = ((Convert.ToInt64(gotimeday) - Convert.ToInt64(cometimeday)) * 86400000 + Convert.ToInt64(gotimems) - Convert.ToInt64(comtimems));
                faulttime[2] = (Convert.ToDouble(timesub) / 60000).ToString("0.00");
            }
            catch (Exception ex)
            {
                // On a parse error the slots not yet filled stay null, and the array is still
                // returned.
                WriteLog(LogPath, ex.ToString() + "FaultTime");
            }
            return faulttime;
        }
        
        /// <summary>
        /// Shared by all polling threads. It starts unset and each thread sets it after its setup.
        /// Nothing in this class resets it, so after the first Set every WaitOne returns at once.
        /// </summary>
        private static ManualResetEvent enventUSS = new ManualResetEvent(false);//事件对象类
        /// <summary>
        /// Starts one thread per non-null list; null slots left by the page packing start nothing.
        /// All threads share one USSThreadStruct, but its loop keeps its state in locals, so each
        /// thread has its own counters and monitors. The threads are foreground threads, and
        /// USSThread returns without waiting for them.
        /// </summary>
        public static void USSThread(List<USSClientStruct>[] ussdata)
        {
            Thread[] ThreadReadRealDataUSS = new Thread[ussdata.Count()];
            USS.USSThreadStruct USSDataStruct = new USS.USSThreadStruct();//读数据的类
            USSClientStruct[][] ussclient = new USSClientStruct[ussdata.Length][];
            for (int i = 0; i < ussdata.Count(); i++)
            {
                if (ussdata[i] != null)
                {
                    ussclient[i] = ussdata[i].ToArray();
                    ThreadReadRealDataUSS[i] = new Thread(new ParameterizedThreadStart(USSDataStruct.ThreadReadRealData));
                    ThreadReadRealDataUSS[i].Start(ussclient[i]);
                }
            }
        }
        public class USSThreadStruct
        {
            /// <summary>
            /// Poll loop for one list of clients, running forever on its own thread. Each pass runs
            /// the config-flag check, then visits each device in order: a parameter-table check on
            /// some visits, then one realtime row. The config check and each device's realtime step
            /// have their own catch, so one failing device doesn't stop the others.
            /// </summary>
            public void ThreadReadRealData(object data)
            {
                USSClientStruct[] device = (USSClientStruct[])data;//将接收到的信息从object类转换为USSClientStruct

                int recodtime = 0;//记录循环次数
                int recodtimeP = 0;//记录循环次数
                // Per-device state, indexed like device: the P500 answer and three monitors.
                string[][] P500Type = new string[device.Count()][];
                MyClass[] r2monitor = new MyClass[device.Count()];//实时参数监测类
                DataToSQLMonitor[] faultsqlmonitor = new DataToSQLMonitor[device.Count()];
                DataToSQLMonitor[] myClass2T2 = new DataToSQLMonitor[device.Count()];
                for (int mn = 0; mn < device.Count(); mn++)
                {
                    // Each device keeps its own P500 answer, used to scale that device's values.
                    P500Type[mn] = device[mn].USSpro.ParameterP500();
                    r2monitor[mn] = new MyClass();
                    faultsqlmonitor[mn] = new DataToSQLMonitor();
                    myClass2T2[mn] = new DataToSQLMonitor();
                    r2monitor[mn].OnMyValueChanged += new MyClass.MyValueChanged(r2Changed);
                    // FaultRecord runs synchronously on this thread when a monitor fires, so the
                    // loop waits until it finishes.
                    faultsqlmonitor[mn].OnMyValueChanged += new DataToSQLMonitor.MyValueChanged(FaultRecord);
                    myClass2T2[mn].OnMyValueChanged += new DataToSQLMonitor.MyValueChanged(FaultRecord);
                }
                enventUSS.Set();
                while (true)
                {
                    //等待接收数据
                    enventUSS.WaitOne();

                    // About every 1000 loops, the thread checks the config flag in column 15 of
                    // the first row. If set, it clears the flag and the asset table, then starts the
                    // program file in the working directory again and kills this process. An error here (no
                    // configuration row, database not reachable) is logged and the loop goes on.
                    try
                    {
                        if (recodtime >1000)
                        {
                            // Only row 0, column 15 holds the flag; an empty config table throws
                            // into the catch below.
                            String UpdataFlag = ReadDataFromSQL(SQLname, SQLInverterConfig).Rows[0][15].ToString();
                            recodtime = 0;
                            if (UpdataFlag == "1")
                            {
                                // The flag is cleared before the restart, so the new process does
                                // not restart again at once. The asset table is emptied first, so
                                // the new process starts with no asset rows.
                                UpdateLifeDays(SQLname, SQLInverterConfig, "UpdateFlag", "id", "0");
                                TruncateTable(SQLname, SQLAsset);
                                WriteLog(LogPath, "配置发生变化");
                                if (!windowsSystem)
                                {
                                    Process.Start(Path.Combine(Environment.CurrentDirectory, "InverterEdgeNetCore"));
                                    Process.GetCurrentProcess().Kill();
                                }
                                else
                                {
                                    WriteLog(LogPath, "配置发生变化，程序退出");
                                    ProcessStartInfo info = new ProcessStartInfo()
                                    {
                                        FileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "\\InverterEdgeNetCore.exe",
                                        Arguments = "",
                                        WindowStyle = ProcessWindowStyle.Minimized,
                                    };
                                    Process.Start(info);
                                    Process.GetCurrentProcess().Kill();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        WriteLog(LogPath, "检查配置变化出错" + ex);
                    }
                    recodtime++;
                    for (int mm = 0; mm < device.Count(); mm++)
                    {
                        // recodtimeP counts device visits across passes, not passes. The first
                        // parameter check comes on the fifth visit, then on every fourth. With
                        // three devices, visits 5, 9 and 13 go to devices 2, 3 and 1.
                        if (recodtimeP > 3)
                        {
                            recodtimeP = 0;
                            // Parameter table columns: 0 row id, 3 device, 4 inverter, 5 parameter
                            // name, 6 index, 7 value to write, 8 read flag, 9 write flag. Only
                            // rows for this device whose flag is "1" are queued.
                            DataTable defivaluesetp = ReadDataFromSQL(SQLname, SQLParameters);
                            ArrayList ussparp = new ArrayList();
                            ArrayList indexp = new ArrayList();
                            ArrayList rowindexp = new ArrayList();
                            ArrayList putparnamep = new ArrayList();
                            ArrayList putparindexp = new ArrayList();
                            ArrayList putrowindexp = new ArrayList();
                            ArrayList putparvaluep = new ArrayList();
                            for (int nn = 0; nn < defivaluesetp.Rows.Count; nn++)
                            {
                                if (defivaluesetp.Rows[nn][8].ToString() == "1" && device[mm].DeviceName == defivaluesetp.Rows[nn][3].ToString() && device[mm].InverterName == defivaluesetp.Rows[nn][4].ToString())
                                {

                                    ussparp .Add(defivaluesetp.Rows[nn][5].ToString());
                                    indexp .Add(defivaluesetp.Rows[nn][6].ToString());
                                    rowindexp.Add(defivaluesetp.Rows[nn][0].ToString());
                                }
                                if (defivaluesetp.Rows[nn][9].ToString() == "1" && device[mm].DeviceName == defivaluesetp.Rows[nn][3].ToString() && device[mm].InverterName == defivaluesetp.Rows[nn][4].ToString())
                                {
                                    putparnamep.Add(defivaluesetp.Rows[nn][5].ToString());
                                    putparindexp.Add(defivaluesetp.Rows[nn][6].ToString());
                                    putrowindexp.Add(defivaluesetp.Rows[nn][0].ToString());
                                    putparvaluep.Add(defivaluesetp.Rows[nn][7].ToString());
                                }
                            }
                            if (ussparp.Count > 0)
                            {
                                string[] paraname = ussparp .ToArray(typeof(string)) as string[];
                                string[] ussindex = indexp.ToArray( typeof(string)) as string[];
                                // Results are matched to rowindexp by position. A result
                                // containing "F" leaves that row's read flag at "1", so the read
                                // is tried again at a later check. Otherwise the flag is cleared
                                // and the value stored.
                                string[] ussvalue = device[mm].USSpro.ReadParameters(paraname, ussindex);
                                for (int i = 0; i < ussvalue.Length; i++)
                                {
                                    if (!ussvalue[i].ToString().Contains("F") )
                                    {
                                        UpdateLifeDays(SQLname, SQLParameters, "读取", rowindexp[i].ToString(), "0");
                                        UpdateLifeDays(SQLname, SQLParameters, "参数值", rowindexp[i].ToString(), ussvalue[i].ToString());
                                    }
                                }
                            }
                            if (putparnamep.Count > 0)
                            {
                                for (int ii = 0; ii < putparnamep.Count; ii++)
                                {
                                    // A result of "1" clears the write flag; anything else is
                                    // logged and the flag stays set, so the write is tried again
                                    // at a later check.
                                    string putresult = device[mm].USSpro.WriteParameters(putparnamep[ii].ToString(), putparindexp[ii].ToString(), putparvaluep[ii].ToString());
                                    if (putresult == "1")
                                    {
                                        UpdateLifeDays(SQLname, SQLParameters, "写入 ", putrowindexp[ii].ToString(), "0");
                                    }
                                    else
                                    {
                                        WriteLog(LogPath, "写出参数失败，参数信息:" + putresult + "--" + putparnamep[ii].ToString() + "--" + putparindexp[ii].ToString() + "--" + putparvaluep[ii].ToString());
                                    }
                                }
                            }
                        }
                        recodtimeP++;
                        ArrayList UpdataNow = new ArrayList();
                        DataToProtocolStruct RealRecodtoprotocol = new DataToProtocolStruct();
                        try
                        {
                            UpdataNow.Add(device[mm].DeviceName);
                            UpdataNow.Add(device[mm].InverterName);
                            string DateTimeStr;
                            DateTimeStr = DateTime.Now.ToLocalTime().ToString("yyyy_MM_dd");
                            // Substring(0, 7) of yyyy_MM_dd keeps yyyy_MM, so each month gets its
                            // own realtime table name.
                            string DateTimeMonth = DateTimeStr.Substring(0, 7);
                            UpdataNow.Add(DateTimeStr.Replace("_", "/"));
                            UpdataNow.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                            string[] realtimedata = device[mm].USSpro.RealTimeData();//table one
                            // Realtime row: 4 header fields and then 19 values, so realtimedata value k
                            // sits at row index k+4. realtimedata[19..23] are used separately below.
                            for (int i = 0; i < 19; i++)
                            {
                                UpdataNow.Add(realtimedata[i].ToString());
                            }
                            // UpdataNow[7] is realtimedata[3]. When it is "0", the fault text, the
                            // monitors and the FaultRecord trigger are all skipped for this visit.
                            if(UpdataNow[7].ToString() != "0")
                            {
                                ArrayList FaultData=new ArrayList();
                                // FaultData is the same list as UpdataNow, so rewriting
                                // FaultData[5] also changes the realtime row stored below.
                                FaultData = UpdataNow;
                                if (UpdataNow[5].ToString() != "0")
                                {
                                    FaultData[5] = "";
                                    // currentfault holds codes at 0–7 and the matching values at
                                    // 8–15; the first code "0" ends the list. Example: code 7801
                                    // with value 10 gives "7801-1010/10/A".
                                    string[] currentfault = device[mm].USSpro.FaultCurrent();//1Table two
                                    for (int i = 0; i < 8; i++)
                                    {
                                        if (currentfault[i] == "0")
                                        {
                                            break;
                                        }
                                        string binary = Convert.ToString(int.Parse(currentfault[i + 8]), 2);
                                        string decimalValue = currentfault[i + 8];
                                        string hexadecimalValue = Convert.ToString(int.Parse(currentfault[i + 8]), 16).ToUpper();

                                        // 将二进制、十进制和十六进制数据添加到列表中
                                        string formattedData = $"{currentfault[i]}-{binary}/{decimalValue}/{hexadecimalValue}";
                                        FaultData[5] += formattedData + ":";
                                    }
                                    // This removes the trailing ":". If the first code is already
                                    // "0", the string stays empty.
                                    FaultData[5] = FaultData[5].ToString().TrimEnd(':');
                                }
                                r2monitor[mm].r2Data.r2status = UpdataNow[4].ToString();
                                r2monitor[mm].r2Data.DataToSQL = FaultData;
                                r2monitor[mm].r2Data.VectorType = device[mm].InverterType;
                                // MyValue is set last, so MyClass's change logic runs after r2Data
                                // has been filled in.
                                r2monitor[mm].MyValue = UpdataNow[4].ToString();

                                // The monitor gets the whole device array, so when it fires,
                                // FaultRecord covers every device of this thread, not only device
                                // mm.
                                faultsqlmonitor[mm].r2Data = device;
                                faultsqlmonitor[mm].r2Data[mm].DeviceName= device[mm].DeviceName;
                                faultsqlmonitor[mm].r2Data[mm].InverterName = device[mm].InverterName;
                                // Fires when the field turns "0" from anything else, including the
                                // first value after start, since myValue begins null. A formatted
                                // fault text or an empty string followed by "0" triggers
                                // FaultRecord.
                                faultsqlmonitor[mm].MyValue = UpdataNow[5].ToString();
                            }

                            // realtimedata[19] and [20] are the divisors of the two ratios; a zero
                            // divisor leaves that ratio at 0.
                            string r207 = realtimedata[19];
                            string p305 = realtimedata[20];
                            float r207Ratio = 0;
                            float p305Ratio = 0;
                            // Field 12 is scaled before the ratios, so both ratios use the scaled
                            // value. 50 with P500[1] = 80 gives 40.00, and r207 = 20 then gives a
                            // ratio of 2.00.
                            if(P500Type[mm][0].ToString()== "2")
                            {
                                UpdataNow[12] = (Convert.ToSingle(UpdataNow[12]) *Convert.ToSingle(P500Type[mm][1])/100).ToString( "0.00");
                            }
                            if (Convert.ToSingle(r207) != 0)
                            {
                                r207Ratio = Convert.ToSingle(UpdataNow[12]) / Convert.ToSingle(r207);
                            }
                            if (Convert.ToSingle(p305) != 0)
                            {
                                p305Ratio = Convert.ToSingle(UpdataNow[12]) / Convert.ToSingle(p305);
                            }
                            // Appended after the 19 values: the ratios at 23 and 24, and
                            // realtimedata[21..23] at 25–27.
                            UpdataNow.Add(r207Ratio.ToString("0.00"));
                            UpdataNow.Add(p305Ratio.ToString("0.00"));
                            UpdataNow.Add(realtimedata[21]);
                            UpdataNow.Add(realtimedata[22]);
                            UpdataNow.Add(realtimedata[23]);
                            // Remaining scaling: fields 10, 11, 19 and 20 use P500[1]; fields 9,
                            // 13 and 14 use P500[2]. Field 12 is not scaled again.
                            if (P500Type[mm][0].ToString() == "2")
                            {
                                UpdataNow[9] = (Convert.ToSingle(UpdataNow[9]) * Convert.ToSingle(P500Type[mm][2]) / 100).ToString("0.00");
                                UpdataNow[10] = (Convert.ToSingle(UpdataNow[10]) * Convert.ToSingle(P500Type[mm][1]) / 100).ToString("0.00");
                                UpdataNow[11] = (Convert.ToSingle(UpdataNow[11]) * Convert.ToSingle(P500Type[mm][1]) / 100).ToString("0.00");
                                UpdataNow[13] = (Convert.ToSingle(UpdataNow[13]) * Convert.ToSingle(P500Type[mm][2]) / 100).ToString("0.00");
                                UpdataNow[14] = (Convert.ToSingle(UpdataNow[14]) * Convert.ToSingle(P500Type[mm][2]) / 100).ToString("0.00");
                                UpdataNow[19] = (Convert.ToSingle(UpdataNow[19]) * Convert.ToSingle(P500Type[mm][1]) / 100).ToString("0.00");
                                UpdataNow[20] = (Convert.ToSingle(UpdataNow[20]) * Convert.ToSingle(P500Type[mm][1]) / 100).ToString("0.00");

                                RealRecodtoprotocol.DatatoMySQL = UpdataNow;
                            }
                            else
                            {
                                RealRecodtoprotocol.DatatoMySQL = UpdataNow;
                            }
                            RealRecodtoprotocol.SQLname = SQLname;
                            RealRecodtoprotocol.SQLTableName = SQLRealDataSheetName + DateTimeMonth;
                            RealRecodtoprotocol.Update = false;
                            RealRecodtoprotocol.DeviceName = UpdataNow[0].ToString();
                            RealRecodtoprotocol.InverterName = UpdataNow[1].ToString();
                            DataToProtocols(RealRecodtoprotocol);
                            // UpdataNow is handed to DataToProtocols and then cleared; a fresh
                            // list is made on each device visit.
                            UpdataNow.Clear();
                        }
                        catch (Exception ex)
                        {
                            // This catch covers one device's realtime step, so the loop goes on
                            // with the next device.
                            WriteLog(LogPath, "读写实时数据错误" + ex);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Holds a string and raises OnMyValueChanged with r2Data when the value changes to "0"
        /// from anything other than "0". The event fires inside the setter, before the new value is
        /// stored.
        /// </summary>
        public class DataToSQLMonitor
        {
            //定义一个委托名称
            public delegate void MyValueChanged(USSClientStruct[] ussClients);
            public USSClientStruct[] r2Data;
            //定义一个事件

            public event MyValueChanged OnMyValueChanged;
            private string myValue = null;
            public string MyValue
            {
                get { return myValue; }
                set
                {
                    //触发事件的条件

                    if (value != myValue && myValue != "0" && value == "0")//值变为0且原值不为0时触发事件
                    {
                        WhenMyValueChange(r2Data);
                        
                    }
                    myValue = value;
                }
            }
            private void WhenMyValueChange(USSClientStruct[] ussClients)
            {
                // Runs the handlers synchronously on the thread that set MyValue.
                OnMyValueChanged(ussClients);
            }
        }
    }
}
