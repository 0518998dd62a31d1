using System.Collections;
using System.Data;
using System.Net.Sockets;
using InverterEdgeV32netcore;
using static InverterEdgeV32netcore.InverterEdgeV32;

namespace InverterEdgeNetCore
{
    /// <summary>
    /// USS client for one drive behind a serial-to-TCP gateway. Every read or write is one USS
    /// telegram: STX 0x02, LGE, ADR, the PKW words PKE (task id, parameter number), IND (page
    /// index, subindex), PWE1, PWE2, the PZD words STW and HSW (0, so bit 10 "control by PLC" stays
    /// off and the drive ignores them), and BCC, the XOR of all bytes before it. Reads use task 6,
    /// writes task 7 (word) or 8 (double word). Members never throw: a failed read gives a value
    /// that starts with "F" (error reply, bad reply, timeout, no connection). The parameters read are
    /// those of the S7 path's lists in InverterEdgeV32.Program, which also give each one's type.
    /// </summary>
    internal class PNUSS
    {
        const byte Address = 0;
        const int Timeout = 1000;
        const int ConnectTimeout = 3000;
        // Parameter numbers from 2000 on are sent as number - base, with the page index in IND's high byte.
        static readonly int[] PageBase = { 60000, 30000, 20000, 10000, 8000, 6000, 2000, 0 };
        static readonly int[] PageIndex = { 0x74, 0xF0, 0x50, 0xA0, 0x20, 0x90, 0x80, 0x00 };
        // Rows of faultParameterNo / alarmParameterNo for the 8 fields of one record: code, value,
        // come ms, come day, go ms, go day and the two extras. Row 0 is the counter (r952, r2111).
        static readonly int[] Record = { 1, 2, 3, 7, 4, 8, 5, 6 };
        // Types of the parameters read here that the S7 lists do not hold.
        static readonly string[,] Types =
        {
            {"964","u16"}, {"7758","u16"}, {"7843","u16"}, {"969","u32"}, {"3102","u32"}, {"947","u32"},
            {"1300","i16"}, {"505","i16"}, {"2001","float"}, {"2004","float"},
        };

        readonly string type;
        TcpClient client;
        NetworkStream stream;

        public PNUSS(string inverterType, string hostIP, string hostPort)
        {
            type = inverterType;
            string result = ConnectToDevice(hostIP, hostPort);
            if (result != "0")
            {
                MethodLibrary.WriteLog(MySQL.Logpath, "USS连接失败" + hostIP + ":" + hostPort + "," + result);
            }
        }

        public string ConnectToDevice(string hostIP, string hostPort)
        {
            try
            {
                DisconnectDevice();
                client = new TcpClient { ReceiveTimeout = Timeout, SendTimeout = Timeout };
                if (!client.ConnectAsync(hostIP, Convert.ToInt32(hostPort)).Wait(ConnectTimeout))
                {
                    DisconnectDevice();
                    return "连接超时";
                }
                stream = client.GetStream();
                return "0";
            }
            catch (Exception ex)
            {
                DisconnectDevice();
                return ex.GetBaseException().Message;
            }
        }

        public void DisconnectDevice()
        {
            client?.Close();
            client = null;
            stream = null;
        }

        /// <summary>
        /// 18 character codes of the serial number, p7758[0..17]; if that fails, r7843[19..2] as the S7 licence check does.
        /// </summary>
        public string[] SerialNo(string inverterType)
        {
            string[] serial = new string[18];
            for (int i = 0; i < 18; i++)
            {
                serial[i] = Read("7758", i);
            }
            if (serial.Any(s => s.StartsWith("F")))
            {
                for (int i = 0; i < 18; i++)
                {
                    serial[i] = Read("7843", 19 - i);
                }
            }
            return serial;
        }

        /// <summary>
        /// 17 values: the asset list (r203, r200, p300, p301, p304, p305, p307, p310, p311, p400), then r964[0..6].
        /// </summary>
        public string[] AssetInfo()
        {
            List<string> info = Read(Program.asset);
            for (int i = 0; i < 7; i++)
            {
                info.Add(Read("964", i));
            }
            return info.ToArray();
        }

