/*
 * Static helpers that read and write drive parameters over S7 through Sharp7, arm a data trace on
 * a drive, check a licence file against values read from the device, and handle daily logs, Excel
 * import, DataTable filtering and a database service restart. Parameter access goes through
 * ReadInverterParameterwithIndexbyS7 and WriteInverterParameterwithIndexbyS7, which map each
 * ParameterStruct to a 4-byte DB item and convert between big-endian bytes and strings. Time sync,
 * the licence check and both trace routines build on those two calls. Failures are mostly caught
 * and passed to WriteLog under MethodLibLogpath. The static loginfo and each S7Struct's S7MultiVar
 * are reused across calls.
 */
using Dec;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Sharp7;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace InverterEdgeV32netcore
{ 
    class MethodLibrary
	{
        /// <summary>
        /// Directory used by every WriteLog call made inside this class. It must be set before any
        /// of these methods log, because WriteLog creates the directory from it and a null path
        /// makes that creation throw.
        /// </summary>
        public static string MethodLibLogpath;
        public static string MethodLibLoginfo;
        /// <summary>
        /// Last text written by WriteLog, shared by every caller, so a message is skipped only when
        /// it equals the one just before it: logging A, A, B, A writes A, B, A.
        /// </summary>
        public static string loginfo = "";
        /// <summary>
        /// Appends one line to a per-day file named Data_yyyyMMdd.txt under path, creating the
        /// directory on first use. The file is opened and closed again on every call, so no handle
        /// is kept between writes.
        /// </summary>
        public static void WriteLog(string path, string info)
        {
            if (loginfo != info)
            {

                string Data_path = path;
                string Data_File = $"Data_{DateTime.Now.ToLocalTime():yyyyMMdd}" + ".txt";


                string Data_file_path = Data_path + "//" + Data_File;


                if (!Directory.Exists(Data_path))
                {
                    Directory.CreateDirectory(Data_path);
                }
                FileStream fs_Data;
                // An existing file is opened for append with FileShare.ReadWrite, so it can still
                // be appended while another handle has it open; a missing file is created fresh.
                if (File.Exists(Data_file_path))
                {
                    fs_Data = new FileStream(Data_file_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                }
                else
                {
                    fs_Data = new FileStream(Data_file_path, FileMode.Create, FileAccess.Write);
                }

                StreamWriter sw_Data = new StreamWriter(fs_Data, Encoding.UTF8);
                // Line layout is the local time as yyyy-MM-dd HH-mm-ss (dashes also in the time
                // part), a space, the millisecond count without zero padding, then "   ---   " and
                // the message; a write at 09:05:03.007 ends in "09-05-03 7   ---   message".
                sw_Data.WriteLine(DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd HH-mm-ss") + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "   ---   " + info);
                sw_Data.Close();
                fs_Data.Close();
                // Recorded only after the write, so an exception while writing leaves the previous
                // message as the comparison value and the same text is tried again next time.
                loginfo = info;
            }

        }
        /// <summary>
        /// Keeps the newest LogValidity daily files in path and deletes the rest. Every file in the
        /// directory is counted, and each name is expected to carry an 8-character date right after
        /// a 5-character prefix, as WriteLog's Data_yyyyMMdd.txt names do.
        /// </summary>
        private static void DelLog(string path, int LogValidity)
        {
            DirectoryInfo dirinfo = new DirectoryInfo(path);
            ArrayList arr_StrList = new ArrayList();

            foreach (FileInfo fileinfo in dirinfo.GetFiles())
            {
                arr_StrList.Add(fileinfo.Name);
            }
            if (arr_StrList.Count > LogValidity)
            {
                string[] arr_DateStr = new string[arr_StrList.Count];
                for (int i = 0; i < arr_StrList.Count; i++)
                {

                    // Characters 5 to 12 of Data_yyyyMMdd.txt are the yyyyMMdd part; a file name
                    // shorter than 13 characters makes Substring throw here.
                    arr_DateStr[i] = arr_StrList[i].ToString().Substring(5, 8);
                }
                // Fixed-width yyyyMMdd strings sort in date order, so descending order puts the
                // newest file first and the ones to delete at the end.
                string[] result = arr_DateStr.OrderByDescending(x => x).ToArray();
                // Number of files past the keep limit; with 10 files and LogValidity 7 this is 3.
                string[] OldFile = new string[result.Count()-LogValidity];
                if (result.Count() >= LogValidity)
                {
                    // The inner loop advances i itself, copying result[7], result[8] and result[9]
                    // in the 10-file example; when it ends i equals the file count, and the outer
                    // increment then ends the loop after that single pass.
                    for (int i = LogValidity; i <= result.Count(); i++)
                    {
                        for (int j = 0; j < OldFile.Count(); j++)
                        {
                            OldFile[j] = result[i];
                            i = i + 1;
                        }
                    }
                }

                for (int i = 0; i < OldFile.Count(); i++)
                {
                    // The path is rebuilt from the date part alone, so only files named Data_ plus
                    // the date plus .txt are removed.
                    File.Delete(path + "//" + "Data_" + OldFile[i] + ".txt");
                }
            }
        }
        public struct UserDefinedStruct
        { 
            public string DeviceName;
            public string VectorName;
            public UserParameters[] UserCU ;
        }
        /// <summary>
        /// Groups a unit's CUName and CUIP text, its vector numbers, the S7Struct used to reach it
        /// and the ParameterStruct array to read through that client.
        /// </summary>
        public struct UserParameters
        {
            public string CUName;
            public string CUIP;
            public List<int> VectorNumbers;
            public S7Struct UserS7Client;
            public ParameterStruct[] parameters;

        }
        /// <summary>
        /// Parallel lists: entry i of each list together describes one parameter, so all six lists
        /// must stay the same length and in the same order.
        /// </summary>
        public struct UserDefindParameters
        {
            public  List<string> parameterNo;
            public  List<int> parameterIndex;
            public  List<int> InverterNO;
            public  List<string> parameterDataType;
            public  List<bool> IsBool;
            public  List<int> BoolBit;

        }
        /// <summary>
        /// Trace settings consumed by Trace1Function and Trace2Function. Both overwrite the signal
        /// arrays, RecordTime, TraceType, BitMask, BitPattern, TriggerInverterNO and
        /// TriggerVariable with fixed values, so only Pretrigger, TriggerThread, MaxTriggerThread
        /// and MinTriggerThread keep what the caller passed.
        /// </summary>
        public struct Trace
        {
            /// <summary>
            /// TraceSignal, TraceSignalInverterNO and TraceSignalIndex are parallel per channel;
            /// each channel becomes one packed u32 word written to parameters 4730 upward.
            /// </summary>
            public string [] TraceSignal;
            public string[] TraceSignalType;
            public int[] TraceSignalIndex;
            public int[] TraceSignalInverterNO;
            public string RecordTime;
            /// <summary>
            /// Selects the trigger setup branch: values 1, 2, 3, 4, 5 and 8 are handled, and any
            /// other value writes no trigger mode at all.
            /// </summary>
            public int TraceType;
            public string TriggerVariable;
            public string Pretrigger;
            /// <summary>
            /// BitMask and BitPattern are written only for TraceType 8, TriggerThread only for 2
            /// and 3, and MaxTriggerThread and MinTriggerThread only for 4 and 5.
            /// </summary>
            public int BitMask;
            public int BitPattern;
            public int TriggerInverterNO;
            public string TriggerThread;
            public string MaxTriggerThread;
            public string MinTriggerThread;
        }
        public struct TraceStruct 
        {
            public string DeviceName;
            public ArrayList VectorName;
            public ArrayList VectorType;
            public ArrayList TraceInverterNo;
            public int TraceByCustomer;
            public S7Struct TraceS7Client;
            public string speed;
        }

        /// <summary>
        /// 读参数数返回结果
        /// </summary>
        public struct ReadWriteResult
        {
            public string log;
            /// <summary>
            /// 0 when the read or write went through, 1 when the S7 call reported an error, and 2
            /// (set by ReadInverterParameterwithIndexbyS7) when at least one value was not decoded.
            /// An exception inside a reader or writer leaves it at 0 with success false.
            /// </summary>
            public int result;
            /// <summary>
            /// Decoded values as strings, one per requested parameter or index in request order; an
            /// entry stays null when its value was not decoded.
            /// </summary>
            public string[] Readresult;
            /// <summary>
            /// False by default, so any path that returns without setting it reports failure.
            /// </summary>
            public bool success;
        }

        public struct SQLData
        {
            public string SQLPath;
            public string SheetName;
            public ArrayList Data;
        }
        public struct DataToEvent
        {
            public ArrayList DataToSQL;
            public string VectorType;
            public string r2status;
        }
        /// <summary>
        /// 参数结构
        /// </summary>
        public struct ParameterStruct
        {
            /// <summary>
            /// Together with ParameterIndex it forms the DB start address InverterNo * 1024 +
            /// ParameterIndex used in the per-item read and write; InverterNo 2 with index 3 gives
            /// 2051.
            /// </summary>
            public int InverterNo;
            /// <summary>
            /// Parameter number as text; it is converted with Convert.ToInt32 and used as the DB
            /// number, so non-numeric text throws inside the callers.
            /// </summary>
            public string ParameterNo;
            /// <summary>
            /// One of "i16", "u16", "i32", "u32" or "float", matched case-sensitively; any other
            /// text leaves the value undecoded on read and sends four zero bytes on write.
            /// </summary>
            public string ParameterDataType;
            public int ParameterIndex;
            /// <summary>
            /// Text value to write, parsed with Convert for the data type; a null string converts
            /// to 0.
            /// </summary>
            public string ParameterValue;
            public bool IsBool;
            public int BitBool;

        }

        /// <summary>
        /// Pairs an S7Client with an S7MultiVar built on that client. The multivar keeps its item
        /// list between calls, so each read or write clears it before adding new items.
        /// </summary>
        public struct S7Struct
        {
            public S7Client client;
            public S7MultiVar s7multivar;
        }
        public struct ThreadParameterStruct
        {
            public S7Struct Client;
            public ParameterStruct[] lowparameters;
            public ParameterStruct[] higparameters;
            public SQLData insertdata;
            public string DeviceName;
            public string VectorName;
            public string VectorType;
            public int vectornumber;

            public string HostIP;

        }
        /// <summary>
        /// Shared instance whose DesDecrypt is applied to the key file strings in CheckLicence.
        /// </summary>
        private static Dec.Enc enc = new Dec.Enc();
        /// <summary>
        ///用于读取EXCEL表格
        /// </summary>
        /// <param name="filePath">要读取的EXCEL文件路径</param>
        /// <param name="sheetIndex">要读取的页面号，从0开始</param>
        /// <returns>读取的EXCEL页面</returns>
        public static DataTable ReadAnySheetofExcelFile(string filePath, int sheetIndex)
        {
            // Returns the sheet at sheetIndex as a DataTable whose column names come from the
            // sheet's first row and whose cells are all strings. A missing file, or an extension
            // other than exactly .xls or .xlsx, leaves wk null and returns null.
            IWorkbook wk = null;
            ISheet sheet;
            DataTable dt = null;
            try
            {
                FileInfo file = new FileInfo(filePath);
                if (file.Exists)
                {
                    using FileStream stream = file.OpenRead(); //读取文件
                    // The match is case-sensitive, so a file ending in .XLSX falls through and the
                    // method returns null.
                    switch (file.Extension)
                    {
                        case ".xls":
                            wk = new HSSFWorkbook(stream);//Excel 2003
                            break;
                        case ".xlsx":
                            wk = new XSSFWorkbook(stream);//Excel 2007
                            break;
                    }
                    // Each workbook takes its content from the stream in its constructor, so the
                    // stream can be closed before the sheet is used.
                    stream.Close();
                }

                if (wk != null)
                {
                    sheet = wk.GetSheetAt(sheetIndex);//取第几个sheet表格
                    dt = new DataTable();
                    // The first physical row is the header. A missing header cell or a numeric one
                    // throws on StringCellValue, and two equal header texts make Columns.Add
                    // throw; either error is caught below and the table built so far is returned.
                    IRow headerrow = sheet.GetRow(0);
                    int cellCount = headerrow.LastCellNum;
                    for (int j = headerrow.FirstCellNum; j < cellCount; j++)
                    {
                        DataColumn dataColumn = new DataColumn(headerrow.GetCell(j).StringCellValue); //读取第一行信息作为dt列名
                        dt.Columns.Add(dataColumn);
                    }
                    // Data starts on the row after FirstRowNum; a fully empty row in between makes
                    // GetRow return null, and the resulting exception ends the import through the
                    // catch with the rows read so far.
                    for (int i = sheet.FirstRowNum + 1; i <= sheet.LastRowNum; i++)
                    {
                        IRow irow = sheet.GetRow(i);
                        DataRow dataRow = dt.NewRow();
                        for (int j = irow.FirstCellNum; j < cellCount; j++)
                        {//获得每一个数据，每一行数据
                            // Missing cells become empty strings rather than DBNull, which matters
                            // to FilterAndSortDataTable's non-null test; present cells arrive as
                            // the text ICell.ToString gives.
                            if (irow.GetCell(j) == null)
                            {
                                dataRow[j] = "";
                            }
                            else
                            {
                                dataRow[j] = irow.GetCell(j).ToString();
                            }
                        }
                        dt.Rows.Add(dataRow);
                    }
                }
                return dt;

            }
            catch (Exception ex)
            {

                // Exceptions are logged with the method name appended, and dt is returned as it
                // stood: null if the workbook never opened, otherwise partly filled.
                WriteLog(MethodLibLogpath, ex.Message + "ReadAnySheetofExcelFile");
                return dt;
            }
            finally
            {
                if (dt != null)
                {
                    dt.Dispose();
                }

                #region 释放资源

                wk = null;
                sheet = null;

                #endregion
            }

        }
        /// <summary>
        /// 读参数函数20220530
        /// </summary>
        /// <param name="client">TCP连接的客户端</param>
        /// <param name="Paramters">参数结构</param>
        /// <returns>参数结构体的返回信息</returns>
        public static ReadWriteResult ReadInverterParameterwithIndexbyS7(S7Struct ClientName, ParameterStruct[] Paramters)
        {
            // Reads all requested parameters in one multi-item S7 request and decodes each 4-byte
            // big-endian reply by ParameterDataType into Readresult[j], in request order. Success
            // needs the first item's result code to be 0 with error text OK.
            ReadWriteResult ReaddataResult = new ReadWriteResult();

            // ClientName.ToString() gives the S7Struct type name; this default log is replaced
            // below on every outcome.
            string log = "读参数" + ClientName.ToString();
            ReaddataResult.log = log;
            int result;
            string[] Readdatas = new string[Paramters.Count()];
            byte[][] DB35201 = new byte[Paramters.Count()][];
            byte[] BitConvert = new byte[4];
            int ParameterNo = 0;
            try
            {
                ClientName.s7multivar.Clear();//同一个S7MultiVar多次读写，先清掉上一批的项
                for (int j = 0; j < Paramters.Count(); j++)
                {
                    DB35201[j] = new byte[4];
                    ParameterNo = Convert.ToInt32(Paramters[j].ParameterNo);
                    // Each item is 4 bytes from area 0x84 (the S7 DB area) with word length 0x02
                    // (bytes), DB number = parameter number and start = InverterNo * 1024 +
                    // ParameterIndex. Parameter "4705" on InverterNo 1, index 0 reads DB 4705,
                    // bytes 1024 to 1027, into DB35201[j] when Read runs.
                    ClientName.s7multivar.Add(0x84, 0x02, ParameterNo, Paramters[j].InverterNo * 1024 + Paramters[j].ParameterIndex, 4, ref DB35201[j]);
                }

                int s7result = ClientName.s7multivar.Read();
                // The outcome of the whole batch is judged from Results[0], the first item's code.
                string status = ClientName.client.ErrorText(ClientName.s7multivar.Results[0]);
                int errorcode = ClientName.s7multivar.Results[0];
                if (status == "OK" && errorcode == 0)
                {
                    result = 0;
                    ReaddataResult.success = true;
                    log = "读取参数成功";
                    ReaddataResult.log = log;
                    for (int j = 0; j < Paramters.Count(); j++)
                    {
                        BitConvert = DB35201[j];
                        // BitConvert is the same array as DB35201[j], so the reversal happens in
                        // place. It turns the big-endian reply into the little-endian order
                        // BitConverter reads on a little-endian host.
                        Array.Reverse(BitConvert);
                        // After the reversal, 16-bit types read the first two bytes, which were
                        // the last two on the wire: reply 00 00 01 2C becomes 2C 01 00 00 and i16
                        // gives 300.
                        if (Paramters[j].ParameterDataType == "i16")
                        {
                            short shortvalue;
                            shortvalue = System.BitConverter.ToInt16(BitConvert, 0);
                            Readdatas[j] = shortvalue.ToString();
                        }
                        if (Paramters[j].ParameterDataType == "u16")
                        {
                            ushort ushortvalue;
                            ushortvalue = System.BitConverter.ToUInt16(BitConvert, 0);
                            Readdatas[j] = ushortvalue.ToString();
                        }
                        if (Paramters[j].ParameterDataType == "i32")
                        {
                            int intvalue;
                            intvalue = System.BitConverter.ToInt32(BitConvert, 0);
                            Readdatas[j] = intvalue.ToString();
                        }
                        if (Paramters[j].ParameterDataType == "u32")
                        {
                            uint uintvalue;
                            uintvalue = System.BitConverter.ToUInt32(BitConvert, 0);
                            Readdatas[j] = uintvalue.ToString();
                        }
                        if (Paramters[j].ParameterDataType == "float")
                        {
                            double floatvalue;
                            floatvalue = System.BitConverter.ToSingle(BitConvert, 0);
                            // Parameters 4720 and 4723 keep the full float text, while every other
                            // float is rounded to two decimals, so 3.14159 becomes 3.14 in the
                            // current culture's format.
                            if (Paramters[j].ParameterNo == "4720" || Paramters[j].ParameterNo == "4723")
                            {
                                Readdatas[j] = floatvalue.ToString();
                            }
                            else
                            {
                                Readdatas[j] = floatvalue.ToString("0.00");
                            }

                        }

                    }
                    // Extra diagnostic: when the first parameter is 4705 and reads as 0, the
                    // connection state and status text are logged.
                    if (Paramters[0].ParameterNo == "4705" && Readdatas[0] == "0")
                    {
                        WriteLog(MethodLibLogpath, "连接状态," + ClientName.client.Connected.ToString() + "，读写状态" + status.ToString());
                    }
                }
                else
                {
                    ReaddataResult.success = false;
                    ArrayList paramlist = new ArrayList();
                    for (int i = 0; i < Paramters.Count(); i++)
                    {
                        paramlist.Add(Paramters[i].ParameterNo);
                    }

                    // The failure log joins every requested parameter number with "---" and names
                    // the InverterNo of the last parameter in the request.
                    log = ClientName.client.Connected.ToString() + "," + status + ",参数号：" + string.Join("---", (string[])paramlist.ToArray(typeof(string))) + ",最后一个参数InverterNO:" + Paramters[Paramters.Count() - 1].InverterNo.ToString();
                    result = 1;
                    ReaddataResult.log = log;
                    WriteLog(MethodLibLogpath, ReaddataResult.log + "S7client连接状态=" + ClientName.client.Connected.ToString() + ",S7result=" + s7result.ToString());
                }
                // Any entry still null sets result 2, success false and a log carrying the last
                // converted parameter number. After a failed read every entry is null, so that
                // path also ends with result 2 and this log.
                for (int j = 0; j < Paramters.Count(); j++)
                {
                    if (Readdatas[j] == null)
                    {
                        result = 2;
                        log = Paramters?.ToString() + ParameterNo.ToString() + "读取数据成功，但没有数值，检查数据类型的设置,S7client连接状态=" + ClientName.client.Connected.ToString() + ",S7result=" + s7result.ToString();
                        ReaddataResult.log = log;
                        ReaddataResult.success = false;
                    }
                }

                ReaddataResult.result = result;
                ReaddataResult.Readresult = Readdatas;

            }

            catch (Exception e)
            {
                // An exception, for example from non-numeric ParameterNo text, returns an all-null
                // Readresult of the requested length with success false and result 0, so callers
                // can index it without a null check.
                WriteLog(MethodLibLogpath, "读参数错误" + e.ToString() + "," + ClientName.client?.ToString());
                ReaddataResult.Readresult = new string[Paramters.Count()];
                return ReaddataResult;
            }

            return ReaddataResult;
        }


        /// <summary>
        /// 批量读参数
        /// </summary>
        /// <param name="client"></param>
        /// <param name="Paramters"></param>
        /// <param name="indexnumber"></param>
        /// <returns></returns>
        public static ReadWriteResult[] ReadInverterParameterMaxbyS7(S7Struct ClientName, ParameterStruct[] Paramters, int indexnumber)
        {
            // Reads indexnumber consecutive 4-byte values for each parameter with one ReadDrvArea
            // call each. Every call uses object 1 and starts at index 0, so ParameterIndex and
            // InverterNo play no part here. Each parameter's outcome is stored separately in
            // ReaddataResult[i].
            ReadWriteResult[] ReaddataResult = new ReadWriteResult[Paramters.Count()];
            string log = "读参数" + ClientName.ToString();
            int result;
            string[] Readlistdatas = new string[indexnumber];
            bool success;
            // One buffer of indexnumber * 4 bytes is reused for every parameter, and each
            // successful read fills it before decoding.
            byte[] DB35201 = new byte[indexnumber * 4];
            try
            {
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    Readlistdatas = new string[indexnumber];
                    // Word length 8 is a 4-byte size code in Sharp7, so an amount of indexnumber
                    // fills indexnumber * 4 bytes, matching the buffer.
                    int s7result = ClientName.client.ReadDrvArea(1, Convert.ToInt32(Paramters[i].ParameterNo), 0, indexnumber, 8, DB35201);
                    if (s7result == 0)
                    {
                        result = 0;
                        success = true;
                        for (int j = 0; j < indexnumber; j++)
                        {
                            ////循环取出DB35201的值指派到BitConvert上，否则ToInt可能超出边界溢出
                            byte[] BitConvert = new byte[4];
                            for (int k = 0; k < 4; k++)
                            {
                                // Slot j occupies bytes 4j to 4j+3, so j = 2 takes bytes 8 to 11.
                                // They are copied to a fresh array so the reversal leaves the
                                // shared buffer untouched.
                                BitConvert[k] = DB35201[k + 4 * j];
                            }
                            ////循环取出DB35201的值指派到BitConvert上，否则ToInt可能超出边界溢出
                            Array.Reverse(BitConvert);
                            if (Paramters[i].ParameterDataType == "i16")
                            {
                                short shortvalue;
                                shortvalue = System.BitConverter.ToInt16(BitConvert, 0);
                                Readlistdatas[j] = shortvalue.ToString();
                            }
                            if (Paramters[i].ParameterDataType == "u16")
                            {
                                ushort ushortvalue;
                                ushortvalue = System.BitConverter.ToUInt16(BitConvert, 0);
                                Readlistdatas[j] = ushortvalue.ToString();
                            }
                            if (Paramters[i].ParameterDataType == "i32")
                            {
                                int intvalue;
                                intvalue = System.BitConverter.ToInt32(BitConvert, 0);
                                Readlistdatas[j] = intvalue.ToString();
                            }
                            if (Paramters[i].ParameterDataType == "u32")
                            {
                                uint uintvalue;
                                uintvalue = System.BitConverter.ToUInt32(BitConvert, 0);
                                Readlistdatas[j] = uintvalue.ToString();
                            }
                            if (Paramters[i].ParameterDataType == "float")
                            {
                                double floatvalue;
                                floatvalue = System.BitConverter.ToSingle(BitConvert, 0);
                                Readlistdatas[j] = floatvalue.ToString("0.00");
                            }
                        }
                        ReaddataResult[i].Readresult = Readlistdatas;
                        ReaddataResult[i].success = success;
                        ReaddataResult[i].result = result;
                        
                    }
                    else
                    {
                        // A failed parameter keeps Readresult null, success false and result 0
                        // from the default struct. Its log names Paramters[0] whichever parameter
                        // failed, and the loop carries on with the next one.
                        success = false;
                        log = ClientName.client?.ToString() + "," + Paramters[0].ParameterNo + "," + Paramters[0].InverterNo.ToString() + "参数读写错误,函数ReadInverterParameterwithIndexbyS7";
                        result = 1;
                        ReaddataResult[i].log = log;
                        WriteLog(MethodLibLogpath, ReaddataResult[i].log + "S7client连接状态=" + ClientName.client.Connected.ToString() + ",S7result=" + s7result.ToString());
                    }

                }


            }

            catch (Exception e)
            {
                // An exception stops the loop; entries not yet reached stay default, with success
                // false.
                WriteLog(MethodLibLogpath, "批量读参数错误" + e.ToString() + "," + ClientName.client?.ToString());
            }

            return ReaddataResult;
        }
        /// <summary>
        /// Reads indexnumber consecutive 4-byte values of one parameter from StartIndex, using
        /// InverterNo as the object number in ReadDrvArea. It decodes them like
        /// ReadInverterParameterMaxbyS7, except that floats keep four decimals.
        /// </summary>
        public static ReadWriteResult ReadInverterParameterMaxbyS7Single(S7Struct ClientName, ParameterStruct Paramters,int StartIndex, int indexnumber)
        {
            ReadWriteResult ReaddataResult = new ReadWriteResult();
            int result;
            bool success;
            byte[] DB35201 = new byte[indexnumber * 4];
            try
            {
                int s7result = ClientName.client.ReadDrvArea(Paramters.InverterNo,Convert.ToInt32(Paramters.ParameterNo), StartIndex, indexnumber, 8, DB35201);
                if (s7result == 0)
                {
                    string[] Readlistdatas = new string[indexnumber];
                    result = 0;
                    success  = true;
                    for (int j = 0; j < indexnumber; j++)
                    {
                        ////循环取出DB35201的值指派到BitConvert上，否则ToInt可能超出边界溢出
                        byte[] BitConvert = new byte[4];
                        for (int k = 0; k < 4; k++)
                        {
                            BitConvert[k] = DB35201[k+ 4 * j];
                        }
                        ////循环取出DB35201的值指派到BitConvert上，否则ToInt可能超出边界溢出
                        Array.Reverse(BitConvert);
                        if (Paramters.ParameterDataType == "i16")
                        {
                            short shortvalue;
                            shortvalue = System.BitConverter.ToInt16(BitConvert, 0);
                            Readlistdatas[j] = shortvalue.ToString();
                        }
                        if (Paramters.ParameterDataType == "u16")
                        {
                            ushort ushortvalue;
                            ushortvalue = System.BitConverter.ToUInt16(BitConvert, 0);
                            Readlistdatas[j] = ushortvalue.ToString();
                        }
                        if (Paramters.ParameterDataType == "i32")
                        {
                            int intvalue;
                            intvalue = System.BitConverter.ToInt32(BitConvert, 0);
                            Readlistdatas[j] = intvalue.ToString();
                        }
                        if (Paramters.ParameterDataType == "u32")
                        {
                            uint uintvalue;
                            uintvalue = System.BitConverter.ToUInt32(BitConvert, 0);
                            Readlistdatas[j] = uintvalue.ToString();
                        }
                        if (Paramters.ParameterDataType == "float")
                        {
                            double floatvalue;
                            floatvalue = System.BitConverter.ToSingle(BitConvert, 0);
                            Readlistdatas[j] = floatvalue.ToString("0.0000");
                        }
                    }
                    ReaddataResult.Readresult = Readlistdatas;

                }
                else
                {
                    // On failure Readresult stays null, so callers must check success before
                    // indexing it; the log adds Sharp7's error text for s7result.
                    success  = false;
                    result = 1;
                    WriteLog(MethodLibLogpath, "批量读取参数失败，result值是："+s7result.ToString()+ ClientName.client.ErrorText(s7result)+"对象号："+Paramters.InverterNo.ToString()+"参数号："+Convert.ToInt32(Paramters.ParameterNo).ToString()+"数量，"+indexnumber.ToString());

                }
                ReaddataResult.success = success;
                ReaddataResult.result = result;
            }

            catch (Exception e)
            {
                WriteLog(MethodLibLogpath, "批量读参数错误" + e.ToString() + "," + ClientName.client?.ToString());
            }

            return ReaddataResult;
        }


        /// <summary>
        /// 写参数函数20220602
        /// </summary>
        /// <param name="client">TCP连接</param>
        /// <param name="InverterNo">传动单元号</param>
        /// <param name="parametaNo">参数号，字符类型</param>
        /// <param name="IndexNo">参数索引，对应具体电机、机侧的</param>
        /// <param name="DataType">参数类型，i16,s16,float,i32,u32</param>
        /// <param name="Data">写入值</param>
        /// <returns>函数返回值</returns>
        public static ReadWriteResult WriteInverterParameterwithIndexbyS7(S7Struct ClientName, ParameterStruct[] Paramters)
        {
            // Encodes each ParameterValue as four big-endian bytes according to its type and adds
            // every item to one multi-item S7 write, at the same addresses the reader uses. It
            // reports success only when every item's result is 0 and the error text is OK.
            ReadWriteResult ReaddataResult = new ReadWriteResult();

            byte[] BitConvert = new byte[2];
            byte[][] DB35201 = new byte[Paramters.Count()][];
            int result;
            string log = "WriteInverterParameterwithIndexbyS7" + ClientName.client?.ToString(); //异常处理，说明写入的参数
            ReaddataResult.log = log;
            try
            {
                ClientName.s7multivar.Clear();//同一个S7MultiVar多次读写，先清掉上一批的项
                for (int i = 0; i < Paramters.Count(); i++)
                {
                    DB35201[i] = new byte[4];
                }

                for (int j = 0; j < Paramters.Count(); j++)
                {
                    // u16 packs the value into the low word with the high word zero: 300 gives
                    // GetBytes 2C 01, the array 2C 01 00 00, reversed to 00 00 01 2C, the same
                    // bytes the reader decodes back to 300.
                    if (Paramters[j].ParameterDataType == "u16") //写参数的时候，将16+16位写为0
                    {
                        BitConvert = System.BitConverter.GetBytes(Convert.ToUInt16(Paramters[j].ParameterValue));

                        DB35201[j][0] = BitConvert[0];
                        DB35201[j][1] = BitConvert[1];
                        DB35201[j][2] = 0;
                        DB35201[j][3] = 0;
                        Array.Reverse(DB35201[j]);
                    }
                    // i16 is written as 00 00 hi lo without sign extension, so -1 goes out as 00
                    // 00 FF FF.
                    if (Paramters[j].ParameterDataType == "i16")
                    {
                        BitConvert = System.BitConverter.GetBytes(Convert.ToInt16(Paramters[j].ParameterValue));//高低位转换 

                        DB35201[j][0] = 0;
                        DB35201[j][1] = 0;
                        DB35201[j][2] = BitConvert[1];
                        DB35201[j][3] = BitConvert[0];
                    }
                    // float, i32 and u32 write all four GetBytes bytes in reverse, turning
                    // little-endian into big-endian: 1.0f, 00 00 80 3F in memory, goes out as 3F
                    // 80 00 00. An unmatched type leaves the item as four zero bytes.
                    if (Paramters[j].ParameterDataType == "float")
                    {
                        BitConvert = System.BitConverter.GetBytes(Convert.ToSingle(Paramters[j].ParameterValue));

                        DB35201[j][0] = BitConvert[3];
                        DB35201[j][1] = BitConvert[2];
                        DB35201[j][2] = BitConvert[1];
                        DB35201[j][3] = BitConvert[0];
                    }
                    if (Paramters[j].ParameterDataType == "i32")
                    {
                        BitConvert = System.BitConverter.GetBytes(Convert.ToInt32(Paramters[j].ParameterValue));

                        DB35201[j][0] = BitConvert[3];
                        DB35201[j][1] = BitConvert[2];
                        DB35201[j][2] = BitConvert[1];
                        DB35201[j][3] = BitConvert[0];
                    }
                    if (Paramters[j].ParameterDataType == "u32")
                    {
                        BitConvert = System.BitConverter.GetBytes(Convert.ToUInt32(Paramters[j].ParameterValue));

                        DB35201[j][0] = BitConvert[3];
                        DB35201[j][1] = BitConvert[2];
                        DB35201[j][2] = BitConvert[1];
                        DB35201[j][3] = BitConvert[0];
                    }

                    int parameterno = Convert.ToInt32(Paramters[j].ParameterNo);
                    // The address formula matches ReadInverterParameterwithIndexbyS7, so a value
                    // written here reads back there at the same InverterNo and ParameterIndex.
                    ClientName.s7multivar.Add(0x84, 0x02, parameterno, Paramters[j].InverterNo * 1024 + Paramters[j].ParameterIndex, 4, ref DB35201[j]);

                }
                ClientName.s7multivar.Write();
                // FirstOrDefault yields the first non-zero item result, or 0 when all items
                // succeeded, so one failing item fails the batch and its code is the one reported.
                int errorcode = ClientName.s7multivar.Results.FirstOrDefault(r => r != 0);
                string status = ClientName.client.ErrorText(errorcode);
                if (status == "OK" && errorcode == 0)
                {
                    result = 0;
                    ReaddataResult.success = true;
                    log = Paramters.ToString() + "写入参数成功";
                    ReaddataResult.log = log;
                }
                else
                {
                    log = "写入参数错误，status=" + status + ",错误代码，" + errorcode.ToString() + "，参数号第一个" + Paramters[0].ParameterNo;
                    result = 1;
                    ReaddataResult.success = false;
                    ReaddataResult.log = log;
                    WriteLog(MethodLibLogpath, ReaddataResult.log);
                }

                ReaddataResult.result = result;


            }

            catch (Exception e)
            {
                // A Convert parse failure or an S7 exception returns success false and result 0,
                // with only the initial log text.
                WriteLog(MethodLibLogpath, "写参数错误" + e.ToString() + ClientName.client?.ToString());
                return ReaddataResult;
            }

            return ReaddataResult;
        }

        /// <summary>
        /// 将客户端系统的时间同步到逆变器控制系统上
        /// </summary>
        public static void SynchronizationInverterSystemTime(S7Struct ClientName)
        {
            string log = "同步时间";
            // The epoch value is taken as local time and converted to China Standard Time; on a
            // host already in that zone it is unchanged.
            DateTime startTime = TimeZoneInfo.ConvertTime(new DateTime(1970, 1, 1), TimeZoneInfo.FindSystemTimeZoneById("China Standard Time"));

            DateTime SystemTime = DateTime.Now.ToLocalTime();
            // Whole days elapsed since that epoch, rounded down.
            uint day = Convert.ToUInt32(Math.Floor((SystemTime - startTime).TotalDays));
            // Milliseconds since local midnight: 13:05:30.250 gives 13*3,600,000 + 5*60,000 +
            // 30*1,000 + 250 = 47,130,250, always below 86,400,000 so it fits a u32.
            uint ms = Convert.ToUInt32(SystemTime.Hour * 3600 * 1000 + SystemTime.Minute * 60000 + SystemTime.Second * 1000 + SystemTime.Millisecond);

            ReadWriteResult ReadResult, WriteResult = new ReadWriteResult();
            ParameterStruct[] ReadParamter = new ParameterStruct[1];
            ParameterStruct[] WriteParamter = new ParameterStruct[2];

            ReadParamter[0].ParameterNo = "3100";
            ReadParamter[0].ParameterIndex = 0;
            ReadParamter[0].ParameterDataType = "u16";
            ReadParamter[0].InverterNo = 1;
            ReadParamter[0].ParameterValue = "1";

            // Parameter 3101 index 0 receives the millisecond count and index 1 the day count,
            // both in one batch with the day item first.
            WriteParamter[1].ParameterNo = "3101";
            WriteParamter[1].ParameterIndex = 0;
            WriteParamter[1].ParameterDataType = "u32";
            WriteParamter[1].InverterNo = 1;
            WriteParamter[1].ParameterValue = ms.ToString();
            WriteParamter[0].ParameterNo = "3101";
            WriteParamter[0].ParameterIndex = 1;
            WriteParamter[0].ParameterDataType = "u32";
            WriteParamter[0].InverterNo = 1;
            WriteParamter[0].ParameterValue = day.ToString();



            ReadResult = ReadInverterParameterwithIndexbyS7(ClientName, ReadParamter);
            // The write happens only when parameter 3100 reads as 1. Any other value, or a failed
            // read with its null entry, skips it, and WriteResult stays default with result 0.
            if (ReadResult.Readresult[0] == "1")
            {
                WriteResult = WriteInverterParameterwithIndexbyS7(ClientName, WriteParamter);
                log = WriteResult.log + "同步时间";
                WriteLog(MethodLibLogpath, log);
            }

            // A failed read alone, with result 1 or 2, also logs the failure even though nothing
            // was written.
            if (ReadResult.result != 0 || WriteResult.result != 0)
            {
                ReadResult.log = "时间同步失败";
                log = ReadResult.log;
                WriteLog(MethodLibLogpath, log);
            }

        }

        /// <summary> 
        /// 检查授权信息
        /// </summary>
        /// <param name="KeyPath">授权文件的路径</param>
        /// <param name="client"></param>
        /// <returns></returns>
        public static ReadWriteResult CheckLicence(string KeyPath, S7Struct ClientName)
        {
            // Reads a counter and a 20-character serial from the device, then reads the key file
            // at KeyPath, adding a third line if it is missing. The licence is accepted when
            // strings decrypted from the file match the serial and each other, the expiry date is
            // still ahead and usage is below the allowed count. Readresult[0] carries the message.
            ReadWriteResult Result = new ReadWriteResult();
            Result.Readresult = new string[1];

            bool success;
            string systemtime, times1, times2, times3, usedtimes, signal = null; ;
            string log;
            // Item 0 is parameter 2114 index 1 as u32, and items 1 to 20 are parameter 7758
            // indexes 0 to 19 as u16, all read in one batch.
            ParameterStruct[] Parameter = new ParameterStruct[21];
            Parameter[0].ParameterNo = "2114"; //上位机时间
            Parameter[0].ParameterDataType = "u32";
            Parameter[0].InverterNo = 1;
            Parameter[0].ParameterIndex = 1;

            for (int i = 1; i <= 20; i++) //序列号
            {
                Parameter[i].ParameterNo = "7758";
                Parameter[i].ParameterDataType = "u16";
                Parameter[i].InverterNo = 1;
                Parameter[i].ParameterIndex = i - 1;
            }
            ReadWriteResult ReaddataResult = ReadInverterParameterwithIndexbyS7(ClientName, Parameter);
            systemtime = ReaddataResult.Readresult[0]; //获取上位机时间
                                                       //将Unicode编码的序列号转换为ASCII编码，组成字符串
            for (int i = 1; i < ReaddataResult.Readresult.Count(); i++)
            {
                // Each u16 value is taken as one character code, so 65, 66, 0 builds "AB" plus a
                // NUL that the Replace below removes; a failed read leaves null entries, which
                // Convert turns into NUL characters.
                signal += ((char)Convert.ToInt16(ReaddataResult.Readresult[i])).ToString();
            }
            //去掉空字符
            signal = signal.Replace("\0", "");
            // The file is opened without a try block, so a missing file throws to the caller; it
            // must hold at least two lines, or AllStringList[1] throws.
            FileStream fsLicence = new FileStream(KeyPath, FileMode.Open);
            StreamReader rd = new StreamReader(fsLicence);
            StreamWriter sw = new StreamWriter(fsLicence);
            // 从文件读取行，直到文件的末尾 
            List<string> AllStringList = new List<string>();
            string linestring;
            while ((linestring = rd.ReadLine()) != null)
            {
                AllStringList.Add(linestring);
            }
            string Keyenc = AllStringList[0].ToString();
            string timesenc = AllStringList[1].ToString();

            // With only the two key lines present, the current 2114 value is appended as a third
            // line. The reader has consumed the stream to its end, so the writer's output lands
            // after the existing text.
            if (AllStringList.Count() <= 2)
            {
                AllStringList.Add(systemtime);
                usedtimes = AllStringList[2];
                sw.Write(Environment.NewLine); //在末尾增加回车键
                sw.Write(AllStringList[2]);


            }
            else
            {
                usedtimes = AllStringList[2];
            }

            sw.Close();
            rd.Close();
            fsLicence.Close();


            // The first decrypted string splits into a prefix compared with the device serial and
            // a last 8-character part compared with the first 8 characters of the second decrypted
            // string; both must match.
            string keydec = enc.DesDecrypt(Keyenc);
            times2 = keydec.Substring(keydec.Length - 8); //取出设备ID
            times1 = keydec.Substring(0, keydec.Length - 8); //取出设备的序列号
            times3 = enc.DesDecrypt(timesenc).Substring(0, 8); //取出授权设备的ID
            if (times2 == times3 && times1 == signal)
            {
                // Characters 8 to 17 of the second decrypted string are parsed as the expiry date,
                // and everything from character 18 on is the allowed count.
                string time5 = enc.DesDecrypt(timesenc).Substring(8, 10); //取出有效期
                int currentvalidaytimes = Convert.ToInt32(enc.DesDecrypt(timesenc).Substring(18)); //取出可使用次数
                string electricidentification = enc.DesDecrypt(usedtimes);//取出上位机已使用天数
                // Usage is the current 2114 value minus the decrypted third line; with 2114
                // reading 500 and a stored 300, days1 is 200.
                int days1 = Convert.ToInt32(systemtime) - Convert.ToInt32(electricidentification); //计算可使用天数
                DateTime time1, time2;
                TimeSpan ts;
                int time4;
                string str1 = "";
                // Formatting and parsing today's date drops the time of day, so time4 is a whole
                // number of days until the expiry date, negative once it has passed.
                time1 = Convert.ToDateTime(DateTime.Now.ToLocalTime().ToString("yyyy-MM-dd")); //上位机系统日期
                time2 = Convert.ToDateTime(time5); //有效期日期
                ts = time2.Subtract(time1);
                time4 = Convert.ToInt32(ts.TotalDays.ToString()); //计算出剩余有效期


                // The warning and expiry checks run in sequence, and each one overwrites
                // Readresult[0] and log; the final if/else then decides the outcome.
                if (time4 <= 30 && time4 > 0) //小于有效期的情况
                {
                    str1 = "授权还有" + time4.ToString() + "天即将到期，请重新购买授权";
                    Result.Readresult[0] = str1;
                    Result.log = str1;
                    WriteLog(MethodLibLogpath, Result.log);
                }
                // With an allowed count of 365 and days1 of 340, 340 >= 335 sets the message that
                // 25 remain.
                if (days1 >= currentvalidaytimes - 30) //到可使用次数的情况
                {
                    str1 = "授权还有" + (currentvalidaytimes - days1) + "天即将到期，请重新购买授权";
                    Result.Readresult[0] = str1;
                    Result.log = str1;
                    WriteLog(MethodLibLogpath, Result.log);
                }
                if (time4 <= 0) //过了有效期的情况
                {
                    str1 = "授权到期，请重新购买授权";
                    Result.Readresult[0] = str1;
                    success = false;
                    Result.success = success;
                    Result.log = str1;
                    WriteLog(MethodLibLogpath, Result.log);
                }
                if (days1 >= currentvalidaytimes) // 过了可使用次数的情况
                {
                    str1 = "授权到期，请重新购买授权";
                    Result.Readresult[0] = str1;
                    success = false;
                    Result.success = success; ;
                    Result.log = str1;
                }
                // Success requires time4 > 0 and days1 below the allowed count, and any warning
                // set above stays as the log. Otherwise the else replaces every earlier message
                // with time4 and days1 run together: time4 -2 and days1 400 give 有效期-2400.
                if (time4 > 0 && days1 < currentvalidaytimes) //剩余有效期>0，已使用天数小于允许使用天数，证明正常使用
                {
                    success = true;
                    Result.success = success;
                    Result.log = str1;
                    WriteLog(MethodLibLogpath, Result.log);

                }
                else
                {
                    success = false;
                    str1 = "有效期" + time4.ToString() + days1.ToString();
                    Result.Readresult[0] = str1;
                    Result.success = success;
                    Result.log = str1;
                    WriteLog(MethodLibLogpath, Result.log);
                }

            }
            else
            {
                // On a mismatch the log carries both 8-character parts, the key prefix and the
                // device serial, and success stays false.
                success = false;
                Result.success = success;
                log = "装置ID" + times2 + "装置ID" + times3 + "KEYSN" + times1 + "硬件SN" + signal;
                Result.log = log;
                WriteLog(MethodLibLogpath, Result.log);
                return Result;

            }

            return Result;
        }


        /// <summary>
        /// 写参数结构体
        /// </summary>
        /// <param name="VectorNo"></param>
        /// <param name="ParameterNo"></param>
        /// <param name="DataType"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static ParameterStruct WriteParametersStruct(int VectorNo,string ParameterNo, string DataType,int index)
        {
            // Builds a read descriptor; ParameterValue stays null, so writing it as built converts
            // to 0.
            return new ParameterStruct()
            {
                InverterNo = VectorNo,
                ParameterNo = ParameterNo,
                ParameterDataType = DataType,
                ParameterIndex = index
            };
        }

        /// <summary>
        /// Instance method returning a copy of array without the first element equal to item: [a,
        /// b, a] minus a gives [b, a]. An absent item returns an unchanged copy, and a null element
        /// throws in ToString.
        /// </summary>
        public string[] RemoveArray(string[] array, string item)
        {
            List<string> list = new List<string>();
            for (int i = 0; i < array.Length; i++)
            {
                list.Add(array[i].ToString());
            }
            list.Remove(item);
            return list.ToArray();

        }

        /// <summary>
        /// 用于读取32位整型某一位的状态，a代表整型的值，index代表第多少位，倒数第0-31位（高、低位转换）
        /// </summary>
        /// <param name="a">整型的值</param>
        /// <param name="index">第几位</param>
        /// <returns>读取的某一位数据</returns>
        public static int GetbitValue(int a,int index)
        {
            
            // a >> index is an arithmetic shift, so the wanted bit becomes the last binary digit:
            // a = 10 (1010) with index 1 gives 101 and the result 1. Negative values print as
            // 32-bit two's complement, and C# masks the shift count to 0–31, so index 32 acts as
            // 0.
            string statusword = Convert.ToString(a >> index, 2);  //SW低16位右移一位，剩下的就是要读取的位
            string word = Convert.ToInt16(statusword.Substring(statusword.Length - 1, 1)).ToString();

            return Convert.ToInt16(word);
           
        }

        /// <summary>
        /// Maps x inside [Min, Max] from 1 at Min down to 0 at Max: Min 0, Max 100 and x 25 give
        /// 0.75. Above Max it returns 0.01 rather than 0, and below Min it returns 1. Equal Max and
        /// Min with x at that value divide zero by zero and give NaN.
        /// </summary>
        public static float GetPercent(float x, float Max , float Min)
        {
           

            if (x > Max )
            {
            
                return 0.01f;
            }
            if (x < Min)
            {
            
                return 1f;
            }
            return 1 - (x-Min) / (Max-Min);
        }

        /// <summary>
        /// Busy-waits on the wall clock until more than ms milliseconds pass, keeping the thread
        /// and a CPU core occupied the whole time. An ms of 0 or less returns after one check, and
        /// a clock change during the wait lengthens or shortens it.
        /// </summary>
        public static void Delayms(int ms)
        {
            DateTime Starttime = DateTime.Now.ToLocalTime();
            DateTime Nowtime;
            TimeSpan Diff;
            do
            {
                Nowtime = DateTime.Now.ToLocalTime();
                Diff = Nowtime - Starttime;
            } while (Diff.TotalMilliseconds <= ms);
        }

        /// <summary>
        /// Builds twelve month keys starting with the current month; the first 7 characters of
        /// yyyy_MM_dd leave yyyy_MM.
        /// </summary>
        public static void RealdataTime()
        {

            //1-12代表 12个月，每次运行必须是12个
            List<string> StringList = new List<string>();
            for (int i = 0; i < 12; i++)
            {
                StringList.Add(DateTime.Now.ToLocalTime().AddMonths(i).ToString("yyyy_MM_dd").Substring(0, 7));
            }
        }

        /// <summary>
        /// Ensures rtPath exists and holds fileName, copying it from tpDir when absent. An existing
        /// target is never overwritten, and a missing source throws to the caller.
        /// </summary>
        private static void CheckforFile(string rtPath, string tpDir, string fileName)
        {
            if (!Directory.Exists(rtPath))
            {
                Directory.CreateDirectory(rtPath);
                string sourceFile = Path.Combine(tpDir, fileName);
                string destFile = Path.Combine(rtPath, fileName);
                File.Copy(sourceFile, destFile, false);
                return;
            }
            if (!File.Exists(rtPath + "//" + fileName))
            {
                string sourceFile = Path.Combine(tpDir, fileName);
                string destFile = Path.Combine(rtPath, fileName);
                File.Copy(sourceFile, destFile, false);
            }
        }

        /// <summary>
        /// Stops, reconfigures and restarts a five-channel trace at parameter index 0 over its own
        /// new connection, then logs whether the status read after start shows 2. The S7Struct and
        /// Trace arrive by value, so the new client and the field changes are not visible to the
        /// caller.
        /// </summary>
        public static void Trace1Function(S7Struct TraceS7client, Trace Traceparamters)
        {
            int tracechannelnumber = 5;
            TraceS7client.client = new S7Client();
            TraceS7client.s7multivar = new S7MultiVar(TraceS7client.client);
            TraceS7client.client.ConnectTo("192.168.169.26",0,0);
            Traceparamters.TraceSignal = new string[tracechannelnumber];
            Traceparamters.TraceSignalType = new string[tracechannelnumber];
            Traceparamters.TraceSignalInverterNO = new int[tracechannelnumber];
            Traceparamters.TraceSignalIndex = new int[tracechannelnumber];
            Traceparamters.RecordTime = "500";
            Traceparamters.TraceType = 8;
            Traceparamters.BitMask = 8;
            Traceparamters.BitPattern = 8;
            Traceparamters.TriggerInverterNO = 1;
            Traceparamters.TriggerVariable = "2139";
            //对trace信号赋值
            for (int j = 0; j < tracechannelnumber; j++)
            {
                Traceparamters.TraceSignal[j] = (70 + j).ToString();
                Traceparamters.TraceSignalInverterNO[j] = 2;
                Traceparamters.TraceSignalIndex[j] = 0;
            }


            // Stop is read again after the trace starts; a value of "2" there is what gets logged
            // as set up and waiting for the trigger.
            ParameterStruct[] Stop = new ParameterStruct[1];

            Stop[0].InverterNo = 1;
            Stop[0].ParameterNo = "4705";
            Stop[0].ParameterDataType = "i16";
            Stop[0].ParameterIndex = 0;
            ReadInverterParameterwithIndexbyS7(TraceS7client, Stop);//读状态字 

            ParameterStruct[] TestResult = new ParameterStruct[1];
            TestResult[0].InverterNo = 1;
            TestResult[0].ParameterNo = "4721";
            TestResult[0].ParameterDataType = "float";
            TestResult[0].ParameterIndex = 0;

            ReadInverterParameterwithIndexbyS7(TraceS7client, TestResult);//读采样时间
            try
            {
                ParameterStruct[] Stop1 = new ParameterStruct[1];

                Stop1[0].InverterNo = 1;
                Stop1[0].ParameterNo = "4700";
                Stop1[0].ParameterDataType = "i16";
                Stop1[0].ParameterIndex = 0;
                Stop1[0].ParameterValue = "0";
                // Stop1 writes 0 to 4700 before any channel setup and is written again with 1 at
                // the end to start the trace.
                WriteInverterParameterwithIndexbyS7(TraceS7client, Stop1);//停止Trace

                ParameterStruct[] TraceTest = new ParameterStruct[8];
                for (int i = 0; i < tracechannelnumber; i++)
                {
                    TraceTest[i].InverterNo = 1;
                    TraceTest[i].ParameterNo = (4730 + i).ToString();
                    TraceTest[i].ParameterDataType = "u32";
                    TraceTest[i].ParameterIndex = 0;
                    // Each channel word concatenates the signal number in binary, the device
                    // number padded to 6 bits and the index padded to 10 bits. This equals signal
                    // << 16 | device << 10 | index while device < 64 and index < 1024: signal 70,
                    // device 2, index 0 gives 70*65536 + 2*1024 = 4,589,568.
                    string programe = Convert.ToString((Convert.ToInt32(Traceparamters.TraceSignal[i])), 2);// trace信号编号
                    string deviceno = Convert.ToString((Traceparamters.TraceSignalInverterNO[i]), 2).PadLeft(6, '0');//设备号
                    string index = Convert.ToString((Traceparamters.TraceSignalIndex[i]), 2).PadLeft(10, '0'); ;//多索引号
                    TraceTest[i].ParameterValue = (Convert.ToInt32(programe + deviceno + index, 2)).ToString();
                }
                // The remaining channels of the eight parameters 4730 to 4737 are written as 0.
                for (int i = tracechannelnumber; i < 8; i++)
                {
                    TraceTest[i].InverterNo = 1;
                    TraceTest[i].ParameterNo = (4730 + i).ToString();
                    TraceTest[i].ParameterDataType = "u32";
                    TraceTest[i].ParameterIndex = 0;
                    string programe = Convert.ToString((0), 2);// trace信号编号
                    string deviceno = Convert.ToString(0, 2).PadLeft(6, '0');//设备号
                    string index = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                    TraceTest[i].ParameterValue = (Convert.ToInt32(programe + deviceno + index, 2)).ToString();
                }

                WriteInverterParameterwithIndexbyS7(TraceS7client, TraceTest);//写trace信号

                ReadInverterParameterwithIndexbyS7(TraceS7client, TraceTest);//读trace信号

                // With the fixed five signals this always holds, so 4 is written as a float to
                // both 4723 and 4720 before they are read back.
                if (Traceparamters.TraceSignal.Count() > 4)
                {
                    ParameterStruct[] Bitmask = new ParameterStruct[2];
                    for (int j = 0; j < 2; j++)
                    {
                        Bitmask[j].InverterNo = 1;
                        Bitmask[0].ParameterNo = "4723";
                        Bitmask[1].ParameterNo = "4720";
                        Bitmask[j].ParameterDataType = "float";
                        Bitmask[j].ParameterIndex = 0;
                        Bitmask[j].ParameterValue = "4";
                    }
                    WriteInverterParameterwithIndexbyS7(TraceS7client, Bitmask);
                }

                ParameterStruct[] TestResult2 = new ParameterStruct[2];
                TestResult2[0].ParameterNo = "4720";
                TestResult2[0].ParameterIndex = 0;
                TestResult2[0].ParameterDataType = "float";
                TestResult2[0].InverterNo = 1;
                TestResult2[1].ParameterNo = "4723";
                TestResult2[1].ParameterIndex = 0;
                TestResult2[1].ParameterDataType = "float";
                TestResult2[1].InverterNo = 1;
                // Readresult[0] here is 4720's value, which sets the capacity limit below. On a
                // failed read it is null, Convert.ToSingle(null) gives 0, maxvalue becomes 0, and
                // the record time check fails with only a log entry.
                ReadWriteResult Testresult1 = ReadInverterParameterwithIndexbyS7(TraceS7client, TestResult2);//测试时间用

                ParameterStruct[] Time = new ParameterStruct[1];
                Time[0].InverterNo = 1;
                Time[0].ParameterNo = "4721";
                Time[0].ParameterDataType = "float";
                Time[0].ParameterIndex = 0;
                Time[0].ParameterValue = Traceparamters.RecordTime.ToString();
                WriteInverterParameterwithIndexbyS7(TraceS7client, Time);//采样时间参数

                // maxvalue = v * 16384 / channels - v with v read from 4720: v = 4 and 5 channels
                // give 13107.2 - 4 = 13103.2, so a RecordTime of 500 passes.
                float maxvalue = Convert.ToSingle(Testresult1.Readresult[0]) * 16384 / Traceparamters.TraceSignal.Count() - Convert.ToSingle(Testresult1.Readresult[0]);//测试最大的采样时间

                if (Convert.ToSingle(Traceparamters.RecordTime) < maxvalue) //如果超出容量，按照目前的设置，可能死机;测试模式 20ms*255 = 5.1秒，目前时间不到5.1秒
                {
                    ParameterStruct[] TriggerType = new ParameterStruct[1];
                    TriggerType[0].InverterNo = 1;
                    TriggerType[0].ParameterNo = "4710";
                    TriggerType[0].ParameterDataType = "i16";
                    TriggerType[0].ParameterIndex = 0;
                    // Only TraceType values 1, 2, 3, 4, 5 and 8 write a trigger mode.
                    // Trace1Function always sets 8 above, so the mask branch with BitMask and
                    // BitPattern of 8 is the one that runs.
                    switch (Traceparamters.TraceType)
                    {
                        case 1: //测试模式
                            TriggerType[0].ParameterValue = "1";
                            WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//测试模式
                            break;
                        case 2: //猝发单次模式或者猝发循环模式
                        case 3:
                            if (Traceparamters.TraceType == 2)
                            {
                                TriggerType[0].ParameterValue = "2";
                            }
                            else
                            {
                                TriggerType[0].ParameterValue = "3";
                            }
                            WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//确定触发模式
                            ParameterStruct[] DataTriggerPara = new ParameterStruct[2];
                            DataTriggerPara[0].InverterNo = 1;
                            DataTriggerPara[0].InverterNo = 1;
                            DataTriggerPara[0].ParameterNo = "4711";
                            DataTriggerPara[0].ParameterDataType = "u32";
                            DataTriggerPara[0].ParameterIndex = 0;
                            string programe = Convert.ToString((Convert.ToInt32(Traceparamters.TriggerVariable)), 2);// trace信号编号
                            string deviceno = Convert.ToString((Traceparamters.TriggerInverterNO), 2).PadLeft(6, '0');//设备号
                            string index = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                            DataTriggerPara[0].ParameterValue = (Convert.ToInt32(programe + deviceno + index, 2)).ToString();
                            DataTriggerPara[1].InverterNo = 1;
                            DataTriggerPara[1].ParameterNo = "4712";
                            DataTriggerPara[1].ParameterDataType = "float";
                            DataTriggerPara[1].ParameterIndex = 0;
                            DataTriggerPara[1].ParameterValue = Traceparamters.TriggerThread;
                            WriteInverterParameterwithIndexbyS7(TraceS7client, DataTriggerPara);

                            break;

                        case 4: //触发跨越模式,测试OK
                        case 5:
                            if (Traceparamters.TraceType == 4)
                            {
                                TriggerType[0].ParameterValue = "4";
                            }
                            else
                            {
                                TriggerType[0].ParameterValue = "5";
                            }
                            WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//确定触发模式
                            ParameterStruct[] TriggerwithPara1 = new ParameterStruct[3];
                            TriggerwithPara1[0].InverterNo = 1;
                            TriggerwithPara1[0].InverterNo = 1;
                            TriggerwithPara1[0].ParameterNo = "4711";
                            TriggerwithPara1[0].ParameterDataType = "u32";
                            TriggerwithPara1[0].ParameterIndex = 0;
                            string programe1 = Convert.ToString((Convert.ToInt32(Traceparamters.TriggerVariable)), 2);// trace信号编号
                            string deviceno1 = Convert.ToString((Traceparamters.TriggerInverterNO), 2).PadLeft(6, '0');//设备号
                            string index1 = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                            TriggerwithPara1[0].ParameterValue = (Convert.ToInt32(programe1 + deviceno1 + index1, 2)).ToString();
                            for (int j = 1; j < 3; j++)
                            {
                                TriggerwithPara1[j].InverterNo = 1;
                                TriggerwithPara1[j].ParameterDataType = "float";
                                TriggerwithPara1[j].ParameterIndex = 0;
                            }
                            TriggerwithPara1[1].ParameterNo = "4713";
                            TriggerwithPara1[2].ParameterNo = "4714";
                            TriggerwithPara1[1].ParameterValue = Traceparamters.MaxTriggerThread;
                            TriggerwithPara1[2].ParameterValue = Traceparamters.MinTriggerThread;
                            WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerwithPara1);

                            break;
                        case 8: //触发掩码模式
                            TriggerType[0].ParameterValue = "8";
                            WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//确定触发模式
                            ParameterStruct[] TriggerwithPara2 = new ParameterStruct[3];
                            TriggerwithPara2[0].InverterNo = 1;
                            TriggerwithPara2[0].ParameterNo = "4711";
                            TriggerwithPara2[0].ParameterDataType = "u32";
                            TriggerwithPara2[0].ParameterIndex = 0;
                            // The trigger variable is packed like a channel word: TriggerVariable
                            // 2139 with TriggerInverterNO 1 gives 2139*65536 + 1*1024 =
                            // 140,182,528.
                            string programe2 = Convert.ToString((Convert.ToInt32(Traceparamters.TriggerVariable)), 2);// trace信号编号
                            string deviceno2 = Convert.ToString((Traceparamters.TriggerInverterNO), 2).PadLeft(6, '0');//设备号
                            string index2 = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                            TriggerwithPara2[0].ParameterValue = (Convert.ToInt32(programe2 + deviceno2 + index2, 2)).ToString();
                            for (int j = 1; j < 3; j++)
                            {
                                TriggerwithPara2[j].InverterNo = 1;
                                // Mask and pattern go to 4715 and 4716, which is j = 1 and 2 added
                                // to 4714.
                                TriggerwithPara2[j].ParameterNo = (4714 + j).ToString();
                                TriggerwithPara2[j].ParameterDataType = "u32";
                                TriggerwithPara2[j].ParameterIndex = 0;
                            }
                            TriggerwithPara2[1].ParameterValue = Traceparamters.BitMask.ToString();
                            TriggerwithPara2[2].ParameterValue = Traceparamters.BitPattern.ToString();
                            WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerwithPara2);
                            break;
                    }
                    ParameterStruct[] Pretriggers = new ParameterStruct[1];
                    Pretriggers[0].InverterNo = 1;
                    Pretriggers[0].ParameterNo = "4722";
                    Pretriggers[0].ParameterDataType = "float";
                    Pretriggers[0].ParameterIndex = 0;
                    // Pretrigger comes from the caller: null converts to 0 and passes, while
                    // non-numeric text throws into the catch below.
                    if (Convert.ToSingle(Traceparamters.Pretrigger) < maxvalue) //预触发时间，小于最大时间
                    {
                        Pretriggers[0].ParameterValue = Traceparamters.Pretrigger;
                        WriteInverterParameterwithIndexbyS7(TraceS7client, Pretriggers);//写预触发时间

                        //启动trace
                        Stop1[0].ParameterValue = "1";
                        WriteInverterParameterwithIndexbyS7(TraceS7client, Stop1);


                        // One second of busy-waiting gives the drive time to change state before
                        // the status is read.
                        Delayms(1000);
                        ReadWriteResult result2 = ReadInverterParameterwithIndexbyS7(TraceS7client, Stop);//读状态字
                        if (result2.Readresult[0] == "2")
                        {
                            WriteLog(MethodLibLogpath, "trace设置成功，等待触发");
                        }
                        else
                        {
                            WriteLog(MethodLibLogpath, "trace设置不成功，" + result2.Readresult[0]);
                        }
                    }
                    else
                    {
                        WriteLog(MethodLibLogpath, "预触发设置时间错误" + Traceparamters.Pretrigger + "最大时间" + maxvalue.ToString());
                    }
                }
                else
                {
                    WriteLog(MethodLibLogpath, "采样时间设置错误，最大采样时间=" + maxvalue.ToString() + "设置的时间是：" + Traceparamters.RecordTime);
                }
            }
            catch (Exception ex)
            {
                WriteLog(MethodLibLogpath, "trace设置错误：" + ex.ToString());
            }
            // Reached after normal completion and after a caught exception alike.
            TraceS7client.client.Disconnect();


        }
        /// <summary>
        /// Same sequence as Trace1Function with one channel, parameter index 1 on every item,
        /// trigger variable 2129 on TriggerInverterNO 2 and BitMask and BitPattern 10, without
        /// writing 4 to 4723 and 4720 first. There is no try block, so an exception leaves before
        /// Disconnect.
        /// </summary>
        public static void Trace2Function(S7Struct TraceS7client, Trace Traceparamters)
        {

            int tracechannelnumber = 1;
            TraceS7client.client = new S7Client();
            TraceS7client.s7multivar = new S7MultiVar(TraceS7client.client);
            TraceS7client.client.ConnectTo("192.168.169.29", 0, 0);
            Traceparamters.TraceSignal = new string[tracechannelnumber];
            Traceparamters.TraceSignalType = new string[tracechannelnumber];
            Traceparamters.TraceSignalInverterNO = new int[tracechannelnumber];
            Traceparamters.TraceSignalIndex = new int[tracechannelnumber];
            Traceparamters.RecordTime = "1000";
            Traceparamters.TraceType = 8;
            Traceparamters.BitMask = 10;
            Traceparamters.BitPattern = 10;
            Traceparamters.TriggerInverterNO = 2;
            Traceparamters.TriggerVariable = "2129";
            //对trace信号赋值
            for (int j = 0; j < tracechannelnumber; j++)
            {
                Traceparamters.TraceSignal[j] = (70 + j).ToString();
                Traceparamters.TraceSignalInverterNO[j] = 2;
                Traceparamters.TraceSignalIndex[j] = 0;
            }


            ParameterStruct[] Stop = new ParameterStruct[1];

            Stop[0].InverterNo = 1;
            Stop[0].ParameterNo = "4705";
            Stop[0].ParameterDataType = "i16";
            // Index 1 makes every item's start address 1 * 1024 + 1 = 1025, since InverterNo stays
            // 1.
            Stop[0].ParameterIndex = 1;
            ReadInverterParameterwithIndexbyS7(TraceS7client, Stop);//读状态字 

            ParameterStruct[] TestResult = new ParameterStruct[3];

            TestResult[0].InverterNo = 1;
            TestResult[0].ParameterNo = "4711";
            TestResult[0].ParameterDataType = "u32";
            TestResult[0].ParameterIndex = 1;
            for (int i = 0; i < 3; i++)
            {
                TestResult[i].InverterNo = 1;
                TestResult[i].ParameterDataType = "u32";
                TestResult[i].ParameterIndex = 1;

            }
            TestResult[1].ParameterNo = "4715";
            TestResult[2].ParameterNo = "4716";
            ReadInverterParameterwithIndexbyS7(TraceS7client, TestResult);//读trigger,

            ParameterStruct[] Stop1 = new ParameterStruct[1];

            Stop1[0].InverterNo = 1;
            Stop1[0].ParameterNo = "4700";
            Stop1[0].ParameterDataType = "i16";
            Stop1[0].ParameterIndex = 1;
            Stop1[0].ParameterValue = "0";
            WriteInverterParameterwithIndexbyS7(TraceS7client, Stop1);//停止Trace

            ParameterStruct[] TraceTest = new ParameterStruct[8];
            for (int j = 0; j < tracechannelnumber; j++)
            {
                TraceTest[j].InverterNo = 1;
                TraceTest[j].ParameterNo = (4730 + j).ToString();
                TraceTest[j].ParameterDataType = "u32";
                TraceTest[j].ParameterIndex = 1;
                string programe = Convert.ToString((Convert.ToInt32(Traceparamters.TraceSignal[j])), 2);// trace信号编号
                string deviceno = Convert.ToString((Traceparamters.TraceSignalInverterNO[j]), 2).PadLeft(6, '0');//设备号
                string index = Convert.ToString((Traceparamters.TraceSignalIndex[j]), 2).PadLeft(10, '0'); ;//多索引号
                TraceTest[j].ParameterValue = (Convert.ToInt32(programe + deviceno + index, 2)).ToString();
            }
            for (int j = tracechannelnumber; j < 8; j++)
            {
                TraceTest[j].InverterNo = 1;
                TraceTest[j].ParameterNo = (4730 + j).ToString();
                TraceTest[j].ParameterDataType = "u32";
                TraceTest[j].ParameterIndex = 1;
                string programe = Convert.ToString((0), 2);// trace信号编号
                string deviceno = Convert.ToString(0, 2).PadLeft(6, '0');//设备号
                string index = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                TraceTest[j].ParameterValue = (Convert.ToInt32(programe + deviceno + index, 2)).ToString();
            }

            WriteInverterParameterwithIndexbyS7(TraceS7client, TraceTest);//写trace信号
            ReadInverterParameterwithIndexbyS7(TraceS7client, TraceTest);//读trace信号


            ParameterStruct[] TestResult2 = new ParameterStruct[2];
            TestResult2[0].ParameterNo = "4720";
            TestResult2[0].ParameterIndex = 1;
            TestResult2[0].ParameterDataType = "float";
            TestResult2[0].InverterNo = 1;
            TestResult2[1].ParameterNo = "4723";
            TestResult2[1].ParameterIndex = 1;
            TestResult2[1].ParameterDataType = "float";
            TestResult2[1].InverterNo = 1;
            ReadWriteResult Testresult1 = ReadInverterParameterwithIndexbyS7(TraceS7client, TestResult2);//测试时间用

            ParameterStruct[] Time = new ParameterStruct[1];
            Time[0].InverterNo = 1;
            Time[0].ParameterNo = "4721";
            Time[0].ParameterDataType = "float";
            Time[0].ParameterIndex = 1;
            Time[0].ParameterValue = Traceparamters.RecordTime.ToString();
            WriteInverterParameterwithIndexbyS7(TraceS7client, Time);//采样时间参数

            // With one channel, maxvalue = v * 16384 - v; v = 4 gives 65,532, so a RecordTime of
            // 1000 passes.
            float maxvalue = Convert.ToSingle(Testresult1.Readresult[0]) * 16384 / Traceparamters.TraceSignal.Count() - Convert.ToSingle(Testresult1.Readresult[0]);//测试最大的采样时间

            if (Convert.ToSingle(Traceparamters.RecordTime) < maxvalue) //如果超出容量，按照目前的设置，可能死机;测试模式 20ms*255 = 5.1秒，目前时间不到5.1秒
            {
                ParameterStruct[] TriggerType = new ParameterStruct[1];
                TriggerType[0].InverterNo = 1;
                TriggerType[0].ParameterNo = "4710";
                TriggerType[0].ParameterDataType = "i16";
                TriggerType[0].ParameterIndex = 1;
                switch (Traceparamters.TraceType)
                {
                    case 1: //测试模式
                        TriggerType[0].ParameterValue = "1";
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//测试模式
                        break;
                    case 2: //猝发单次模式或者猝发循环模式
                    case 3:
                        if (Traceparamters.TraceType == 2)
                        {
                            TriggerType[0].ParameterValue = "2";
                        }
                        else
                        {
                            TriggerType[0].ParameterValue = "3";
                        }
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//确定触发模式
                        ParameterStruct[] DataTriggerPara = new ParameterStruct[2];
                        DataTriggerPara[0].InverterNo = 1;
                        DataTriggerPara[0].InverterNo = 1;
                        DataTriggerPara[0].ParameterNo = "4711";
                        DataTriggerPara[0].ParameterDataType = "u32";
                        DataTriggerPara[0].ParameterIndex = 1;
                        string programe = Convert.ToString((Convert.ToInt32(Traceparamters.TriggerVariable)), 2);// trace信号编号
                        string deviceno = Convert.ToString((Traceparamters.TriggerInverterNO), 2).PadLeft(6, '0');//设备号
                        string index = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                        DataTriggerPara[0].ParameterValue = (Convert.ToInt32(programe + deviceno + index, 2)).ToString();
                        DataTriggerPara[1].InverterNo = 1;
                        DataTriggerPara[1].ParameterNo = "4712";
                        DataTriggerPara[1].ParameterDataType = "float";
                        DataTriggerPara[1].ParameterIndex = 1;
                        DataTriggerPara[1].ParameterValue = Traceparamters.TriggerThread;
                        WriteInverterParameterwithIndexbyS7(TraceS7client, DataTriggerPara);

                        break;

                    case 4: //触发跨越模式,测试OK
                    case 5:
                        if (Traceparamters.TraceType == 4)
                        {
                            TriggerType[0].ParameterValue = "4";
                        }
                        else
                        {
                            TriggerType[0].ParameterValue = "5";
                        }
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//确定触发模式
                        ParameterStruct[] TriggerwithPara1 = new ParameterStruct[3];
                        TriggerwithPara1[0].InverterNo = 1;
                        TriggerwithPara1[0].InverterNo = 1;
                        TriggerwithPara1[0].ParameterNo = "4711";
                        TriggerwithPara1[0].ParameterDataType = "u32";
                        TriggerwithPara1[0].ParameterIndex = 1;
                        string programe1 = Convert.ToString((Convert.ToInt32(Traceparamters.TriggerVariable)), 2);// trace信号编号
                        string deviceno1 = Convert.ToString((Traceparamters.TriggerInverterNO), 2).PadLeft(6, '0');//设备号
                        string index1 = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                        TriggerwithPara1[0].ParameterValue = (Convert.ToInt32(programe1 + deviceno1 + index1, 2)).ToString();
                        for (int j = 1; j < 3; j++)
                        {
                            TriggerwithPara1[j].InverterNo = 1;
                            TriggerwithPara1[j].ParameterDataType = "float";
                            TriggerwithPara1[j].ParameterIndex = 1;
                        }
                        TriggerwithPara1[1].ParameterNo = "4713";
                        TriggerwithPara1[2].ParameterNo = "4714";
                        TriggerwithPara1[1].ParameterValue = Traceparamters.MaxTriggerThread;
                        TriggerwithPara1[2].ParameterValue = Traceparamters.MinTriggerThread;
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerwithPara1);

                        break;
                    case 8: //触发掩码模式
                        TriggerType[0].ParameterValue = "8";
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerType);//确定触发模式
                        ParameterStruct[] TriggerwithPara2 = new ParameterStruct[3];
                        TriggerwithPara2[0].InverterNo = 1;
                        TriggerwithPara2[0].ParameterNo = "4711";
                        TriggerwithPara2[0].ParameterDataType = "u32";
                        TriggerwithPara2[0].ParameterIndex = 1;
                        // TriggerVariable 2129 with TriggerInverterNO 2 packs to 2129*65536 +
                        // 2*1024 = 139,528,192.
                        string programe2 = Convert.ToString((Convert.ToInt32(Traceparamters.TriggerVariable)), 2);// trace信号编号
                        string deviceno2 = Convert.ToString((Traceparamters.TriggerInverterNO), 2).PadLeft(6, '0');//设备号
                        string index2 = Convert.ToString(0, 2).PadLeft(10, '0'); ;//多索引号
                        TriggerwithPara2[0].ParameterValue = (Convert.ToInt32(programe2 + deviceno2 + index2, 2)).ToString();
                        for (int j = 1; j < 3; j++)
                        {
                            TriggerwithPara2[j].InverterNo = 1;
                            TriggerwithPara2[j].ParameterNo = (4714 + j).ToString();
                            TriggerwithPara2[j].ParameterDataType = "u32";
                            TriggerwithPara2[j].ParameterIndex = 1;
                        }
                        TriggerwithPara2[1].ParameterValue = Traceparamters.BitMask.ToString();
                        TriggerwithPara2[2].ParameterValue = Traceparamters.BitPattern.ToString();
                        WriteInverterParameterwithIndexbyS7(TraceS7client, TriggerwithPara2);
                        break;
                }
                ParameterStruct[] Pretriggers = new ParameterStruct[1];
                Pretriggers[0].InverterNo = 1;
                Pretriggers[0].ParameterNo = "4722";
                Pretriggers[0].ParameterDataType = "float";
                Pretriggers[0].ParameterIndex = 1;
                if (Convert.ToSingle(Traceparamters.Pretrigger) < maxvalue) //预触发时间，小于最大时间
                {
                    Pretriggers[0].ParameterValue = Traceparamters.Pretrigger;
                    WriteInverterParameterwithIndexbyS7(TraceS7client, Pretriggers);//写预触发时间

                    //启动trace
                    Stop1[0].ParameterValue = "1";
                    WriteInverterParameterwithIndexbyS7(TraceS7client, Stop1);


                    Delayms(1000);
                    ReadWriteResult result2 = ReadInverterParameterwithIndexbyS7(TraceS7client, Stop);//读状态字
                    if (result2.Readresult[0] == "2")
                    {
                        WriteLog(MethodLibLogpath, "trace设置成功，等待触发");
                    }
                    else
                    {
                        WriteLog(MethodLibLogpath, "trace设置不成功，" + result2.Readresult[0]);
                    }
                }
                else
                {
                    WriteLog(MethodLibLogpath, "预触发设置时间错误" + Traceparamters.Pretrigger + "最大时间" + maxvalue.ToString());
                }
            }
            else
            {
                WriteLog(MethodLibLogpath, "采样时间设置错误，最大采样时间=" + maxvalue.ToString() + "设置的时间是：" + Traceparamters.RecordTime);
            }
            TraceS7client.client.Disconnect();
        }

        /// <summary>
        /// 用于重启MYSQL系统
        /// </summary>
        public static void restartmysql()
        {
            // Logs the private memory of the first mysqld process in KB, stops and restarts the
            // mysql service through CMD, and logs the memory again when the restart succeeded and
            // the process is found; 524,288,000 bytes is logged as 512000 KB.
            Process[] mysqlProcess = null;
            mysqlProcess = Process.GetProcessesByName("mysqld");

            if (mysqlProcess.Length > 0)
            {
                long initialProcessMemorySize = mysqlProcess[0].PrivateMemorySize64;
                WriteLog(MethodLibLogpath, $"MySQL进程重启前的内存使用大小：{initialProcessMemorySize / 1024} KB");
            }
            else
            {
                WriteLog(MethodLibLogpath, "未找到MySQL进程");
            }

            // The stop result is not checked, so a failed stop still leads to the start attempts.
            CMD("net stop mysql");
            string command = "net start mysql";
            bool result = CMD(command);
            // Up to three retries follow the first start, so at most four start attempts are made;
            // once result is true, no further calls are made.
            for (int i = 0; i < 3; i++)
            {
                if (!result)
                {
                    result = CMD(command);
                }
            }

            mysqlProcess = Process.GetProcessesByName("mysqld");
            if (result && mysqlProcess.Length > 0)
            {
                long finalProcessMemorySize = mysqlProcess[0].PrivateMemorySize64;
                WriteLog(MethodLibLogpath, $"MySQL进程的重启后内存使用大小：{finalProcessMemorySize / 1024} KB");
            }
        }

        /// <summary>
        /// C#调用cmd窗口，执行cmd命令
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static bool CMD(string command)
        {
            // Runs command in a hidden cmd.exe by writing it to standard input with &exit
            // appended, so the shell exits after running it. It returns true only for exit code 0,
            // and any exception is logged and returns false.
            try
            {
                Process process = new Process()
                {
                    StartInfo = new ProcessStartInfo
                    {
                        FileName = "cmd.exe",
                        UseShellExecute = false,
                        RedirectStandardInput = true,//重定向标准输入, 功能是执行Process命令行（ command）。
                        RedirectStandardOutput = true,//重定向标准输出,例如ipconfiguration
                        RedirectStandardError = true,//错误重定向
                        CreateNoWindow = true,
                    }
                };

                process.Start();
                process.StandardInput.WriteLine(command + "&exit");
                process.StandardInput.AutoFlush = true;
                // Both outputs are read to the end before WaitForExit, and standard error is
                // logged on every call. WriteLog's repeat check drops an empty error text when the
                // previous message was also empty.
                string standardOutput = process.StandardOutput.ReadToEnd();
                string standardError = process.StandardError.ReadToEnd();
                WriteLog(MethodLibLogpath, standardError);
                process.WaitForExit();
                int exitCode = process.ExitCode;
                process.Close();

                if (command == "ipconfig")
                {
                    Console.WriteLine(standardOutput);
                }
                if (exitCode == 0)
                {
                    WriteLog(MethodLibLogpath, "执行数据库成功！" + command);
                    return true;
                }
                else
                {
                    WriteLog(MethodLibLogpath, "执行数据库失败！" + command);
                    return false;


                }
            }
            catch (Exception ex)
            {
                WriteLog(MethodLibLogpath, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// 过滤DATATABLE里第5到10列全为空值的行，并重新排序
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public static DataTable FilterAndSortDataTable(DataTable dataTable, int x)
        {
            // 创建新的DataTable
            DataTable filteredDataTable = new DataTable();

            // 复制列结构
            foreach (DataColumn column in dataTable.Columns)
            {
                filteredDataTable.Columns.Add(column.ColumnName, column.DataType);
            }

            // 过滤行数据
            foreach (DataRow row in dataTable.Rows)
            {
                bool hasValue = false;

                // Keeps a row when any of the columns at indexes 4 to 9 is not DBNull. The table
                // needs at least ten columns, or row[i] throws. Empty strings count as values, so
                // tables from ReadAnySheetofExcelFile, whose missing cells are "", keep rows whose
                // cells there are all empty.
                for (int i = 4; i < 10; i++)
                {
                    if (row[i] != DBNull.Value)
                    {
                        hasValue = true;
                        break;
                    }
                }

                // 如果第5到10列存在非空值，则添加到新的DataTable
                if (hasValue)
                {
                    // ItemArray copies values in column order, matching the copied schema.
                    filteredDataTable.Rows.Add( row.ItemArray);
                }
            }


            // 根据指定列升序排序
            if ( x > 0 && x <= filteredDataTable.Columns.Count)
            {
                // 根据全部列排序
                filteredDataTable.DefaultView.Sort = string.Join(",", filteredDataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

                // 获取前x列
                filteredDataTable = filteredDataTable.DefaultView.ToTable(false, filteredDataTable.Columns.Cast<DataColumn>().Take(x).Select(c => c.ColumnName).ToArray());
            }

            // When 1 <= x <= column count, the rows were sorted ascending by every column in turn
            // and cut to the first x columns, keeping duplicates because ToTable's distinct flag
            // is false. x = 3 on a 12-column table yields 3 columns ordered by column 1, then 2,
            // and so on. String columns sort as text, so "10" precedes "9". Any other x returns
            // all columns unsorted.
            return filteredDataTable;
        }
    }

}
