/*
 * Reads fault and alarm history from inverters over S7 and records new entries in MySQL through
 * EventPublish.DataToProtocols. FaultAlarmRecord loads the stored last-fault table once. For each
 * inverter it calls GetLastFaultValue to get the newest fault and alarm fields, compares them with
 * that inverter's row, and inserts or updates the row when they differ. For inverters whose row
 * was inserted or changed, the fault buffer is read in blocks and its non-zero entries are written
 * to the fault sheet. A second pass then walks the alarm buffer until it meets the stored alarm.
 * LastFault is the three-field equality test both passes use to find where already-recorded
 * history starts, and the per-inverter flag arrays carry the first pass's outcome into the alarm
 * pass, so the passes must run in this order.
 */
using Microsoft.EntityFrameworkCore;
using MySqlConnector;
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Net.Sockets;

namespace InverterEdgeV32netcore
{
    internal partial class InverterEdgeV32
    {
        public partial class Program
        {
            /// <summary>
            /// Arrays are sized per group and per inverter from Fault, so Fault[j] may differ in
            /// length; each Fault[j][i].parameters must have at least one entry, since its
            /// InverterNo picks the drive. Any exception, whether from a read, a parse or an index,
            /// lands in the catch at the end. It is logged there and stops the pass for every
            /// inverter not yet handled.
            /// </summary>
            public static void FaultAlarmRecord(ThreadParameterStruct[][] Fault)
            {
                //故障记录；上一次故障整体记录；报警记录入口函数；
                // Record of all the faults and alarms
                ArrayList FaultDatetoMySQL = new ArrayList();
                ArrayList LastFaultDatetoMySQL = new ArrayList();
                ArrayList AlarmDatetoMySQL = new ArrayList();

                //读取存储的MySQL数据
                DataTable FaultRecordData = MySQL.ReadDataFromSQL(SQLname, SQLLastFaultSheetName);
                DataRow[] row;

                // faultParameterNo is used as a table of rows, with the parameter number in column
                // 0 and the data type in column 1, so Length / 2 is its row count. Row k of
                // ReadFaultParameter holds entries of fault parameter k. The code reaches row 8,
                // so the table needs at least nine rows.
                MethodLibrary.ParameterStruct[][] ReadFaultParameter = new MethodLibrary.ParameterStruct[faultParameterNo.Length / 2][];
                // Request buffer for one S7 read; it is reallocated to the size of each request
                // before entries from ReadFaultParameter are assigned into it.
                MethodLibrary.ParameterStruct[] ReadFaultParameter2 = new MethodLibrary.ParameterStruct[20];
                // Holds the result of one block request; its values are moved into row m before
                // the next block is requested, because the next read replaces it.
                MethodLibrary.ReadWriteResult blockResult;
                // The alarm pass reuses rows 0 to 7 of ReadAlarmParameter, one per alarm slot h,
                // and reads Readresult[8] of each alarm request, so alarmParameterNo needs at
                // least nine rows.
                MethodLibrary.ParameterStruct[][] ReadAlarmParameter = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2][];
                MethodLibrary.ParameterStruct[] ReadAlarmParameter2 = new MethodLibrary.ParameterStruct[20];
                //储存上一次故障的结果；读的结果；
                MethodLibrary.ReadWriteResult[] LastInverterFaultInf = new MethodLibrary.ReadWriteResult[faultParameterNo.Length / 2];
                // InverterFaultInf is reused by the alarm pass: index 1 holds the sampled alarm
                // codes, then indexes 0 to 7 hold one result per alarm slot h, so it needs at
                // least eight entries.
                MethodLibrary.ReadWriteResult[] InverterFaultInf = new MethodLibrary.ReadWriteResult[faultParameterNo.Length / 2];
                //读的时间信息；
                string[][] ParameterFaultTime = new string[Fault.Count()][];
                string[][] ParameterFaultTimeday = new string[Fault.Count()][];
                string[][] ParameterFaultTimems = new string[Fault.Count()][];

                // FaultEqualFlag[j][i] true makes both detail passes skip that inverter. It is set
                // when GetLastFaultValue returned no data or when the compared values equal the
                // stored row.
                bool[][] FaultEqualFlag = new bool[Fault.Count()][];
                // DayEqualFlag[j][i] true means the stored alarm code or alarm field 3 differs
                // from the newest alarm. In that case the alarm pass also writes the alarm that
                // matches the stored one before it stops.
                bool[][] DayEqualFlag = new bool[Fault.Count()][];

                // DatatoProtocol carries writes to the last-fault table and DatatoProtocol2
                // carries writes to the fault sheet; the same variables are refilled for every
                // inverter and every record.
                EventPublish.DataToProtocolStruct DatatoProtocol = new EventPublish.DataToProtocolStruct();

                EventPublish.DataToProtocolStruct DatatoProtocol2 = new EventPublish.DataToProtocolStruct();