        /// <summary>
        /// 23 values in the S7 row order: MMfixparameters with p18 third and p9976 last (CUfixparameters),
        /// without r115, whose column the caller fills with "500". As on the S7 path, p251/p252 are "0"
        /// on a G120 and the limits p1530..p1539 are "0.1" in V/f control (p1300 &lt; 20).
        /// </summary>
        public string[] FixedParameter(string inverterType)
        {
            string[,] list = Program.MMfixparameters;
            bool vf = short.TryParse(Read("1300", 0), out short mode) && mode < 20;
            List<string> values = new List<string>();
            for (int i = 0; i < list.GetLength(0); i++)
            {
                string number = list[i, 0];
                if (number == "115")
                {
                    continue;
                }
                if (inverterType == "G120" && (number == "251" || number == "252"))
                {
                    values.Add("0");
                }
                else if (vf && (number == "1530" || number == "1531" || number == "1538" || number == "1539"))
                {
                    values.Add("0.1");
                }
                else
                {
                    values.Add(Read(number, 0));
                }
            }
            values.Insert(2, Read(Program.CUfixparameters[1, 0], 0));
            values.Add(Read(Program.CUfixparameters[0, 0], 0));
            return values.ToArray();
        }

        /// <summary>
        /// p505 (unit system, "2" = percent), then p2001..p2004, so that entries 1..4 are the S7 path's P2000[1..4],
        /// and p2000 (reference speed, the S7 path's P2000[0]) last.
        /// </summary>
        public string[] ParameterP500()
        {
            string[] values = new string[6];
            values[0] = Read("505", 0);
            for (int i = 1; i < 5; i++)
            {
                values[i] = Read((2000 + i).ToString(), 0);
            }
            values[5] = Read("2000", 0);
            return values;
        }

        /// <summary>
        /// As the S7 path's GetLastFaultValue: r945[8], r948[8], r2130[8] (newest acknowledged fault),
        /// r2122, r2123, r2145 at the newest alarm (index r2111 - 1), r952, r2111.
        /// </summary>
        public string[] LastFaultPro()
        {
            string[,] fault = Program.faultParameterNo;
            string[,] alarm = Program.alarmParameterNo;
            string alarms = Read(alarm[0, 0], 0);
            int newest = int.TryParse(alarms, out int count) && count > 0 ? count - 1 : 0;
            return new string[]
            {
                Read(fault[1, 0], 8), Read(fault[3, 0], 8), Read(fault[7, 0], 8),
                Read(alarm[1, 0], newest), Read(alarm[3, 0], newest), Read(alarm[7, 0], newest),
                Read(fault[0, 0], 0), alarms,
            };
        }

        /// <summary>
        /// The first fault of the fault cases 1..7 (buffer index 8, 16 .. 56): 7 codes (r945), then their come ms (r948).
        /// </summary>
        public string[] LastFault()
        {
            string[,] fault = Program.faultParameterNo;
            string[] slots = new string[14];
            for (int i = 0; i < 7; i++)
            {
                slots[i] = Read(fault[1, 0], 8 * i + 8);
                slots[i + 7] = Read(fault[3, 0], 8 * i + 8);
            }
            return slots;
        }

        /// <summary>
        /// Fault buffer indices 0..length-1, 8 fields each: r945, r949, r948, r2130, r2109, r2136, r3120, r3122.
        /// An empty entry (code "0") is not read further and gets "0" in every field.
        /// </summary>
        public string[] FaultToRecord(int length)
        {
            string[,] fault = Program.faultParameterNo;
            string[] records = new string[length * 8];
            for (int j = 0; j < length; j++)
            {
                for (int k = 0; k < 8; k++)
                {
                    records[j * 8 + k] = k > 0 && records[j * 8] == "0" ? "0" : Read(fault[Record[k], 0], j);
                }
            }
            return records;
        }

        /// <summary>
        /// The newest <paramref name="length"/> alarms, newest first (buffer index length-1 down to 0), in 8 blocks of
        /// length: r2122, r2124, r2123, r2145, r2125, r2146, r3121, r3123.
        /// </summary>
        public string[] LastAlarm(int length)
        {
            string[,] alarm = Program.alarmParameterNo;
            string[] alarms = new string[length * 8];
            for (int k = 0; k < 8; k++)
            {
                for (int i = 0; i < length; i++)
                {
                    alarms[k * length + i] = Read(alarm[Record[k], 0], length - 1 - i);
                }
            }
            return alarms;
        }

