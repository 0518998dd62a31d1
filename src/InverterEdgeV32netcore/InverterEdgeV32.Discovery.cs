/*
 * Finds the drive modules behind each configured S7 controller and builds the per-controller
 * module arrays that the rest of the program works from. Intialization reads the configuration
 * table, keeps the non-Simotion rows and connects to each controller. It reads the P107 slot codes
 * to decide which modules exist and which parameter list and type name each one gets. It then
 * compacts the result to connected controllers and recognised modules, keeping S7dt rows aligned,
 * sets up and starts traces, and reads serial, runtime and p7843 text. Finally it writes asset
 * records and reads one-time parameters, updating the shared fields CUnumber, dataon, Auxnumber
 * and Auxnumber2 along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using MySql.Data.MySqlClient;
using System.Diagnostics;
using Sharp7;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using static InverterEdgeV32netcore.MethodLibrary;
using MySqlX.XDevAPI.Relational;
using System.Data;
using Newtonsoft.Json;
using MQTTnet;
using System.Runtime.ConstrainedExecution;
using System.Net.Http;
using System.Transactions;

namespace InverterEdgeV32netcore  //InverterEdge V3.0
{
    partial class InverterEdgeV32
    {
        public partial class Program
        {
            
            public static ThreadParameterStruct[][] Intialization()
            {
                // slotCount is the number of module slots read per controller and also the number of
                // indices read from each P107 parameter.
                int CUOnnumber = 0, slotCount = 14, num_mulitiM = 0;
                DataTable dt;
                DataTable S7dt;
                // Columns are read by position throughout: 0 device name, 1 type, 2 IP address, 3
                // control unit name, 4 line module name, 5 onward motor module names (G120 uses
                // 5), 12 and 13 the chosen trace names, 14 the trace speed, 16 the trace switch
                // and 17 the collection switch. Changing the column order of the query changes
                // every one of these.
                dt = MySQL.ReadDataFromSQL(SQLname, SQLInverterConfig);//读取变频器配置
                // Clone copies only the schema, so S7dt starts empty and receives copies of the
                // non-Simotion rows in their original order. The comparison is exact and
                // case-sensitive, so a row reading "simotion" is kept.
                S7dt = dt.Clone();
                for (int n = 0; n < dt.Rows.Count; n++)
                {
                    if (dt.Rows[n][1].ToString() != "Simotion")
                        S7dt.ImportRow(dt.Rows[n]);
                }
                // CUnumber is a shared field. It starts as the number of kept rows, is capped
                // below, and is decremented once for each controller that fails to connect. After
                // the loop it therefore counts connected controllers, and later loop bounds and
                // array sizes here use it.
                CUnumber = S7dt.Rows.Count;
                // Rows after MaxCUnumber are never connected, but they stay in S7dt.
                if (CUnumber > MaxCUnumber)
                {
                    CUnumber = MaxCUnumber;
                }
                // output is indexed by original row position while connecting and is compacted
                // later.
                ThreadParameterStruct[][] output = new ThreadParameterStruct[CUnumber][];
                // P107 has two columns per entry, so Length / 2 is its row count. Each row becomes
                // a request for indices 0 to slotCount - 1 of that parameter.
                ParameterStruct[][] p107Parameters = new ParameterStruct[(P107.Length / 2)][];
                ReadWriteResult[] p107Results = new ReadWriteResult[slotCount];
                SQLData[] sqldata = new SQLData[CUnumber];
                S7Struct[] S7client = new S7Struct[CUnumber];
                // parameterInititial is indexed by slot, so only its first slotCount rows are
                // used, and the G120 path uses row 0. Each detected slot gets a new array here, so
                // arrays already handed to an earlier controller are not overwritten by a later
                // one.
                ParameterStruct[][] parameterInititial = new ParameterStruct[100][];
                ThreadParameterStruct[][] driveObjects = new ThreadParameterStruct[CUnumber][];
                // moduleCounts[i1] is the number of recognised modules of controller i1. It stays
                // 0 for G120 controllers and for controllers that fail to connect.
                int[] moduleCounts = new int[CUnumber];
                int controllerCount = CUnumber;
                // System_Offline collects the original positions of controllers that failed to
                // connect and is later placed on output[0][0].OfflineNO.
                ArrayList System_Offline = new ArrayList();
                if (CUnumber != 0)
                {
                    // Column 17 of the first row switches data collection for all controllers, and
                    // the text is compared case-sensitively. When it is "false", no controller is
                    // connected and driveObjects is returned as allocated.
                    if (S7dt.Rows[0][17].ToString() == "false")
                    {
                        // dataon is a shared flag recording whether collection was enabled in the
                        // configuration.
                        dataon = false;
                        WriteLog(MySQL.Logpath, "配置页面中，系统状态设置中未激活数据采集");
                    }
                    else
                    {
                        dataon = true;
                        try
                        { 
                            // The loop bound is the fixed controllerCount because CUnumber is
                            // decremented inside this loop for failed connections. When
                            // MaxCUnumber is smaller than the row count, only the first rows up to
                            // that cap are tried.
                            for (int i1 = 0; i1 < controllerCount; i1++)
                            {
                                string VectorType = S7dt.Rows[i1][1].ToString();
                                int invalid_temp = 0;
                                sqldata[i1] = new SQLData();
                                S7client[i1].client = new S7Client();
                                sqldata[i1].SheetName = SQLRealDataSheetName;
                                // Inverter.VectorInfo keeps the trimmed IP address by original row
                                // position. The same value is used for the connection and as
                                // HostIP.
                                Inverter.VectorInfo[i1, 2] = S7dt.Rows[i1][2].ToString().Trim();
                                WriteLog(MySQL.Logpath, "设备IP地址 ： " + S7dt.Rows[i1][2].ToString());
                                // Sharp7 ConnectTo takes address, rack and slot, here rack 0 and
                                // slot 0. A failed connection shows up as Connected being false,
                                // which selects the offline path below.
                                S7client[i1].client.ConnectTo(Inverter.VectorInfo[i1, 2], 0, 0);
                                S7client[i1].s7multivar = new S7MultiVar(S7client[i1].client);
                                WriteLog(LogPath,"连接状态="+ S7client[i1].client.Connected.ToString());
                                ArrayList valid_temp = new ArrayList();
                                if (S7client[i1].client.Connected == true)//当连接成功时
                                {

                                    // A G120 controller gets one entry with the fixed G120
                                    // parameter list and no slot scan. It records nothing in
                                    // moduleCounts or valid_temp, and the compaction step copies
                                    // its array as a whole.
                                    if (VectorType == "G120" || VectorType == "g120")
                                    {
                                        //G120读取
                                        output[i1] = new ThreadParameterStruct[1];
                                        // S7Struct is assigned by value into each entry, but the
                                        // client and multivar objects inside it are shared, so all
                                        // entries of one controller use the same connection and
                                        // the same SQLData.
                                        output[i1][0].Client = S7client[i1];
                                        output[i1][0].insertdata = sqldata[i1];
                                        output[i1][0].VectorName = S7dt.Rows[i1][5].ToString().Trim();
                                        output[i1][0].VectorType = "G120"; //修改成　Ｇ１２０
                                        output[i1][0].DeviceName = S7dt.Rows[i1][0].ToString().Trim();
                                        output[i1][0].HostIP = Inverter.VectorInfo[i1, 2];
                                        // G120Paramters has three columns per row (number, data
                                        // type, index), so Length / 3 is its row count. For
                                        // example, 30 elements give 10 parameters, all with
                                        // InverterNo 1.
                                        parameterInititial[0] = new ParameterStruct[G120Paramters.Length / 3];
                                        for (int j1 = 0; j1 < (G120Paramters.Length / 3); j1++)
                                        {
                                            parameterInititial[0][j1].InverterNo = 1;
                                            parameterInititial[0][j1].ParameterDataType = G120Paramters[j1, 1];
                                            parameterInititial[0][j1].ParameterNo = G120Paramters[j1, 0];
                                            parameterInititial[0][j1].ParameterIndex = Convert.ToInt32(G120Paramters[j1, 2]);
                                        }
                                        output[i1][0].parameters = parameterInititial[0];
                                        output[0][0].NoAxis = true;
                                    }
                                    else
                                    {
                                        for (int j1 = 0; j1 < (P107.Length / 2); j1++)
                                        {
                                            p107Parameters[j1] = new ParameterStruct[slotCount];
                                            for (int k = 0; k < slotCount; k++)
                                            {
                                                p107Parameters[j1][k].InverterNo = 1;
                                                p107Parameters[j1][k].ParameterNo = P107[j1, 0];
                                                p107Parameters[j1][k].ParameterDataType = P107[j1, 1];
                                                p107Parameters[j1][k].ParameterIndex = k;
                                            }
                                        }
                                        // Only the first two P107 rows are read. Row 0 gives the
                                        // module code of each slot, and row 1 gives the number
                                        // stored as InverterNo for that slot. Both are compared
                                        // and converted as strings.
                                        for (int k = 0; k < 2; k++)
                                        {
                                            p107Results[k] = new ReadWriteResult();
                                            p107Results[k] = MethodLibrary.ReadInverterParameterwithIndexbyS7(S7client[i1], p107Parameters[k]);
                                        }
                                        // Indices 0 to 6 of parameter 964 are read once per
                                        // controller. Only index 1 is used below, to tell G150
                                        // (5200, 5201) from G130 (5210, 5211) in the CU and motor
                                        // module branches.
                                        ParameterStruct[] p964Parameters = new ParameterStruct[7];
                                        for (int i = 0; i < 7; i++)
                                        {
                                            p964Parameters[i].ParameterNo = "964";
                                            p964Parameters[i].ParameterDataType = "u16";
                                            p964Parameters[i].ParameterIndex = i;
                                            p964Parameters[i].InverterNo = 1;
                                        }
                                        ReadWriteResult p964Result = MethodLibrary.ReadInverterParameterwithIndexbyS7(
                                            S7client[i1], p964Parameters);
                                        // Each slot is checked against every code branch in turn,
                                        // so a matching slot takes one parameter list, one type
                                        // name and one valid_temp entry. The scan stops at the
                                        // first slot reading 0.
                                        for (int i = 0; i < slotCount; i++)
                                        {
                                            //asm no
                                            if (p107Results[0].Readresult[i] == "1")  //asm no
                                            {

                                                // Every request built for this module carries the
                                                // drive object number read for this slot, while
                                                // ParameterNo, type and index come from the matching
                                                // CUParamters row.
                                                parameterInititial[i] = new ParameterStruct[CUParamters.Length / 3];
                                                for (int j = 0; j < (CUParamters.Length / 3); j++)
                                                {
                                                    parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                                    parameterInititial[i][j].ParameterNo = CUParamters[j, 0];
                                                    parameterInititial[i][j].ParameterDataType = CUParamters[j, 1];
                                                    parameterInititial[i][j].ParameterIndex = Convert.ToInt32(CUParamters[j, 2]);
                                                }
                                                // output[i1] is allocated only in the control-unit
                                                // branches (codes 1, 102 and 2). The module branches
                                                // below write into this array without allocating it,
                                                // so they depend on a control-unit code at an
                                                // earlier slot, and a second control-unit code
                                                // replaces the array with a fresh one.
                                                output[i1] = new ThreadParameterStruct[slotCount];
                                                output[i1][i].OfflineNO = new ArrayList();
                                                output[i1][i].invaidNO = new ArrayList();
                                                output[i1][i].Client = S7client[i1];
                                                output[i1][i].insertdata = sqldata[i1];
                                                output[i1][i].parameters = parameterInititial[i];
                                                CUOnnumber++;
                                                // Control units take their name from column 3, line
                                                // modules from column 4 and motor modules from
                                                // column 4 + num_mulitiM.
                                                output[i1][i].VectorName = S7dt.Rows[i1][3].ToString().Trim();
                                                output[i1][i].VectorType = "S120CU";
                                                valid_temp.Add(i);
                                    }

                                            //ASM NO
                                            if (p107Results[0].Readresult[i] == "102")  //asm no
                                            {

                                                // Code 102 takes the same CU parameter list as code
                                                // 1, but its type name is derived from the codes of
                                                // the other slots.
                                                parameterInititial[i] = new ParameterStruct[CUParamters.Length / 3];
                                                for (int j = 0; j < (CUParamters.Length / 3); j++)
                                                {
                                                    parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                                    parameterInititial[i][j].ParameterNo = CUParamters[j, 0];
                                                    parameterInititial[i][j].ParameterDataType = CUParamters[j, 1];
                                                    parameterInititial[i][j].ParameterIndex = Convert.ToInt32(CUParamters[j, 2]);
                                                }
                                                output[i1] = new ThreadParameterStruct[slotCount];
                                                output[i1][i].invaidNO = new ArrayList();
                                                output[i1][i].OfflineNO = new ArrayList();
                                                output[i1][i].Client = S7client[i1];
                                                output[i1][i].insertdata = sqldata[i1];
                                                output[i1][i].parameters = parameterInititial[i];
                                                CUOnnumber++;
                                                output[i1][i].VectorName = S7dt.Rows[i1][3].ToString().Trim();
                                                // Every slot of the controller is scanned, not only
                                                // this one, and the last slot whose code is 16, 13
                                                // or 18 decides the type. For slot codes 102, 16 and
                                                // 20 in that order the type is SL150CU; with none of
                                                // those codes present, VectorType is not assigned
                                                // here.
                                                for (int n = 0; n < slotCount; n++)
                                                {
                                                    switch (p107Results[0].Readresult[n]) //使用switch来优化
                                                    {
                                                        case "16":
                                    output[i1][i].VectorType = "SL150CU";
                                                            break;
                                                        case "13":
                                    output[i1][i].VectorType = "GM150CU";
                                    break;
                                                            case "18":
                                    output[i1][i].VectorType = "GH150CU";
                                                           break;
                                    }
                                }
                                                valid_temp.Add(i);
                            }
                                            //G150
                                            if (p107Results[0].Readresult[i] == "2")
                                {
                                    parameterInititial[i] = new ParameterStruct[CUParamters.Length / 3];
                                    for (int j = 0; j < (CUParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = CUParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = CUParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(CUParamters[j, 2]);
                                    }
                                    output[i1] = new ThreadParameterStruct[slotCount];
                                    output[i1][i].OfflineNO = new ArrayList();
                                    output[i1][i].invaidNO = new ArrayList();
                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][3].ToString().Trim();
                                    // Code 2 also takes the CU parameter list. Index 1 of p964
                                    // decides its type: 5200 or 5201 gives G150CU, and every other
                                    // value gives G130CU.
                                    if (p964Result.Readresult[1] == "5200" || p964Result.Readresult[1] == "5201")
                                    {
                                        output[i1][i].VectorType = "G150CU";
                                    }
                                    else
                                    {
                                        output[i1][i].VectorType = "G130CU";
                                    }                                    
                                    valid_temp.Add(i);
                                }
                                            if (p107Results[0].Readresult[i] == "10")//ALM
                                {
                                    // The line module branches (10, 20, 30, 41) take the ALM, SLM
                                    // or BLM parameter lists and all use column 4 for their name,
                                    // so two line modules on one controller get the same name.
                                    // Codes 30 and 41 use the same BLM list and differ only in
                                    // type name.
                                    parameterInititial[i] = new ParameterStruct[ALMParamters.Length / 3];
                                    for (int j = 0; j < (ALMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = ALMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = ALMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(ALMParamters[j, 2]);
                                    }
                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4].ToString().Trim();
                                    output[i1][i].VectorType = "ALM";
                                    valid_temp.Add(i);
                                }
                                if (p107Results[0].Readresult[i] == "20")//SLM
                                {
                                    parameterInititial[i] = new ParameterStruct[SLMParamters.Length / 3];
                                    for (int j = 0; j < (SLMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = SLMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = SLMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(SLMParamters[j, 2]);
                                    }

                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4].ToString().Trim();
                                    output[i1][i].VectorType = "SLM";
                                    valid_temp.Add(i);
                                }

                                if (p107Results[0].Readresult[i] == "30")////BLM
                                {
                                    parameterInititial[i] = new ParameterStruct[BLMParamters.Length / 3];
                                    for (int j = 0; j < (BLMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = BLMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = BLMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(BLMParamters[j, 2]);
                                    }

                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4].ToString().Trim();
                                    output[i1][i].VectorType = "BLM";
                                    valid_temp.Add(i);
                                }
                                if (p107Results[0].Readresult[i] == "41")////BLM MV 
                                {
                                    parameterInititial[i] = new ParameterStruct[BLMParamters.Length / 3];
                                    for (int j = 0; j < (BLMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = BLMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = BLMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(BLMParamters[j, 2]);
                                    }
                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4].ToString().Trim();
                                    output[i1][i].VectorType = "BLM_MV";
                                    valid_temp.Add(i);
                                }
                                // Codes 11 and 12 are motor modules whose type comes from p964
                                // index 1, which is read once for the whole controller.
                                if (p107Results[0].Readresult[i] == "12" || p107Results[0].Readresult[i] == "11")
                                {
                                    parameterInititial[i] = new ParameterStruct[S120MMParamters.Length / 3];
                                    for (int j = 0; j < (S120MMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = S120MMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = S120MMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(S120MMParamters[j, 2]);
                                    }
                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    // num_mulitiM counts this controller's motor modules and is
                                    // incremented before use, so the first motor module takes
                                    // column 5, the second column 6, and so on. A column past the
                                    // end of the table throws, which ends detection through the
                                    // catch below.
                                    num_mulitiM++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4 + num_mulitiM].ToString().Trim();  //修改这里的序号，来保证万一G130G150 S120混合接入，不会造成工况条件判断错误

                                    switch (p964Result.Readresult[1]) //使用switch来优化
                                    {
                                        case "5200":
                                            output[i1][i].VectorType = "G150MM";
                                            break;
                                        case "5201":
                                            output[i1][i].VectorType = "G150MM";
                                            break;
                                        case "5210":
                                            output[i1][i].VectorType = "G130MM";
                                            break;
                                        case "5211":
                                            output[i1][i].VectorType = "G130MM";
                                            break;
                                        default:
                                            output[i1][i].VectorType = "S120MM";
                                            break;
                                    }


                                    valid_temp.Add(i);
                                }
                                // Code 13 is handled here only, so it takes one name column and
                                // one valid_temp entry.
                                if (p107Results[0].Readresult[i] == "13" || p107Results[0].Readresult[i] == "14" || p107Results[0].Readresult[i] == "18")
                                {
                                    // Codes 13, 14 and 18 use the S120 motor module parameter
                                    // list, but their type name comes from the slot code itself
                                    // rather than from p964.
                                    parameterInititial[i] = new ParameterStruct[S120MMParamters.Length / 3];
                                    for (int j = 0; j < (S120MMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = S120MMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = S120MMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(S120MMParamters[j, 2]);
                                    }
                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    num_mulitiM++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4 + num_mulitiM].ToString().Trim();  //修改这里的序号，来保证万一G130G150 S120混合接入，不会造成工况条件判断错误

                                    switch (p107Results[0].Readresult[i]) //使用switch来优化
                                    {
                                        case "13":
                                            output[i1][i].VectorType = "GM150MM";
                                            break;
                                        case "14":
                                            output[i1][i].VectorType = "GL150MM";
                                            break;
                                        case "18":
                                            output[i1][i].VectorType = "GH150MM";
                                            break;
                                        default:
                                            output[i1][i].VectorType = "S120MM";
                                            break;
                                    }
                                    valid_temp.Add(i);
                                }
                                if (p107Results[0].Readresult[i] == "16")
                                {
                                    // Code 16 is the only code with the SL150MM parameter list.
                                    // Like the other motor modules, it takes the next name column.
                                    parameterInititial[i] = new ParameterStruct[SL150MMParamters.Length / 3];
                                    for (int j = 0; j < (SL150MMParamters.Length / 3); j++)
                                    {
                                        parameterInititial[i][j].InverterNo = Convert.ToInt32(p107Results[1].Readresult[i]);
                                        parameterInititial[i][j].ParameterNo = SL150MMParamters[j, 0];
                                        parameterInititial[i][j].ParameterDataType = SL150MMParamters[j, 1];
                                        parameterInititial[i][j].ParameterIndex = Convert.ToInt32(SL150MMParamters[j, 2]);
                                    }
                                    output[i1][i].Client = S7client[i1];
                                    output[i1][i].insertdata = sqldata[i1];
                                    output[i1][i].parameters = parameterInititial[i];
                                    CUOnnumber++;
                                    num_mulitiM++;
                                    output[i1][i].VectorName = S7dt.Rows[i1][4 + num_mulitiM].ToString().Trim();
                                    output[i1][i].VectorType = "SL150MM";
                                    valid_temp.Add(i);
                                }

                                // Codes that are neither recognised nor the 0 terminator are
                                // counted here so they can be subtracted from the slot position at
                                // the terminator. Codes 1, 10, 11, 99, 0 give i = 4 and
                                // invalid_temp = 1, so three modules are kept. If no slot reads 0
                                // within the 14, the count is taken after the loop.
                                if (p107Results[0].Readresult[i] != "1" && p107Results[0].Readresult[i] != "2" && p107Results[0].Readresult[i] != "10"
                                    && p107Results[0].Readresult[i] != "20" && p107Results[0].Readresult[i] != "30" && p107Results[0].Readresult[i] != "12" &&
                                    p107Results[0].Readresult[i] != "11" && p107Results[0].Readresult[i] != "0" && p107Results[0].Readresult[i] != "13" &&
                                    p107Results[0].Readresult[i] != "41" && p107Results[0].Readresult[i] != "102"&& p107Results[0].Readresult[i] != "16" && p107Results[0].Readresult[i] != "14" && p107Results[0].Readresult[i] != "18")

                                {
                                    invalid_temp++;
                                }
                                if (p107Results[0].Readresult[i] == "0")   //未接入的模块声明为0，结束
                                {
                                    // moduleCounts[i1] becomes the number of recognised slots before
                                    // the first 0. The compaction step later uses it as the length
                                    // of this controller's module array.
                                    moduleCounts[i1] = i - invalid_temp;
                                    break;
                                }
                                          // HostIP and DeviceName are set on every slot before the
                                          // terminator, recognised or not. Unrecognised slots are
                                          // then dropped at compaction.
                                          output[i1][i].HostIP = Inverter.VectorInfo[i1, 2];
                                          output[i1][i].DeviceName = S7dt.Rows[i1][0].ToString().Trim();
                            }
                            // With all 14 slots in use no slot reads the 0 terminator, so the
                            // recognised slots are counted here.
                            if (!p107Results[0].Readresult.Contains("0"))
                            {
                                // For example, with 14 slots of which 2 carry unknown codes, the
                                // count is 14 - 2 = 12.
                                moduleCounts[i1] = slotCount - invalid_temp;
                            }
                            // valid_temp holds the slot positions of recognised modules in
                            // ascending order and replaces the list that entry 0 got earlier.
                            // Compaction reads it as the source slot of each kept module.
                            output[i1][0].invaidNO = valid_temp;
                            // The motor module column counter restarts for each controller.
                            num_mulitiM = 0;
                        }
                                }
                        else
                        {
                            // A failed controller gets one default entry whose Client holds no
                            // S7Client. That null client marks it for removal below, and CUnumber
                            // drops by one.
                            output[i1] = new ThreadParameterStruct[1];
                            output[i1][0] = new ThreadParameterStruct();
                            System_Offline.Add(i1);
                            CUnumber--;
                            WriteLog(LogPath, "S7建立连接失败");
                        }
                    }

                            //////删除连接失败的对象
                            ArrayList offlinePositions = new ArrayList();
                            // number is a working copy of moduleCounts from which offline
                            // positions are removed.
                            List<int> number = new List<int>(moduleCounts);
                            for (int q = 0; q < output.Length; q++)
                            {
                                // A null client marks a controller that failed to connect. offlinePositions
                                // collects their positions in ascending order.
                                if (output[q][0].Client.client == null)
                                {
                                    offlinePositions.Add(q);
                                }
                            }
                            if (offlinePositions.Count > 0)
                            {

                                int removedCount = 0;
                                for (int q = 0; q < offlinePositions.Count; q++)
                                {
                                    // Each removal shifts later items down by one, so the stored
                                    // position is reduced by the count already removed. With
                                    // offline positions 1 and 3, the first pass removes index 1
                                    // and the second removes 3 - 1 = 2, which held original
                                    // position 3.
                                    number.RemoveAt((Convert.ToInt16(offlinePositions[q]) - removedCount));
                                    removedCount++;
                                }
                                // moduleCounts now holds one count per connected controller, in
                                // original order.
                                moduleCounts = number.ToArray();

                                int removedRowCount = 0;
                                for (int q = 0; q < offlinePositions.Count; q++)
                                {
                                    // S7dt rows are removed the same way, so that row q of S7dt
                                    // stays aligned with output[q], moduleCounts[q] and driveObjects[q] from
                                    // here on.
                                    S7dt.Rows.RemoveAt((Convert.ToInt16(offlinePositions[q]) - removedRowCount));
                                    removedRowCount++;
                                }


                            }

                            // Only controllers where some entry holds an S7MultiVar are kept. The
                            // default entry of a failed controller holds none, so those rows drop
                            // out and output keeps the connected controllers in original order.
                            output = output.Where(data => data.Any(item => item.Client.s7multivar != null)).ToArray(); //删除对象里面对应client 为空的对象
                            // The original positions of failed controllers are handed on through
                            // the first entry of the first kept controller.
                            output[0][0].OfflineNO = System_Offline;  //这个避免了CU报错错误

                            // driveObjects is rebuilt with CUnumber rows, replacing the array
                            // allocated at the start, so its rows line up with the filtered output
                            // and moduleCounts.
                            driveObjects = new ThreadParameterStruct[CUnumber][];
                            for (int q = 0; q < CUnumber; q++)
                            {
                                if(output[q][0].VectorType == "G120" || output[q][0].VectorType == "g120")
                                {
                                    driveObjects[q] = new ThreadParameterStruct[1];
                                    // driveObjects[q] refers to the same array as output[q], so the array
                                    // allocated on the previous line is discarded. Changes through
                                    // driveObjects[q] also show in output[q].
                                    driveObjects[q]= output[q];
                                    driveObjects[q][0].DeviceName = output[q][0].DeviceName;

                                }
                                else
                                {
                                    // For other controllers the 14-slot array is compacted: entry
                                    // qq becomes the slot stored at position qq of valid_temp. For
                                    // valid_temp [0, 2, 5] and a count of 3, the new array holds
                                    // slots 0, 2 and 5. Entries are copied by value, but list
                                    // fields such as invaidNO still refer to the same lists.
                                    driveObjects[q] = new ThreadParameterStruct[moduleCounts[q]];
                                    for (int qq = 0; qq < moduleCounts[q]; qq++)
                                    {
                                        driveObjects[q][qq] = output[q][(Convert.ToInt16(output[q][0].invaidNO[qq]))];
                                        driveObjects[q][qq].DeviceName = output[q][qq].DeviceName;
                                    }

                                }


                            }

                        }
                        catch (Exception ex)
                        {
                            // An exception here ends detection for all remaining controllers. The
                            // rows it left unfilled become empty, so the later steps and the
                            // callers pass over those controllers.
                            WriteLog(LogPath, ex.ToString()+ex.StackTrace + "初始化");
                            for (int q = 0; q < driveObjects.Length; q++)
                            {
                                if (driveObjects[q] == null)
                                {
                                    driveObjects[q] = new ThreadParameterStruct[0];
                                }
                            }
                        }


                        try//master bit
                        {
                            // Column 16 of each controller's own row sets traceon on every kept
                            // module. Only the exact text "false" turns it off; any other value
                            // turns it on.
                            for (int i = 0; i < CUnumber; i++)
                            {
                                for (int j = 0; j < driveObjects[i].Count(); j++)
                                {
                                    if(S7dt.Rows[i][16].ToString() == "false")
                                    {
                                        driveObjects[i][j].traceon = false;
                                    }
                                    else
                                    {
                                        driveObjects[i][j].traceon = true;
                                    }
                                    
                                }
                            }
                            // trace1Lists and trace2Lists collect, per controller, the modules
                            // that can be traced. At the end of each pass they are placed on that
                            // controller's entry 0.
                            TraceStruct[] trace1Lists = new TraceStruct[CUnumber];
                            TraceStruct[] trace2Lists = new TraceStruct[CUnumber];
                            ParameterStruct[] wordout = new ParameterStruct[1];
                            ParameterStruct[] wordout1 = new ParameterStruct[1];
                            ReadWriteResult dcVoltageResult = new ReadWriteResult();
                            for (int i = 0; i < CUnumber; i++)
                            {
                                // Auxnumber and Auxnumber2 are shared fields reallocated on each
                                // pass. Only the last allocation, all zeros, remains for the trace
                                // selection loop below to fill.
                                Auxnumber = new int[CUnumber];
                                Auxnumber2 = new int[CUnumber];
                                for (int k = 0; k < driveObjects[i].Count(); k++)
                                {
                                    // Every module first gets its own empty trace lists; entry 0's
                                    // lists are then replaced by the controller lists after this
                                    // loop.
                                    driveObjects[i][k].trace1 = new TraceStruct();
                                    driveObjects[i][k].trace1.TraceInverterNo = new ArrayList();
                                    driveObjects[i][k].trace1.VectorName = new ArrayList();
                                    driveObjects[i][k].trace1.VectorType = new ArrayList();
                                    driveObjects[i][k].trace2 = new TraceStruct();
                                    driveObjects[i][k].trace2.TraceInverterNo = new ArrayList();
                                    driveObjects[i][k].trace2.VectorName = new ArrayList();
                                    driveObjects[i][k].trace2.VectorType = new ArrayList();

                                }
                                trace1Lists[i].VectorType = new ArrayList();
                                trace1Lists[i].VectorName = new ArrayList();
                                trace1Lists[i].TraceInverterNo = new ArrayList();
                                trace2Lists[i].VectorType = new ArrayList();
                                trace2Lists[i].VectorName = new ArrayList();
                                trace2Lists[i].TraceInverterNo = new ArrayList();
                                if (driveObjects[i].Count() != 0)
                                {
                                    for (int k = 0; k < driveObjects[i].Count(); k++)
                                    {
                                        // Only S120MM, SLM, ALM, G130MM and G150MM modules become
                                        // trace candidates. Each one is added to both lists at the
                                        // same point, so trace1 and trace2 have equal counts and
                                        // matching positions.
                                        if (driveObjects[i][k].VectorType == "S120MM" || driveObjects[i][k].VectorType == "SLM" || driveObjects[i][k].VectorType == "ALM" || driveObjects[i][k].VectorType == "G130MM" || driveObjects[i][k].VectorType == "G150MM")
                                        {
                                            trace1Lists[i].VectorType.Add((driveObjects[i][k].VectorType));
                                            trace1Lists[i].DeviceName = driveObjects[i][0].DeviceName;
                                            trace1Lists[i].TraceS7Client = driveObjects[i][0].Client;
                                            trace1Lists[i].TraceInverterNo.Add((driveObjects[i][k].parameters[0].InverterNo));
                                            trace1Lists[i].VectorName.Add((driveObjects[i][k].VectorName));
                                            trace2Lists[i].VectorType.Add((driveObjects[i][k].VectorType));
                                            trace2Lists[i].DeviceName = driveObjects[i][0].DeviceName;
                                            trace2Lists[i].TraceS7Client = driveObjects[i][0].Client;
                                            trace2Lists[i].TraceInverterNo.Add(driveObjects[i][k].parameters[0].InverterNo);
                                            trace2Lists[i].VectorName.Add((driveObjects[i][k].VectorName));

                                            // The sixth configured parameter of the module is read
                                            // with index 0, since wordout's index is never set,
                                            // and its text is kept in DCVoltage. The trace start
                                            // below compares it with 500. A parameter list shorter
                                            // than six entries throws into the catch below.
                                            wordout[0].InverterNo = driveObjects[i][k].parameters[5].InverterNo;
                                            wordout[0].ParameterNo = driveObjects[i][k].parameters[5].ParameterNo;
                                            wordout[0].ParameterDataType = driveObjects[i][k].parameters[5].ParameterDataType;
                                            dcVoltageResult = ReadInverterParameterwithIndexbyS7(driveObjects[i][k].Client, wordout);
                                            driveObjects[i][k].DCVoltage = dcVoltageResult.Readresult[0];
                                        }
                                        wordout1[0].InverterNo = driveObjects[i][k].parameters[0].InverterNo;
                                        wordout1[0].ParameterNo = driveObjects[i][k].parameters[0].ParameterNo;
                                        wordout1[0].ParameterDataType = driveObjects[i][k].parameters[0].ParameterDataType;
                                        // r2 holds the value of the first configured parameter and
                                        // is read for every module, whether or not it is a trace
                                        // candidate.
                                        driveObjects[i][k].r2 = ReadInverterParameterwithIndexbyS7(driveObjects[i][k].Client, wordout1).Readresult[0];
                                    }
                                }
                                // Entry 0 carries the controller's trace lists for the rest of the
                                // program. A controller with no modules has no entry 0, so this
                                // line throws and the catch below ends trace setup for the
                                // remaining controllers.
                                driveObjects[i][0].trace1 = trace1Lists[i];
                                driveObjects[i][0].trace2 = trace2Lists[i];
                                WriteLog(LogPath, driveObjects[i][0].trace1.VectorName.Count.ToString() );
                            }


                            //WRITE trace
                            if (S7dt.Rows.Count > 0)
                            {
                                // driveObjects is indexed by S7dt row here. This holds while S7dt has no
                                // more rows than CUnumber, because only offline rows were removed
                                // from S7dt.
                                string[] trace1Chosen = new string[S7dt.Rows.Count];
                                string[] trace2Chosen = new string[S7dt.Rows.Count];


                                for (int i = 0; i < S7dt.Rows.Count; i++)
                                {
                                    // Each controller's row supplies the module name chosen for
                                    // trace 1 (column 12) and for trace 2 (column 13), plus the
                                    // speed text passed on to trace 2 (column 14).
                                    trace1Chosen[i] = S7dt.Rows[i][12].ToString();
                                    trace2Chosen[i] = S7dt.Rows[i][13].ToString();
                                    driveObjects[i][0].trace2.speed = S7dt.Rows[i][14].ToString();
                                    // The first candidate whose name equals the chosen text wins,
                                    // and each miss resets the choice to 0, so a name not in the
                                    // list falls back to the first candidate. With names [A, B, C]
                                    // and B chosen, pass 0 sets 0, and pass 1 sets 1 and stops.
                                    // Auxnumber[i] mirrors the chosen position.
                                    for (int k = 0; k < driveObjects[i][0].trace1.VectorName.Count; k++)
                                    {
                                        if (driveObjects[i][0].trace1.VectorName[k].ToString() == trace1Chosen[i])
                                        {
                                            driveObjects[i][0].trace1.TraceByCustomer = k;
                                            Auxnumber[i] = k;
                                            break;
                                        }
                                        else
                                        {
                                            driveObjects[i][0].trace1.TraceByCustomer = 0;
                                            Auxnumber[i] = 0;
                                        }
                                    }
                                    // The bound uses trace1's count while indexing trace2. The two
                                    // lists have the same length because they were filled together
                                    // above.
                                    for (int k = 0; k < driveObjects[i][0].trace1.VectorName.Count; k++)
                                    {
                                        if (driveObjects[i][0].trace2.VectorName[k].ToString() == trace2Chosen[i])
                                        {
                                            driveObjects[i][0].trace2.TraceByCustomer = k;
                                            Auxnumber2[i] = k;
                                            break;
                                        }
                                        else
                                        {
                                            driveObjects[i][0].trace2.TraceByCustomer = 0;
                                            Auxnumber2[i] = 0;
                                        }
                                    }
                                   
                                        // Trace 2 is started only when the chosen candidate is a
                                        // motor module (S120MM, G130MM, G150MM) and traceon is
                                        // set, so a chosen line module gets no trace 2. The chosen
                                        // InverterNo is converted to Int16 for the call.
                                        if (driveObjects[i][0].trace2.VectorType.Count != 0)
                                        {
                                            if (driveObjects[i][0].trace2.VectorType[(driveObjects[i][0].trace2.TraceByCustomer)].ToString() == "S120MM" || driveObjects[i][0].trace2.VectorType[(driveObjects[i][0].trace2.TraceByCustomer)].ToString() == "G130MM" || driveObjects[i][0].trace2.VectorType[(driveObjects[i][0].trace2.TraceByCustomer)].ToString() == "G150MM")
                                            {
                                                if (driveObjects[i][0].traceon == true)
                                                {
                                                    Trace2Active(driveObjects[i][0].trace2.TraceS7Client, System.Convert.ToInt16(driveObjects[i][0].trace2.TraceInverterNo[driveObjects[i][0].trace2.TraceByCustomer]), driveObjects[i][0].trace2.VectorType[(driveObjects[i][0].trace2.TraceByCustomer)].ToString(), driveObjects[i][0].trace2.speed);
                                                }
                                            }
                                        }
                                    
                                    // Trace 1 is started at most once per controller: the first
                                    // candidate whose DCVoltage exceeds 500 triggers it, and the
                                    // break ends the scan. The started trace uses the chosen
                                    // candidate, not module k. For DCVoltage texts 320 and 560,
                                    // the second candidate triggers it. A DCVoltage that is not a
                                    // number makes Convert.ToSingle throw into the catch.
                                    for (int k = 0; k < driveObjects[i].Count(); k++)
                                    {
                                        if (driveObjects[i][k].VectorType == "S120MM" || driveObjects[i][k].VectorType == "SLM" || driveObjects[i][k].VectorType == "ALM" || driveObjects[i][k].VectorType == "G130MM" || driveObjects[i][k].VectorType == "G150MM")
                                        {
                                            if (driveObjects[i][0].traceon == true)
                                            {
                                                if (System.Convert.ToSingle(driveObjects[i][k].DCVoltage) > 500)
                                                {
                                                    Trace1Active(driveObjects[i][0].trace1.TraceS7Client, System.Convert.ToInt16(driveObjects[i][0].trace1.TraceInverterNo[driveObjects[i][0].trace1.TraceByCustomer]), driveObjects[i][0].trace1.VectorType[(driveObjects[i][0].trace1.TraceByCustomer)].ToString(), driveObjects[i][0].trace1.VectorName[(driveObjects[i][0].trace1.TraceByCustomer)].ToString());
                                                    break;
                                                }
                                            }

                                        }
                                    }

                                }
                            }
                            else
                            {
                                WriteLog(LogPath, "检查trace配置情况，没有trace对象");
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure in trace setup is logged and stops trace work for the
                            // remaining controllers. The serial, asset and parameter steps still
                            // run.
                            WriteLog(LogPath, ex.ToString()+ex.StackTrace +"初始化设置trace");
                        }
                        try
                        {
                            try

                            {
                                // num7758 splits p7758 into indices 0 to 15, read on their own,
                                // and 16 to 19, read together with p2114 index 1 as the fifth
                                // request of wordout.
                                int num7758 = 16;
                                ParameterStruct[] wordout = new ParameterStruct[5];//设置7758
                                ReadWriteResult runTimeResult;
                                runTimeResult = new ReadWriteResult();
                                wordout[4].ParameterDataType = "u32";
                                wordout[4].ParameterIndex = 1;
                                wordout[4].InverterNo = 1;
                                wordout[4].ParameterNo = "2114";
                                // i runs from 16 to 19 and fills wordout[0] to wordout[3] with
                                // those p7758 indices; wordout[4] was set above.
                                for (int i = num7758; i < 20; i++)
                                {
                                    wordout[i - num7758].ParameterDataType = "u16";
                                    wordout[i - num7758].ParameterIndex = i;
                                    wordout[i - num7758].ParameterNo = "7758";
                                    wordout[i - num7758].InverterNo = 1;
                                }
                                ParameterStruct[] wordout1 = new ParameterStruct[num7758];//设置7758
                                ReadWriteResult serialResult;
                                serialResult = new ReadWriteResult();
                                for (int i = 0; i < num7758; i++)
                                {
                                    wordout1[i].ParameterDataType = "u16";
                                    wordout1[i].ParameterIndex = i;
                                    wordout1[i].ParameterNo = "7758";
                                    wordout1[i].InverterNo = 1;
                                }
                                for (int i = 0; i < CUnumber; i++)
                                {
                                    // Each controller's entry 0 receives its serial and runtime
                                    // data. serialText starts as null, which string concatenation
                                    // treats as empty.
                                    string serialText = null;
                                    string[] serialWords = new string[20];
                                    serialResult = ReadInverterParameterwithIndexbyS7(driveObjects[i][0].Client, wordout1);
                                    // If the first 16 words cannot be read, only p2114 index 1 is
                                    // read, for CUOperateTime, and the serial text is set to
                                    // empty.
                                    if (!serialResult.success)
                                    {
                                        ParameterStruct[] wordout2114 = new ParameterStruct[1];
                                        wordout2114[0].ParameterDataType = "u32";
                                        wordout2114[0].ParameterIndex = 1;
                                        wordout2114[0].InverterNo = 1;
                                        wordout2114[0].ParameterNo = "2114";
                                        runTimeResult = ReadInverterParameterwithIndexbyS7(driveObjects[i][0].Client, wordout2114);
                                        driveObjects[i][0].CUOperateTime = runTimeResult.Readresult[0];
                                        driveObjects[i][0].SNnumber = "";
                                    }
                                    else
                                    {
                                        // On success the 20 words come from two reads: the 16 from
                                        // serialResult, then four from runTimeResult, whose fifth
                                        // value is p2114 and becomes CUOperateTime.
                                        runTimeResult = ReadInverterParameterwithIndexbyS7(driveObjects[i][0].Client, wordout);
                                        for (int t = 0; t < num7758; t++)//WRITE serial data
                                        {
                                            serialWords[t] = serialResult.Readresult[t];
                                        }
                                        for (int t = 0; t < 20 - num7758; t++)
                                        {
                                            serialWords[t + num7758] = runTimeResult.Readresult[t];
                                        }
                                        for (int t = 0; t < 20; t++)
                                        {
                                            // Each word becomes one character by its numeric
                                            // value, so 65 becomes 'A', and NUL characters are
                                            // removed afterwards. A word above 32767 overflows
                                            // Convert.ToInt16 and throws into the catch, which
                                            // ends serial reading for the remaining controllers.
                                            serialText = serialText + ((char)(Convert.ToInt16(serialWords[t]))).ToString();
                                        }
                                        driveObjects[i][0].SNnumber = serialText.Replace("\0", "");
                                        driveObjects[i][0].CUOperateTime = runTimeResult.Readresult[4];

                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                // This block has its own catch, so a serial failure does not
                                // prevent the p7843 reads below.
                                WriteLog(LogPath, ex.ToString() + "初始化设置7758");
                            }
                            //license
                            try
                            {
                                // p7843 indices 0 to 15 and 16 to 19 are read in two requests and
                                // joined into 20 characters the same way as the serial text.
                                ParameterStruct[] wordout12 = new ParameterStruct[16];
                                ReadWriteResult temp30;
                                temp30 = new ReadWriteResult();
                                ParameterStruct[] wordout13 = new ParameterStruct[4];
                                ReadWriteResult temp31;
                                temp31 = new ReadWriteResult();
                                string temp14 = "";
                                string temp77 = "";
                                string[] all7843 = new string[20];
                                for (int i = 0; i < 16; i++)
                                {
                                    wordout12[i].InverterNo = 1;
                                    wordout12[i].ParameterNo = "7843";
                                    wordout12[i].ParameterDataType = "u16";
                                    wordout12[i].ParameterIndex = i;
                                }
                                for (int i = 0; i < 4; i++)
                                {
                                    wordout13[i].InverterNo = 1;
                                    wordout13[i].ParameterNo = "7843";
                                    wordout13[i].ParameterDataType = "u16";
                                    wordout13[i].ParameterIndex = 16 + i;
                                }

                                for (int i = 0; i < CUnumber; i++)
                                {
                                    // temp14 is cleared for each controller. all7843 is reused,
                                    // but all 20 of its slots are overwritten on every pass.
                                    temp14 = "";
                                    temp30 = ReadInverterParameterwithIndexbyS7(driveObjects[i][0].Client, wordout12);
                                    for (int t = 0; t < 16; t++)//WRITE serial data
                                    {
                                        all7843[t] = temp30.Readresult[t];
                                    }
                                    temp31 = ReadInverterParameterwithIndexbyS7(driveObjects[i][0].Client, wordout13);
                                    for (int t = 0; t < 4; t++)//WRITE serial data
                                    {
                                        all7843[t + 16] = temp31.Readresult[t];
                                    }
                                    for (int t = 0; t < 20; t++)
                                    {
                                        temp14 = temp14 + ((char)(Convert.ToInt16(all7843[t]))).ToString();
                                    }
                                    temp77 = temp14.Replace("\0", "");
                                    driveObjects[i][0].r7843SNnumber = temp77;

                                }
                            }
                            catch (Exception ex)
                            {
                                WriteLog(LogPath, ex.ToString()+"初始化设置7843");
                            }
                        }
                            catch(System.Exception ex)
                            {
                                // The outer catch only sees failures outside the two inner blocks,
                                // since each inner block logs its own.
                                WriteLog(LogPath, ex.ToString()+"初始化设置license");
                            }
                        //AESS table

                        try
                        {
                            // Asset records are written from driveObjects as compacted, so offline
                            // controllers are not included.
                            AessettoMySQL(driveObjects);  //连接数据库并创建资产库
                        }
                        catch(Exception ex)
                        {
                            // An asset write failure is logged and does not stop the one-time
                            // parameter reads below.
                            WriteLog(LogPath, ex.ToString()+"初始化设置资产信息");
                        }

                    //////////只在初始化时读取的参数，不需要每1h实时读取
                    for (int i = 0; i < CUnumber; i++)
                    {
                        for (int n = 0; n < driveObjects[i].Count(); n++)
                        {
                            if (driveObjects[i][n].VectorType.Contains("CU") == false)
                            {
                                // P505 index 0 is read as i16, using the module's own InverterNo
                                // taken from its first parameter.
                                ParameterStruct[] P505 = new ParameterStruct[1];
                                P505[0].ParameterDataType = "i16";
                                P505[0].ParameterIndex = 0;
                                P505[0].ParameterNo = "505";
                                P505[0].InverterNo = driveObjects[i][n].parameters[0].InverterNo;
                                
                                    ReadWriteResult p505Result = ReadInverterParameterwithIndexbyS7(driveObjects[i][n].Client, P505);
                                    driveObjects[i][n].P505 = p505Result.Readresult[0];


                                        // Types containing "LM" are the line modules ALM, SLM, BLM
                                        // and BLM_MV. They get six float requests; every other
                                        // module gets seven, p2000 to p2006.
                                        if (driveObjects[i][n].VectorType.Contains("LM") == false)
                                        {
                                            ParameterStruct[] P2000 = new ParameterStruct[7];
                                            for (int ii = 0; ii < 7; ii++)
                                            {
                                                P2000[ii].ParameterDataType = "float";
                                                P2000[ii].ParameterNo = (2000 + ii).ToString();
                                                P2000[ii].ParameterIndex = 0;
                                                P2000[ii].InverterNo = driveObjects[i][n].parameters[0].InverterNo;
                                            }

                                            ReadWriteResult p2000Result = ReadInverterParameterwithIndexbyS7(driveObjects[i][n].Client, P2000);
                                            // P2000 holds the whole result array in request order,
                                            // so position 3 means p2003 here but p2004 for line
                                            // modules.
                                            driveObjects[i][n].P2000 = p2000Result.Readresult;

                                        }
                                        else
                                        {

                                            ParameterStruct[] P2000 = new ParameterStruct[6];
                                            for (int ii = 0; ii < 6; ii++)
                                            {
                                                // For line modules the first three requests are
                                                // p2000 to p2002, and the rest skip one number: ii =
                                                // 3 gives 2000 + 3 + 1 = 2004. The list is therefore
                                                // p2000, 2001, 2002, 2004, 2005 and 2006, and p2003
                                                // is never requested.
                                                if (ii < 3)
                                                {
                                                    P2000[ii].ParameterDataType = "float";
                                                    P2000[ii].ParameterNo = (2000 + ii).ToString();
                                                    P2000[ii].ParameterIndex = 0;
                                                    P2000[ii].InverterNo = driveObjects[i][n].parameters[0].InverterNo;
                                                }
                                                else
                                                {
                                                    P2000[ii].ParameterDataType = "float";
                                                    P2000[ii].ParameterNo = (2000 + ii+1).ToString();
                                                    P2000[ii].ParameterIndex = 0;
                                                    P2000[ii].InverterNo = driveObjects[i][n].parameters[0].InverterNo;
                                                }
                                            }

                                            ReadWriteResult p2000Result = ReadInverterParameterwithIndexbyS7(driveObjects[i][n].Client, P2000);
                                            driveObjects[i][n].P2000 = p2000Result.Readresult;
                                        }
                                    
                            }
                        }
                    }



                    //end
                    }
                }
                else
                {
                    // With no non-Simotion row, the method returns one entry flagged NoAxis, and
                    // dataon is left unchanged.
                    driveObjects = new ThreadParameterStruct[1][] { new ThreadParameterStruct[1] };
                    driveObjects[0][0].NoAxis = true;
                                        
                    WriteLog(MySQL.Logpath, "非simoition没有对象");
                }
                if (CUnumber == 0)
                {
                    // No controller is left, so one entry carries NoAxis for the callers.
                    driveObjects = new ThreadParameterStruct[1][] { new ThreadParameterStruct[1] };
                    driveObjects[0][0].NoAxis = true;
                }
                // When collection ran, each row belongs to a connected controller and holds its
                // compacted modules, with entry 0 carrying the trace lists and CU data.
                return driveObjects;
            }         
        }
    }
}
