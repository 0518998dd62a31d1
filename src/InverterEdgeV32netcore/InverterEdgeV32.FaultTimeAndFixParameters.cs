/*
 * Turns fault stamps, given as runtime days plus milliseconds, into wall-clock coming and going
 * times and a duration. It also reads fixed parameter sets from each drive over S7 and writes them
 * as database rows, and starts an external analysis program. FaultTime reads the drive's current
 * runtime counter, subtracts each stamp from it, and then subtracts those spans from the local
 * clock. FixParameters reads the existing parameter table once, then reads the configuration
 * parameters for every non-empty group through the group's first entry and reuses them in each
 * entry's row. Each row is laid out in a fixed column order and sent to DataToProtocols, as an
 * update when a row with the same device and vector name exists and as an insert otherwise.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections;
using System.Diagnostics;
using static InverterEdgeV32netcore.MethodLibrary;
using static InverterEdgeV32netcore.EventPublish;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Returns three strings: the coming time, the going time and the duration in minutes
            /// with two decimals. The four stamp arguments are parsed with Convert.ToInt64, so they
            /// must hold whole numbers, and they are subtracted from the runtime read here, so they
            /// must use the same days-plus-milliseconds scale.
            /// </summary>
            public static string[] FaultTime(S7Struct client, string cutype, string cometimeday, string gotimeday, string comtimems, string gotimems)
            {
                // The catch only logs, and the array is still returned, so any slot not reached
                // before an exception stays null.
                string[] faulttiems = new string[3];
                try
                {
                    // readresult holds the current runtime as [0] = milliseconds into the day and
                    // [1] = whole days, the layout both branches below produce.
                    string[] readresult = new string[2];
                    ParameterStruct[] parameter = new ParameterStruct[2];
                    MethodLibrary.ReadWriteResult paraValues = new MethodLibrary.ReadWriteResult();
                    // Parameter 969 is requested with two u32 indices, but only index 0 is used,
                    // as a total runtime in milliseconds.
                    ParameterStruct[] p969Parameters = new ParameterStruct[2];
                    MethodLibrary.ReadWriteResult p969Values = new MethodLibrary.ReadWriteResult();
                    // Int64 keeps the day count × 86,400,000 products from overflowing int for
                    // large day counts.
                    Int64 totlaservicetimespan; Int64 totlaservicetimespanday; Int64 totlaservicetimespanmsleft;
                    Int64 totlaservicetimespanhour; Int64 totlaservicetimespanminute; Int64 totlaservicetimespansecond;
                    DateTime starttime;
                    //策略电柜运行时间（天数+ms数）
                    for (int i = 0; i < 2; i++)
                    {
                        // Indices 0 and 1 of 3102 supply the milliseconds and the days, in the
                        // same order as readresult, and every entry targets inverter 1.
                        parameter[i].InverterNo = 1;//变频器号
                        parameter[i].ParameterNo = "3102";//参数号
                        parameter[i].ParameterDataType = "u32";//数据类型                  
                        parameter[i].ParameterIndex = i;//参数下标
                        p969Parameters[i].InverterNo = 1;
                        p969Parameters[i].ParameterNo = "969";
                        p969Parameters[i].ParameterDataType = "u32";
                        p969Parameters[i].ParameterIndex = i;
                    }
                    // For cutype "G120" the runtime comes from 969 index 0 as a single millisecond
                    // count and is split here; for any other cutype it comes from 3102, whose two
                    // indices are copied as they are.
                    if (cutype == "G120")
                    {
                        // The loop body runs once, and the readresult[0] it stores is overwritten
                        // by the split below.
                        for (int i = 0; i < 1; i++)
                        {
                            p969Values = ReadInverterParameterwithIndexbyS7(client, p969Parameters);
                            readresult[i] = p969Values.Readresult[i];
                        }
                        // A day is 86,400,000 ms. For example, a reading of 90,000,000 gives 1 day
                        // and a remainder of 3,600,000 ms.
                        UInt32 runtimeday = Convert.ToUInt32(p969Values.Readresult[0]) / (1000 * 3600 * 24);//运行时间（天）
                        UInt32 runtimeleft = Convert.ToUInt32(p969Values.Readresult[0]) % (1000 * 3600 * 24);//运行剩余时间（ms）
                        // Stored in the same order as the 3102 branch: the remainder first, then
                        // the days.
                        readresult[0] = runtimeleft.ToString();
                        readresult[1] = runtimeday.ToString();
                    }
                    else
                    {
                        // Each pass issues the full two-index read and keeps the index matching
                        // the pass, so [0] and [1] come from separate reads.
                        for (int i = 0; i < 2; i++)
                        {
                            paraValues = ReadInverterParameterwithIndexbyS7(client, parameter);
                            readresult[i] = paraValues.Readresult[i];
                        }
                    }

                    //故障时间计算
                    //comming故障发生时间
                    totlaservicetimespan = (Convert.ToInt64(readresult[1]) - Convert.ToInt64(cometimeday)) * (1000 * 3600 * 24) + Convert.ToInt64(readresult[0]) - Convert.ToInt64(comtimems);
                    // The span from the coming stamp to now is (now days − stamp days) ×
                    // 86,400,000 + now ms − stamp ms. For example, now at day 10 and 3,600,000 ms,
                    // with a stamp at day 9 and 7,200,000 ms, gives 82,800,000 ms.
                    totlaservicetimespanday = totlaservicetimespan / (1000 * 3600 * 24);                    
                    // Each unit is taken from the remainder left by the larger units, and
                    // milliseconds below one second are dropped. The 82,800,000 ms example splits
                    // into 0 days, 23 hours, 0 minutes and 0 seconds.
                    totlaservicetimespanhour = (totlaservicetimespan % (1000 * 3600 * 24)) / (1000 * 3600);
                    totlaservicetimespanminute = (totlaservicetimespan % (1000 * 3600 * 24)) % (1000 * 3600) / (1000 * 60);
                    totlaservicetimespansecond = (totlaservicetimespan % (1000 * 3600 * 24)) % (1000 * 3600) % (1000 * 60) / 1000;
                    // The span is subtracted unit by unit from the clock at the moment of the
                    // call, so the result depends on when FaultTime runs and not only on its
                    // inputs. In the example, the coming time is 23 hours before now.
                    starttime = DateTime.Now;
                    starttime = starttime.ToLocalTime();
                    starttime=starttime.AddDays(-totlaservicetimespanday);
                    starttime=starttime.AddHours(-totlaservicetimespanhour);
                    starttime=starttime.AddMinutes(-totlaservicetimespanminute);
                    starttime=starttime.AddSeconds(-totlaservicetimespansecond);                    
                    // ToString() uses the current culture's default date and time format.
                    faulttiems[0] = starttime.ToString();
                    //gomming故障发生时间
                    totlaservicetimespan = (Convert.ToInt64(readresult[1]) - Convert.ToInt64(gotimeday)) * (1000 * 3600 * 24) + Convert.ToInt64(readresult[0]) - Convert.ToInt64(gotimems);
                    // Same steps as for the coming time, but measured from the going stamp.
                    totlaservicetimespanday = totlaservicetimespan / (1000 * 3600 * 24);                   
                    totlaservicetimespanhour = (totlaservicetimespan % (1000 * 3600 * 24)) / (1000 * 3600);
                    totlaservicetimespanminute = (totlaservicetimespan % (1000 * 3600 * 24)) % (1000 * 3600) / (1000 * 60);
                    totlaservicetimespansecond = (totlaservicetimespan % (1000 * 3600 * 24)) % (1000 * 3600) % (1000 * 60) / 1000;
                    // DateTime.Now is read again here, so the two results can rest on slightly
                    // different clock readings.
                    starttime = DateTime.Now;
                    starttime = starttime.ToLocalTime();
                    starttime = starttime.AddDays(-totlaservicetimespanday);
                    starttime = starttime.AddHours(-totlaservicetimespanhour);
                    starttime = starttime.AddMinutes(-totlaservicetimespanminute);
                    starttime = starttime.AddSeconds(-totlaservicetimespansecond);                    
                    faulttiems[1] = starttime.ToString();
                    //故障持续时间,单位min
                    totlaservicetimespan = (Convert.ToInt64(gotimeday) - Convert.ToInt64(cometimeday)) * (1000 * 3600 * 24) + Convert.ToInt64(gotimems) - Convert.ToInt64(comtimems);
                    // The duration needs no drive reading: it is the going stamp minus the coming
                    // stamp in milliseconds, divided by 60,000. For example, 90,000 ms gives
                    // "1.50".
                    faulttiems[2] = (Convert.ToDouble(totlaservicetimespan) / (1000 * 60)).ToString("0.00");

                }
                catch (Exception e)
                {
                    // Exceptions from reading, parsing or date arithmetic are logged with the
                    // method name appended, and the method then returns normally.
                    WriteLog(LogPath, e.ToString() + "FaultTime");
                }
                return faulttiems;
            }
            /// <summary>
            /// S7协议读取变频器参数
            /// </summary>
            /// <param name="Fixparameters"></param>
            public static void FixParameters(ThreadParameterStruct[][] Fixparameters)
            {
                // Created once and reused for every entry and every matching row. The catch below
                // logs whatever list it last held.
                DataToProtocolStruct datatoprotocol = new DataToProtocolStruct();
                try
                {                                        
                    // The table is read once per call, so rows inserted during this call are not
                    // seen when later entries are matched. Column 1 holds the device name and
                    // column 2 the vector name.
                    DataTable DT = MySQL.ReadDataFromSQL(SQLname, SQLInverterParameter);
                    // Fixparameters is jagged: each inner array is a group of entries, and empty
                    // groups are skipped entirely.
                    for (int i = 0; i < Fixparameters.Count(); i++)
                    {
                        // CUfixparameters is indexed as [row, 0] = parameter number and [row, 1] =
                        // data type, so Length / 2 is its row count. MMfixparameters and
                        // SL150MMfixparameters below are used the same way.
                        ParameterStruct[] Customerfix = new ParameterStruct[CUfixparameters.Length / 2];
                        if (Fixparameters[i].Count() != 0)
                        {                            
                            ReadWriteResult Configuration = new ReadWriteResult();
                            #region 读配置文件信息
                            for (int h = 0; h < CUfixparameters.Length / 2; h++)
                            {
                                // The configuration is read once per group with the first entry's
                                // inverter number and client, at index 0 of every parameter. Its
                                // results [1] and [0] go into every row built for the group.
                                Customerfix[h].InverterNo = Fixparameters[i][0].parameters[0].InverterNo;
                                Customerfix[h].ParameterNo = CUfixparameters[h, 0];
                                Customerfix[h].ParameterDataType = CUfixparameters[h, 1];
                                Customerfix[h].ParameterIndex = 0;
                            }
                            Configuration = ReadInverterParameterwithIndexbyS7(Fixparameters[i][0].Client, Customerfix);
                            #endregion

                            for (int j = 0; j < Fixparameters[i].Count(); j++)
                            {
                                // Sized to the full MMfixparameters row count. The MM branch fills
                                // every slot, either from a read or with the placeholder "0.1".
                                ParameterStruct[] MManuallyparametersvalues = new ParameterStruct[MMfixparameters.Length / 2];
                                ParameterStruct[] MManuallyparameters;
                                // Row values in column order. The first three are the device name,
                                // the vector name and the current date as yyyy/MM/dd.
                                ArrayList DatatoMySQL = new ArrayList();

                                UInt32 readchecknumber;
                                ReadWriteResult MManuallyparametersvalue = new ReadWriteResult();

                                DatatoMySQL.Add(Fixparameters[i][j].DeviceName);
                                DatatoMySQL.Add(Fixparameters[i][j].VectorName);
                                DatatoMySQL.Add(String.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));

                                
                                #region 读手动输入的参数
                                //SINAMICS S120 M 
                                if (Fixparameters[i][j].VectorType == "S120MM" || Fixparameters[i][j].VectorType == "G120" || Fixparameters[i][j].VectorType == "G150MM"
                                    || Fixparameters[i][j].VectorType == "G130MM" || Fixparameters[i][j].VectorType == "GL150MM" || Fixparameters[i][j].VectorType == "GM150MM")
                                {
                                    // The i16 value of 1300 decides how the MM parameter table is
                                    // split into two reads.
                                    ParameterStruct[] version = new ParameterStruct[1];
                                    version[0].ParameterNo = "1300";
                                    version[0].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    version[0].ParameterDataType = "i16";
                                    version[0].ParameterIndex = 0;
                                    MethodLibrary.ReadWriteResult vers = ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, version);
                                    int firstReadCount = 0;
                                    int secondReadStart = 0;
                                    bool skipsIndex16 = false;
                                    // Below 20, only table rows 0–12 and 17 onward are read, and
                                    // rows 13–16 get "0.1". At 20 or above, rows 0–15 are read and
                                    // the second read starts at row 16, so no row is skipped.
                                    if (Convert.ToInt16(vers.Readresult[0]) < 20)
                                    {
                                        firstReadCount = 13;
                                        secondReadStart = 17;
                                        skipsIndex16 = true;
                                    }
                                    else
                                    {
                                        firstReadCount = 16;
                                        secondReadStart = 16;
                                        skipsIndex16 = false;
                                    }
                                    // The first read covers table rows 0 to firstReadCount − 1,
                                    // each at index 0.
                                    MManuallyparameters = new ParameterStruct[firstReadCount];                                   
                                    for (int k = 0; k < firstReadCount; k++)
                                    {
                                        MManuallyparameters[k].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                        MManuallyparameters[k].ParameterNo = MMfixparameters[k, 0];
                                        MManuallyparameters[k].ParameterDataType = MMfixparameters[k, 1];
                                        MManuallyparameters[k].ParameterIndex = 0;
                                    }
                                    MManuallyparametersvalue = ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, MManuallyparameters);

                                    // Results are copied by position, so Readresult must come back
                                    // in the same order as the request.
                                    for (int k = 0; k < firstReadCount; k++)
                                    {
                                        MManuallyparametersvalues[k].InverterNo = MManuallyparameters[k].InverterNo;
                                        MManuallyparametersvalues[k].ParameterNo = MManuallyparameters[k].ParameterNo;
                                        MManuallyparametersvalues[k].ParameterValue = MManuallyparametersvalue.Readresult[k];                                        
                                    }
                                    // Fills rows firstReadCount to 15 with "0.1"; with a count of
                                    // 13, that is rows 13, 14 and 15.
                                    if (firstReadCount < 16)
                                    {
                                        for (int k = 0; k < 16 - firstReadCount; k++)
                                        {
                                            MManuallyparametersvalues[firstReadCount + k].ParameterValue = "0.1";
                                        }
                                    }
                                    
                                    // The second read covers from secondReadStart to the end of
                                    // MMfixparameters. Its result is mapped back with the offset k
                                    // - secondReadStart.
                                    MManuallyparameters = new ParameterStruct[MMfixparameters.Length / 2 - secondReadStart];
                                    MManuallyparametersvalue = new ReadWriteResult();
                                    // Row 16 falls outside both reads when the split is 13/17, so
                                    // it gets the same placeholder.
                                    if (skipsIndex16)
                                    {
                                        MManuallyparametersvalues[16].ParameterValue = "0.1";
                                    }
                                    // For example, with secondReadStart 17, table row 17 goes into
                                    // request slot 0 and row 18 into slot 1.
                                    for (int k = secondReadStart; k < MMfixparameters.Length / 2; k++)
                                    {
                                        MManuallyparameters[k - secondReadStart].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                        MManuallyparameters[k - secondReadStart].ParameterNo = MMfixparameters[k, 0];
                                        MManuallyparameters[k - secondReadStart].ParameterDataType = MMfixparameters[k, 1];
                                        MManuallyparameters[k - secondReadStart].ParameterIndex = 0;                                        
                                    }
                                    MManuallyparametersvalue = ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, MManuallyparameters);
                                    for (int k = secondReadStart; k < MMfixparameters.Length / 2; k++)
                                    {
                                        MManuallyparametersvalues[k].InverterNo = MManuallyparameters[k - secondReadStart].InverterNo;
                                        MManuallyparametersvalues[k].ParameterNo = MManuallyparameters[k - secondReadStart].ParameterNo;
                                        MManuallyparametersvalues[k].ParameterValue = MManuallyparametersvalue.Readresult[k - secondReadStart];
                                    }

                                    #region 赋值到datatable                                          
                                    // Column order: values 0 and 1, configuration result [1],
                                    // values 2 through the second-to-last, the last value, then
                                    // configuration result [0]. After the three leading fields,
                                    // value k for k ≥ 2 lands at list position k + 4, so the
                                    // positions 12 and 15–20 scaled below hold values 8 and 11–16.
                                    DatatoMySQL.Add(MManuallyparametersvalues[0].ParameterValue);
                                    DatatoMySQL.Add(MManuallyparametersvalues[1].ParameterValue);
                                    DatatoMySQL.Add(Configuration.Readresult[1]);
                                    // For G120, values 2 and 3 are written as "0" whatever was
                                    // read.
                                    if(Fixparameters[i][j].VectorType == "G120")
                                    {
                                        MManuallyparametersvalues[2].ParameterValue = "0";
                                        MManuallyparametersvalues[3].ParameterValue = "0";
                                    }
                                    // The bound stops before the last element, which the next line
                                    // appends. Both bounds equal the MMfixparameters row count,
                                    // because the array was sized from it.
                                    for (int k = 2; k < MManuallyparametersvalues.Length - 1; k++)
                                    {
                                        DatatoMySQL.Add(MManuallyparametersvalues[k].ParameterValue);
                                    }
                                    DatatoMySQL.Add(MManuallyparametersvalues[MMfixparameters.Length / 2 - 1].ParameterValue);
                                    DatatoMySQL.Add(Configuration.Readresult[0]);
                                    bool testupdate = false;
                                    // Every row matching both names triggers its own update call
                                    // with the same list, so duplicate rows get duplicate updates.
                                    for (int k = 0; k < DT.Rows.Count; k++)
                                    {
                                        if (DT.Rows[k][1].ToString() == Fixparameters[i][j].DeviceName && DT.Rows[k][2].ToString() == Fixparameters[i][j].VectorName)
                                        {                                           
                                            datatoprotocol.SQLname = SQLname;
                                            datatoprotocol.SQLTableName = SQLInverterParameter;
                                            // When P505 is "2", these columns are turned from
                                            // percent into absolute values using the P2000 array.
                                            // For example, 50 with a reference of 1500 gives
                                            // 750.00. Only the first match scales the list.
                                            if (Fixparameters[i][j].P505 == "2" && !testupdate)
                                            {
                                                // Position 12 uses P2000[2], positions 15–16 use
                                                // P2000[0], 17–18 use P2000[4] and 19–20 use
                                                // P2000[3]. The list entries are overwritten in
                                                // place, so for example 80 with a reference of 50
                                                // becomes "40.00".
                                                DatatoMySQL[12] = (Convert.ToSingle(DatatoMySQL[12]) * Convert.ToSingle(Fixparameters[i][j].P2000[2]) / 100).ToString("0.00");
                                                DatatoMySQL[15] = (Convert.ToSingle(DatatoMySQL[15]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                                DatatoMySQL[16] = (Convert.ToSingle(DatatoMySQL[16]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                                DatatoMySQL[17] = (Convert.ToSingle(DatatoMySQL[17]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                                DatatoMySQL[18] = (Convert.ToSingle(DatatoMySQL[18]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                                DatatoMySQL[19] = (Convert.ToSingle(DatatoMySQL[19]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                                DatatoMySQL[20] = (Convert.ToSingle(DatatoMySQL[20]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");

                                                datatoprotocol.DatatoMySQL = DatatoMySQL;
                                            }
                                            else
                                            {
                                                datatoprotocol.DatatoMySQL = DatatoMySQL;
                                            }
                                            datatoprotocol.Update = true;
                                            datatoprotocol.DeviceName = Fixparameters[i][j].DeviceName;
                                            datatoprotocol.InverterName = Fixparameters[i][j].VectorName;
                                            DataToProtocols(datatoprotocol);
                                            // Marks that at least one row matched. This selects
                                            // update over insert below and keeps later matches
                                            // from rescaling the list.
                                            testupdate = true;
                                        }
                                    }
                                    // No matching row, so the list is sent with Update false and
                                    // scaled the same way when P505 is "2".
                                    if (!testupdate)
                                    {
                                        datatoprotocol.SQLname = SQLname;
                                        datatoprotocol.SQLTableName = SQLInverterParameter;
                                        if (Fixparameters[i][j].P505 == "2")
                                        {
                                            DatatoMySQL[12] = (Convert.ToSingle(DatatoMySQL[12]) * Convert.ToSingle(Fixparameters[i][j].P2000[2]) / 100).ToString("0.00");
                                            DatatoMySQL[15] = (Convert.ToSingle(DatatoMySQL[15]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                            DatatoMySQL[16] = (Convert.ToSingle(DatatoMySQL[16]) * Convert.ToSingle(Fixparameters[i][j].P2000[0]) / 100).ToString("0.00");
                                            DatatoMySQL[17] = (Convert.ToSingle(DatatoMySQL[17]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                            DatatoMySQL[18] = (Convert.ToSingle(DatatoMySQL[18]) * Convert.ToSingle(Fixparameters[i][j].P2000[4]) / 100).ToString("0.00");
                                            DatatoMySQL[19] = (Convert.ToSingle(DatatoMySQL[19]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");
                                            DatatoMySQL[20] = (Convert.ToSingle(DatatoMySQL[20]) * Convert.ToSingle(Fixparameters[i][j].P2000[3]) / 100).ToString("0.00");

                                            datatoprotocol.DatatoMySQL = DatatoMySQL;
                                        }
                                        else
                                        {                                            
                                            datatoprotocol.DatatoMySQL = DatatoMySQL;
                                        }
                                        datatoprotocol.Update = false;
                                        DataToProtocols(datatoprotocol);
                                    }
                                    DatatoMySQL.Clear();
                                    #endregion
                                }
                                //SL150MM
                                if (Fixparameters[i][j].VectorType == "SL150MM")
                                {
                                    // SL150MM reads the whole SL150MMfixparameters table in one
                                    // request, with no version check. A VectorType that matches
                                    // neither branch adds nothing beyond the three header fields.
                                    ParameterStruct[] Paravalues = new ParameterStruct[SL150MMfixparameters.Length / 2];                                    
                                    ReadWriteResult Parametervalue;
                                    for (int m = 0; m < SL150MMfixparameters.Length / 2; m++)
                                    {
                                        Paravalues[m].ParameterDataType = SL150MMfixparameters[m, 1];
                                        Paravalues[m].ParameterIndex = 0;
                                        Paravalues[m].ParameterNo = SL150MMfixparameters[m, 0];
                                        Paravalues[m].InverterNo = Fixparameters[i][j].parameters[0].InverterNo;
                                    }
                                    Parametervalue = ReadInverterParameterwithIndexbyS7(Fixparameters[i][j].Client, Paravalues);
                                    // The row follows the MM column layout, with "0" in the
                                    // columns not read here: "0", "0", configuration [1], results
                                    // 0 and 1, two more "0", results 2 through the second-to-last,
                                    // "0", the last result, then configuration [0].
                                    DatatoMySQL.Add("0");
                                    DatatoMySQL.Add("0");
                                    DatatoMySQL.Add(Configuration.Readresult[1]);
                                    DatatoMySQL.Add(Parametervalue.Readresult[0]);
                                    DatatoMySQL.Add(Parametervalue.Readresult[1]);
                                    DatatoMySQL.Add("0");
                                    DatatoMySQL.Add("0");
                                    // Length / 2 − 3 passes copy results 2 to Length / 2 − 2. For
                                    // example, with 10 rows that is results 2 to 8, and result 9
                                    // is added after the extra "0".
                                    for (int k = 0; k < SL150MMfixparameters.Length / 2 - 3; k++)
                                    {
                                        DatatoMySQL.Add(Parametervalue.Readresult[k + 2]);
                                    }
                                    DatatoMySQL.Add("0");
                                    DatatoMySQL.Add(Parametervalue.Readresult[SL150MMfixparameters.Length / 2-1]);
                                    DatatoMySQL.Add(Configuration.Readresult[0]);
                                    // Matching and the choice between update and insert follow the
                                    // MM branch, but no P505 scaling is applied here.
                                    bool testupdate = false;
                                    for (int k = 0; k < DT.Rows.Count; k++)
                                    {
                                        if (DT.Rows[k][1].ToString() == Fixparameters[i][j].DeviceName && DT.Rows[k][2].ToString() == Fixparameters[i][j].VectorName)
                                        {                                            
                                            datatoprotocol.SQLname = SQLname;
                                            datatoprotocol.SQLTableName = SQLInverterParameter;
                                            datatoprotocol.DatatoMySQL = DatatoMySQL;
                                            datatoprotocol.Update = true;
                                            datatoprotocol.DeviceName = Fixparameters[i][j].DeviceName;
                                            datatoprotocol.InverterName = Fixparameters[i][j].VectorName;
                                            DataToProtocols(datatoprotocol);
                                            testupdate = true;
                                        }                                        
                                    }
                                    if(!testupdate)
                                    {
                                        datatoprotocol.SQLname = SQLname;
                                        datatoprotocol.SQLTableName = SQLInverterParameter;                                        
                                        datatoprotocol.DatatoMySQL = DatatoMySQL;
                                        datatoprotocol.Update = false;
                                        DataToProtocols(datatoprotocol);
                                    }
                                    DatatoMySQL.Clear();
                                }
                                #endregion
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The log includes the row list datatoprotocol last held, converted to a
                    // string array, or an empty list when none was set.
                    WriteLog(LogPath, e.ToString() + "FixParameters" + String.Join(",", (string[])datatoprotocol.DatatoMySQL?.ToArray(typeof(string)) ?? new string[0]));
                }
            }
            /// <summary>
            /// 结圈算法，启用进程
            /// </summary>
            public static void startEXE()
            {
                //创建新进程               
                ProcessStartInfo p = new ProcessStartInfo();
                //设置运行的命令行文件问exe文件
                p.FileName = "AnalyzingMyDrive_V3.0.exe";
                // The program is looked for in a "bin" folder under the application base
                // directory, built by plain string concatenation, and that folder is also its
                // working directory.
                string dir = System.AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "bin";
                //设置文件的目录
                p.WorkingDirectory = dir;
                // Path.Combine turns the bare file name into a full path inside that folder.
                p.FileName = System.IO.Path.Combine(dir, p.FileName);

                // WaitForExit blocks the calling thread until the external program ends, and the
                // using block disposes the Process object afterwards.
                try
                {
                    //启动进程
                    using (Process proc = Process.Start(p)) proc.WaitForExit();

                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // Only Win32Exception is caught, which Process.Start throws for example when
                    // the file cannot be found; any other exception reaches the caller.
                    WriteLog(MethodLibLogpath, "系统找不到指定的文件。/r{0}" + ex.ToString());
                }
            }
        }
    }
}