        /// <summary>
        /// The control unit clock as ms of the day and days, as FaultTime on the S7 path: a G120 from r969, others from r3102[0..1].
        /// </summary>
        public string[] CUTime()
        {
            if (type.Contains("G120"))
            {
                string time = Read("969", 0);
                if (!uint.TryParse(time, out uint ms))
                {
                    return new string[] { time, time };
                }
                return new string[] { (ms % 86400000).ToString(), (ms / 86400000).ToString() };
            }
            return new string[] { Read("3102", 0), Read("3102", 1) };
        }

        /// <summary>
        /// 24 values: G120Paramters in order with QualityParameter (r37) at 18, as the S7 realtime row:
        /// [0..18] r2, r2131, r2132, r898, r899, r70, r62, r63, r68, r31, r33, r37[3], r35, r37[0], r32, r76, r78, r251, r37,
        /// [19] r207, [20] p305, [21..23] p1801, r39[1], r39[2].
        /// </summary>
        public string[] RealTimeData()
        {
            List<string> values = Read(Program.G120Paramters);
            values.Insert(18, Read(Program.QualityParameter[0, 0], 0));
            return values.ToArray();
        }

        /// <summary>
        /// The active faults r947[0..7], then their values r949[0..7].
        /// </summary>
        public string[] FaultCurrent()
        {
            string[] faults = new string[16];
            for (int i = 0; i < 8; i++)
            {
                faults[i] = Read("947", i);
                faults[i + 8] = Read("949", i);
            }
            return faults;
        }

        public string[] ReadParameters(string[] numbers, string[] indexes)
        {
            string[] values = new string[numbers.Length];
            for (int i = 0; i < numbers.Length; i++)
            {
                string error = Request(6, numbers[i], indexes[i], 0, out int answer, out uint raw);
                values[i] = error ?? Format(answer, raw, TypeOf(numbers[i]));
            }
            return values;
        }

