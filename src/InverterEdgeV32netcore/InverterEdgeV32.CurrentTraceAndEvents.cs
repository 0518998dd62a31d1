/*
 * Writes a set of trace settings over S7 to drives of type S120MM, G130MM or G150MM, reads 1024
 * indexed samples of the recorded parameters back into comma-separated rows for the current-record
 * table, and turns drive status, fault and alarm codes into bilingual event rows. Eventr2 maps a
 * status value to a Chinese and English text pair, and both event paths call it. AuxEvent reads
 * status and codes from each drive entry itself, while r2Changed works from values already
 * gathered in a DataToEvent. Both event paths build rows of four header fields plus six event
 * columns in one ArrayList and hand them to EventPublish.DataToProtocols, with a table name that
 * ends in the year and month of the row's date.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        /// <summary>
        /// 1 路机群对象
        /// </summary>
        public partial class Program
        {
            /// <summary>
            /// Acts only when inverterType is S120MM, G130MM or G150MM; any other type returns
            /// without any S7 traffic. Parameter 4700 index 1 is written 0 first, then the trigger
            /// table and the setting table are written, and 4700 index 1 is written 1 last, so all
            /// configuration writes fall between those two writes. A null or empty speed makes the
            /// method use the drive's parameter 311 reading scaled by servicettodspeedgain instead.
            /// </summary>
            public static void Trace2Active(MethodLibrary.S7Struct TraceS7client, int inverterNO, string inverterType, string speed)
            {
                // Scale applied to the float read from parameter 311 when no speed is passed; a
                // reading of 1500 becomes about 15.
                float servicettodspeedgain = 0.01f;
                if (inverterType == "S120MM" || inverterType == "G130MM" || inverterType == "G150MM")
                {
                    // Single-entry request used at both ends: parameter 4700, index 1, on drive
                    // number 1. The writes in this method address drive 1, while the speed read
                    // below addresses inverterNO.
                    MethodLibrary.ParameterStruct[] WriteInverterParameter1 = new MethodLibrary.ParameterStruct[1];
                    WriteInverterParameter1[0].InverterNo = 1; WriteInverterParameter1[0].ParameterNo = "4700"; WriteInverterParameter1[0].ParameterDataType = "i16"; WriteInverterParameter1[0].ParameterIndex = 1; WriteInverterParameter1[0].ParameterValue = "0";
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, WriteInverterParameter1);
                    // One entry per row of the two-column trigger table; the parameter number and
                    // data type of row i come from row i of
                    // inverterTrace1SettingSignalParameterNo, and only the value is packed from
                    // the trigger table.
                    MethodLibrary.ParameterStruct[] WriteInverterParameter2 = new MethodLibrary.ParameterStruct[inverterTrace2FaultTriggerMMParameterNo.Length / 2];
                    for (int i = 0; i < inverterTrace2FaultTriggerMMParameterNo.Length / 2; i++)
                    {
                        WriteInverterParameter2[i].InverterNo = 1; WriteInverterParameter2[i].ParameterNo = inverterTrace1SettingSignalParameterNo[i, 0]; WriteInverterParameter2[i].ParameterDataType = inverterTrace1SettingSignalParameterNo[i, 1]; WriteInverterParameter2[i].ParameterIndex = 1;
                        // The value is built as a binary string: the row's first column with no
                        // padding, then inverterNO padded to 6 digits, then the second column
                        // padded to 10 digits. That equals first*65536 + inverterNO*1024 + second;
                        // for 2, 3 and 5 it gives 131072 + 3072 + 5 = 134149. PadLeft never
                        // truncates, so an inverterNO above 63 or a second column above 1023 adds
                        // digits and shifts every field to its left.
                        string faultNo = Convert.ToString(Convert.ToInt32(inverterTrace2FaultTriggerMMParameterNo[i, 0]), 2);
                        string inverterStationNo = Convert.ToString((inverterNO), 2).PadLeft(6, '0');
                        string faultParameter = Convert.ToString(Convert.ToInt32(inverterTrace2FaultTriggerMMParameterNo[i, 1]), 2).PadLeft(10, '0');
                        // Convert.ToInt32 with base 2 throws on more than 32 digits and reads a
                        // 32-digit string starting with 1 as negative, so the first column must
                        // stay below 32768 for a positive result.
                        WriteInverterParameter2[i].ParameterValue = Convert.ToInt32(faultNo + inverterStationNo + faultParameter, 2).ToString();
                    }
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, WriteInverterParameter2);
                    // Three columns per row (parameter number, data type, index) plus a parallel
                    // value array read by position; entry 1 and the last entry get their values
                    // replaced below, so the table order decides which parameters receive the
                    // speed and the packed code.
                    MethodLibrary.ParameterStruct[] WriteInverterParameter = new MethodLibrary.ParameterStruct[inverterTrace2SettingParameterNo.Length / 3];
                    for (int i = 0; i < inverterTrace2SettingParameterNo.Length / 3; i++)
                    {
                        // Each value starts as inverterTrace2SettingParameterValue[i] and is sent
                        // as a string with the row's own data type.
                        WriteInverterParameter[i].InverterNo = 1; WriteInverterParameter[i].ParameterNo = inverterTrace2SettingParameterNo[i, 0]; WriteInverterParameter[i].ParameterDataType = inverterTrace2SettingParameterNo[i, 1]; WriteInverterParameter[i].ParameterIndex = Convert.ToInt32(inverterTrace2SettingParameterNo[i, 2]); WriteInverterParameter[i].ParameterValue = inverterTrace2SettingParameterValue[i];
                    }

                    //读取当前电机速度
                    MethodLibrary.ParameterStruct[] ReadInverterParameter = new MethodLibrary.ParameterStruct[1];
                    MethodLibrary.ReadWriteResult ReadResults = new MethodLibrary.ReadWriteResult();
                    // Parameter 311 is read as a float at index 0 from inverterNO.
                    ReadInverterParameter[0].InverterNo = inverterNO; ReadInverterParameter[0].ParameterNo = "311"; ReadInverterParameter[0].ParameterDataType = "float"; ReadInverterParameter[0].ParameterIndex = 0;
                    string gain = "";
                    ReadResults = MethodLibrary.ReadInverterParameterwithIndexbyS7(TraceS7client, ReadInverterParameter);
                    // A non-empty speed argument replaces the live reading, but 311 is still read
                    // either way.
                    if (string.IsNullOrEmpty(speed))
                    {
                        // If Readresult[0] doesn't parse as a float, the exception leaves the
                        // method after 4700 index 1 was already written 0, so it stays 0 and the
                        // setting table is never written.
                        gain = (float.Parse(ReadResults.Readresult[0]) * servicettodspeedgain).ToString();
                    }
                    else
                    {
                        // The speed string is written as given, without parsing or scaling.
                        gain = speed;
                    }
                    // Entry 1 of the setting table carries the speed value.
                    WriteInverterParameter[1].ParameterValue = gain;
                    // Same packing as the trigger values with a fixed first field 63 and a zero
                    // last field, giving 63*65536 + inverterNO*1024; inverterNO 2 gives 4128768 +
                    // 2048 = 4130816.
                    string faultReset = Convert.ToString(Convert.ToInt32("63"), 2);
                    string inverterNOString = Convert.ToString((inverterNO), 2).PadLeft(6, '0');
                    string faultParameterString = Convert.ToString(0, 2).PadLeft(10, '0');
                    // Goes into the last row of the setting table, replacing whatever
                    // inverterTrace2SettingParameterValue held there.
                    WriteInverterParameter[inverterTrace2SettingParameterNo.Length / 3 - 1].ParameterValue = Convert.ToInt32(faultReset + inverterNOString + faultParameterString, 2).ToString();
                    // All setting rows, with both replaced values, go out in one write call.
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, WriteInverterParameter);

                    // Only the value changes, so the same parameter, index and drive number are
                    // written again with 1.
                    WriteInverterParameter1[0].ParameterValue = "1";
                    MethodLibrary.WriteInverterParameterwithIndexbyS7(TraceS7client, WriteInverterParameter1);
                }
            }
            /// <summary>
            /// Reads index 0 to 1023 of the parameters in inverterTrace2RecordParameterNo from
            /// drive 1, one index per S7 call, and turns each call into one row of DeviceName,
            /// InverterName, date, time and the first four results. No exception is caught here, so
            /// a failed read ends the method and the rows gathered so far are never written.
            /// </summary>
            public static void RecordCurrentTraceData(MethodLibrary.S7Struct InverterS7client, string DeviceName, string InverterName, string InverterType)
            {
                // Holds the fields of the row being built; cleared at the end of each pass so no
                // fields carry into the next row.
                ArrayList Current_data = new ArrayList();
                List<string> current_recordlist = new List<string>();
                for (int i = 0; i < 1024; i++)
                {
                    // Each row is stamped with the time of this read. Milliseconds are appended
                    // unpadded, so 5 ms gives a time ending in ' 5ms', and the '/' in 'yyyy/MM/dd'
                    // is the current culture's date separator.
                    Current_data.Add(DeviceName); Current_data.Add(InverterName); Current_data.Add(DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd")); Current_data.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                    // The request array has 8 slots and is filled from
                    // inverterTrace2RecordParameterNo, so that table can hold at most 8 parameter
                    // numbers; slots it leaves unfilled keep default values.
                    MethodLibrary.ParameterStruct[] ReadInverterParameter = new MethodLibrary.ParameterStruct[8];
                    MethodLibrary.ReadWriteResult ReadResults = new MethodLibrary.ReadWriteResult();
                    for (int i2 = 0; i2 < inverterTrace2RecordParameterNo.Length; i2++)
                    {
                        // ParameterIndex is the outer counter i, so pass i fetches sample i of
                        // each listed parameter.
                        ReadInverterParameter[i2].InverterNo = 1; ReadInverterParameter[i2].ParameterNo = inverterTrace2RecordParameterNo[i2]; ReadInverterParameter[i2].ParameterDataType = "float"; ReadInverterParameter[i2].ParameterIndex = i;
                    }
                    ReadResults = MethodLibrary.ReadInverterParameterwithIndexbyS7(InverterS7client, ReadInverterParameter);
                    // Only the first four results go into the row, whatever the number of
                    // parameters requested.
                    for (int i3 = 0; i3 < 4; i3++)
                    {
                        Current_data.Add(ReadResults.Readresult[i3]);
                    }
                    // Fields are joined with commas and no quoting, so a comma inside DeviceName
                    // or InverterName adds a column to the row.
                    current_recordlist.Add(string.Join(",", (string[])Current_data.ToArray(typeof(string))));
                    // With exactly 1024 passes the count reaches 1024 only on the last pass, so
                    // all rows go to MySQL.BatchSQL for SQLCurrentRecord in one batch.
                    if (current_recordlist.Count >= 1024)
                    {
                        MySQL.BatchSQL(SQLname, SQLCurrentRecord, current_recordlist);
                        current_recordlist.Clear();
                    }
                    Current_data.Clear();
                }
            }
            /// <summary>
            /// Maps a drive status value, given as its decimal string, to a text pair: index 0
            /// Chinese, index 1 English. Matching is exact string comparison, so '010' or ' 10'
            /// falls to the default pair. For values 10, 31, 35, 44 and 60 the text also depends on
            /// DeviceType, tested against the names S120CU, G130CU, G150CU, SL150CU and the names
            /// BLM, SLM, ALM, BLM_MV.
            /// </summary>
            public static string[] Eventr2(string DeviceType, string drivestatus)
            {

                // Every branch, default included, sets both entries before the return.
                string[] status = new string[2];
                switch (drivestatus)
                {
                    case "0":
                        status[0] = "运行"; status[1] = "Running";
                        break;
                    case "10":
                        if (DeviceType == "S120CU" || DeviceType == "G130CU" || DeviceType == "G150CU" || DeviceType == "SL150CU")
                        {
                            status[0] = "运行就绪"; status[1] = "Ready";
                        }
                        else
                        {
                            status[0] = "运行-将“使能设定值”设置为“1” (p1142-p1152)"; status[1] = "Operation - set (enable  setpoint) = 1 (p1142-p1152)";
                        }
                        break;
                    case "11":
                        status[0] = "运行-将“使能速度控制”设置为“1” (p0856)"; status[1] = "Operation - set (enable speed controller) = 1 (p0856)";
                        break;
                    case "12":
                        status[0] = "运行-冻结斜波发生器-将“斜波发生器启动”设为“1” (p1141)"; status[1] = "Operation RFG frozen, set (RFG start) = 1 (p1141)";
                        break;
                    case "13":
                        status[0] = "运行-将“使能斜波发生器”设置为“1” (p1140)"; status[1] = "Operation - set (enable RFG) = 1 (p1140)";
                        break;
                    case "14":
                        status[0] = "运行-MotID-励磁或制动开启-SS2-STOP-C"; status[1] = "Oper. - MotID excit. running and/or  brake opens SS2 STOP C";
                        break;
                    case "15":
                        status[0] = "运行-打开制动(p1215)"; status[1] = "Operation - open brake (p1215)";
                        break;
                    case "16":
                        status[0] = "运行-通过信号将(ON/OFF1)=1 取消(OFF1)制动"; status[1] = "Operation - withdraw braking with OFF1 using (ON/OFF1) = 1";
                        break;
                    case "17":
                        status[0] = "运行-只能通过OFF2中断OFF3制动"; status[1] = "Operation - braking with OFF3 can only be interrupted with OFF2";
                        break;
                    case "18":
                        status[0] = "运行-在故障时制动-消除故障原因-应答故障"; status[1] = "Operation - brake on fault -remove fault- acknowledge";
                        break;
                    case "19":
                        status[0] = "运行-电枢短路/直流制动生效(p1230,p1231)"; status[1] = "Operation - armature short-circ./DC brake act. (p1230, p1231)";
                        break;
                    case "20":
                        status[0] = "等待启动"; status[1] = "Wait for run-up";
                        break;
                    case "21":
                        status[0] = "运行就绪- 设置“使能运行” = “1” (p0852)"; status[1] = "Ready for operation - set (Enable operation) = 1 (p0852)";
                        break;
                    case "22":
                        status[0] = "运行就绪- 正在去磁(p0347)"; status[1] = "Ready for operation - de-magnetizing running (p0347)";
                        break;
                    case "23":
                        status[0] = "运行就绪- 设置“供电运行” = “1” (p0864)"; status[1] = "Ready for operation - set (Infeed operation)=1 (p0864)";
                        break;
                    case "25":
                        status[0] = "等待 Drive-CliQ 组件自动进行固件升级"; status[1] = "Wait for automatic FW update of DRIVE-CLiQ components";
                        break;
                    // Three-way split: DeviceType ALM with value 31 gives the precharging text,
                    // S120CU gives the commissioning-download text, and any other type the ON/OFF1
                    // text.
                    case "31":
                        if (DeviceType == "S120CU" || DeviceType == "G130CU" || DeviceType == "G150CU" || DeviceType == "SL150CU")
                        {
                            status[0] = "结束调试"; status[1] = "Commissioning tool download active";
                        }
                        else if (DeviceType == "BLM" || DeviceType == "SLM" || DeviceType == "ALM" || DeviceType == "BLM_MV")
                        {
                            status[0] = "接通就绪-预充电正在进行(p0857)"; status[1] = "Ready for switching on - precharging running (p0857)";
                        }
                        else
                        {
                            status[0] = "接通就绪-设置(ON/OFF1) = “0/1” (p0840)"; status[1] = "Ready for switching on - set (ON/OFF1) =0/1 (p0840)";
                        }
                        break;
                    case "32":
                        status[0] = " 接通就绪-设置(ON/OFF1) = “0/1” (p0840)"; status[1] = "Ready for switching on - set (ON/OFF1）=0/1 (p0840)";
                        break;
                    case "33":
                        status[0] = " 移除-复位拓扑结构的错误"; status[1] = "Remove/acknowledge topology error";
                        break;
                    case "35":
                        if (DeviceType == "S120CU" || DeviceType == "G130CU" || DeviceType == "G150CU" || DeviceType == "SL150CU")
                        {
                            status[0] = "执行初步调试"; status[1] = "Carry out first commissioning";
                        }
                        else
                        {
                            status[0] = "接通禁止-执行初步调试(p0010)"; status[1] = "Switching on inhibited - carry out first commissioning (p0010)";
                        }
                        break;
                    case "41":
                        status[0] = "接通禁止-设置(ON/OFF1) = “0” (p0840)"; status[1] = " Switching on inhibited - set （ON/OFF1 ）=0  (p0840)";
                        break;
                    case "42":
                        status[0] = "接通禁止-设置(ON/OFF2) = “0” (p0844-p0845)"; status[1] = "Switching on inhibited - set (ON/OFF2)=1  (p0844-p0845)";
                        break;
                    case "43":
                        status[0] = "接通禁止-设置(ON/OFF3) = “0” (p0848-p0849)"; status[1] = "Switching on inhibited - set (OC/OFF3)=1 (p0848-p0849)";
                        break;
                    case "44":
                        if (DeviceType == "BLM" || DeviceType == "SLM" || DeviceType == "ALM" || DeviceType == "BLM_MV")
                        {
                            status[0] = "接通禁止-给端子EP提供24V电压(硬件)"; status[1] = "Switching on inhibited - connect 24 V to terminal EP (hardware)";
                        }
                        else
                        {
                            status[0] = "接通禁止-给STO端子提供24V电压(硬件)"; status[1] = "Switching on inhibited - supply STO terminal w/ 24 V (hardware)";
                        }
                        break;
                    case "45":
                        status[0] = "接通禁止-消除故障原因-应答故障"; status[1] = "Switching on inhibited - remove fault cause-acknowledge fault";
                        break;
                    case "46":
                        status[0] = "接通禁止-结束调试模式(p0009-p0010)"; status[1] = "Switching on inhibited - exit commissioning mode (p0009-p0010)";
                        break;
                    case "60":
                        if (DeviceType == "BLM" || DeviceType == "SLM" || DeviceType == "ALM" || DeviceType == "BLM_MV")
                        {
                            status[0] = "整流单元禁用/不可运行"; status[1] = "Infeed deactivated/not operational";
                        }
                        else
                        {
                            status[0] = "驱动对象禁用 / 不可运行"; status[1] = "Drive object deactivated/not operational";
                        }
                        break;
                    case "70":
                        status[0] = "初始化"; status[1] = "Initialization";
                        break;
                    case "80":
                        status[0] = "正在复位"; status[1] = "Reset active";
                        break;
                    case "99":
                        status[0] = "软件内部错误"; status[1] = "Internal software error";
                        break;
                    case "101":
                        status[0] = "设定拓扑结构"; status[1] = "Specify topology";
                        break;
                    case "111":
                        status[0] = "插入传动对象"; status[1] = "Insert drive object";
                        break;
                    case "112":
                        status[0] = "删除传动对象"; status[1] = "Delete drive object";
                        break;
                    case "113":
                        status[0] = "修改传动对象号"; status[1] = "Change drive object number";
                        break;
                    case "114":
                        status[0] = "修改组件号"; status[1] = "Change component number";
                        break;
                    case "115":
                        status[0] = "执行参数下载"; status[1] = "Run parameter download";
                        break;
                    case "117":
                        status[0] = "删除组件"; status[1] = "Delete component";
                        break;
                    case "200":
                        status[0] = "等待启动/子系统启动"; status[1] = "Wait for booting/partial booting";
                        break;
                    case "250":
                        status[0] = "设备报告拓扑结构错误"; status[1] = " Device signals a topology error";
                        break;
                    // Any unlisted value, null included, gets this pair asking to check r2.
                    default:
                        status[0] = "无法识别装置状态请查看r2"; status[1] = "Unable to identify device status- please check r2";
                        break;
                }
                return status;
            }
            /// <summary>
            /// 辅助报文
            /// </summary>
            public static void AuxEvent(ThreadParameterStruct[][] EventToSQL)
            {
                // Goes through the jagged array entry by entry, reads status, fault code and alarm
                // code from each entry's drive and publishes one row per entry. The row list and
                // the publish struct are created once and reused for all entries.
                ArrayList alarmandfaultdata = new ArrayList();
                EventPublish.DataToProtocolStruct DataToSQLOutside = new EventPublish.DataToProtocolStruct();
                string[] r2 = new string[2];
                try
                {
                    // One exception anywhere, such as a failed read or an entry with an empty
                    // parameters array, ends both loops; the remaining entries are skipped.
                    for (int i = 0; i < EventToSQL.Count(); i++)
                    {
                        for (int j = 0; j < EventToSQL[i].Count(); j++)
                        {
                            alarmandfaultdata.Add(EventToSQL[i][j].DeviceName);
                            alarmandfaultdata.Add(EventToSQL[i][j].VectorName);
                            string curDate = DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd");
                            // The table suffix is the year and month of the date with '/' turned
                            // into '_', so 'yyyy/MM/dd' gives 'yyyy_MM' and events land in one
                            // table per month.
                            string tableName = curDate.Substring(0, 7).Replace("/", "_");
                            alarmandfaultdata.Add(curDate);
                            alarmandfaultdata.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                            MethodLibrary.ParameterStruct[] ReadInverterParameter = new MethodLibrary.ParameterStruct[3];
                            MethodLibrary.ReadWriteResult ReadResults = new MethodLibrary.ReadWriteResult();
                            // Three reads per drive at index 0: parameter 2 as i16 gives the
                            // status value for Eventr2, and 2131 and 2132 as u16 are used as fault
                            // code and alarm code, with '0' meaning none.
                            string[,] statusParameterNo = new string[,] { { "2", "i16" }, { "2131", "u16" }, { "2132", "u16" } };
                            for (int i9 = 0; i9 < 3; i9++)//读取测试状态和故障报警码
                            {
                                ReadInverterParameter[i9].ParameterNo = statusParameterNo[i9, 0];
                                ReadInverterParameter[i9].ParameterIndex = 0;
                                ReadInverterParameter[i9].ParameterDataType = statusParameterNo[i9, 1];
                                // The drive number comes from the first entry of the element's
                                // parameters array, and the S7 client is the element's own Client.
                                ReadInverterParameter[i9].InverterNo = EventToSQL[i][j].parameters[0].InverterNo;
                            }
                            ReadResults = MethodLibrary.ReadInverterParameterwithIndexbyS7(EventToSQL[i][j].Client, ReadInverterParameter);//测试状态/故障报警码
                            // The six columns after the header are Chinese text, English text,
                            // fault code, alarm code, level and '-'; level is 0 for status only, 1
                            // for alarm and 2 for fault. For example 2131 reading '0' and 2132
                            // reading '7' give 报警, Alarm, 0, A7, 1, -.
                            if (ReadResults.Readresult[1] == "0" && ReadResults.Readresult[2] == "0")
                            {
                                // Uses the element's VectorType, so the same status value can give
                                // different text per VectorType.
                                r2 = Eventr2(EventToSQL[i][j].VectorType, ReadResults.Readresult[0]);
                                alarmandfaultdata.Add(r2[0]); alarmandfaultdata.Add(r2[1]); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("-");
                            }
                            else
                            {
                                // Once the both-zero case is excluded exactly one of the three
                                // checks below matches, so each entry still adds exactly six
                                // columns.
                                if (ReadResults.Readresult[1] != "0" && ReadResults.Readresult[2] == "0")
                                {
                                    // Fault only: the code gets an 'F' prefix, alarm column 0,
                                    // level 2.
                                    alarmandfaultdata.Add("故障"); alarmandfaultdata.Add("Fault"); alarmandfaultdata.Add("F" + ReadResults.Readresult[1]); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("2"); alarmandfaultdata.Add("-");
                                }
                                if (ReadResults.Readresult[1] == "0" && ReadResults.Readresult[2] != "0")
                                {
                                    // Alarm only: the code gets an 'A' prefix, fault column 0,
                                    // level 1.
                                    alarmandfaultdata.Add("报警"); alarmandfaultdata.Add("Alarm"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("A" + ReadResults.Readresult[2]); alarmandfaultdata.Add("1"); alarmandfaultdata.Add("-");
                                }
                                if (ReadResults.Readresult[1] != "0" && ReadResults.Readresult[2] != "0")
                                {
                                    // Both codes set: a single row carries both prefixed codes at
                                    // fault level 2.
                                    alarmandfaultdata.Add("故障"); alarmandfaultdata.Add("Fault"); alarmandfaultdata.Add("F" + ReadResults.Readresult[1]); alarmandfaultdata.Add("A" + ReadResults.Readresult[2]); alarmandfaultdata.Add("2"); alarmandfaultdata.Add("-");
                                }
                            }
                            DataToSQLOutside.SQLname = Program.SQLname;
                            // The date is taken per entry, so entries read across a month change
                            // can go to different tables within one call.
                            DataToSQLOutside.SQLTableName = Program.SQLEventDataSheetName + tableName;
                            DataToSQLOutside.DatatoMySQL = alarmandfaultdata;
                            DataToSQLOutside.Update = false;
                            EventPublish.DataToProtocols(DataToSQLOutside);
                            // Cleared after publishing so the next entry starts with an empty row
                            // in the same list object.
                            alarmandfaultdata.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The log text is the exception followed by the tag 'AuxEvent'.
                    MethodLibrary.WriteLog(LogPath, ex.ToString() + "AuxEvent");
                }
            }

            /// <summary>
            /// Builds event rows from a DataToEvent whose DataToSQL holds four header fields at 0
            /// to 3 (element 2 being the date), the status value at 4, fault code at 5, alarm code
            /// at 6 and a switch at 7. Unlike AuxEvent, codes are written as given without F or A
            /// prefixes, and a fault plus an alarm produce two separate rows.
            /// </summary>
            public static void r2Changed(DataToEvent r2EventToSQL)
            {
                ArrayList alarmandfaultdata = new ArrayList();
                EventPublish.DataToProtocolStruct DataToSQLOutside = new EventPublish.DataToProtocolStruct();
                string[] r2 = new string[2];
                try
                {
                    alarmandfaultdata.Add(r2EventToSQL.DataToSQL[0]);
                    alarmandfaultdata.Add(r2EventToSQL.DataToSQL[1]);
                    alarmandfaultdata.Add(r2EventToSQL.DataToSQL[2]);
                    alarmandfaultdata.Add(r2EventToSQL.DataToSQL[3]);
                    // When element 7's string form is '0' nothing is published.
                    if (r2EventToSQL.DataToSQL[7].ToString() != "0")
                    {
                        if (r2EventToSQL.DataToSQL[5].ToString() == "0" && r2EventToSQL.DataToSQL[6].ToString() == "0")
                        {
                            // Status text comes from Eventr2 keyed by the VectorType carried in
                            // the event.
                            r2 = Eventr2(r2EventToSQL.VectorType, r2EventToSQL.DataToSQL[4].ToString());
                            alarmandfaultdata.Add(r2[0]); alarmandfaultdata.Add(r2[1]); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("-");
                            DataToSQLOutside.SQLname = Program.SQLname;
                            // Element 2 must start with 'yyyy/MM' for the table suffix; a string
                            // shorter than 7 characters makes Substring throw, which the catch
                            // below logs.
                            DataToSQLOutside.SQLTableName = Program.SQLEventDataSheetName + r2EventToSQL.DataToSQL[2].ToString().Substring(0, 7).Replace("/", "_");
                            DataToSQLOutside.DatatoMySQL = alarmandfaultdata;
                            DataToSQLOutside.Update = false;
                            EventPublish.DataToProtocols(DataToSQLOutside);
                        }
                        else
                        {
                            // Fault code alone: element 5 fills the fault column as given, alarm
                            // column 0, level 2.
                            if (r2EventToSQL.DataToSQL[5].ToString() != "0" && r2EventToSQL.DataToSQL[6].ToString() == "0")
                            {
                                alarmandfaultdata.Add("故障"); alarmandfaultdata.Add("Fault"); alarmandfaultdata.Add(r2EventToSQL.DataToSQL[5].ToString()); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("2"); alarmandfaultdata.Add("-");
                                DataToSQLOutside.SQLname = Program.SQLname;
                                DataToSQLOutside.SQLTableName = Program.SQLEventDataSheetName + r2EventToSQL.DataToSQL[2].ToString().Substring(0, 7).Replace("/", "_");
                                DataToSQLOutside.DatatoMySQL = alarmandfaultdata;
                                DataToSQLOutside.Update = false;
                                EventPublish.DataToProtocols(DataToSQLOutside);
                                alarmandfaultdata.Clear();
                            }
                            // Alarm code alone: element 6 fills the alarm column, fault column 0,
                            // level 1.
                            if (r2EventToSQL.DataToSQL[6].ToString() != "0" && r2EventToSQL.DataToSQL[5].ToString() == "0")
                            {
                                alarmandfaultdata.Add("报警"); alarmandfaultdata.Add("Alarm"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add(r2EventToSQL.DataToSQL[6].ToString()); alarmandfaultdata.Add("1"); alarmandfaultdata.Add("-");
                                DataToSQLOutside.SQLname = Program.SQLname;
                                DataToSQLOutside.SQLTableName = Program.SQLEventDataSheetName + r2EventToSQL.DataToSQL[2].ToString().Substring(0, 7).Replace("/", "_");
                                DataToSQLOutside.DatatoMySQL = alarmandfaultdata;
                                DataToSQLOutside.Update = false;
                                EventPublish.DataToProtocols(DataToSQLOutside);
                                alarmandfaultdata.Clear();
                            }
                            // Both codes set: the fault row goes out first with alarm column 0,
                            // then an alarm row with fault column 0 and level 1 is published on
                            // its own.
                            if (r2EventToSQL.DataToSQL[6].ToString() != "0" && r2EventToSQL.DataToSQL[5].ToString() != "0")
                            {
                                alarmandfaultdata.Add("故障"); alarmandfaultdata.Add("Fault"); alarmandfaultdata.Add(r2EventToSQL.DataToSQL[5].ToString()); alarmandfaultdata.Add("0"); alarmandfaultdata.Add("2"); alarmandfaultdata.Add("-");
                                DataToSQLOutside.SQLname = Program.SQLname;
                                DataToSQLOutside.SQLTableName = Program.SQLEventDataSheetName + r2EventToSQL.DataToSQL[2].ToString().Substring(0, 7).Replace("/", "_");
                                DataToSQLOutside.DatatoMySQL = alarmandfaultdata;
                                DataToSQLOutside.Update = false;
                                EventPublish.DataToProtocols(DataToSQLOutside);
                                alarmandfaultdata.Clear();
                                // The header fields are added again because Clear above removed
                                // them along with the fault columns.
                                alarmandfaultdata.Add(r2EventToSQL.DataToSQL[0]);
                                alarmandfaultdata.Add(r2EventToSQL.DataToSQL[1]);
                                alarmandfaultdata.Add(r2EventToSQL.DataToSQL[2]);
                                alarmandfaultdata.Add(r2EventToSQL.DataToSQL[3]);
                                alarmandfaultdata.Add("报警"); alarmandfaultdata.Add("Alarm"); alarmandfaultdata.Add("0"); alarmandfaultdata.Add(r2EventToSQL.DataToSQL[6].ToString()); alarmandfaultdata.Add("1"); alarmandfaultdata.Add("-");
                                DataToSQLOutside.SQLname = Program.SQLname;
                                DataToSQLOutside.SQLTableName = Program.SQLEventDataSheetName + r2EventToSQL.DataToSQL[2].ToString().Substring(0, 7).Replace("/", "_");
                                DataToSQLOutside.DatatoMySQL = alarmandfaultdata;
                                DataToSQLOutside.Update = false;
                                EventPublish.DataToProtocols(DataToSQLOutside);
                                alarmandfaultdata.Clear();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The log carries the partial row gathered before the failure, joined with
                    // commas, followed by the exception.
                    MethodLibrary.WriteLog(LogPath, "r2事件处理有误，" + string.Join(",", (string[])alarmandfaultdata.ToArray(typeof(string))) + "," + ex.ToString());
                }
            }
        }
    }
}