                try
                {
                    // First pass: for each inverter, bring the last-fault row in line with the
                    // drive and, when the row was inserted or changed, record the fault buffer.
                    for (int j = 0; j < Fault.Count(); j++)
                    {
                        //first凡是某次进入FaultAlarmRecord函数中，首先对全部Flag进行清零
                        FaultEqualFlag[j] = new bool[Fault[j].Count()];
                        DayEqualFlag[j] = new bool[Fault[j].Count()];
                        ParameterFaultTime[j] = new string[Fault[j].Count()];
                        ParameterFaultTimeday[j] = new string[Fault[j].Count()];
                        ParameterFaultTimems[j] = new string[Fault[j].Count()];
                        for (int i = 0; i < Fault[j].Count(); i++)
                        {
                            // Stays false only when no stored row exists. Otherwise it is set
                            // whenever any compared field differs, and a true value forces the
                            // fault buffer read below regardless of the computed detail count.
                            bool FaultEqualChange = false;//此标志位用于判断故障数据库定点互换控制
                            // Matches rows on the device-name and inverter-name columns. Single
                            // quotes in either name are doubled so they stay inside the filter's
                            // string literals. Only row[0] is used if several rows match.
                            row = FaultRecordData.Select("设备名称 = '" + Fault[j][i].DeviceName?.Replace("'", "''") + " ' and 变频器名称 = '" + Fault[j][i].VectorName?.Replace("'", "''") + "'");
                            // Number of non-zero codes among the eight sampled entries of fault
                            // parameter 1, so it ranges from 0 to 8.
                            int FaultCountFromFirstParameter = 0;

                            string ParameterFaultTimeFromRecord, ParameterFaultTimedayFromRecord;
                            string ParameterFaultTimemsFromRecord;
                            // The comparisons below pair column 4 with the fault code, column 5
                            // with fault field 3, column 7 with the alarm code and column 8 with
                            // alarm field 3. Columns 6 and 9 supply fault field 7 and alarm field
                            // 7 for the LastFault checks.
                            if (row.Count() != 0)//如果查询到的数据行数不为0，说明常规情况，即该变频器在表格中拥有数据行；将其赋值；
                            {
                                ParameterFaultTimeFromRecord = row[0].ItemArray[4].ToString();
                                ParameterFaultTimedayFromRecord = row[0].ItemArray[6].ToString();
                                ParameterFaultTimemsFromRecord = row[0].ItemArray[5].ToString();
                                ParameterFaultTimeday[j][i] = row[0].ItemArray[7].ToString();
                                ParameterFaultTime[j][i] = row[0].ItemArray[9].ToString();
                                ParameterFaultTimems[j][i] = row[0].ItemArray[8].ToString();
                            }
                            else
                            {
                                // Without a row, the LastFault checks compare against these fixed
                                // values. A fault or alarm entry then counts as already recorded
                                // only when its code is "1" and its fields 7 and 3 are both "0".
                                ParameterFaultTimeFromRecord = "1";
                                ParameterFaultTimemsFromRecord = "0";
                                ParameterFaultTimedayFromRecord = "0";
                                ParameterFaultTimeday[j][i] = "1";
                                ParameterFaultTime[j][i] = "0";
                                ParameterFaultTimems[j][i] = "0";
                            }

                            //获取最新故障第1、2部分的值，并赋值给数组；如果读到的值为null，说明未联机，则将FaultFlag赋值为true，
                            string[] getLastFaultData = GetLastFaultValue(Fault[j][i].Client, Fault[j][i].parameters[0].InverterNo);
                            if (getLastFaultData[0] != null)
                            {
                                //将最新故障待上传
                                LastFaultDatetoMySQL.Add(Fault[j][i].DeviceName);
                                LastFaultDatetoMySQL.Add(Fault[j][i].VectorName);
                                //获取系统当前时间对应的本地时间；
                                LastFaultDatetoMySQL.Add(string.Format("{0:yyyy/MM/dd HH:mm:ss}", DateTime.Now.ToLocalTime()));
                                for (int k = 0; k < 8; k++)
                                {
                                    LastFaultDatetoMySQL.Add(getLastFaultData[k]);
                                }
                                LastFaultDatetoMySQL.Add("0");
                                LastFaultDatetoMySQL.Add("0");
                                // With no stored row, a non-empty fault code is inserted with
                                // Update = false. FaultEqualFlag stays false, so the fault and
                                // alarm buffers of this new inverter are examined.
                                if (row.Count() == 0)
                                {
                                    if (getLastFaultData[0] != "")
                                    {
                                        DatatoProtocol.SQLname = SQLname;
                                        DatatoProtocol.SQLTableName = SQLLastFaultSheetName;
                                        DatatoProtocol.DatatoMySQL = LastFaultDatetoMySQL;
                                        DatatoProtocol.Update = false;

                                        //写入SQL
                                        EventPublish.DataToProtocols(DatatoProtocol);

                                        // DatatoMySQL refers to this same list, which is cleared
                                        // as soon as the call returns. DataToProtocols therefore
                                        // has to be finished with its contents before it returns.
                                        LastFaultDatetoMySQL.Clear();
                                    }
                                }
                                else
                                {
                                    // A changed fault code or fault field 3 marks a new fault and
                                    // forces the buffer read.
                                    if ((row[0].ItemArray[4].ToString() != getLastFaultData[0].ToString()) ||
                                        (row[0].ItemArray[5].ToString() != getLastFaultData[1].ToString()))
                                    {
                                        FaultEqualChange = true;
                                    }
                                    // A changed alarm code or alarm field 3 sets DayEqualFlag. The
                                    // alarm pass later uses it to also write the alarm that
                                    // matches the stored one.
                                    if ((row[0].ItemArray[7].ToString() != getLastFaultData[3].ToString()) ||
                                        (row[0].ItemArray[8].ToString() != getLastFaultData[4].ToString()))
                                    {
                                        DayEqualFlag[j][i] = true;
                                    }

                                    //当故障或者故障发生的天数改变；说明是新故障时，会进行存储；否则，不存储；
                                    if ((row[0].ItemArray[4].ToString() != getLastFaultData[0].ToString()) ||
                                        (row[0].ItemArray[5].ToString() != getLastFaultData[1].ToString()) ||
                                        (row[0].ItemArray[7].ToString() != getLastFaultData[3].ToString()) ||
                                        (row[0].ItemArray[8].ToString() != getLastFaultData[4].ToString()))
                                    {
                                        // The update path also sets InverterName and DeviceName to
                                        // pick the row to change. The insert path does not reset
                                        // them, so those fields keep what an earlier update put
                                        // there.
                                        DatatoProtocol.SQLname = SQLname;
                                        DatatoProtocol.SQLTableName = SQLLastFaultSheetName;
                                        DatatoProtocol.DatatoMySQL = LastFaultDatetoMySQL;
                                        DatatoProtocol.Update = true;
                                        DatatoProtocol.InverterName = Fault[j][i].VectorName;
                                        DatatoProtocol.DeviceName = Fault[j][i].DeviceName;

                                        //写入SQL
                                        EventPublish.DataToProtocols(DatatoProtocol);
                                        // Set again here so that a change only in the alarm fields
                                        // also forces the fault buffer read.
                                        FaultEqualChange = true;
                                        LastFaultDatetoMySQL.Clear();
                                    }
                                    else
                                    {
                                        // Stored row equals the drive's values, so both detail
                                        // passes skip this inverter.
                                        FaultEqualFlag[j][i] = true;
                                    }
                                }
                                // The second Clear covers branches that built the list but sent
                                // nothing, such as no row with an empty fault code, so the next
                                // inverter starts from an empty list.
                                LastFaultDatetoMySQL.Clear();
                            }
                            else
                            {
                                FaultEqualFlag[j][i] = true;
                            }

                            //在fault记录中，进一步储存数据
                            if (FaultEqualFlag[j][i] == false)
                            {
                                //进入并开始读取数据信息；
                                int LastFaultDetailCount;
                                // For each fault parameter k, samples indexes 0, 8, ..., 56 (one
                                // entry per block of eight) in a single request.
                                // ReadFaultParameter[k] gets 64 slots so the block read below can
                                // refill it by index.
                                for (int k = 1; k < faultParameterNo.Length / 2; k++)
                                {
                                    ReadFaultParameter[k] = new MethodLibrary.ParameterStruct[64];
                                    ReadFaultParameter2 = new MethodLibrary.ParameterStruct[1];
                                    ReadFaultParameter[0] = new MethodLibrary.ParameterStruct[1];
                                    ReadFaultParameter[0][0] = new MethodLibrary.ParameterStruct();
                                    ReadFaultParameter[0][0].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                    ReadFaultParameter[0][0].ParameterNo = faultParameterNo[0, 0];
                                    ReadFaultParameter[0][0].ParameterIndex = 0;
                                    ReadFaultParameter[0][0].ParameterDataType = faultParameterNo[0, 1];

                                    ReadFaultParameter2[0] = ReadFaultParameter[0][0];
                                    // Every read in this method goes through Fault[j][0].Client,
                                    // the first inverter's client in group j; the drive is chosen
                                    // by the InverterNo taken from Fault[j][i].
                                    ReadFaultParameter[0][0].ParameterValue = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2).Readresult[0];

                                    ReadFaultParameter2 = new MethodLibrary.ParameterStruct[8];

                                    for (int z = 0; z < 8; z++)
                                    {
                                        ReadFaultParameter[k][z] = new MethodLibrary.ParameterStruct();
                                        ReadFaultParameter[k][z].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                        ReadFaultParameter[k][z].ParameterNo = faultParameterNo[k, 0];
                                        ReadFaultParameter[k][z].ParameterDataType = faultParameterNo[k, 1];
                                        // Position z stands for block z: z = 0..7 gives indexes 0,
                                        // 8, ..., 56.
                                        ReadFaultParameter[k][z].ParameterIndex = 8 * z;

                                        ReadFaultParameter2[z] = ReadFaultParameter[k][z];
                                    }

                                    LastInverterFaultInf[k] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);

                                    for (int p = 0; p < 8; p++)
                                    {
                                        ReadFaultParameter[k][p].ParameterValue = LastInverterFaultInf[k].Readresult[p];
                                    }
                                }
                                // Counts non-zero codes among the eight samples of parameter 1.
                                // For example, samples "12", "0", "31", "0", "0", "0", "0", "0"
                                // give a count of 2.
                                for (int t = 0; t < 8; t++)
                                {
                                    ReadFaultParameter[1][t].ParameterValue = LastInverterFaultInf[1].Readresult[t];

                                    if (LastInverterFaultInf[1].Readresult[t] != "0")
                                    {
                                        //发生故障的个数；
                                        FaultCountFromFirstParameter++;
                                    }

                                }

                                // Looks for the sample that equals the stored last fault (code,
                                // field 7, field 3). A match at index 8*i3 gives 8*i3 - 8 when the
                                // index is above 8, otherwise 0, and ends the loop. Each miss sets
                                // 8*count, or 8*(count - 1) when sample 0 holds a code. Example:
                                // count 3 with a match at i3 = 2 (index 16) gives 8; no match with
                                // sample 0 non-zero gives 16.
                                LastFaultDetailCount = 0;
                                int i3 = 0;
                                // Runs count + 1 times; with a count of 0 it runs once and leaves
                                // the result at 0.
                                for (i3 = 0; i3 <= FaultCountFromFirstParameter; i3++)
                                {
                                    if (FaultCountFromFirstParameter != 0)
                                    {
                                        if (LastFault(ReadFaultParameter[1][i3].ParameterValue, ParameterFaultTimeFromRecord, ReadFaultParameter[7][i3].ParameterValue, ReadFaultParameter[3][i3].ParameterValue, ParameterFaultTimedayFromRecord, ParameterFaultTimemsFromRecord))
                                        {
                                            if (ReadFaultParameter[1][i3].ParameterIndex > 8)
                                            {
                                                LastFaultDetailCount = ReadFaultParameter[1][i3].ParameterIndex - 8;
                                            }
                                            else
                                            {
                                                LastFaultDetailCount = 0;
                                            }
                                            break;
                                        }
                                        else
                                        {
                                            if (ReadFaultParameter[1][0].ParameterValue == "0")
                                            {
                                                LastFaultDetailCount = 8 * FaultCountFromFirstParameter;
                                            }

                                            else
                                            {
                                                LastFaultDetailCount = 8 * (FaultCountFromFirstParameter - 1);
                                            }

                                        }
                                    }
                                    //如果等于零；无故障记录；不读后面数据；
                                    else
                                    {
                                        LastFaultDetailCount = 0;
                                    }
                                }

                                // && binds tighter than ||, so the buffer is read when the detail
                                // count is neither 0 nor 8, or when FaultEqualChange is set.
                                // FaultEqualChange is false only for a freshly inserted row, so
                                // every changed existing row is read. The count is always a
                                // multiple of 8, so the read length LastFaultDetailCount + 7 is 8n
                                // + 7: 7, 15, 23, 31 and so on.
                                if (LastFaultDetailCount != 0 && LastFaultDetailCount != 8|| FaultEqualChange)
                                {

                                    // For each fault parameter m, rebuilds entries at consecutive
                                    // indexes 0 to LastFaultDetailCount + 6, replacing the sampled
                                    // ones, and reads them in requests of at most 16 entries.
                                    for (int m = 1; m < faultParameterNo.Length / 2; m++)
                                    {
                                        for (int n = 0; n < LastFaultDetailCount + 7; n++)
                                        {
                                            ReadFaultParameter[m][n] = new MethodLibrary.ParameterStruct();
                                            ReadFaultParameter[m][n].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                            ReadFaultParameter[m][n].ParameterNo = faultParameterNo[m, 0];
                                            ReadFaultParameter[m][n].ParameterDataType = faultParameterNo[m, 1];
                                            ReadFaultParameter[m][n].ParameterIndex = n;
                                        }


                                        // 7 or 15 entries fit in a single request.
                                        if (LastFaultDetailCount + 7 < 16)
                                        {
                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[LastFaultDetailCount + 7];
                                            for (int p = 0; p < LastFaultDetailCount + 7; p++)
                                            {
                                                ReadFaultParameter2[p] = ReadFaultParameter[m][p];

                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);
                                            for (int y = 0; y < LastFaultDetailCount + 7; y++)
                                            {
                                                ReadFaultParameter[m][y].ParameterValue = blockResult.Readresult[y];
                                            }
                                        }
                                        // 23 or 31 entries: one block of 16, then the remaining 7
                                        // or 15.
                                        if (LastFaultDetailCount + 7 < 32 && LastFaultDetailCount + 7 > 16)
                                        {
                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[16];
                                            for (int y = 0; y < 16; y++)
                                            {

                                                ReadFaultParameter2[y] = ReadFaultParameter[m][y];


                                            }

                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);

                                            // The array for the remainder is allocated only after
                                            // the first block's results are taken from blockResult, because
                                            // blockResult is overwritten by the next read.
                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[LastFaultDetailCount + 7 - 16];

                                            for (int z = 0; z < 16; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z];
                                            }

                                            for (int z = 16; z < LastFaultDetailCount + 7; z++)
                                            {
                                                ReadFaultParameter2[z - 16] = ReadFaultParameter[m][z];
                                            }

                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);

                                            for (int z = 16; z < LastFaultDetailCount + 7; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z - 16];
                                            }
                                        }
                                        // 39 or 47 entries: two blocks of 16 through the same
                                        // 16-slot array, then the remainder in a new array.
                                        if (LastFaultDetailCount + 7 < 48 && LastFaultDetailCount + 7 > 32)
                                        {
                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[16];
                                            for (int z = 0; z < 16; z++)
                                            {

                                                ReadFaultParameter2[z] = ReadFaultParameter[m][z];



                                            }
                                            // Each block's results are moved into row m before the
                                            // array is refilled. The offset z - 16 maps result 0
                                            // to entry 16.
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);