        /// <summary>
        /// "1" on success, else the error text. A parameter of unknown type is read first: a double word is taken as a float.
        /// </summary>
        public string WriteParameters(string number, string index, string value)
        {
            try
            {
                string valueType = TypeOf(number);
                if (valueType == null)
                {
                    string error = Request(6, number, index, 0, out int answer, out _);
                    if (error != null)
                    {
                        return error;
                    }
                    valueType = answer == 2 || answer == 5 ? "float" : "u16";
                }
                bool doubleWord = valueType == "float" || valueType == "i32" || valueType == "u32";
                uint raw = valueType == "float" ? (uint)BitConverter.SingleToInt32Bits(Convert.ToSingle(value)) : (uint)Convert.ToInt64(value);
                return Request(doubleWord ? 8 : 7, number, index, doubleWord ? raw : raw & 0xFFFF, out _, out _) ?? "1";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Handler for USSthread's fault monitor: writes this drive's LastFaultPro into ussClient's inforecord row.
        /// </summary>
        public void FaultToLastFaultrecord(USSClientStruct ussClient)
        {
            LastFaultToSQL(ussClient, LastFaultPro());
        }

        /// <summary>
        /// Handler for USSthread's alarm monitor: as FaultToLastFaultrecord, through ussClient.USSpro; without one there is nothing to read.
        /// </summary>
        public static void AlarmToLastFaultrecord(USSClientStruct ussClient)
        {
            if (ussClient.USSpro != null)
            {
                LastFaultToSQL(ussClient, ussClient.USSpro.LastFaultPro());
            }
        }

        static void LastFaultToSQL(USSClientStruct ussClient, string[] lastFault)
        {
            ArrayList row = new ArrayList { ussClient.DeviceName, ussClient.InverterName, string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime()) };
            row.AddRange(lastFault);
            row.Add("0");
            row.Add("0");
            DataTable stored = MySQL.ReadDataFromSQL(Program.SQLname, Program.SQLLastFaultSheetName);
            if (stored.Rows.Cast<DataRow>().Any(r => r[1].ToString() == ussClient.DeviceName && r[2].ToString() == ussClient.InverterName))
            {
                MySQL.UpdateInverterDataToMysql(Program.SQLname, Program.SQLLastFaultSheetName, row, ussClient.DeviceName, ussClient.InverterName);
            }
            else
            {
                MySQL.WriteInverterDataToMysql(Program.SQLname, Program.SQLLastFaultSheetName, row);
            }
        }

        string Read(string number, int index)
        {
            string error = Request(6, number, index.ToString(), 0, out int answer, out uint raw);
            return error ?? Format(answer, raw, TypeOf(number));
        }

        /// <summary>
        /// Every row of an S7 parameter list, at the index in its third column if it has one, else 0.
        /// </summary>
        List<string> Read(string[,] list)
        {
            List<string> values = new List<string>();
            for (int i = 0; i < list.GetLength(0); i++)
            {
                values.Add(Read(list[i, 0], list.GetLength(1) > 2 ? Convert.ToInt32(list[i, 2]) : 0));
            }
            return values;
        }

        /// <summary>
        /// One telegram and its reply. Returns null on success, with the response id and PWE1:PWE2, else "F" and the reason.
        /// </summary>
        string Request(int task, string number, string index, uint value, out int answer, out uint raw)
        {
            answer = 0;
            raw = 0;
            if (stream == null)
            {
                return "F未连接";
            }
            try
            {
                int no = Convert.ToInt32(number);
                int page = Array.FindIndex(PageBase, b => no >= b);
                byte[] telegram = new byte[16];
                telegram[0] = 0x02;
                telegram[1] = 14;
                telegram[2] = Address;
                PutWord(telegram, 3, (task << 12) | (no - PageBase[page]));
                PutWord(telegram, 5, (PageIndex[page] << 8) | Convert.ToByte(index));
                PutWord(telegram, 7, (int)(value >> 16));
                PutWord(telegram, 9, (int)(value & 0xFFFF));
                telegram[15] = Bcc(telegram);
                while (stream.DataAvailable)
                {
                    stream.ReadByte();
                }
                stream.Write(telegram, 0, telegram.Length);
                byte[] reply = new byte[16];
                for (int n = 0, got; n < reply.Length; n += got)
                {
                    if ((got = stream.Read(reply, n, reply.Length - n)) == 0)
                    {
                        return "F连接已断开";
                    }
                }
                if (reply[0] != 0x02 || reply[1] != 14 || reply[15] != Bcc(reply))
                {
                    return "F应答报文错误";
                }
                answer = reply[3] >> 4;
                raw = (uint)(reply[7] << 24 | reply[8] << 16 | reply[9] << 8 | reply[10]);
                if (answer == 7)
                {
                    return "F错误号" + (raw & 0xFFFF);
                }
                return answer == 1 || answer == 2 || answer == 4 || answer == 5 ? null : "F应答号" + answer;
            }
            catch (Exception ex)
            {
                return "F" + ex.Message;
            }
        }

        static void PutWord(byte[] telegram, int at, int word)
        {
            telegram[at] = (byte)(word >> 8);
            telegram[at + 1] = (byte)word;
        }

        static byte Bcc(byte[] telegram)
        {
            byte bcc = 0;
            for (int i = 0; i < telegram.Length - 1; i++)
            {
                bcc ^= telegram[i];
            }
            return bcc;
        }

        /// <summary>
        /// Value text of a reply: a double word is a float unless the type is an integer type; a word is signed for i16/i32.
        /// </summary>
        static string Format(int answer, uint raw, string valueType)
        {
            bool integer = valueType == "i16" || valueType == "u16" || valueType == "i32" || valueType == "u32";
            if (answer == 2 || answer == 5)
            {
                return !integer ? BitConverter.Int32BitsToSingle((int)raw).ToString("0.00") : valueType == "i32" ? ((int)raw).ToString() : raw.ToString();
            }
            return valueType == "i16" || valueType == "i32" ? ((short)raw).ToString() : ((ushort)raw).ToString();
        }

        static string TypeOf(string number)
        {
            string[][,] lists = { Program.asset, Program.G120Paramters, Program.QualityParameter, Program.MMfixparameters, Program.CUfixparameters, Program.faultParameterNo, Program.alarmParameterNo, Types };
            foreach (string[,] list in lists)
            {
                for (int i = 0; i < list.GetLength(0); i++)
                {
                    if (list[i, 0] == number)
                    {
                        return list[i, 1];
                    }
                }
            }
            return null;
        }
    }
}
