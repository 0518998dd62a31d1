/*
 * Routes each reading record from the inverter readers into the MySQL database and on to a server,
 * by HTTP form post or through the MQTT module. DataToProtocols turns a DataToProtocolStruct into
 * a DataToProtocol and hands it to DataRecive.GetBack. GetBack writes the record to the database
 * and, if no send is running, starts a background send that picks the protocol from the protocol
 * settings table and then waits the configured interval. WriteToPost filters the values against
 * the protocol variable table and sends JSON built by RealDataPost through Post. Failed posts go
 * into the shared offlinedata queue, which a separate background drain reposts once Post has
 * marked the server online.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MQTTnet;
using static InverterEdgeV32netcore.EventPublish;

namespace InverterEdgeV32netcore
{

    /// <summary>
    /// Static hub that holds the shared send state and the post helpers; the nested types carry
    /// messages into it.
    /// </summary>
    class EventPublish

    {

        /// <summary>
        /// Message passed through the pipeline. Data goes to MySQL and Datatopost holds the same
        /// values as strings for the HTTP body. URL is filled in from the protocol settings before
        /// posting, and UpData selects an update instead of an insert.
        /// </summary>
        public class DataToProtocol//向寸板接口发送的格式 
        {
            public string SQLname;
            public string SQLTabelname;
            public ArrayList Data;
            public bool UpData;
            public string DeviceName;
            public string InverterName;
            public string URL;
            public string[] Datatopost;
            public string MQTTtopic;
        }


        /// <summary>
        /// Relay that forwards each non-null message to the handlers attached to publishevent; null
        /// messages are dropped.
        /// </summary>
        public class DataToExchange //向EventPublish发送数据，以判别出实时数据等
        {
            public delegate void DataToPublish(DataToProtocol value);

            public event DataToPublish publishevent;

            public void OnMsgComming(DataToProtocol msg)
            {
                if (msg != null)
                {
                    publishevent(msg);
                }
            }
        }

        public class DataRecive//接受EventPublish数据，并发送到数据库和接口
        {
            /// <summary>
            /// Entry point for every record. The database write happens here before any flag is
            /// checked, so every record is stored even while a send is in progress.
            /// </summary>
            public static void GetBack(DataToProtocol msg)
            {
                WriteToMySQL(msg);
                // Readers call this from their own threads, so the flags are tested and set under
                // one lock: at most one send and one drain run at a time.
                lock (offlinedata.SyncRoot)
                {
                    if (!MQTTstart)
                    {
                        // MethodAsync sets MQTTstart before its first await, so the flag is
                        // already true when it returns inside the lock. Messages arriving while it
                        // stays true are written to the database but not sent.
                        MethodAsync(msg);//开启写入线程
                        // MethodOffline likewise sets OfflineExist before returning, so the check
                        // below does not start a second drain in the same call.
                        if (!OfflineExist)
                            MethodOffline(msg);
                    }
                    // The offline queue is also drained after a post has marked the server online and
                    // no drain is running; OfflineExist stops a second drain from starting.
                    if (!OfflineExist && offlinedata.Count != 0 && Online)
                    {
          
                        MySQL.WriteLogMySQL(MySQL.Logpath, "进入离线线程");
                        MethodOffline(msg);

                    
                    }
                }
            }


            /// <summary>
            /// Fire-and-forget sender. MQTTstart stays true from here until both the send and the
            /// configured wait after it finish, so sends are spaced by at least that interval;
            /// errors are logged and the flag is cleared on every path.
            /// </summary>
            static async void MethodAsync(DataToProtocol msg)
            {
                MQTTstart = true;

                try
                {
                    await GetBackFromProtocolAsync(msg);
                    MQTTstart = false;
                }
                catch (Exception e)
                {
                    MySQL.WriteLogMySQL(MySQL.Logpath, "发送云数据有误" + e);
                    MQTTstart = false;
                }
                finally
                {
                    MQTTstart = false;
                }
            }

            /// <summary>
            /// Runs the send on the thread pool so GetBack returns without waiting; the returned
            /// string is not used.
            /// </summary>
            static Task<string> GetBackFromProtocolAsync(DataToProtocol msg)
            {
                return Task.Run(() =>
                {
                    GetBackFromProtocol(msg);
                    return "返回值";
                });
            }

            /// <summary>
            /// Runs on a thread-pool thread. It reads the protocol settings table, finds the first
            /// row whose third column is "1" and uses that row's position to choose the protocol:
            /// row 0 means HTTP post, row 1 means MQTT. With no enabled row, or a later one,
            /// nothing is sent, but the wait still applies.
            /// </summary>
            static void GetBackFromProtocol(DataToProtocol msg)
            {

                try
                {
                    DataTable protocolOptions = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolSet);
                    // 10 marks that no enabled row was found; it matches neither branch below.
                    int index = 10;

                    DataInterface.DataTomodule dataToModule = new DataInterface.DataTomodule();
                    if (protocolOptions.Rows.Count > 0)
                    {
                        for (int i = 0; i < protocolOptions.Rows.Count; i++)
                        {
                            if (protocolOptions.Rows[i][2].ToString() == "1")
                            {
                                index = i;
                                break;
                            }
                        }
                        if (index == 0)
                        {
                            // The server URL comes from the fifth column of row 0 and replaces any
                            // URL already on the message.
                            if (protocolOptions.Rows[0][4] != null)
                            {
                                msg.URL = protocolOptions.Rows[0][4].ToString();
                            }
                            else
                            {
                                MySQL.WriteLogMySQL(MySQL.Logpath, "没设置服务器地址");
                            }

                            WriteToPost(msg);
                        }
                        if (index == 1)
                        {
                            DataInterface.DataToMQTT mqtt = new DataInterface.DataToMQTT();
                            dataToModule.WriteToInterface(mqtt, msg);
                        }
                        // The interval is read from row 0 whichever protocol row is enabled, as a
                        // number followed by a unit letter.
                        string sendinterval = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolSet).Rows[0][3].ToString();
                        string timeinterval = "";
                        // Example: "5m" gives 5 * 60 = 300 seconds, "2h" gives 7200 and "30s"
                        // gives 30. Any other suffix leaves the string empty, which means no wait.
                        // An empty or non-numeric setting throws and is logged by the catch below.
                        switch (sendinterval.Substring(sendinterval.Length - 1, 1))
                        {
                            case "h":
                                timeinterval = (Convert.ToInt32(sendinterval.Substring(0, sendinterval.Length - 1)) * 3600).ToString();
                                break;
                            case "m":
                                timeinterval = (Convert.ToInt32(sendinterval.Substring(0, sendinterval.Length - 1)) * 60).ToString();
                                break;
                            case "s":
                                timeinterval = (sendinterval.Substring(0, sendinterval.Length - 1));
                                break;

                        }
                        if (timeinterval == "")
                            timeinterval = "0";
                        // Blocking here keeps MQTTstart true, and that is what throttles the next
                        // send.
                        MethodLibrary.Delayms(Convert.ToInt32(timeinterval) * 1000);
                    }
                }
                catch (Exception ex)
                {
                 
                        MySQL.WriteLogMySQL(MySQL.Logpath, "异步写入服务器有误，" + ex.ToString());
                
                }
            }








            /// <summary>
            /// OfflineExist is set before the await so GetBack sees it at once, and it is cleared
            /// only after the whole queue pass ends.
            /// </summary>
            static async void MethodOffline(DataToProtocol msg)//离线排队状态
            {
                OfflineExist = true;

                await GetBackFromProtocolOfflineAsync(msg);

                OfflineExist = false;
            }

            /// <summary>
            /// Runs the drain on the thread pool; the returned string is not used.
            /// </summary>
            static Task<string> GetBackFromProtocolOfflineAsync(DataToProtocol msg)
            {
                return Task.Run(() =>
                {
                    GetBackFromProtocolOffline(msg);
                    return "返回值";
                });
            }

            /// <summary>
            /// Reposts the queued form dictionaries to the server in arrival order.
            /// </summary>
            static void GetBackFromProtocolOffline(DataToProtocol msg)
            {
             

                if (offlinedata.Count != 0)//检测离线数据排队
                {
                    // Only the items present now are processed. Anything added during the pass,
                    // including items that fail again, waits for a later drain.
                    int queuedCount = offlinedata.Count;
                    MySQL.WriteLogMySQL(MySQL.Logpath, queuedCount.ToString());
                    string response = "";
                    try
                    {
                        // Everything from this log line on is inside the try, so a failure here or
                        // in any repost ends the pass and leaves the remaining items queued.
                        MySQL.WriteLogMySQL(MySQL.Logpath, "写入offline," + msg.SQLTabelname + "," + string.Join(",", (string[])msg.Data.ToArray(typeof(string))) + queuedCount);
                        // A message that never took the post branch has no URL, so it falls back
                        // to the fifth column of the first settings row.
                        msg.URL = msg.URL ?? MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolSet).Rows[0][4].ToString();
                        for (int i = 0; i < queuedCount; i++)
                        {
                            response = Post(msg.URL, (Dictionary<string, string>)offlinedata[0]);
                            MySQL.WriteLogMySQL(MySQL.Logpath, response);
                           
                                // When the repost fails, Post has already appended the same
                                // dictionary to the tail, so removing the head moves the item to
                                // the back instead of losing it.
                                offlinedata.RemoveAt(0);
                        }
                        MySQL.WriteLogMySQL(MySQL.Logpath, "写入离线数据成功," + msg.SQLTabelname + "," + string.Join(",", (string[])msg.Data.ToArray(typeof(string))));
                    }
                    catch (Exception ex)
                    {
                        MySQL.WriteLogMySQL(MySQL.Logpath, "写入离线数据有误" + ex);
                    }
                }
            }
        }



        /// <summary>
        /// Input record from the readers; DataToProtocols copies it field by field into a
        /// DataToProtocol.
        /// </summary>
        public class DataToProtocolStruct
        {
            public string SQLname;
            public string SQLTableName;
            public ArrayList DatatoMySQL;
            public bool Update;
            public string DeviceName;
            public string InverterName;
            public string MQTTtopic;
        }


        public static event myDelegate myEvent;
        /// <summary>
        /// Raises the static myEvent for non-null messages; the Task each handler returns is not
        /// awaited.
        /// </summary>
        public static void OnMsgComming(DataToProtocol msg)
        {
            if (msg != null)
            {
                myEvent(msg);

            }
        }



        public delegate Task myDelegate(DataToProtocol msg);


        /// <summary>
        /// True while a send task, including its interval wait, is running. GetBack tests and sets
        /// it, and MethodAsync clears it.
        /// </summary>
        public static bool MQTTstart = false;
        /// <summary>
        /// True while an offline drain is running.
        /// </summary>
        public static bool OfflineExist = false;

        // Posts add to the queue from the send tasks while a drain removes from it.
        public static ArrayList offlinedata = ArrayList.Synchronized(new ArrayList());
        /// <summary>
        /// Set by Post after each attempt: true after a readable answer, false after a WebException
        /// on the response.
        /// </summary>
        public static bool Online = false;
        public static bool test = false;


        public class PostToOffline
        {
            


        }



        /// <summary>
        /// Copies the struct into a message and passes it on only when it has at least one value,
        /// so an empty record is neither stored nor sent. ToArray(typeof(string)) requires every
        /// value to be a string and throws InvalidCastException otherwise.
        /// </summary>
        public static void DataToProtocols(DataToProtocolStruct Data)
        {
            DataToProtocol msg = new DataToProtocol();
            msg.Data = new ArrayList();
            msg.SQLname = Data.SQLname;
            msg.SQLTabelname = Data.SQLTableName;
            msg.Data = Data.DatatoMySQL;
            msg.UpData = Data.Update;
            msg.DeviceName = Data.DeviceName;
            msg.InverterName = Data.InverterName;
            msg.MQTTtopic = Data.MQTTtopic;
            if (Data.DatatoMySQL.Count > 0)
            {
                msg.Datatopost = (string[])Data.DatatoMySQL.ToArray(typeof(string));
                DataRecive.GetBack(msg);
            }
        }
        /// <summary>
        /// 数据库
        /// </summary>
        /// <param name="data"></param>


        public static void WriteToMySQL(DataToProtocol data)
        {
            try
            {
                // Tables named exactly "datarecord" are skipped here. Any other table gets an
                // insert, or an update keyed by device and inverter name when UpData is set;
                // failures are logged with the row values and not rethrown.
                if (data.SQLTabelname != "datarecord")//定时写入数据库，单次触发不录
                {
                    if (!data.UpData)
                    {
                        MySQL.WriteInverterDataToMysql(data.SQLname, data.SQLTabelname, data.Data);
                    }
                    else
                    {
                        MySQL.UpdateInverterDataToMysql(data.SQLname, data.SQLTabelname, data.Data, data.DeviceName, data.InverterName);
                    }
                }
            }
            catch (Exception ex)
            {
                string msgstr = string.Join(",", data.Data.ToArray()) + data.SQLTabelname;
                MySQL.WriteLogMySQL(MySQL.Logpath, "写入数据库失败。" + ex.ToString() + msgstr);

            }
        }
        /// <summary>
        /// http post数据
        /// </summary>
        /// <param name="data"></param>
        public static void WriteToPost(DataToProtocol data)
        {

            // parameter starts as a copy of the values, then loses its leading key columns and the
            // values of variables not flagged for sending. nesservice collects the names of the
            // flagged ones, and the two lists must end up aligned by position for RealDataPost.
            ArrayList parameter = new ArrayList();
            ArrayList nesservice = new ArrayList();
            ArrayList deletepost = new ArrayList();
            // Counts the variable rows in each category (fifth column); these counts turn a
            // variable row index into a position inside one category's values. BLM rows are not
            // counted.
            int mulu1 = 0; int mulu2 = 0; int mulu3 = 0; int mulu4 = 0;
            int variableCount = 0;

            Dictionary<string, string> dic = new Dictionary<string, string>();
            try
            {
                string deviceid;
                DataTable protocolOptions = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolSet);
                DataTable protocolVariables = MySQL.ReadDataFromSQL(InverterEdgeV32.Program.SQLname, DataInterface.SQLprotocolVariable);
                variableCount = protocolVariables.Rows.Count;

                for (int c = 0; c < variableCount; c++)
                {
                    if (protocolVariables.Rows[c][4].ToString() != null)
                    {
                        if (protocolVariables.Rows[c][4].ToString() == "KPI")
                        {
                            mulu1++;
                        }
                        if (protocolVariables.Rows[c][4].ToString() == "MOMO")
                        {
                            mulu2++;
                        }
                        if (protocolVariables.Rows[c][4].ToString() == "ALM")
                        {
                            mulu3++;
                        }
                        if (protocolVariables.Rows[c][4].ToString() == "SLM")
                        {
                            mulu4++;

                        }
                    }

                }

                // The equipment id sent as eqpId is the sixth column of the first settings row.
                deviceid = protocolOptions.Rows[0][5].ToString();
                for (int i = 0; i < data.Datatopost.Count<string>(); i++)
                {
                    parameter.Add(data.Datatopost[i]);
                }

                string rawsqltable = data.SQLTabelname;


                // Plain realdata tables carry MOMO variables; the alm, blm, slm and cu variants
                // are handled below.
                if (rawsqltable.Contains("realdata") && !rawsqltable.Contains("blm") && !rawsqltable.Contains("alm") && !rawsqltable.Contains("slm") && !rawsqltable.Contains("cu"))
                {
                    // The first four values are not variables, so they are dropped before matching
                    // against the variable table.
                    for (int column = 0; column < 4; column++)
                    {
                        parameter.RemoveAt(0);
                    }


                    for (int row = 0; row < protocolVariables.Rows.Count; row++)
                    {
                        if (protocolVariables.Rows[row][4].ToString() == "MOMO")
                        {
                            // A sixth column of "1" marks a variable to send; otherwise the row
                            // index is kept so its value can be removed.
                            if (protocolVariables.Rows[row][5].ToString() == "1")
                            {
                                nesservice.Add(data.DeviceName + "_" + data.InverterName + protocolVariables.Rows[row][3].ToString());
                            }
                            else
                            {
                                deletepost.Add(row);
                            }
                        }
                    }
                    int i = 0;
                    // The offset assumes KPI rows come first in the table, followed by MOMO rows
                    // in value order. Example: with 3 KPI rows and disabled MOMO rows 4 and 6, the
                    // loop removes position 4-3-0=1, then 6-3-1=2, because the first removal
                    // shifted later values down by one.
                    for (int k = 0; k < deletepost.Count; k++)
                    {
                        parameter.RemoveAt(Convert.ToInt16(deletepost[k]) - mulu1 - i);
                        i++;
                    }
                }
                else
                {


                    if (rawsqltable.Contains("realdata_alm"))
                    {
                        for (int column = 0; column < 4; column++)
                        {
                            parameter.RemoveAt(0);
                        }


                        for (int row = 0; row < protocolVariables.Rows.Count; row++)
                        {
                            if (protocolVariables.Rows[row][4].ToString() == "ALM")
                            {
                                if (protocolVariables.Rows[row][5].ToString() == "1")
                                {
                                    nesservice.Add(data.DeviceName + "_" + data.InverterName + protocolVariables.Rows[row][3].ToString());
                                }
                                else
                                {
                                    deletepost.Add(row);
                                }
                            }
                        }
                        int i = 0;
                        for (int k = 0; k < deletepost.Count; k++)
                        {
                            // ALM rows are expected after all KPI and MOMO rows, so both counts
                            // are subtracted.
                            parameter.RemoveAt(Convert.ToInt16(deletepost[k]) - mulu1 - mulu2 - i);
                            i++;
                        }
                    }


                    else if (rawsqltable.Contains("realdata_blm"))
                    {
                        for (int column = 0; column < 4; column++)
                        {
                            parameter.RemoveAt(0);
                        }


                        for (int row = 0; row < protocolVariables.Rows.Count; row++)
                        {
                            if (protocolVariables.Rows[row][4].ToString() == "BLM")
                            {
                                if (protocolVariables.Rows[row][5].ToString() == "1")
                                {
                                    nesservice.Add(data.DeviceName + "_" + data.InverterName + protocolVariables.Rows[row][3].ToString());
                                }
                                else
                                {
                                    deletepost.Add(row);
                                }
                            }
                        }
                        int i = 0;
                        for (int k = 0; k < deletepost.Count; k++)
                        {
                            // BLM uses the same offset as SLM, so BLM rows are expected after all
                            // KPI, MOMO and ALM rows.
                            parameter.RemoveAt(Convert.ToInt16(deletepost[k]) - mulu1 - mulu2 - mulu3 - i);
                            i++;
                        }
                    }

                    else if (rawsqltable.Contains("realdata_slm"))
                    {
                        for (int column = 0; column < 4; column++)
                        {
                            parameter.RemoveAt(0);
                        }


                        for (int row = 0; row < protocolVariables.Rows.Count; row++)
                        {
                            if (protocolVariables.Rows[row][4].ToString() == "SLM")
                            {
                                if (protocolVariables.Rows[row][5].ToString() == "1")
                                {
                                    nesservice.Add(data.DeviceName + "_" + data.InverterName + protocolVariables.Rows[row][3].ToString());
                                }
                                else
                                {
                                    deletepost.Add(row);
                                }
                            }
                        }
                        int i = 0;
                        for (int k = 0; k < deletepost.Count; k++)
                        {
                            // Same offset rule: SLM rows are expected after all KPI, MOMO and ALM
                            // rows, so those three counts turn the row index into a position in
                            // parameter.
                            parameter.RemoveAt(Convert.ToInt16(deletepost[k]) - mulu1 - mulu2 - mulu3 - i);
                            i++;
                        }
                    }

                    else if (rawsqltable.Contains("datarecord"))
                    {
                        // datarecord values drop only two leading columns. KPI rows start the
                        // table, so the row index minus the earlier removals is the position.
                        for (int column = 0; column < 2; column++)
                        {
                            parameter.RemoveAt(0);
                        }


                        for (int row = 0; row < protocolVariables.Rows.Count; row++)
                        {
                            if (protocolVariables.Rows[row][4].ToString() == "KPI")
                            {
                                if (protocolVariables.Rows[row][5].ToString() == "1")
                                {
                                    nesservice.Add(data.DeviceName + "_" + data.InverterName + protocolVariables.Rows[row][3].ToString());
                                }
                                else
                                {
                                    deletepost.Add(row);
                                }
                            }
                        }
                        int i = 0;
                        for (int k = 0; k < deletepost.Count; k++)
                        {
                            parameter.RemoveAt(Convert.ToInt16(deletepost[k]) - i);
                            i++;
                        }
                    }
                }





                string jsonSnd;
                // Only plain realdata tables and the alm, slm and blm tables are posted;
                // datarecord and cu tables are filtered, but nothing is sent.
                if (data.SQLTabelname.Contains("realdata") && !rawsqltable.Contains("blm") && !rawsqltable.Contains("alm") && !rawsqltable.Contains("slm") && !rawsqltable.Contains("cu"))
                {
                    if (parameter != null)
                    {
                        jsonSnd = RealDataPost(deviceid, nesservice, parameter, data.DeviceName, data.InverterName);
                        // The body is two form fields: the local time and the JSON from
                        // RealDataPost. A failed response is queued by Post itself.
                        dic = new Dictionary<string, string>()
                            {
                                {"timestamp",DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")},
                                {"plc",jsonSnd }
                            };
                        Post(data.URL, dic);
                    }
                }
                if (data.SQLTabelname.Contains("realdata_alm") || data.SQLTabelname.Contains("realdata_slm") || data.SQLTabelname.Contains("realdata_blm"))
                {
                    // The alm, slm and blm tables are sent only when the first remaining value is
                    // "0".
                    if (parameter != null && parameter[0].ToString() == "0")
                    {
                        jsonSnd = RealDataPost(deviceid, nesservice, parameter, data.DeviceName, data.InverterName);
                        dic = new Dictionary<string, string>()
                            {
                                {"timestamp",DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss")},
                                {"plc",jsonSnd }
                            };
                        Post(data.URL, dic);
                    }
                }

            }
            catch (Exception ex)
            {
                MySQL.WriteLogMySQL(MySQL.Logpath, "发送有误," + string.Join(",", deletepost.ToArray()) + ex.ToString() + "," + data.SQLTabelname + "，变量内容，" + string.Join(",", (string[])nesservice.ToArray(typeof(string))) + ex.ToString());
                // An exception while building the body queues dic, as it stood at that point, for
                // the offline drain.
                offlinedata.Add(dic);
                nesservice.Clear(); deletepost.Clear();
            }
            finally
            {
                nesservice.Clear(); deletepost.Clear();
            }
        }
        /// <summary>
        /// Sends a string body as JSON over HTTP/1.0 without keep-alive, with a timeout of
        /// 1,200,000 ms (20 minutes). It returns the response text, or an empty string after
        /// logging any error, and it also sets process-wide ServicePointManager options.
        /// </summary>
        private static string HttpPost(string Url, string postDataStr)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            Console.WriteLine("start");
            try
            {
                System.GC.Collect();
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/json";
                request.ContentLength = Encoding.UTF8.GetByteCount(postDataStr);
                request.Timeout = 1200000;
                ServicePointManager.Expect100Continue = false;
                ServicePointManager.DefaultConnectionLimit = 200;
                request.KeepAlive = false;
                request.ProtocolVersion = HttpVersion.Version10;
                //不使用长连接
                StreamWriter stream = new StreamWriter(request.GetRequestStream(), Encoding.GetEncoding("gb2312"));
                stream.Write(postDataStr);
                stream.Close();
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                sw.Stop();
                Console.WriteLine(sw.ElapsedMilliseconds);
                sw.Reset();
                Stream stream2 = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream2, Encoding.GetEncoding("utf-8"));
                string content = reader.ReadToEnd();
                reader.Close();
                stream2.Close();
                Console.WriteLine(sw.ElapsedMilliseconds.ToString() + "2");
                return content;
            }
            catch (Exception e)
            {
                sw.Stop();
                MethodLibrary.WriteLog(MySQL.Logpath, e.ToString());
                return "";
            }

        }

        /// <summary>
        /// Sends dic as an application/x-www-form-urlencoded body with a 10 second timeout and
        /// returns the response text, or an empty string on failure.
        /// </summary>
        public static string Post(string url, Dictionary<string, string> dic)
        {
            string result = "";

            try
            {
                GC.Collect();

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.Method = "POST";

                req.ContentType = "application/x-www-form-urlencoded";
                req.Timeout = 10000;
                req.KeepAlive = false;
                #region 添加Post 参数
                StringBuilder builder = new StringBuilder();
                int i = 0;
                // Pairs are joined as key=value with & between them; keys and values are appended
                // as given, without URL encoding.
                foreach (var item in dic)
                {
                    if (i > 0)
                        builder.Append("&");
                    builder.AppendFormat("{0}={1}", item.Key, item.Value);
                    i++;
                }
                byte[] data = Encoding.UTF8.GetBytes(builder.ToString());
                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                    stream.Close();
                }
                #endregion

                ServicePointManager.DefaultConnectionLimit = 200;
                // Only failures while getting or reading the response count as offline and get
                // queued. A failure while connecting or writing the request lands in the outer
                // catch, which only logs it.
                try
                {
                    using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    {
                        result = reader.ReadToEnd();
                    }
                    // A success answer marks the server online (an error status throws and counts
                    // as offline below), and this lets GetBack start draining the queue.
                    Online = true;
                }
                catch (WebException E)
                {
                    Online = false;
                    offlinedata.Add(dic);
                    MySQL.WriteLogMySQL(MySQL.Logpath, "getresponse,离线数据数量" + offlinedata.Count.ToString() + "," + E.ToString());
                }

            }
            catch (Exception ex)
            {
                MySQL.WriteLogMySQL(MySQL.Logpath, "写post出错," + dic.ToString() + " 出错原因：" + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Builds {"data":[{"eqpId":"&lt;id&gt;","name":"value",...}]} by pairing the postdata
        /// names with the value entries by position. Example: id D1, names [A_B1, A_B2] and values
        /// [5, 0] give {"data":[{"eqpId":"D1","A_B1":"5","A_B2":"0"}]}; names and values are quoted
        /// as text without escaping.
        /// </summary>
        public static string RealDataPost(string DeviceID, ArrayList postdata, ArrayList value, string devicename, string invertername)
        {
            string postdatas = "";
            try
            {
                string jsondata = "";
                string quote = "\"";
                string deviceID = quote + DeviceID + quote;
                ArrayList quotedNames = new ArrayList();
                // A null device name returns an empty string.
                if (devicename != null)
                {
                    for (int i = 0; i < postdata.Count; i++)
                    {
                        quotedNames.Add(quote + postdata[i].ToString() + quote);
                        // The quotes are written back into the caller's list, so value is changed
                        // in place.
                        value[i] = quote + value[i].ToString() + quote;

                    }
                    for (int i = 0; i < postdata.Count; i++)
                    {
                        jsondata = jsondata + quotedNames[i].ToString() + ":" + value[i]?.ToString() + ",";
                    }

                    // An empty name list makes this Substring throw, and a value list shorter than
                    // the name list throws earlier; either is logged and gives an empty string.
                    postdatas = "{\"data\":[{\"eqpId\":" + deviceID + "," + jsondata.Substring(0, jsondata.Length - 1) + "}]}";
                }
            }
            catch (Exception ex)
            {
                MySQL.WriteLogMySQL(MySQL.Logpath, "整理post格式" + ex.Message);
            }
            return postdatas;
        }




    }



}