                                            for (int z = 0; z < 16; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z];
                                            }
                                            for (int z = 16; z < 32; z++)
                                            {
                                                ReadFaultParameter2[z - 16] = ReadFaultParameter[m][z];
                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);
                                            for (int z = 16; z < 32; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z - 16];
                                            }
                                            // Remainder array sized LastFaultDetailCount + 7 - 32;
                                            // for example, 39 entries leave 7.
                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[LastFaultDetailCount + 7 - 32];
                                            for (int z = 32; z < LastFaultDetailCount + 7; z++)
                                            {
                                                ReadFaultParameter2[z - 32] = ReadFaultParameter[m][z];


                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);
                                            for (int z = 32; z < LastFaultDetailCount + 7; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z - 32];
                                            }

                                        }
                                        // More than 48 entries: three blocks of 16 and then the
                                        // remainder. For example, 55 entries are read as 16 + 16 +
                                        // 16 + 7.
                                        if (LastFaultDetailCount + 7 > 48)
                                        {
                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[16];
                                            for (int z = 0; z < 16; z++)
                                            {

                                                ReadFaultParameter2[z] = ReadFaultParameter[m][z];



                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);



                                            for (int z = 0; z < 16; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z];
                                            }
                                            for (int z = 16; z < 32; z++)
                                            {
                                                ReadFaultParameter2[z - 16] = ReadFaultParameter[m][z];
                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);


                                            for (int z = 16; z < 32; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z - 16];
                                            }

                                            for (int z = 32; z < 48; z++)
                                            {
                                                ReadFaultParameter2[z - 32] = ReadFaultParameter[m][z];
                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);


                                            for (int z = 32; z < 48; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z - 32];
                                            }

                                            ReadFaultParameter2 = new MethodLibrary.ParameterStruct[LastFaultDetailCount + 7 - 48];
                                            for (int z = 48; z < LastFaultDetailCount + 7; z++)
                                            {
                                                ReadFaultParameter2[z - 48] = ReadFaultParameter[m][z];


                                            }
                                            blockResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadFaultParameter2);
                                            for (int z = 48; z < LastFaultDetailCount + 7; z++)
                                            {
                                                ReadFaultParameter[m][z].ParameterValue = blockResult.Readresult[z - 48];
                                            }



                                        }
                                    }
                                    // Writes one fault-sheet row for each entry, in index order
                                    // from 0, whose code in parameter 1 is not "0".
                                    for (int l = 0; l < LastFaultDetailCount + 7; l++)
                                    {
                                        if (ReadFaultParameter[1][l].ParameterValue != "0")
                                        {
                                            // Row layout: device, inverter, today's date, time
                                            // with milliseconds, "F" plus the code, and field 2.
                                            // When the row is sent, these are followed by the
                                            // first two converted values, fields 5 and 6, the
                                            // third converted value and "-".
                                            FaultDatetoMySQL.Add(Fault[j][i].DeviceName);
                                            FaultDatetoMySQL.Add(Fault[j][i].VectorName);
                                            FaultDatetoMySQL.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                            FaultDatetoMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                            // The "F" prefix marks faults; the alarm pass writes
                                            // codes with an "A" prefix into the same sheet.
                                            FaultDatetoMySQL.Add("F" + ReadFaultParameter[1][l].ParameterValue);
                                            FaultDatetoMySQL.Add(ReadFaultParameter[2][l].ParameterValue);

                                            //将显示的数据再转换为MySQL所需要的存储的格式；
                                            string[] FaultTimeforMySQL = FaultTime(Fault[j][0].Client, Fault[j][0].VectorType,
                                            ReadFaultParameter[7][l].ParameterValue, ReadFaultParameter[8][l].ParameterValue,
                                            ReadFaultParameter[3][l].ParameterValue, ReadFaultParameter[4][l].ParameterValue);
                                            // The record is written only when the second
                                            // converted time is not "0"; the list is cleared
                                            // either way.
                                            if (FaultTimeforMySQL[1] != "0")
                                            {
                                                FaultDatetoMySQL.Add(FaultTimeforMySQL[0]);
                                                FaultDatetoMySQL.Add(FaultTimeforMySQL[1]);
                                                FaultDatetoMySQL.Add(ReadFaultParameter[5][l].ParameterValue);
                                                FaultDatetoMySQL.Add(ReadFaultParameter[6][l].ParameterValue);
                                                FaultDatetoMySQL.Add(FaultTimeforMySQL[2]);
                                             
                                                FaultDatetoMySQL.Add("-");
                                                DatatoProtocol2.SQLname = SQLname;
                                                DatatoProtocol2.SQLTableName = SQLFaultSheetName;
                                                DatatoProtocol2.DatatoMySQL = FaultDatetoMySQL;
                                                DatatoProtocol2.Update = false;

                                                //写入SQL
                                                EventPublish.DataToProtocols(DatatoProtocol2);
                                            }
                                            FaultDatetoMySQL.Clear();
                                        }
                                    }
                                }
                            }
                        }
                    }

                    //报警记录
                    for (int j = 0; j < Fault.Count(); j++)
                    {
                        // Alarm pass: runs only after every inverter's fault pass has finished,
                        // and only for inverters whose FaultEqualFlag is still false.
                        for (int i = 0; i < Fault[j].Count(); i++)
                        {
                            if (FaultEqualFlag[j][i] == false)
                            {
                                int AlarmCount = 0;//用于计算

                                // Reads the alarm count parameter into row 0. A value of "0" skips
                                // the alarm buffer for this inverter.
                                ReadAlarmParameter[0] = new MethodLibrary.ParameterStruct[1];

                                ReadAlarmParameter[0][0] = new MethodLibrary.ParameterStruct();
                                ReadAlarmParameter[0][0].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                ReadAlarmParameter[0][0].ParameterNo = alarmParameterNo[0, 0];
                                ReadAlarmParameter[0][0].ParameterIndex = 0;
                                ReadAlarmParameter[0][0].ParameterDataType = alarmParameterNo[0, 1];
                                ReadAlarmParameter2 = new MethodLibrary.ParameterStruct[1];
                                ReadAlarmParameter2[0] = ReadAlarmParameter[0][0];
                                ReadAlarmParameter[0][0].ParameterValue = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadAlarmParameter2).Readresult[0];

                                ReadAlarmParameter2 = new MethodLibrary.ParameterStruct[8];
                                if (ReadAlarmParameter[0][0].ParameterValue != "0")
                                {
                                    // Samples alarm parameter 1 at indexes 0, 8, ..., 56, as the
                                    // fault pass does. Counting its non-zero codes gives
                                    // AlarmCount, from 0 to 8, the number of blocks of eight to
                                    // walk.
                                    ReadAlarmParameter[1] = new MethodLibrary.ParameterStruct[8];
                                    for (int j1 = 0; j1 < 8; j1++)
                                    {
                                        ReadAlarmParameter[1][j1] = new MethodLibrary.ParameterStruct();
                                        ReadAlarmParameter[1][j1].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                        ReadAlarmParameter[1][j1].ParameterNo = alarmParameterNo[1, 0];
                                        ReadAlarmParameter[1][j1].ParameterDataType = alarmParameterNo[1, 1];
                                        ReadAlarmParameter[1][j1].ParameterIndex = j1 * 8;
                                        ReadAlarmParameter2[j1] = ReadAlarmParameter[1][j1];


                                    }
                                    InverterFaultInf[1] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadAlarmParameter2);

                                    for (int j1 = 0; j1 < 8; j1++)
                                    {
                                        ReadAlarmParameter[1][j1].ParameterValue = InverterFaultInf[1].Readresult[j1];

                                    }
                                    for (int j1 = 0; j1 < 8; j1++)
                                    {
                                        // The read result is counted, because row 1 is replaced
                                        // below while this loop still runs.
                                        if (InverterFaultInf[1].Readresult[j1] != "0")
                                        {
                                            AlarmCount++;
                                        }
                                        // Rows 0 to 7 are replaced with arrays long enough for a
                                        // full request, one per slot h. This also resets row 0's
                                        // count entry, which is why the walk sets it again.
                                        ReadAlarmParameter[j1] = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                                    }

                                    // Set when the walk reaches the stored alarm, so the outer k
                                    // loop stops as well.
                                    bool flag = false;

                                    // Walks block k of the alarm buffer. For k = 0, h = 0..7 reads
                                    // indexes 7 down to 0; for k of 1 or more, it reads indexes 8k
                                    // to 8k + 7 upward. For example, k = 0, h = 2 reads index 5,
                                    // and k = 2, h = 3 reads index 19.
                                    for (int k = 0; k < AlarmCount; k++)
                                    {
                                        for (int h = 0; h < 8; h++)
                                        {
                                            // One request per slot: position 0 is the count
                                            // parameter and position j1 is alarm parameter j1 at
                                            // the slot's index, so Readresult[j1] is field j1 of
                                            // that alarm.
                                            ReadAlarmParameter2 = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                                            for (int j1 = 1; j1 < alarmParameterNo.Length / 2; j1++)
                                            {
                                                ReadAlarmParameter[h][j1] = new MethodLibrary.ParameterStruct();
                                                // Row 0 was replaced before the walk, so its count
                                                // entry is set again before it fills request
                                                // position 0; it is rebuilt with the same values on
                                                // every j1.
                                                ReadAlarmParameter[0][0].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                                ReadAlarmParameter[0][0].ParameterNo = alarmParameterNo[0, 0];
                                                ReadAlarmParameter[0][0].ParameterIndex = 0;
                                                ReadAlarmParameter[0][0].ParameterDataType = alarmParameterNo[0, 1];
                                                ReadAlarmParameter[h][j1].InverterNo = Fault[j][i].parameters[0].InverterNo;
                                                ReadAlarmParameter[h][j1].ParameterNo = alarmParameterNo[j1, 0];
                                                ReadAlarmParameter[h][j1].ParameterDataType = alarmParameterNo[j1, 1];
                                                if (k == 0)
                                                {
                                                    ReadAlarmParameter[h][j1].ParameterIndex = 7 - h;
                                                }
                                                else
                                                {
                                                    ReadAlarmParameter[h][j1].ParameterIndex = 8 * k + h;
                                                }
                                                ReadAlarmParameter2[j1] = ReadAlarmParameter[h][j1];
                                                ReadAlarmParameter2[0] = ReadAlarmParameter[0][0];

                                            }
                                            InverterFaultInf[h] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Fault[j][0].Client, ReadAlarmParameter2);

                                            // An alarm is only considered when both its code and
                                            // field 4 are not "0"; otherwise the walk moves on to
                                            // the next slot.
                                            if ((InverterFaultInf[h].Readresult[1] != "0") && (InverterFaultInf[h].Readresult[4] != "0"))
                                            {
                                                // An alarm that differs from the stored one (code,
                                                // field 7 and field 3 against columns 7, 9 and 8) is
                                                // written to the fault sheet with an "A" code, and
                                                // the walk continues.
                                                if (!LastFault(InverterFaultInf[h].Readresult[1], ParameterFaultTimeday[j][i], InverterFaultInf[h].Readresult[7], InverterFaultInf[h].Readresult[3], ParameterFaultTime[j][i], ParameterFaultTimems[j][i]))
                                                {
                                                    AlarmDatetoMySQL.Add(Fault[j][i].DeviceName);
                                                    AlarmDatetoMySQL.Add(Fault[j][i].VectorName);
                                                    AlarmDatetoMySQL.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                                    AlarmDatetoMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                                    AlarmDatetoMySQL.Add("A" + InverterFaultInf[h].Readresult[1]);
                                                    AlarmDatetoMySQL.Add(InverterFaultInf[h].Readresult[2]);

                                                    //转换为MySQL的数据转换方式
                                                    string[] AlarmTimeWithMySQL = FaultTime(Fault[j][0].Client, Fault[j][0].VectorType,
                                                    InverterFaultInf[h].Readresult[7], InverterFaultInf[h].Readresult[8],
                                                    InverterFaultInf[h].Readresult[3], InverterFaultInf[h].Readresult[4]);
                                                    AlarmDatetoMySQL.Add(AlarmTimeWithMySQL[0]);
                                                    AlarmDatetoMySQL.Add(AlarmTimeWithMySQL[1]);
                                                    AlarmDatetoMySQL.Add(InverterFaultInf[h].Readresult[5]);
                                                    AlarmDatetoMySQL.Add(InverterFaultInf[h].Readresult[6]);
                                                    // decimal.Parse throws on text that is not a number.
                                                    // The exception reaches the outer catch and ends the
                                                    // call for every inverter not yet handled.
                                                    AlarmDatetoMySQL.Add(decimal.Parse(AlarmTimeWithMySQL[2]).ToString("0.00"));
                                                    AlarmDatetoMySQL.Add("-");
                                                    DatatoProtocol2.SQLname = SQLname;
                                                    DatatoProtocol2.SQLTableName = SQLFaultSheetName;
                                                    DatatoProtocol2.DatatoMySQL = AlarmDatetoMySQL;
                                                    DatatoProtocol2.Update = false;

                                                    //写入SQL
                                                    EventPublish.DataToProtocols(DatatoProtocol2);

                                                    //清除
                                                    AlarmDatetoMySQL.Clear();
                                                }
                                                else
                                                {
                                                    // Reaching the stored alarm ends the walk. It is
                                                    // written once more only when DayEqualFlag was set
                                                    // in the first pass.
                                                    if (DayEqualFlag[j][i] == true)
                                                    {
                                                        AlarmDatetoMySQL.Add(Fault[j][i].DeviceName);
                                                        AlarmDatetoMySQL.Add(Fault[j][i].VectorName);
                                                        AlarmDatetoMySQL.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                                                        AlarmDatetoMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now.ToLocalTime()) + " " + DateTime.Now.ToLocalTime().Millisecond.ToString() + "ms");
                                                        AlarmDatetoMySQL.Add("A" + InverterFaultInf[h].Readresult[1]);
                                                        AlarmDatetoMySQL.Add(InverterFaultInf[h].Readresult[2]);

                                                        //转换为MySQL的数据转换方式
                                                        string[] AlarmTimeWithMySQL = FaultTime(Fault[j][0].Client, Fault[j][0].VectorType,
                                                        InverterFaultInf[h].Readresult[7], InverterFaultInf[h].Readresult[8],
                                                        InverterFaultInf[h].Readresult[3], InverterFaultInf[h].Readresult[4]);
                                                        AlarmDatetoMySQL.Add(AlarmTimeWithMySQL[0]);
                                                        AlarmDatetoMySQL.Add(AlarmTimeWithMySQL[1]);
                                                        AlarmDatetoMySQL.Add(InverterFaultInf[h].Readresult[5]);
                                                        AlarmDatetoMySQL.Add(InverterFaultInf[h].Readresult[6]);
                                                        AlarmDatetoMySQL.Add(decimal.Parse(AlarmTimeWithMySQL[2]).ToString("0.00"));
                                                        AlarmDatetoMySQL.Add("-");
                                                        DatatoProtocol2.SQLname = SQLname;
                                                        DatatoProtocol2.SQLTableName = SQLFaultSheetName;
                                                        DatatoProtocol2.DatatoMySQL = AlarmDatetoMySQL;
                                                        DatatoProtocol2.Update = false;

                                                        //写入SQL
                                                        EventPublish.DataToProtocols(DatatoProtocol2);

                                                        //清除
                                                        AlarmDatetoMySQL.Clear();

                                                    }
                                                    //退出循环；
                                                    flag = true;
                                                    // break leaves the h loop; flag then leaves the k
                                                    // loop.
                                                    break;
                                                }
                                            }
                                        }
                                        if (flag)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                } catch (Exception ee)
                {
                    // The exception is logged with a marker text. Rows already sent stay sent, and
                    // the local buffers are dropped with the call.
                    MethodLibrary.WriteLog(LogPath, ee.ToString() + "故障报警记录");
                    
                }
            }

            /// <summary>
            /// Returns eight strings for one drive. data[0..2] are fault fields 1, 3 and 7 read at
            /// index 8. data[3..5] are alarm fields 1, 3 and 7 read at one below the alarm count.
            /// data[6] and data[7] are the count slots of the final fault and alarm requests. All
            /// eight stay null when the condition below fails, and the caller reads that as no
            /// data.
            /// </summary>
            public static string[] GetLastFaultValue(MethodLibrary.S7Struct client, int inverterNO)
            {
                string[] data = new string[8];

                try
                {
                    MethodLibrary.ReadWriteResult faultResult;

                    MethodLibrary.ParameterStruct[][] faultParameters = new MethodLibrary.ParameterStruct[faultParameterNo.Length / 2][];

                    MethodLibrary.ReadWriteResult alarmResult;
                    MethodLibrary.ParameterStruct[][] alarmParameters = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2][];

                    faultParameters[0] = new MethodLibrary.ParameterStruct[1];

                    faultParameters[0][0].InverterNo = inverterNO;
                    faultParameters[0][0].ParameterIndex = 0;
                    faultParameters[0][0].ParameterNo = faultParameterNo[0, 0];
                    faultParameters[0][0].ParameterDataType = faultParameterNo[0, 1];
                    faultResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, faultParameters[0]);

                    // Parameter 945 is read as u16 at index 0, and the fault fields below are
                    // requested at index LastFaultData.
                    MethodLibrary.ParameterStruct[] p945Parameters = new MethodLibrary.ParameterStruct[1];
                    p945Parameters[0].InverterNo = inverterNO;
                    p945Parameters[0].ParameterDataType = "u16";
                    p945Parameters[0].ParameterIndex = 0;
                    p945Parameters[0].ParameterNo = "945";
                    int LastFaultData;
                    //固定故障从第8个读起；
                    if (MethodLibrary.ReadInverterParameterwithIndexbyS7(client, p945Parameters).Readresult[0] != "0")
                    {
                        LastFaultData = 8;
                    }
                    else
                    {
                        LastFaultData = 8;
                    }
                    // Slot 0 of the request is the entry-count parameter, so faultResult.Readresult[0] is
                    // the count and Readresult[k] is fault field k.
                    faultParameters[1] = new MethodLibrary.ParameterStruct[faultParameterNo.Length / 2];
                    // Request layout: slot 0 is the fault count at index 0 and slot k is fault
                    // parameter k. Slot 0 is rewritten with the same values on every pass.
                    for (int k = 1; k < faultParameterNo.Length / 2; k++)
                    {
                        faultParameters[1][0].InverterNo = inverterNO;
                        faultParameters[1][0].ParameterIndex = 0;
                        faultParameters[1][0].ParameterNo = faultParameterNo[0, 0];
                        faultParameters[1][0].ParameterDataType = faultParameterNo[0, 1];

                        faultParameters[1][k].InverterNo = inverterNO;
                        faultParameters[1][k].ParameterIndex =LastFaultData;
                        faultParameters[1][k].ParameterNo = faultParameterNo[k, 0];
                        faultParameters[1][k].ParameterDataType = faultParameterNo[k, 1];
                    }
                    faultResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, faultParameters[1]);



                    alarmParameters[0] = new MethodLibrary.ParameterStruct[1];
                    alarmParameters[0][0].InverterNo = inverterNO;
                    alarmParameters[0][0].ParameterIndex = 0;
                    alarmParameters[0][0].ParameterNo = alarmParameterNo[0, 0];
                    alarmParameters[0][0].ParameterDataType = alarmParameterNo[0, 1];
                    // Readresult[0] of this read is the alarm count that places the alarm field
                    // reads below.
                    alarmResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, alarmParameters[0]);




                    alarmParameters[1] = new MethodLibrary.ParameterStruct[alarmParameterNo.Length / 2];
                    for (int p = 1; p < alarmParameterNo.Length / 2; p++)
                    {
                        alarmParameters[1][0].InverterNo = inverterNO;
                        alarmParameters[1][0].ParameterIndex = 0;
                        alarmParameters[1][0].ParameterNo = alarmParameterNo[0, 0];
                        alarmParameters[1][0].ParameterDataType = alarmParameterNo[0, 1];

                        alarmParameters[1][p].InverterNo = inverterNO;
                        // Fields are read at count - 1; for example, a count of 5 reads index 4. A
                        // count that Convert.ToInt32 cannot parse throws, and data is then
                        // returned all null.
                        alarmParameters[1][p].ParameterIndex = Convert.ToInt32(alarmResult.Readresult[0]) - 1;
                        alarmParameters[1][p].ParameterNo = alarmParameterNo[p, 0];
                        alarmParameters[1][p].ParameterDataType = alarmParameterNo[p, 1];
                    }
                    alarmResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(client, alarmParameters[1]);
                    // && binds tighter than ||, so data is filled when the fault count is not "0",
                    // or when the alarm count and alarm field 4 are both not "0". Example: fault
                    // count "0", alarm count "3" and field 4 "0" return all nulls.
                    if (faultResult.Readresult[0] != "0" || alarmResult.Readresult[0] != "0" && alarmResult.Readresult[4] != "0")
                    {
                        // Empty results become "0" so that later comparisons and checks see zero.
                        // The loop uses the fault table's row count for both results, so
                        // alarmResult.Readresult must have at least that many entries.
                        for (int i = 0; i < faultParameterNo.Length / 2; i++)
                        {
                            if (faultResult.Readresult[i] == "")
                            {
                                faultResult.Readresult[i] = "0";
                            }
                            if (alarmResult.Readresult[i] == "")
                            {
                                alarmResult.Readresult[i] = "0";
                            }
                        }

                        // Positions follow the request layout: Readresult[1], [3] and [7] are
                        // parameters 1, 3 and 7, and Readresult[0] is the count slot.
                        data[0] = faultResult.Readresult[1];
                        data[1] = faultResult.Readresult[3];
                        data[2] = faultResult.Readresult[7];
                        data[3] = alarmResult.Readresult[1];
                        data[4] = alarmResult.Readresult[3];
                        data[5] = alarmResult.Readresult[7];
                        data[6] = faultResult.Readresult[0];
                        data[7] = alarmResult.Readresult[0];
                    }
                }
                catch (Exception ex)
                {
                    // The log line names the drive number, and data is returned as far as it was
                    // filled.
                    MethodLibrary.WriteLog(LogPath, ex.ToString() + "GetLastFaultValue," + inverterNO);
                }
                return data;
            }

            /// <summary>
            /// Returns true only when all three pairs are equal as strings: FaultNow with
            /// LastFault, FaultNowDay with LastFaultDay, and FaultNowms with LastFaultms. The pairs
            /// are positional, so callers pass read and stored values in the order code, field 7,
            /// field 3. Example: ("21", "21", "1500", "30", "1500", "30") gives true, and changing
            /// only the last argument to "31" gives false. Two null arguments compare as equal.
            /// </summary>
            public static bool LastFault(string FaultNow, string LastFault, string FaultNowDay, string FaultNowms,string LastFaultDay, string LastFaultms)
            {
                bool FaultFlag = false;

                if ((FaultNow == LastFault) && (FaultNowDay ==LastFaultDay) && (FaultNowms==LastFaultms))
                {
                    FaultFlag = true;
                }
                else
                {
                    FaultFlag = false;
                }
               
                return FaultFlag;
            }
        }
    }
}
