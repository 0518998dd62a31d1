/*
 * Refreshes the asset-management table. For each configured device it reads identification
 * parameters from the drive through the MethodLibrary S7 read and write helpers, builds one row of
 * text fields per drive, and hands each row to EventPublish.DataToProtocols, flagged either as an
 * update of a matching asset row or as a new insert. AessettoMySQL drives the whole pass. It drops
 * offline devices from the configuration and deletes asset rows whose device or inverter name
 * Assetisrepeat reports as no longer configured. It then splits on device type: a G120 gets one
 * row per device, and any other device gets one row per recognized channel. AessetType, SNnumber
 * and the OrderNumber and MotorData helpers turn raw parameter strings into the text fields. The
 * shared asset and P107 tables say which parameters are read.
 */
using Dec;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace InverterEdgeV32netcore
{
    using static EventPublish;
    using static MethodLibrary;

    internal partial class InverterEdgeV32
    {

        public partial class Program
        {


            /// <summary>
            /// 资产管理数据刷写
            /// </summary>
            /// <param name="Deviceinfo">所有装置的基本信息</param>
            public static void AessettoMySQL(InverterEdgeV32.ThreadParameterStruct[][] Deviceinfo)
            {


                // Everything below runs inside one try block, so the first exception ends the pass
                // for all remaining devices. Causes include a failed conversion, a too-short table
                // or array, or a throwing read. The exception is then logged, and rows already
                // published stay published.
                try
                {
                    // These are the rows of the inverter configuration table. After offline rows
                    // are removed, row i is read for Deviceinfo[i], so the table and the device
                    // array must keep the same order and count.
                    DataTable ReadInverterconfig = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);
                    // The offline device indices are kept only on Deviceinfo[0][0]. When that list
                    // is empty, every configuration row is kept.
                    if (Deviceinfo[0][0].OfflineNO.Count != 0)
                    {
                        // Walks OfflineNO from its last entry to its first. When the stored
                        // indices rise in list order, removing the higher rows first keeps each
                        // lower index pointing at the row it was recorded for. Example: {1, 3}
                        // removes row 3, then row 1.
                        for (int b = Deviceinfo[0][0].OfflineNO.Count - 1; b >= 0; b--)
                        {
                            int index = (int)Deviceinfo[0][0].OfflineNO[b];
                            // An index outside the current row range is skipped instead of
                            // throwing.
                            if (index >= 0 && index < ReadInverterconfig.Rows.Count)
                            {
                                ReadInverterconfig.Rows.RemoveAt(index);
                            }
                        }
                    }
                    // Collects the names currently configured: device names from column 0 and
                    // inverter names from columns 3 to 10 of every row. They are compared with the
                    // asset table further down to find stale entries.
                    List<string> DeviceNameList = new List<string>();
                    List<string> InverterNameList = new List<string>();
                    for (int i = 0; i < ReadInverterconfig.Rows.Count; i++)
                    {
                        DeviceNameList.Add(ReadInverterconfig.Rows[i][0].ToString());
                        // k counts the entries removed during this cleanup, so j - k stays the
                        // current list position after each RemoveAt. It restarts at zero for each
                        // configuration row.
                        int k = 0;
                        for (int j = 0; j < 8; j++)
                        {
                            // Eight name columns per row, 3 through 10, are appended whether
                            // filled or not. Blank ones are removed just below.
                            InverterNameList.Add(ReadInverterconfig.Rows[i][j + 3].ToString());
                        }
                        //插入过程中避免字符串为空的情况
                        for (int j = 0; j < InverterNameList.Count + k; j++)
                        {
                            // The bound grows with k because the list shrinks as blanks go.
                            // Example: for {"A","","B"}, j=1 removes index 1 (k=1), j=2 then
                            // checks index 1, which is now "B", and j=3 stops. The scan covers the
                            // whole accumulated list each time, so names kept from earlier rows
                            // are checked again without effect.
                            if (InverterNameList[j - k] == "" || InverterNameList[j - k] == null)
                            {
                                InverterNameList.RemoveAt(j - k);
                                k++;
                            }

                        }

                    }
                    // Fourteen is both the number of indices requested for each P107 parameter in
                    // the non-G120 branch and the number of channels scanned for drive type codes.
                    int ParameterCount = 14;
                    // These are the existing asset rows. Column 1 holds the device name and column
                    // 2 the inverter name, and that pair is used both to find stale names and to
                    // choose between update and insert.
                    DataTable ReadSQL = MySQL.ReadDataFromSQL(SQLname, SQLAsset);
                    List<string> SQLDeviceName = new List<string>();
                    List<string> SQLInverterName = new List<string>();
                    // With an empty asset table both lists stay empty, Assetisrepeat returns
                    // nothing, and every row below is published as an insert.
                    if (ReadSQL.Rows.Count > 0)
                    {
                        for (int j = 0; j < ReadSQL.Rows.Count; j++)
                        {
                            SQLDeviceName.Add(ReadSQL.Rows[j][1].ToString());
                            SQLInverterName.Add(ReadSQL.Rows[j][2].ToString());
                        }
                        // A device name appears once per inverter in the asset table, so device
                        // names are reduced to distinct values. Inverter names are kept as read.
                        SQLDeviceName = (SQLDeviceName.Distinct().ToList());
                    }
                    // Each result holds the names present in the asset table but absent from the
                    // configuration, with spaces removed by Assetisrepeat.
                    List<string> ReadAessetDeviceName = Assetisrepeat(DeviceNameList, SQLDeviceName);
                    List<string> ReadAessetInverterName = Assetisrepeat(InverterNameList, SQLInverterName);
                    if (ReadAessetDeviceName.Count > 0)
                    {
                        for (int s = 0; s < ReadAessetDeviceName.Count; s++)
                        {
                            // Stale names are deleted one call per name, matched on the 设备名称 field
                            // here and on the 变频器名称 field below. This happens before any new row
                            // is published.
                            MySQL.DelSQLFiledvalue(SQLname, SQLAsset, "设备名称", ReadAessetDeviceName[s], "功率单元类型");
                        }
                    }
                    if (ReadAessetInverterName.Count > 0)
                    {
                        for (int s = 0; s < ReadAessetInverterName.Count; s++)
                        {
                            MySQL.DelSQLFiledvalue(SQLname, SQLAsset, "变频器名称", ReadAessetInverterName[s], "功率单元类型");
                        }
                    }
                    // Only the count of the asset table's field names is used, to size
                    // stringsurface. The non-G120 branch writes items 0 to 17, so the table needs
                    // at least 18 fields.
                    List<string> TablelisjtWithAesset = MySQL.GetTableFieldNameListFromMysql(SQLname, SQLAsset);
                    // P107 holds parameter-number and data-type pairs, hence Length / 2 rows, and
                    // one request array is built per row. Only the first two arrays are read.
                    ParameterStruct[][] Readparameter = new ParameterStruct[P107.Length / 2][];
                    // Readresult[0] holds the per-channel type codes. Readresult[1] holds the
                    // per-channel values that are used later as inverter numbers.
                    ReadWriteResult[] Readresult = new ReadWriteResult[2];

                    // Readlist is reused for every published row and cleared after each device or
                    // channel. eventargslt is also a single object whose fields are overwritten
                    // before each publish.
                    ArrayList Readlist = new ArrayList();
                    DataToProtocolStruct eventargslt = new DataToProtocolStruct();
                    // Holds the channel indices (0 to 13) whose type code was recognized. It is
                    // declared outside the device loop and cleared at the end of each device.
                    ArrayList IndexList = new ArrayList();
                    //装置数量确定
                    for (int i = 0; i < Deviceinfo.Count(); i++)
                    {
                        // Column 1 of the configuration row selects the branch. "G120" or "g120",
                        // after trimming, gives one row for the whole device; anything else goes
                        // to the channel-based branch.
                        string DeviceType = ReadInverterconfig.Rows[i][1].ToString().Trim();

                        if (DeviceType == "G120" || DeviceType == "g120")
                        {
                            //MySQL data[0] ==========设备名称 
                            Readlist.Add(ReadInverterconfig.Rows[i][0].ToString().Trim());
                            //MySQL data[1]
                            Readlist.Add(ReadInverterconfig.Rows[i][5].ToString().Trim());
                            //MySQL data[2]==========日期
                            Readlist.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime()));
                            //MySQL data[3]=========变频器名称

                            Readlist.Add(ReadInverterconfig.Rows[i][2].ToString().Trim());
                            //MySQL data[4] ==========分组名称

                            Readlist.Add(ReadInverterconfig.Rows[i][3].ToString().Trim());
                            //MySQL data[5]============变种
                            Readlist.Add("-");
                            //MySQL data[6] ==========矢量类型

                            Readlist.Add(Deviceinfo[i][0].VectorType);

                            //索引参数数量
                            ParameterStruct[] Readparametert = new ParameterStruct[7];
                            // Indices 0 to 6 of parameter 964 are read as u16, which is the
                            // seven-entry input AessetType expects.
                            for (int j = 0; j < 7; j++)
                            {
                                Readparametert[j].ParameterNo = "964";
                                Readparametert[j].ParameterDataType = "u16";
                                Readparametert[j].ParameterIndex = j;
                                Readparametert[j].InverterNo = 1;
                            }

                            // Every read in this branch goes through the device's first entry,
                            // Deviceinfo[i][0], and addresses inverter number 1.
                            ReadWriteResult resultR964 = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparametert);
                            string[] AessetTypes = new string[4];
                            // AessetType returns five strings, and only the first four go into
                            // this row: model, firmware version, firmware date and the r964[5]
                            // text. The fifth string is used only in the channel branch.
                            AessetTypes = AessetType(resultR964.Readresult);
                            for (int j = 0; j < 4; j++)
                            {
                                //MySQL data[7]===========型号
                                //MySQL data[8]============固件版本

                                //MySQL data[9]============固件日期
                                //MySQL data[10]============其他版本
                                Readlist.Add(AessetTypes[j]);
                            }
                            //订货号
                            ParameterStruct[] Readparametero = new ParameterStruct[2];
                            for (int j = 0; j < 2; j++)
                            {
                                // Rows 0 and 1 of the asset table supply the parameter number and
                                // data type for the two order-number reads. The rows from 2 onward
                                // are the motor-data parameters read further down.
                                Readparametero[j].ParameterNo = asset[j, 0];
                                Readparametero[j].ParameterDataType = asset[j, 1];
                                Readparametero[j].ParameterIndex = 0;
                                Readparametero[j].InverterNo = 1;
                            }
                            ReadWriteResult resultordenumber = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparametero);
                            string[] OrderNumbers = new string[2];
                            // The two strings OrderNumber returns are appended next, in the order
                            // returned.
                            OrderNumbers = OrderNumber(resultordenumber.Readresult);
                            //订货号
                            //MySQL data[11]==========订货号

                            Readlist.Add(OrderNumbers[0]);
                            //MySQL data[12]==========订货号

                            Readlist.Add(OrderNumbers[1]);

                            //SN号
                            ParameterStruct[] Readparameterp = new ParameterStruct[16];
                            // Indices 0 to 15 of parameter 7758 are read as u16 values. SNnumber
                            // turns each value into one character of the serial string.
                            for (int j = 0; j < 16; j++)
                            {
                                Readparameterp[j].ParameterNo = "7758";
                                Readparameterp[j].ParameterDataType = "u16";
                                Readparameterp[j].ParameterIndex = j;
                                Readparameterp[j].InverterNo = 1;
                            }
                            ReadWriteResult resultordenSN = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparameterp);
                            string SN = SNnumber(resultordenSN.Readresult);
                            Readlist.Add(SN);


                            //电机数据
                            ParameterStruct[] Readparametermd = new ParameterStruct[asset.Length / 2 - 2];
                            // asset.Length / 2 - 2 is the number of asset rows after the two
                            // order-number rows. For example, a six-row table gives four
                            // motor-data reads.
                            for (int j = 0; j < asset.Length / 2 - 2; j++)
                            {
                                Readparametermd[j].ParameterNo = asset[j + 2, 0];
                                Readparametermd[j].ParameterDataType = asset[j + 2, 1];
                                Readparametermd[j].ParameterIndex = 0;
                                Readparametermd[j].InverterNo = 1;
                            }
                            ReadWriteResult resultmotordata = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparametermd);
                            string[] MotorDatas = new string[4];
                            MotorDatas = MotorData(resultmotordata.Readresult);
                            // Every string MotorData returns is appended, so the position of the
                            // remarks item that follows depends on how many it yields.
                            for (int j = 0; j < MotorDatas.Count(); j++)
                            {
                                Readlist.Add(MotorDatas[j]);
                            }
                            //MySQL data[18]===========备注

                            Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                            // A row matches when its column 1 and column 2 equal Readlist items 0
                            // and 1, which come from configuration columns 0 and 5. A match
                            // publishes with Update = true and the matched names. With no match
                            // the row is published once with Update = false.
                            bool update1 = false;
                            for (int j = 0; j < ReadSQL.Rows.Count; j++)
                            {
                                if ((ReadSQL.Rows[j][1].ToString() == Readlist[0].ToString()) && (ReadSQL.Rows[j][2].ToString() == Readlist[1].ToString()))
                                {
                                    eventargslt.SQLname = SQLname;
                                    eventargslt.SQLTableName = SQLAsset;
                                    eventargslt.DatatoMySQL = Readlist;
                                    eventargslt.Update = true;
                                    eventargslt.DeviceName = ReadSQL.Rows[j][1].ToString();
                                    eventargslt.InverterName = ReadSQL.Rows[j][2].ToString();
                                    EventPublish.DataToProtocols(eventargslt);
                                    update1 = true;
                                }
                            }
                            if (!(update1))
                            {
                                eventargslt.SQLname = SQLname;
                                eventargslt.SQLTableName = SQLAsset;
                                eventargslt.DatatoMySQL = Readlist;
                                eventargslt.Update = false;
                                EventPublish.DataToProtocols(eventargslt);
                            }

                            // The list is cleared so that the next device starts from an empty
                            // list.
                            Readlist.Clear();
                        }

                        else
                        {
                            // stringsurface collects the fields for one published row and is
                            // reused for every recognized channel of this device. Items 0, 2 to 5
                            // and 7 to 10 are set once per device. Each channel branch below
                            // overwrites items 1, 6 and 11 to 17, so none of those carries over
                            // from the previous channel.
                            string[] stringsurface = new string[TablelisjtWithAesset.Count];
                            //MySQL data[0] ==========设备名称       
                            stringsurface[0] = ReadInverterconfig.Rows[i][0].ToString().Trim();

                            //MySQL data[2]==========日期
                            stringsurface[2] = string.Format("{0:yyyy/MM/dd}", DateTime.Now.ToLocalTime());
                            //MySQL data[3]=========变频器名称

                            stringsurface[3] = ReadInverterconfig.Rows[i][2].ToString().Trim();
                            //MySQL data[4] ==========分组名称

                            stringsurface[4] = ReadInverterconfig.Rows[i][3].ToString().Trim();
                            //MySQL data[5]
                            stringsurface[5] = ReadInverterconfig.Rows[i][4].ToString().Trim();

                            //读取参数
                            for (int j = 0; j < P107.Length / 2; j++)
                            {
                                // Each P107 row becomes a request for indices 0 to 13 of that
                                // parameter, one index per channel, all for inverter number 1.
                                Readparameter[j] = new ParameterStruct[ParameterCount];
                                for (int k = 0; k < ParameterCount; k++)
                                {
                                    Readparameter[j][k].InverterNo = 1;
                                    Readparameter[j][k].ParameterNo = P107[j, 0];
                                    Readparameter[j][k].ParameterDataType = P107[j, 1];
                                    Readparameter[j][k].ParameterIndex = k;
                                }
                            }

                            // Only P107 rows 0 and 1 are read, so P107 needs at least two rows.
                            // Readresult[0] and Readresult[1] at position j describe channel j.
                            for (int i1 = 0; i1 < 2; i1++)
                            {
                                Readresult[i1] = new ReadWriteResult();
                                Readresult[i1] = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparameter[i1]);
                            }

                            // IsRead counts the channels whose type code is in the recognized set.
                            int IsRead = 0;
                            ArrayList InverterReadList = new ArrayList();
                            //变频器数量判断14个通道下判断变频器数量
                            for (int j = 0; j < ParameterCount; j++)
                            {
                                //装置数量检测
                                if (Readresult[0].Readresult[j] == "12" || Readresult[0].Readresult[j] == "11" || Readresult[0].Readresult[j] == "10" || Readresult[0].Readresult[j] == "20" || Readresult[0].Readresult[j] == "30" || Readresult[0].Readresult[j] == "1" || Readresult[0].Readresult[j] == "2" || Readresult[0].Readresult[j] == "102" || Readresult[0].Readresult[j] == "41" || Readresult[0].Readresult[j] == "16" || Readresult[0].Readresult[j] == "13" || Readresult[0].Readresult[j] == "14" || Readresult[0].Readresult[j] == "18")
                                {
                                    // A recognized channel keeps its second-read value in
                                    // InverterReadList and its channel index in IndexList, in the
                                    // same order. Position j in InverterReadList, IndexList,
                                    // BasicString and GeneralString therefore refers to the same
                                    // channel. Example: codes {"1","0","12",...} give IsRead 2 and
                                    // IndexList {0, 2}.
                                    IsRead++;
                                    InverterReadList.Add(Readresult[1].Readresult[j]);
                                    IndexList.Add(j);

                                }
                            }
                            //获取工频状态下的资产管理信息
                            ParameterStruct[] Readparametert = new ParameterStruct[7];
                            // Makes the same seven-index read of parameter 964 as the G120 branch,
                            // once per device.
                            for (int j = 0; j < 7; j++)
                            {
                                Readparametert[j].ParameterNo = "964";
                                Readparametert[j].ParameterDataType = "u16";
                                Readparametert[j].ParameterIndex = j;
                                Readparametert[j].InverterNo = 1;
                            }

                            ReadWriteResult resultR964 = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparametert);
                            string[] AessetTypes = new string[4];
                            AessetTypes = AessetType(resultR964.Readresult);
                            for (int j = 0; j < 4; j++)
                            {
                                // Items 7 to 10 take the model, firmware version, firmware date
                                // and r964[5] text, and stay the same for every channel of the
                                // device.
                                stringsurface[j + 7] = AessetTypes[j];
                            }
                            string[] BasicString = new string[IsRead];
                            string[] GeneralString = new string[IsRead];
                            // The r2 test does not depend on k, so either every channel is queried
                            // through 9206 and 9208 or every channel gets "--". r2 must convert to
                            // an integer, or the pass ends in the catch.
                            for (int k = 0; k < IsRead; k++)
                            {
                                //读取如果是基本型变频器，
                                if (Convert.ToInt32(Deviceinfo[i][0].r2) != 0)
                                {
                                    //读取变频SN号,写入索引值是6.7字节，进行命令控制
                                    ParameterStruct[] SNparameter = new ParameterStruct[2];
                                    for (int index = 0; index < 2; index++)
                                    {
                                        // Index 1 of 9206 receives the channel's inverter number
                                        // and index 2 the value 24, both as u32. Both values are
                                        // assigned on each loop pass, and the write is done before
                                        // the 9208 read.
                                        SNparameter[index].ParameterNo = "9206";
                                        SNparameter[index].ParameterDataType = "u32";
                                        SNparameter[index].ParameterIndex = index + 1;
                                        SNparameter[index].InverterNo = 1;
                                        SNparameter[0].ParameterValue = InverterReadList[k].ToString();
                                        SNparameter[1].ParameterValue = "24";
                                    }
                                    MethodLibrary.WriteInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, SNparameter);
                                    //进行一段时间延迟
                                    MethodLibrary.Delayms(30);
                                    // Sixteen i16 values of 9208 are read, and SNnumber turns them
                                    // into BasicString[k].
                                    SNparameter = new ParameterStruct[16];
                                    for (int j = 0; j < 16; j++)
                                    {
                                        SNparameter[j].ParameterNo = "9208";
                                        SNparameter[j].ParameterDataType = "i16";
                                        SNparameter[j].ParameterIndex = j;
                                        SNparameter[j].InverterNo = 1;
                                    }
                                    ReadWriteResult SNresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, SNparameter);
                                    BasicString[k] = SNnumber(SNresult.Readresult);
                                    SNparameter = new ParameterStruct[2];
                                    for (int index = 0; index < 2; index++)
                                    {
                                        // Repeats the sequence with 23 in index 2 and an 18-value
                                        // read, which fills GeneralString[k]. That string is used
                                        // only for channels with codes 16, 13, 14 or 18.
                                        SNparameter[index].ParameterNo = "9206";
                                        SNparameter[index].ParameterDataType = "u32";
                                        SNparameter[index].ParameterIndex = index + 1;
                                        SNparameter[index].InverterNo = 1;
                                        SNparameter[0].ParameterValue = InverterReadList[k].ToString();
                                        SNparameter[1].ParameterValue = "23";
                                    }
                                    MethodLibrary.WriteInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, SNparameter);
                                    //进行一段时间延迟
                                    MethodLibrary.Delayms(30);
                                    SNparameter = new ParameterStruct[18];
                                    for (int j = 0; j < 18; j++)
                                    {
                                        SNparameter[j].ParameterNo = "9208";
                                        SNparameter[j].ParameterDataType = "i16";
                                        SNparameter[j].ParameterIndex = j;
                                        SNparameter[j].InverterNo = 1;
                                    }
                                    SNresult = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, SNparameter);
                                    GeneralString[k] = SNnumber(SNresult.Readresult);
                                }
                                else
                                {
                                    // With r2 zero no drive query is made, and the "--" marker may
                                    // be replaced later by the SN already stored in a matching
                                    // asset row.
                                    BasicString[k] = "--";
                                    GeneralString[k] = "--";
                                }
                            }



                            //判断多个变频器情况下


                            int p = 0;
                            // Each recognized channel falls into exactly one of the three branches
                            // below by its type code. The three code sets together equal the set
                            // used for counting, so every recognized channel publishes one row. p,
                            // set to zero just before, counts the channels taken by the third
                            // branch.
                            for (int j = 0; j < IsRead; j++)
                            {
                                // Codes 1, 102 and 2: the inverter name comes from configuration
                                // column 3 and no per-inverter reads are made. Items 11 and 14 to
                                // 17 stay "-", and item 12 takes the order number from the 964
                                // lookup.
                                if (Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "1" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "102" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "2")
                                {

                                    //MySQL data[1]
                                    stringsurface[1] = ReadInverterconfig.Rows[i][3].ToString().Trim();
                                    // Deviceinfo[i] is indexed by the recognized-channel position
                                    // j, so it needs at least IsRead entries.
                                    stringsurface[6] = Deviceinfo[i][j].VectorType;

                                    //其他型号初始化为-
                                    for (int index = 0; index < 7; index++)
                                    {
                                        stringsurface[11 + index] = "-";
                                    }
                                    // Item 12 replaces the "-" just written with AessetType's
                                    // fifth string, the order number matched from r964[1].
                                    stringsurface[12] = AessetTypes[4];
                                    stringsurface[13] = BasicString[j];

                                    bool update = false;
                                    for (int n = 0; n < ReadSQL.Rows.Count; n++)
                                    {
                                        // Matches on the device name and this channel's inverter
                                        // name. On a match with r2 zero, the SN stored in column
                                        // 14 of that asset row replaces the "--" marker and is
                                        // written to the log.
                                        if ((ReadSQL.Rows[n][1].ToString() == stringsurface[0].ToString()) && (ReadSQL.Rows[n][2].ToString() == stringsurface[1].ToString()))
                                        {
                                            //非基本型时沿用原有SN号
                                            if (Convert.ToInt32(Deviceinfo[i][0].r2) == 0)
                                            {
                                                stringsurface[13] = ReadSQL.Rows[n][14].ToString();
                                                MethodLibrary.WriteLog(MySQL.Logpath, "原来装置：" + stringsurface[1].ToString() + "的SN号：" + stringsurface[13]);
                                            }
                                            // Items 0 to 17 are copied, and any null becomes "-"
                                            // (for example, strings left unset when AessetType
                                            // failed part way). The remarks from configuration
                                            // column 11 are appended last.
                                            for (int m = 0; m < 18; m++)
                                            {
                                                Readlist.Add(stringsurface[m]);
                                            }
                                            for (int m = 0; m < Readlist.Count; m++)
                                            {
                                                if (Readlist[m] == null)
                                                {
                                                    Readlist[m] = "-";
                                                }
                                            }
                                            Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                                            eventargslt.SQLname = SQLname;
                                            eventargslt.SQLTableName = SQLAsset;
                                            eventargslt.DatatoMySQL = Readlist;
                                            eventargslt.Update = true;
                                            eventargslt.DeviceName = ReadSQL.Rows[n][1].ToString();
                                            eventargslt.InverterName = ReadSQL.Rows[n][2].ToString();
                                            EventPublish.DataToProtocols(eventargslt);
                                            update = true;
                                        }

                                    }
                                    // With no matching row, the same items and remarks are
                                    // published with Update = false, and no stored SN is reused.
                                    if (!(update))
                                    {
                                        for (int m = 0; m < 18; m++)
                                        {
                                            Readlist.Add(stringsurface[m]);
                                        }
                                        for (int m = 0; m < Readlist.Count; m++)
                                        {
                                            if (Readlist[m] == null)
                                            {
                                                Readlist[m] = "-";
                                            }
                                        }
                                        Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                                        eventargslt.SQLname = SQLname;
                                        eventargslt.SQLTableName = SQLAsset;
                                        eventargslt.DatatoMySQL = Readlist;
                                        eventargslt.Update = false;
                                        EventPublish.DataToProtocols(eventargslt);
                                    }
                                    // The list is cleared so the next channel's row starts empty.
                                    Readlist.Clear();
                                }

                                // Codes 10, 20, 30 and 41: the inverter name comes from
                                // configuration column 4. The two order-number parameters are read
                                // for this channel's inverter number, and motor-data items 14 to
                                // 17 are set to "-".
                                if (Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "10" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "20" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "30" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "41")
                                {

                                    //MySQL data[1]
                                    stringsurface[1] = ReadInverterconfig.Rows[i][4].ToString().Trim();
                                    stringsurface[6] = Deviceinfo[i][j].VectorType;
                                    //订货号
                                    ParameterStruct[] Readparameterp = new ParameterStruct[2];
                                    for (int k = 0; k < 2; k++)
                                    {
                                        Readparameterp[k].ParameterNo = asset[k, 0];
                                        Readparameterp[k].ParameterDataType = asset[k, 1];
                                        Readparameterp[k].ParameterIndex = 0;
                                        // InverterReadList[j] must convert to an int. It addresses
                                        // the drive behind this channel instead of inverter 1.
                                        Readparameterp[k].InverterNo = Convert.ToInt32(InverterReadList[j]);
                                    }
                                    ReadWriteResult resultordenumber = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparameterp);
                                    string[] OrderNumbers = new string[2];
                                    OrderNumbers = OrderNumber(resultordenumber.Readresult);
                                    stringsurface[11] = OrderNumbers[0];
                                    stringsurface[12] = OrderNumbers[1];
                                    stringsurface[13] = BasicString[j];
                                    for (int k = 0; k < 4; k++)
                                    {
                                        stringsurface[14 + k] = "-";

                                    }
                                    // Uses the same update-or-insert step as the first branch. On
                                    // a match with r2 zero the stored SN is reused, here without a
                                    // log entry.
                                    bool update = false;
                                    for (int n = 0; n < ReadSQL.Rows.Count; n++)
                                    {
                                        if ((ReadSQL.Rows[n][1].ToString() == stringsurface[0].ToString()) && (ReadSQL.Rows[n][2].ToString() == stringsurface[1].ToString()))
                                        {
                                            //非基本型时沿用原有SN号
                                            if (Convert.ToInt32(Deviceinfo[i][0].r2) == 0)
                                            {
                                                stringsurface[13] = ReadSQL.Rows[n][14].ToString();

                                            }
                                            for (int m = 0; m < 18; m++)
                                            {
                                                Readlist.Add(stringsurface[m]);
                                            }
                                            for (int m = 0; m < Readlist.Count; m++)
                                            {
                                                if (Readlist[m] == null)
                                                {
                                                    Readlist[m] = "-";
                                                }
                                            }
                                            Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                                            eventargslt.SQLname = SQLname;
                                            eventargslt.SQLTableName = SQLAsset;
                                            eventargslt.DatatoMySQL = Readlist;
                                            eventargslt.Update = true;
                                            eventargslt.DeviceName = ReadSQL.Rows[n][1].ToString();
                                            eventargslt.InverterName = ReadSQL.Rows[n][2].ToString();
                                            EventPublish.DataToProtocols(eventargslt);
                                            update = true;
                                        }

                                    }
                                    // With no matching asset row, this channel's row is published
                                    // as an insert.
                                    if (!(update))
                                    {
                                        for (int m = 0; m < 18; m++)
                                        {
                                            Readlist.Add(stringsurface[m]);
                                        }
                                        for (int m = 0; m < Readlist.Count; m++)
                                        {
                                            if (Readlist[m] == null)
                                            {
                                                Readlist[m] = "-";
                                            }
                                        }
                                        Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                                        eventargslt.SQLname = SQLname;
                                        eventargslt.SQLTableName = SQLAsset;
                                        eventargslt.DatatoMySQL = Readlist;
                                        eventargslt.Update = false;
                                        EventPublish.DataToProtocols(eventargslt);
                                    }
                                    // The list is cleared before the next channel.
                                    Readlist.Clear();
                                }

                                // Codes 12, 11, 13, 16, 14 and 18: both order numbers and the
                                // motor data are read for this channel's inverter number. The name
                                // column steps with p, so the first such channel takes column 5,
                                // the second column 6, and so on.
                                if (Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "12" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "11" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "13" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "16" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "14" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "18")
                                {
                                    //MySQL data[6] ==========矢量类型
                                    stringsurface[6] = Deviceinfo[i][j].VectorType;
                                    // For branch three the name comes from column p + 5, while
                                    // branch one uses column 3 and branch two uses column 4.
                                    //MySQL data[1]
                                    stringsurface[1] = ReadInverterconfig.Rows[i][p + 5].ToString().Trim();
                                    // p is incremented only in this branch, so channels of other
                                    // types do not shift the name column.
                                    p++;

                                    //订货号
                                    ParameterStruct[] Readparameterp = new ParameterStruct[2];
                                    for (int k = 0; k < 2; k++)
                                    {
                                        Readparameterp[k].ParameterNo = asset[k, 0];
                                        Readparameterp[k].ParameterDataType = asset[k, 1];
                                        Readparameterp[k].ParameterIndex = 0;
                                        Readparameterp[k].InverterNo = Convert.ToInt32(InverterReadList[j]);
                                    }
                                    ReadWriteResult resultordenumber = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparameterp);
                                    string[] OrderNumbers = new string[2];
                                    OrderNumbers = OrderNumber(resultordenumber.Readresult);
                                    //订货号
                                    //MySQL data[11]==========订货号

                                    stringsurface[11] = OrderNumbers[0];
                                    //MySQL data[12]==========订货号

                                    stringsurface[12] = OrderNumbers[1];

                                    //电机数据
                                    ParameterStruct[] Readparametermd = new ParameterStruct[asset.Length / 2 - 2];
                                    // Requests the same motor-data parameters as the G120 branch,
                                    // but addressed to this channel's inverter number.
                                    for (int k = 0; k < asset.Length / 2 - 2; k++)
                                    {
                                        Readparametermd[k].ParameterNo = asset[k + 2, 0];
                                        Readparametermd[k].ParameterDataType = asset[k + 2, 1];
                                        Readparametermd[k].ParameterIndex = 0;
                                        Readparametermd[k].InverterNo = Convert.ToInt32(InverterReadList[j]);
                                    }
                                    ReadWriteResult resultmotordata = MethodLibrary.ReadInverterParameterwithIndexbyS7(Deviceinfo[i][0].Client, Readparametermd);
                                    string[] MotorDatas = new string[4];
                                    MotorDatas = MotorData(resultmotordata.Readresult);

                                    //MySQL data[13]==========SN码
                                    stringsurface[13] = BasicString[j];
                                    // For codes 16, 13, 14 and 18 the SN comes from the read that
                                    // followed writing 23 (GeneralString) instead of BasicString.
                                    // With r2 zero, both are "--".
                                    if (Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "16" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "13" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "14" || Readresult[0].Readresult[Convert.ToInt16(IndexList[j])] == "18")
                                    {
                                        stringsurface[13] = GeneralString[j];
                                    }
                                    for (int k = 0; k < 4; k++)
                                    {
                                        // MotorData must yield at least four strings, and items 14
                                        // to 17 take the first four.
                                        stringsurface[14 + k] = MotorDatas[k];
                                    }
                                    bool update = false;
                                    // Uses the same match on device and inverter name as the other
                                    // branches. With r2 zero the stored SN from column 14 replaces
                                    // the marker.
                                    for (int n = 0; n < ReadSQL.Rows.Count; n++)
                                    {
                                        if ((ReadSQL.Rows[n][1].ToString() == stringsurface[0].ToString()) && (ReadSQL.Rows[n][2].ToString() == stringsurface[1].ToString()))
                                        {
                                            //非基本型时沿用原有SN号
                                            if (Convert.ToInt32(Deviceinfo[i][0].r2) == 0)
                                            {
                                                stringsurface[13] = ReadSQL.Rows[n][14].ToString();

                                            }
                                            for (int m = 0; m < 18; m++)
                                            {
                                                Readlist.Add(stringsurface[m]);
                                            }
                                            for (int m = 0; m < Readlist.Count; m++)
                                            {
                                                if (Readlist[m] == null)
                                                {
                                                    Readlist[m] = "-";
                                                }
                                            }
                                            Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                                            eventargslt.SQLname = SQLname;
                                            eventargslt.SQLTableName = SQLAsset;
                                            eventargslt.DatatoMySQL = Readlist;
                                            eventargslt.Update = true;
                                            eventargslt.DeviceName = ReadSQL.Rows[n][1].ToString();
                                            eventargslt.InverterName = ReadSQL.Rows[n][2].ToString();
                                            EventPublish.DataToProtocols(eventargslt);
                                            update = true;
                                        }

                                    }
                                    // With no matching asset row, the row is published with Update
                                    // = false.
                                    if (!(update))
                                    {
                                        for (int m = 0; m < 18; m++)
                                        {
                                            Readlist.Add(stringsurface[m]);
                                        }
                                        for (int m = 0; m < Readlist.Count; m++)
                                        {
                                            if (Readlist[m] == null)
                                            {
                                                Readlist[m] = "-";
                                            }
                                        }
                                        Readlist.Add(ReadInverterconfig.Rows[i][11].ToString().Trim());
                                        eventargslt.SQLname = SQLname;
                                        eventargslt.SQLTableName = SQLAsset;
                                        eventargslt.DatatoMySQL = Readlist;
                                        eventargslt.Update = false;
                                        EventPublish.DataToProtocols(eventargslt);
                                    }
                                    // The list is cleared before the next channel.
                                    Readlist.Clear();
                                }
                            }
                        }
                        // IndexList must be cleared here because it is declared outside the loop.
                        // Otherwise the next device's IndexList[j] would still return this
                        // device's channel indices, since new entries are appended after them.
                        IndexList.Clear();
                    }
                }

                catch (System.Exception ex)
                {
                    // Logs the exception, its stack trace and the method name to Program.LogPath.
                    // The exception does not propagate, so the caller sees the same return whether
                    // the pass finished or stopped early.
                    MethodLibrary.WriteLog(Program.LogPath, ex + "----" + ex.StackTrace.ToString() + "AessettoMySQL");
                }
            }

            /// <summary>
            /// 查询资产管理中的类型是否增加了
            /// </summary>
            /// <param name="config"></param>
            /// <param name="aesset"></param>
            /// <returns></returns>
            public static List<string> Assetisrepeat(List<string> config, List<string> aesset)
            {

                // Both inputs and all of their strings must be non-null, because Replace is called
                // on each. An empty asset list gives an empty result, and so does a configuration
                // that contains every asset name once spaces are removed, in which case nothing is
                // deleted.
                List<string> DeviceDelList = new List<string>();
                if (config.Count > aesset.Count)
                {
                    // Either way this returns the asset entries absent from the configuration, the
                    // stale rows to delete, with spaces stripped and duplicates collapsed by
                    // Except. Example: config {"A","B","C"} and aesset {"A","D"} give {"D"}.
                    DeviceDelList = aesset.Select(a => a.Replace(" ", "")).Except(config.Select(c => c.Replace(" ", ""))).ToList();
                }
                else
                {
                    DeviceDelList = aesset.Select(a => a.Replace(" ", "")).Except(config.Select(c => c.Replace(" ", ""))).ToList();
                }

                // The names come back with spaces removed, so the values passed on for deletion
                // may differ from stored names that contain spaces.
                return DeviceDelList;
            }

            /// <summary>
            /// 设备类型
            /// </summary>
            /// <param name="r964"></param>
            /// <returns></returns>
            public static string[] AessetType(string[] r964)
            {
                // Slots: 0 model name, 1 firmware version, 2 firmware date, 3 the r964[5] text, 4
                // order number. r964 needs at least seven entries, indices 1 to 6, as the
                // seven-index 964 reads provide.
                string[] Aesset = new string[5];

                try
                {

                    //硬件型号转变
                    switch (r964[1])
                    {

                        // r964[1] selects the model name and order number. Several codes fall
                        // through to one shared pair, and any unlisted code gives the 无法识别 label
                        // with "_" as the order number.
                        case "5000":
                        case "5200":
                        case "5531":
                        case "5210":
                        case "5250":
                            Aesset[0] = "CU320-2 DP";
                            Aesset[4] = "6SL3040-1MA00-0AA0";
                            break;
                        case "5001":
                        case "5532":
                        case "5201":
                        case "5211":
                        case "5251":
                            Aesset[0] = "CU320-2 PN";
                            Aesset[4] = "6SL3040-1MA01-0AA0";
                            break;
                        case "5010":
                            Aesset[0] = "CU310-2 DP";
                            Aesset[4] = "6SL3040-1LA00-0AA0";
                            break;
                        case "5011":
                            Aesset[0] = "CU310-2 PN";
                            Aesset[4] = "6SL3040-1LA01-0AA0";
                            break;
                        case "6210":
                            Aesset[0] = "CU240E-2_DP";
                            Aesset[4] = "6SL3244-0BB12-1PA1";
                            break;
                        case "6211":
                            Aesset[0] = "CU240E-2_PN";
                            Aesset[4] = "6SL3244-0BB12-1FA0";
                            break;
                        case "6213":
                            Aesset[0] = "CU240E-2";
                            Aesset[4] = "6SL3244-0BB12-1BA1";
                            break;
                        case "6220":
                            Aesset[0] = "CU240E-2_DP_F";
                            Aesset[4] = "6SL3244-0BB13-1PA1";
                            break;
                        case "6221":
                            Aesset[0] = "CU240E-2_PN_F";
                            Aesset[4] = "6SL3244-0BB13-1FA0";
                            break;
                        case "6223":
                            Aesset[0] = "CU240E-2_F";
                            Aesset[4] = "6SL3244-0BB13-1BA1";
                            break;
                        case "6363":
                            Aesset[0] = "CU250S-2";
                            Aesset[4] = "6SL3246-0BA22-1BA0";
                            break;
                        case "6360":
                            Aesset[0] = "CU250S-2_DP";
                            Aesset[4] = "6SL3246-0BA22-1PA0";
                            break;
                        case "6361":
                            Aesset[0] = "CU250S-2_PN";
                            Aesset[4] = "6SL3246-0BA22-1FA0";
                            break;
                        case "6362":
                            Aesset[0] = "CU250S-2_CAN";
                            Aesset[4] = "6SL3246-0BA22-1CA0";
                            break;
                        // Code 6511 has a model name but no order number, so slot 4 gets "_" just
                        // as an unknown code does.
                        case "6511":
                            Aesset[0] = "G120C_PN";
                            Aesset[4] = "_";
                            break;
                        default:
                            Aesset[0] = "无法识别";
                            Aesset[4] = "_";
                            break;

                    }
                    //版本号修正
                    string patchHigh = r964[6].Remove((r964[6].Length - 2), 2);
                    Aesset[1] = "V" + r964[2].Substring(0, 1) + "." + r964[2].Substring(1) + "." + patchHigh + "." + r964[6].Substring(r964[6].Length - 2, 2);
                    //固件发布日期
                    string releaseMonth = r964[4].Remove((r964[4].Length - 2), 2);
                    // The date text joins r964[3], then r964[4] without its last two characters,
                    // then those two characters, with dashes. For example, r964[4] = "305" gives a
                    // middle part "3" and a last part "05". An r964[4] shorter than two characters
                    // throws into the catch.
                    Aesset[2] = r964[3] + "-" + releaseMonth + "-" + r964[4].Substring(r964[4].Length - 2, 2);
                    //PROFIBUS ADDERESS / PROFINET NAME
                    Aesset[3] = r964[5];

                }
                catch (System.Exception ex)
                {

                    // The error is logged and the partly filled array is still returned. Slots set
                    // before the failure keep their values, and the rest stay null, which callers
                    // turn into "-" or pass on.
                    MethodLibrary.WriteLog(LogPath, ex.ToString() + "AessetType");
                }
                return Aesset;

            }
            /// <summary>
            /// 变频器SN号
            /// </summary>
            /// <param name="SN"></param>
            /// <returns></returns>
            public static string SNnumber(string[] SN)
            {
                // Each entry is parsed as an int and cast to a char, so every entry is treated as
                // a character code. The characters are joined with commas and the commas stripped
                // again, which also drops any real comma. NUL characters from unused slots are
                // removed. Example: {"65","66","0"} gives "AB".
                char snChar = new char();
                ArrayList SNlist = new ArrayList();
                for (int i = 0; i < SN.Count(); i++)
                {
                    // A non-numeric entry throws FormatException, which is not caught here but in
                    // the calling method. A null entry converts to 0 and disappears with the NUL
                    // characters.
                    snChar = (char)Convert.ToInt32(SN[i]);
                    SNlist.Add(snChar.ToString());
                }
                return String.Join(",", (string[])SNlist.ToArray(typeof(string))).Replace(",", "").Replace("\0", "");

            }
        }
    }
}
