using Opc.Ua;
using OpcUaHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Data.Common;

using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using static InverterEdgeV32netcore.InverterEdgeV32;
using System.Threading.Tasks;
using static InverterEdgeNetCore.CheckLisence;

namespace InverterEdgeV32netcore
{
    public class SimotionOPCUA
    {
        
        public class Prgram
        {//主程序
            public static int[] Auxnumber;//次要线程2线程数量
            public static int SimotionNumber;//变频器数量
            public static SimotionThreadStruct[] DataToThread;//所有变频器数据
            private static ManualResetEvent enventOPC = new ManualResetEvent(false);//信号量
            public static string LogPath = "";//log地址
            //数据库名称变量
            public static string SQLname = "inverteredge_v4_0_0";
            public static string SQLRealDataSheetName = "realdata";//实时数据
            public static string SQLRealData_ALMSheetName = "realdata_alm";//实时数据
            public static string SQLRealData_SLMSheetName = "realdata_slm";//实时数据
            public static string SQLRealData_BLMSheetName = "realdata_blm";//实时数据
            public static string SQLRealData_CUSheetName = "realdata_cu";//实时数据
            public static string SQLEventDataSheetName = "eventrecord";//变频器事件
            public static string SQLFaultSheetName = "faultrecord";//故障明细
            public static string SQLinverterFaultSheetName = "inverterfaultrecord";//故障明细
            public static string SQLInfeedFaultSheetName = "infeedfaultrecord";//故障明细
            public static string SQLLastFaultSheetName = "inforecord";//最新故障
            public static string SQLInverterParameter = "inverterparameter";//参数表
            public static string SQLAsset = "assetrecord";
            public static string SQLCurrentRecord = "currentrecord";//瞬时记录
            public static string SQLDataRecord = "datarecord";//数据记录
            public static string SQLUserConfig = "userdataconfig";//数据配置
            public static string SQLUserDefined = "userdefined";//数据用户自定义表头
            public static string SQLOPCUAInverterConfig = "opcuainverterconfig";

            //实时数据需要读的参数，电机和变频器都是
            public static string[] asset = new string[] { "203", "200", "300", "301", "304", "305", "307", "310", "311", "400" };
            //[参数编号，参数下标]
            public static string[,] S120MMParamters = new string[,]
            {
            { "2", "0" },
            { "2131", "0" },
            { "2132", "0" },

            {"898","0" },
            {"899","0" },
            {"70","0"},

            {"62","0" },
            {"63","0" },
            {"68","0" },

            {"79","0" },
            {"80","0" },

            {"37", "3" },
            {"35", "0" },
            {"37", "1" },

            {"32", "0" },
            {"76", "0" },
            {"78", "0" },

            {"251", "0" },

            {"37", "0" },
            {"207", "0" },

            {"305", "0" },
            {"1801", "0" },
            {"39", "1" },
            {"39", "2" }
            };
            //共24参数

            public static string[,] CUParamters = new string[,] {{"2", "0" },
            {"2131", "0" },
            {"2132", "0" },
            {"9976", "0" }};

            public static string[,] BLMParamters = new string[,]
{
            { "2", "0" },
            { "2131", "0" },
            { "2132", "0" },

            {"898","0" },
            {"899","0" },
            {"70","0"}
};

            public static string[,] SLMParamters = new string[,]
{
            { "2", "0" },
            { "2131", "0" },
            { "2132", "0" },

            {"898","0" },
            {"899","0" },
            {"70","0"},

            {"66","0" },
            {"68","0" },
            {"82","0" },
            {"3405","0"},
            {"3661","0"},
            {"3662","0"}
};

            public static string[,] ALMParamters = new string[,]
{
            { "2", "0" },
            { "2131", "0" },
            { "2132", "0" },

            {"898","0" },
            {"899","0" },
            {"70","0"},

            {"66","0" },
            {"68","0" },
            {"82","0" },
            {"3405","0"},
            {"3661","0"},
            {"3662","0"},

            {"74","0" },
            {"88","0" }};

            public static string[] CUAessetParamters = new string[] { "18", "964", "9206", "9208" };

            public static int LMCount = 4;

            //实例化一个解密类
            private static Dec.Enc enc = new Dec.Enc();
            public struct SimotionThreadStruct
            {
                public string DeviceName;//设备名称
                public string CUName;//CU名称
                public string[] VectorName;//变频器名称
                public List<int> ObjectNumber;//对象编号
                public List<string> ObjectType;//对象类型
                public string DiagAddress;//变频器地址,opc address
                public string OPCAddress;//端口
                public string IPAddress;//IP
                public OpcUaClient opcUaClient;//opc ua client
                public string LMType;//整流单元类型 SLM,BLM
                public string LMName;//整流单元名称
                public string SNnumber;//SN号
                public string r7843SNnumber;
                public int ObjectCount;//Object数量，也就是电机+变频器数量
                
                public string Brake;//brake真正电机号
                public string UAaddress;//UA地址
                public string CUOperateTime;//CU操作时间。
                public int tracenumber;//保存波形序号
                public bool traceUpdate;//谁在写trace



                public bool HaveSimotion;//是否存在simotion

                public Licesences LicenseStatus;
            }
            public struct FaultStruct
            {
                public ArrayList FaultRecord;
                public ArrayList LastFaultRecord;
                public bool LastFaltUpdate;
            }


            public struct ThreadAuxSetOPC
            {//次要线程中keep alive 定时器传出数据的结构
                public SimotionThreadStruct[] DataToAux;
                public int hour;
                public int minute;
                public int second;
            }
            public class OPCUAThreadStruct
            {
                public void OPCUAThreadReadRealData(object data)
                {
                    SimotionThreadStruct p = (SimotionThreadStruct)data;//把参数data尝试转换为ThreadParameter类，并赋值。
                    List<NodeId> nodeIdList = new List<NodeId>();//创建变量编号记录列表

                    EventPublish.DataToProtocolStruct DatatoMySQL = new EventPublish.DataToProtocolStruct();//存入数据
                    EventPublish.DataToProtocolStruct DatatoMySQLLM = new EventPublish.DataToProtocolStruct();//存入数据
                    EventPublish.DataToProtocolStruct DatatoMySQLMM = new EventPublish.DataToProtocolStruct();//存入数据

                    bool Trace1Active = false;

                    int trace = p.tracenumber;

                    int reconnectDelay = 3000;
                    InverterEdgeV32.Program.MyClass myClass = new InverterEdgeV32.Program.MyClass();
                    myClass.OnMyValueChanged += new InverterEdgeV32.Program.MyClass.MyValueChanged(Program.r2Changed);
                    InverterEdgeV32.Program.MyClass myClassLM = new InverterEdgeV32.Program.MyClass();
                    myClassLM.OnMyValueChanged += new InverterEdgeV32.Program.MyClass.MyValueChanged(Program.r2Changed);

                    InverterEdgeV32.Program.MyClass[] myClasss = new InverterEdgeV32.Program.MyClass[p.VectorName.Count()];

                    try
                    {
                        if (p.OPCAddress != null)
                        {//建立参数录，收集四个对象参数名
                            for (int i = 0; i < CUParamters.Length / 2; i++)
                            {
                                nodeIdList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.CUName}.Params.{CUParamters[i, 0]}"));
                            }
                            if (p.LMType != null)
                            {
                                switch (p.LMType)
                                {
                                    case "BLM":
                                        {
                                            for (int i = 0; i < BLMParamters.Length / 2; i++)
                                            {
                                                nodeIdList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.LMName}.Params.{BLMParamters[i, 0]}"));
                                            }
                                            break;
                                        }
                                    case "SLM":
                                        {
                                            for (int i = 0; i < SLMParamters.Length / 2; i++)
                                            {
                                                nodeIdList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.LMName}.Params.{SLMParamters[i, 0]}"));
                                            }
                                            break;
                                        }
                                    case "ALM":
                                        {
                                            for (int i = 0; i < ALMParamters.Length / 2; i++)
                                            {
                                                nodeIdList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.LMName}.Params.{ALMParamters[i, 0]}"));
                                            }
                                            break;
                                        }
                                }
                            }
                            for (int j = 0; j < p.VectorName.Count(); j++)
                            {
                                for (int i = 0; i < S120MMParamters.Length / 2; i++)
                                {
                                    nodeIdList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.VectorName[j]}.Params.{S120MMParamters[i, 0]}[{S120MMParamters[i, 1]}]"));
                                }
                            }
                            for (int i = 0; i < p.VectorName.Count(); i++)
                            {
                                myClasss[i] = new InverterEdgeV32.Program.MyClass();
                                myClasss[i].OnMyValueChanged += new InverterEdgeV32.Program.MyClass.MyValueChanged(Program.r2Changed);
                            }
                            System.Diagnostics.Stopwatch watch2 = System.Diagnostics.Stopwatch.StartNew();
                            enventOPC.Set();
                            while (true)
                            {
                                try
                                {
                                    enventOPC.WaitOne();
                                    if (p.opcUaClient.Connected)
                                    {
                                        System.Diagnostics.Stopwatch watch1;
                                        watch1 = new System.Diagnostics.Stopwatch();
                                        watch1.Start();

                                        List<DataValue> myV2DataValueList = new List<DataValue>();//从OPC Nodes收到的list
                                        myV2DataValueList = p.opcUaClient.ReadNodes(nodeIdList.ToArray());

                                        watch1.Stop();

                                        watch1.Restart();

                                        //写入数据到SQL
                                        ArrayList DataToMySQL = new ArrayList();
                                        ArrayList DataToMySQLInTerms = new ArrayList();
                                        ArrayList DataToMySQLLM = new ArrayList();

                                        DataToMySQL.Add(p.DeviceName);
                                        DataToMySQL.Add(p.CUName);

                                        string NOWDatetime = DateTime.Now.ToString("yyyy_MM_dd");
                                        string NOWDateToName = NOWDatetime.Substring(0, 7);

                                        DataToMySQL.Add(NOWDatetime.Replace("_", "/"));
#if DEBUG
                                        DataToMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                                        DataToMySQL.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif

                                        #region CU数据
                                        for (int i = 0; i < CUParamters.Length / 2; i++)
                                        {
                                            DataToMySQL.Add(float.Parse(myV2DataValueList[i].ToString()).ToString("0.##"));
                                        }

                                        DatatoMySQL.DatatoMySQL = DataToMySQL;
                                        DatatoMySQL.SQLname = SQLname;
                                        DatatoMySQL.SQLTableName = SQLRealData_CUSheetName + NOWDateToName;
                                        DatatoMySQL.Update = false;
                                        EventPublish.DataToProtocols(DatatoMySQL);

                                        myClass.r2Data.DataToSQL = DataToMySQL;
                                        myClass.r2Data.r2status = DataToMySQL[4].ToString();
                                        myClass.MyValue = DataToMySQL[4].ToString();
                                        myClass.r2Data.VectorType = "S120CU";

                                        #endregion

                                        for (int i = 0; i < CUParamters.Length / 2; i++)
                                        {
                                            myV2DataValueList.RemoveAt(0);
                                        }
                                        //Trace的激活
                                        List<NodeId> nodeIdDiagList = new List<NodeId>();
                                        List<DataValue> myV2DiagDataValueList = new List<DataValue>();//从OPC Nodes收到的list

                                        if (!Trace1Active)
                                        {
                                            Trace1ActiveOPC(p.opcUaClient, p.UAaddress, p.CUName, trace);
                                            MethodLibrary.Delayms(1000);
                                            nodeIdDiagList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.CUName}.Params.4705"));
                                            myV2DiagDataValueList = p.opcUaClient.ReadNodes(nodeIdDiagList.ToArray());
                                            if (myV2DiagDataValueList[0].ToString() == "2")
                                            {
                                                Trace1Active = true;
                                            }
                                        }
                                        else
                                        {
                                            nodeIdDiagList.Add(new NodeId($"ns=2;s={p.UAaddress}{p.CUName}.Params.4705"));
                                            myV2DiagDataValueList = p.opcUaClient.ReadNodes(nodeIdDiagList.ToArray());
                                        }

                                        //Trace更新状态
                                        if (!p.traceUpdate)
                                        {
                                            if (watch2.ElapsedMilliseconds > 24*60*60*1000)
                                            {//trace随日期变换
                                                watch2.Restart();
                                                if (trace + 1 < p.ObjectCount)
                                                {
                                                    trace = trace + 1;
                                                }
                                                else
                                                {
                                                    trace = 0;
                                                }
                                                Trace1ActiveOPC(p.opcUaClient, p.UAaddress, p.CUName, trace);
                                            }
                                        }

                                        if (myV2DiagDataValueList[0].ToString() == "4")
                                        {//如果完成，读数据，切换trace波形
                                            if (Trace1Active == true)
                                            {
                                                if (p.ObjectType[trace] != "S120MM")
                                                {
                                                    ReadTraceData(p.opcUaClient, p.UAaddress, p.CUName, p.DeviceName, p.LMName, p.ObjectType[trace]);
                                                }
                                                else
                                                {
                                                    ReadTraceData(p.opcUaClient, p.UAaddress, p.CUName, p.DeviceName, p.VectorName[p.ObjectType.Take(trace).Count(t => t == "S120MM")], p.ObjectType[trace]);//trace是对象序号，之前的电机数才是变频器序号
                                                }
                                                Trace1ActiveOPC(p.opcUaClient, p.UAaddress, p.CUName, trace);
                                                Trace1Active = false;
                                            }
                                        }

                                        if (p.LMType != null)
                                        {//ALM SLM BLM
                                            DataToMySQLLM.Add(p.DeviceName);
                                            DataToMySQLLM.Add(p.LMName);

                                            string NOWDatetimeLM = DateTime.Now.ToString("yyyy_MM_dd");
                                            string NOWDateToNameLM = NOWDatetime.Substring(0, 7);
                                            DataToMySQLLM.Add(NOWDatetimeLM.Replace("_", "/"));
#if DEBUG
                                            DataToMySQLLM.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                                           DataToMySQLLM.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif

                                            switch (p.LMType)
                                            {
                                                case "BLM":
                                                    {
                                                        for (int i = 0; i < BLMParamters.Length / 2; i++)
                                                        {
                                                            DataToMySQLLM.Add(float.Parse(myV2DataValueList[i].ToString()).ToString("0.##"));
                                                        }

                                                        myClassLM.r2Data.DataToSQL = DataToMySQLLM;
                                                        myClassLM.r2Data.r2status = DataToMySQLLM[4].ToString();
                                                        myClassLM.r2Data.VectorType = p.LMType;
                                                        myClassLM.MyValue = DataToMySQLLM[4].ToString();

                                                        for (int i = 0; i < BLMParamters.Length / 2; i++)
                                                        {
                                                            myV2DataValueList.RemoveAt(0);
                                                        }

                                                        break;
                                                    }
                                                case "SLM":
                                                    {
                                                        for (int i = 0; i < SLMParamters.Length / 2; i++)
                                                        {
                                                            DataToMySQLLM.Add(float.Parse(myV2DataValueList[i].ToString()).ToString("0.##"));
                                                        }

                                                        myClassLM.r2Data.DataToSQL = DataToMySQLLM;
                                                        myClassLM.r2Data.r2status = DataToMySQLLM[4].ToString();
                                                        myClassLM.r2Data.VectorType = p.LMType;
                                                        myClassLM.MyValue = DataToMySQLLM[4].ToString();

                                                        for (int i = 0; i < SLMParamters.Length / 2; i++)
                                                        {
                                                            myV2DataValueList.RemoveAt(0);
                                                        }

                                                        break;
                                                    }
                                                case "ALM":
                                                    {
                                                        for (int i = 0; i < ALMParamters.Length / 2; i++)
                                                        {
                                                            DataToMySQLLM.Add(float.Parse(myV2DataValueList[i].ToString()).ToString("0.##"));
                                                        }

                                                        myClassLM.r2Data.DataToSQL = DataToMySQLLM;
                                                        myClassLM.r2Data.r2status = DataToMySQLLM[4].ToString();
                                                        myClassLM.r2Data.VectorType = p.LMType;
                                                        myClassLM.MyValue = DataToMySQLLM[4].ToString();

                                                        for (int i = 0; i < ALMParamters.Length / 2; i++)
                                                        {
                                                            myV2DataValueList.RemoveAt(0);
                                                        }
                                                        break;
                                                    }
                                            }

                                            DatatoMySQLLM.DatatoMySQL = DataToMySQLLM;
                                            DatatoMySQLLM.SQLname = SQLname;
                                            DatatoMySQLLM.SQLTableName = "realdata_" + p.LMType.ToLower() + NOWDateToNameLM;
                                            DatatoMySQLLM.Update = false;
                                            EventPublish.DataToProtocols(DatatoMySQLLM);
                                        }

                                        //读入变频器
                                        for (int j = 0; j < p.VectorName.Count(); j++)
                                        {//从电机，uloss，r2开始,2
                                            DataToMySQLInTerms.Add(p.DeviceName);
                                            DataToMySQLInTerms.Add(p.VectorName[j]);

                                            string NOWDatetimeMM = DateTime.Now.ToString("yyyy_MM_dd");
                                            string NOWDateToNameMM = NOWDatetimeMM.Substring(0, 7);
                                            DataToMySQLInTerms.Add(NOWDatetimeMM.Replace("_", "/"));
#if DEBUG
                                            DataToMySQLInTerms.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                                           DataToMySQLInTerms.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif

                                            int count = myV2DataValueList.Count / p.VectorName.Count();
                                            for (int k = count * j; k < count * (j + 1); k++)
                                            {
                                                DataToMySQLInTerms.Add(Convert.ToSingle(myV2DataValueList[k].ToString()).ToString("0.##"));
                                            }

                                            if ((DataToMySQLInTerms[23].ToString() != "0") && (DataToMySQLInTerms[24].ToString() != "0"))
                                            {
                                                DataToMySQLInTerms[23] = (Convert.ToSingle(DataToMySQLInTerms[12]) / Convert.ToSingle(DataToMySQLInTerms[23])).ToString();
                                                DataToMySQLInTerms[24] = (Convert.ToSingle(DataToMySQLInTerms[12]) / Convert.ToSingle(DataToMySQLInTerms[24])).ToString();
                                            }
                                            else
                                            {
                                                DataToMySQLInTerms[23] = "0";
                                                DataToMySQLInTerms[24] = "0";
                                            }
#region realdatabelt表输入
                                            DatatoMySQLMM.DatatoMySQL = DataToMySQLInTerms;
                                            DatatoMySQLMM.SQLname = SQLname;
                                            DatatoMySQLMM.SQLTableName = SQLRealDataSheetName + NOWDateToNameMM;
                                            DatatoMySQLMM.Update = false;
                                            EventPublish.DataToProtocols(DatatoMySQLMM);
#endregion
                                            myClasss[j].r2Data.DataToSQL = DataToMySQLInTerms;
                                            myClasss[j].r2Data.r2status = DataToMySQLInTerms[4].ToString();
                                            myClasss[j].MyValue = DataToMySQLInTerms[4].ToString();
                                            DataToMySQLInTerms.Clear();
                                        }
                                        watch1.Stop();
                                    }
                                    else
                                    {
                                        MethodLibrary.Delayms(reconnectDelay);
                                        p.opcUaClient.Disconnect();
                                        p.opcUaClient = new OpcUaClient();
                                        DataToThread[Array.FindIndex(DataToThread, d => d.DeviceName == p.DeviceName)].opcUaClient = p.opcUaClient;//辅助线程也用新的client
                                        try
                                        {
                                            p.opcUaClient.ConnectServer(p.OPCAddress).Wait();
                                        }
                                        catch (Exception e)
                                        {
                                            MethodLibrary.WriteLog(LogPath, "采集实时数据尝试重新连接错误2：" + e);
                                        }
                                        MethodLibrary.WriteLog(LogPath, "OPC无法连接，请检查设备状态");
                                    }
                                }
                                catch (Exception e)
                                {
                                    MethodLibrary.WriteLog(LogPath, "新增日志badconnect" + e);
                                    p.opcUaClient.Disconnect();
                                    p.opcUaClient = new OpcUaClient();
                                    DataToThread[Array.FindIndex(DataToThread, d => d.DeviceName == p.DeviceName)].opcUaClient = p.opcUaClient;//辅助线程也用新的client
                                    try
                                    {
                                        p.opcUaClient.ConnectServer(p.OPCAddress).Wait();
                                    }
                                    catch (Exception e2)
                                    {
                                        MethodLibrary.WriteLog(LogPath, "采集实时数据尝试重新连接错误3：" + e2);
                                    }
                                }
                            }
                        }
                        MethodLibrary.WriteLog(LogPath, "初始化后没有数据，请检查设置文件");
                    }
                    catch (Exception e)
                    {
                        p.opcUaClient.Disconnect();
                        p.opcUaClient = new OpcUaClient();
                        try
                        {
                            p.opcUaClient.ConnectServer(p.OPCAddress).Wait();
                        }
                        catch (Exception e2)
                        {
                            MethodLibrary.WriteLog(LogPath, "采集实时数据尝试重新连接错误：" + e2);
                        }
                        MethodLibrary.WriteLog(LogPath, "采集实时数据报错：" + e);
                    }

                }
                public void AuxThreadOPC(object sender)
                {
                    //辅助线程中定时器的设置
                    MyTimer aTimer = new MyTimer(1);
                    aTimer.Tag = sender;
                    aTimer.Enabled = true;//开启定时器
                    aTimer.Interval = Program.OPCAuxtime;
                    aTimer.Start();

                    aTimer.Elapsed += AuxThread1OPC;
                }

                public void AuxThread1OPC(object sender, ElapsedEventArgs e)
                {
                    MyTimer myT = (MyTimer)sender;
                    ThreadAuxSetOPC m = (ThreadAuxSetOPC)myT.Tag;

                    enventOPC.Reset();

                    MethodLibrary.Delayms(1000);
                    MethodLibrary.WriteLog(LogPath, "OPC辅助线程1开始");

                    try
                    {//keepaive线程，写SLM，BLM，CUP为FF的最高优先级
                        MethodLibrary.WriteLog(LogPath, "OPC授权检测");
                        if (m.DataToAux[0].LicenseStatus.TempLicesence)
                        {
                            MethodLibrary.WriteLog(LogPath, "非永久授权");
                            m.DataToAux[0].LicenseStatus = InverterEdgeNetCore.CheckLisence.CheckLicenseOK(LogPath);
                        }
                        else
                        {
                            MethodLibrary.WriteLog(LogPath, "永久授权");
                        }

                        if ((Program.LicenseStatus.LicesenceOK) || (Program.LicenseStatus.PermanentLicesence))
                        {
                            EventOPCAux(DataToThread);

                            MethodLibrary.WriteLog(LogPath, "OPC写入故障信息");
                            FaultAndAlarmOPC(DataToThread).Wait();

                            MethodLibrary.WriteLog(LogPath, "OPC写入固定参数");
                            FixParameters(DataToThread);

                            MethodLibrary.Delayms(5000);

                            MethodLibrary.WriteLog(LogPath, "OPC辅助线程1结束");
                        }
                        else
                        {
                            MethodLibrary.WriteLog(LogPath, "授权不正确");

                            Process pro = new System.Diagnostics.Process();
                            pro.StartInfo.FileName = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\InverterEdgeNetCore.exe";
                            pro.StartInfo.Arguments = "";
                            pro.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
                            Process.Start(pro.StartInfo);
                            Process.GetCurrentProcess().Kill();
                        }

                    }
                    catch (Exception ex)
                    {

                        MethodLibrary.WriteLog(LogPath, $"辅助线程OPC1报错：{ex}");
                    }
                    finally
                    {
                        enventOPC.Set();
                    }
                }

            }

            public static bool OPCUAThreadMain(Licesences LicenseStatus)
            {//OPC主程序
                bool HaveSimotion = false;
                try
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        LogPath = "/mnt/InverterEdge/20_log";
                        MethodLibrary.MethodLibLogpath = "/mnt/InverterEdge/20_log";
                        MySQL.SQLhost = "datamysql";//命名为数据库连接名行，docker内的链接，外部是127.0.0.1
                    }
                    else
                    {
                        LogPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"\20_log";//log地址
                    }
                    MySQL.Logpath = LogPath;
                    MySQL.SQLpassword = "<SQL_ROOT_PASSWORD>";

                    MethodLibrary.WriteLog(LogPath, "OPC UA进程");
                    if (LicenseStatus.LicesenceOK)
                    {
                        //初始化信息
                        DataTable dt = MySQL.ReadDataFromSQL(SQLname, Program.SQLInverterConfig);
                        MethodLibrary.WriteLog(LogPath, "OPC初始化");
                        DataToThread = Intialization(dt);//初始化所有变频器信息

                        if (DataToThread.Count() != 0)
                        {
                            DataToThread[0].LicenseStatus = LicenseStatus;
                            HaveSimotion = DataToThread[0].HaveSimotion;
                            if (!DataToThread[0].HaveSimotion)
                            {
                                OPCAesset(DataToThread);//资产管理
                                FixParameters(DataToThread);//固定参数
                                FaultAndAlarmOPC(DataToThread).Wait();//故障和预警

                                OPCUAThread(DataToThread);//启动线程
                            }
                        }
                    }
                    else
                    {
                        MethodLibrary.WriteLog(LogPath, "授权不正确无法运行");
                    }
                }
                catch (Exception e)
                {
                    //异常报错信息
                    MethodLibrary.WriteLog(LogPath, "OPCUA没成功：" + e);
                }
                return HaveSimotion;
            }

            public static SimotionThreadStruct[] Intialization(DataTable dt)
            {//初始化函数
                DataTable OPCdt = dt.Clone();
                SimotionThreadStruct[] Simotion;
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (dt.Rows[i][1].ToString() == "Simotion")
                    {
                        OPCdt.ImportRow(dt.Rows[i]);
                    }
                }
                Simotion = new SimotionThreadStruct[OPCdt.Rows.Count];
                if (OPCdt.Rows.Count > 0)
                {
                    Simotion[0].HaveSimotion = true;
                    try
                    {
                        for (int i = 0; i < OPCdt.Rows.Count; i++)
                        {
                            if (OPCdt.Rows[i][1].ToString() == "Simotion")
                            {
                                string[] IP = OPCdt.Rows[i][2].ToString().Split(":");//获取ip地址
                                string s = IP[0];//s就是ip地址

                                Simotion[i] = new SimotionThreadStruct();
                                Simotion[i].DeviceName = OPCdt.Rows[i][0].ToString();
                                Simotion[i].OPCAddress = "opc.tcp://" + s + ":4840";
                                Simotion[i].DiagAddress = IP[1];
                                Simotion[i].CUName = OPCdt.Rows[i][3].ToString();
                                Simotion[i].LMName = OPCdt.Rows[i][4].ToString();
                                Simotion[i].opcUaClient = new OpcUaClient();
                                Simotion[i].IPAddress = s;
                                Simotion[i].Brake = OPCdt.Rows[i][11].ToString();
                                int count = 0;
                                for (int j = 5; j < 10; j++)
                                {
                                    if (OPCdt.Rows[i][j].ToString() != "")
                                    {
                                        count++;
                                    }
                                }
                                Simotion[i].VectorName = new string[count];


                                for (int j = 0; j < count; j++)
                                {
                                    Simotion[i].VectorName[j] = OPCdt.Rows[i][j + 5].ToString();
                                }
                                try
                                {
                                    Simotion[i].opcUaClient.ConnectServer(Simotion[i].OPCAddress).Wait();
                                }
                                catch (Exception e)
                                {
                                    MethodLibrary.WriteLog(LogPath, "连接失败：" + Simotion[i].OPCAddress + e);
                                }

                                if (Simotion[i].opcUaClient.Connected)
                                {
                                    ReferenceDescription[] drvReferences = Simotion[i].opcUaClient.BrowseNodeReference("ns=2;s=drv/");
                                    for (int j = 0; j < drvReferences.Count(); j++)
                                    {
                                        if (drvReferences[j].ToString().Contains("SINAMICS_I"))
                                        {
                                            Simotion[i].UAaddress = drvReferences[j].ToString();
                                            break;
                                        }
                                    }

                                    List<NodeId> nodeIdCUList = new List<NodeId>();
                                    for (int j = 0; j < 24; j++)
                                    {
                                        nodeIdCUList.Add(new NodeId($"ns=2;s={Simotion[i].UAaddress}{Simotion[i].CUName}.Params.107[{j.ToString()}]"));//对象类型
                                    }
                                    List<DataValue> CUObjectTypes = Simotion[i].opcUaClient.ReadNodes(nodeIdCUList.ToArray());


                                    List<NodeId> nodeIdCUList2 = new List<NodeId>();
                                    for (int j = 0; j < 24; j++)
                                    {
                                        nodeIdCUList2.Add(new NodeId($"ns=2;s={Simotion[i].UAaddress}{Simotion[i].CUName}.Params.101[{j.ToString()}]"));//对象编号
                                    }
                                    List<DataValue> CUObjectNumbers = Simotion[i].opcUaClient.ReadNodes(nodeIdCUList2.ToArray());

                                    Simotion[i].ObjectNumber = new List<int>();
                                    Simotion[i].ObjectType = new List<string>();
                                    for (int j = 0; j < 24; j++)
                                    {
                                        if (CUObjectTypes[j].ToString() == "10" || CUObjectTypes[j].ToString() == "20" || CUObjectTypes[j].ToString() == "30" || CUObjectTypes[j].ToString() == "11" || CUObjectTypes[j].ToString() == "12")
                                        {
                                            Simotion[i].ObjectNumber.Add((int)Convert.ToInt16(CUObjectNumbers[j].ToString()));
                                            switch (CUObjectTypes[j].ToString())
                                            {
                                                case "10":
                                                    Simotion[i].LMType = "ALM";
                                                    Simotion[i].ObjectType.Add("ALM");
                                                    break;
                                                case "20":
                                                    Simotion[i].LMType = "SLM";
                                                    Simotion[i].ObjectType.Add("SLM");
                                                    break;
                                                case "30":
                                                    Simotion[i].LMType = "BLM";
                                                    Simotion[i].ObjectType.Add("BLM");
                                                    break;
                                                case "11":
                                                case "12":
                                                    Simotion[i].ObjectType.Add("S120MM");
                                                    break;
                                            }
                                        }
                                    }
                                    Simotion[i].ObjectCount = Simotion[i].ObjectNumber.Count;
                                    if (OPCdt.Rows[i][12].ToString() == "roll" || OPCdt.Rows[i][12].ToString() == "")
                                    {//如果要写ROLL,或者没写,统一写comc_inverter
                                        Simotion[i].traceUpdate = false;
                                        Simotion[i].tracenumber = 0;
                                    }
                                    else
                                    {//如果写变频器相关的波形
                                        Simotion[i].traceUpdate = true;

                                        if (Simotion[i].LMType != null && Simotion[i].LMName == OPCdt.Rows[i][12].ToString())
                                        {
                                            Simotion[i].tracenumber = 0;
                                        }
                                        for (int j = 0; j < Simotion[i].VectorName.Count(); j++)
                                        {//要写入的变频器的序号。
                                            if (Simotion[i].VectorName[j] == OPCdt.Rows[i][12].ToString())
                                            {
                                                Simotion[i].tracenumber = j + Simotion[i].ObjectType.Count(t => t != "S120MM");//对象序号，整流单元在电机之前
                                            }
                                        }
                                    }

                                    List<NodeId> idList = new List<NodeId>();
                                    for (int k = 0; k < 20; k++)
                                    {
                                        idList.Add(new NodeId($"ns=2;s={Simotion[i].UAaddress}{Simotion[i].CUName}.Params.7758[{k.ToString()}]"));
                                    }
                                    for (int k = 0; k < 21; k++)
                                    {
                                        idList.Add(new NodeId($"ns=2;s={Simotion[i].UAaddress}{Simotion[i].CUName}.Params.7843[{k.ToString()}]"));
                                    }

                                    //获取SN
                                    List<DataValue> myV2DataValueList = Simotion[i].opcUaClient.ReadNodes(idList.ToArray());
                                    string SN = "";
                                    for (int k = 0; k < 20; k++)
                                    {
                                        SN = SN + ((char)Convert.ToInt16(myV2DataValueList[k].ToString())).ToString();
                                    }
                                    Simotion[i].SNnumber = SN.Replace("\0", "");
                                    SN = "";
                                    for (int k = 20; k < 41; k++)
                                    {
                                        SN = SN + ((char)Convert.ToInt16(myV2DataValueList[k].ToString())).ToString();
                                    }
                                    Simotion[i].r7843SNnumber = SN.Replace("\0", "");

                                    List<NodeId> idLi = new List<NodeId>();
                                    idLi.Add(new NodeId($"ns=2;s={Simotion[i].UAaddress}{Simotion[i].CUName}.Params.2114[1]"));//CU运行天数
                                    List<DataValue> DayValueList = Simotion[i].opcUaClient.ReadNodes(idLi.ToArray());

                                    Simotion[i].CUOperateTime = DayValueList[0].ToString();
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        MethodLibrary.WriteLog(LogPath, "初始化出错：" + e);
                    }
                }
                else
                {
                    Simotion = new SimotionThreadStruct[1];
                }
                //寄存
                Simotion = new List<SimotionThreadStruct>(Simotion).Where(item => item.opcUaClient != null && item.opcUaClient.Connected == true).ToArray();

                return Simotion;
            }

            public static void OPCAesset(SimotionThreadStruct[] AssetData)
            {//资产管理
                try
                {

                    DataTable dt = MySQL.ReadDataFromSQL(SQLname, SQLAsset);

                    List<string> DataSheetFieldName = MySQL.GetTableFieldNameListFromMysql(SQLname, SQLAsset);
                    Program.CleanAesset();
                    for (int i = 0; i < AssetData.Count(); i++)
                    {
                        EventPublish.DataToProtocolStruct DatatoMySQL = new EventPublish.DataToProtocolStruct();

                        EventPublish.DataToProtocolStruct[] DatatoMySQLInTerms = new EventPublish.DataToProtocolStruct[AssetData[i].VectorName.Count()];
                        EventPublish.DataToProtocolStruct DatatoMySQLLM = new EventPublish.DataToProtocolStruct();
                        List<NodeId> nodeIdList = new List<NodeId>();

                        string[] AssetDataStatus = new string[DataSheetFieldName.Count];

                        string Inverter = "CU320-2 DP";
                        string LM = "-";
                        AssetDataStatus[0] = AssetData[i].DeviceName;
                        AssetDataStatus[2] = DateTime.Now.ToString("yyyy/MM/dd");
                        AssetDataStatus[3] = AssetData[i].IPAddress;
                        AssetDataStatus[4] = AssetData[i].CUName;
                        AssetDataStatus[7] = Inverter;
                        AssetDataStatus[18] = AssetData[i].Brake;

                        if (AssetData[i].LMType != null)
                        {
                            LM = AssetData[i].LMName;
                            AssetDataStatus[1] = AssetData[i].LMName;
                        }
                        AssetDataStatus[5] = LM;

                        string[] paremeter = new string[] { "107", "101" };

                        for (int j = 0; j < 2; j++)//两种参数
                        {
                            for (int k = 0; k < 24; k++)
                            {
                                nodeIdList.Add(new NodeId($"ns=2;s={AssetData[i].UAaddress}{AssetData[i].CUName}.Params.{paremeter[j]}[{k.ToString()}]"));
                            }
                        }
                        nodeIdList.Add(new NodeId($"ns=2;s={AssetData[i].UAaddress}{AssetData[i].CUName}.Params.2"));
                        nodeIdList.Add(new NodeId($"ns=2;s={AssetData[i].UAaddress}{AssetData[i].CUName}.Params.964[2]"));
                        nodeIdList.Add(new NodeId($"ns=2;s={AssetData[i].UAaddress}{AssetData[i].CUName}.Params.964[3]"));
                        nodeIdList.Add(new NodeId($"ns=2;s={AssetData[i].UAaddress}{AssetData[i].CUName}.Params.964[4]"));
                        nodeIdList.Add(new NodeId($"ns=2;s={AssetData[i].UAaddress}{AssetData[i].CUName}.Params.964[6]"));

                        List<DataValue> myV2DataValueList = new List<DataValue>();//从OPC Nodes收到的list
                        if (AssetData != null && AssetData[i].opcUaClient != null && nodeIdList != null)
                        {
                            myV2DataValueList = AssetData[i].opcUaClient.ReadNodes(nodeIdList.ToArray());
                        }

                        ArrayList MMnumber = new ArrayList();//电机对象编号列表
                        ArrayList MMType = new ArrayList();
                        string LMNum = "";

                        for (int j = 0; j < 24; j++)
                        {
                            if ((myV2DataValueList[j].ToString() == "11" || myV2DataValueList[j].ToString() == "12" || myV2DataValueList[j].ToString() == "13"))
                            {
                                switch (myV2DataValueList[j].ToString())
                                {
                                    case "11":
                                    case "12":
                                        MMType.Add("S120MM");
                                        break;
                                    case "13":
                                        MMType.Add("MV");
                                        break;
                                    default:
                                        MMType.Add("无法识别类型：" + myV2DataValueList[j].ToString());
                                        break;
                                }
                                MMnumber.Add(myV2DataValueList[j + 24]);
                            }
                            if ((myV2DataValueList[j].ToString() == "10" || myV2DataValueList[j].ToString() == "20" || myV2DataValueList[j].ToString() == "30"))
                            {
                                switch (myV2DataValueList[j].ToString())
                                {
                                    case "10":
                                        AssetDataStatus[6] = "ALM";
                                        break;
                                    case "20":
                                        AssetDataStatus[6] = "SLM";
                                        break;
                                    case "30":
                                        AssetDataStatus[6] = "BLM";
                                        break;
                                    default:
                                        AssetDataStatus[6] = "无法获取整流类型：" + myV2DataValueList[j].ToString();
                                        break;
                                }
                                LMNum = myV2DataValueList[j + 24].ToString();
                            }
                        }
                        AssetDataStatus[8] = "V" + myV2DataValueList[49].ToString().Substring(0, 1) + "." + myV2DataValueList[49].ToString().Substring(1) + "." + myV2DataValueList[52].ToString().Remove(myV2DataValueList[52].ToString().Length - 2, 2) + "." + myV2DataValueList[52].ToString().Substring(myV2DataValueList[52].ToString().Length - 2, 2);
                        AssetDataStatus[9] = myV2DataValueList[50].ToString() + "-" + myV2DataValueList[51].ToString().Remove(0, myV2DataValueList[51].ToString().Length - 2) + "-" + myV2DataValueList[51].ToString().Substring(0, myV2DataValueList[51].ToString().Length - 2);
                        AssetDataStatus[10] = MMnumber.Count.ToString();

                        string[] DataRecordTemp = new string[2];//CU
                        string[] DataRecordLMTemp = new string[2];//整流单元
                        string[][] DataStoreInTerms = new string[MMnumber.Count][];
                        for (int j = 0; j < AssetData[i].VectorName.Count(); j++)
                        {//双重电机写入
                            DataStoreInTerms[j] = new string[2];
                            DatatoMySQLInTerms[j] = new EventPublish.DataToProtocolStruct();
                        }

                        for (int j = 0; j < dt.Rows.Count; j++)
                        {
                            if (AssetData[i].CUName == dt.Rows[j][2].ToString() && AssetData[i].DeviceName == dt.Rows[j][1].ToString())
                            {
                                DataRecordTemp[0] = dt.Rows[j][13].ToString();
                                DataRecordTemp[1] = dt.Rows[j][14].ToString();
                                DatatoMySQL.Update = true;
                            }
                            if (AssetData[i].LMName == dt.Rows[j][2].ToString() && AssetData[i].DeviceName == dt.Rows[j][1].ToString())
                            {
                                DataRecordLMTemp[0] = dt.Rows[j][13].ToString();
                                DataRecordLMTemp[1] = dt.Rows[j][14].ToString();
                                DatatoMySQLLM.Update = true;
                            }
                            for (int k = 0; k < AssetData[i].VectorName.Count(); k++)
                            {
                                if (AssetData[i].VectorName[k] == dt.Rows[j][2].ToString() && AssetData[i].DeviceName == dt.Rows[j][1].ToString())
                                {
                                    DataStoreInTerms[k][0] = dt.Rows[j][13].ToString();
                                    DataStoreInTerms[k][1] = dt.Rows[j][14].ToString();
                                    DatatoMySQLInTerms[k].Update = true;
                                }
                            }
                        }

                        if (myV2DataValueList[48].ToString() != "0")
                        {//从设备读取
                            DataRecordTemp = GetSNAndOrderNumber(AssetData[i].opcUaClient, AssetData[i].CUName, AssetData[i].UAaddress, "1");
                            if (AssetData[i].LMName != "")
                            {
                                DataRecordLMTemp = GetSNAndOrderNumber(AssetData[i].opcUaClient, AssetData[i].CUName, AssetData[i].UAaddress, LMNum);
                            }

                            for (int j = 0; j < AssetData[i].VectorName.Count(); j++)
                            {//双重电机写入
                                DataStoreInTerms[j] = new string[2];
                                DataStoreInTerms[j] = GetSNAndOrderNumber(AssetData[i].opcUaClient, AssetData[i].CUName, AssetData[i].UAaddress, MMnumber[j].ToString());
                            }
                        }
                        else
                        {//从SQL读取
                            if (!DatatoMySQL.Update)
                            {
                                DataRecordTemp[0] = "-";//SN
                                DataRecordTemp[1] = "-";//订货号
                            }
                            if (AssetData[i].LMName != "")
                            {
                                if (!DatatoMySQLLM.Update)
                                {
                                    DataRecordLMTemp[0] = "-";//SN
                                    DataRecordLMTemp[1] = "-";//订货号
                                }
                            }
                            for (int j = 0; j < AssetData[i].VectorName.Count(); j++)
                            {//双重电机写入
                                if (!DatatoMySQLInTerms[j].Update)
                                {
                                    DataStoreInTerms[j][0] = "-";//订货号
                                    DataStoreInTerms[j][1] = "-";//SN
                                }
                            }
                        }
                        if (AssetData[i].LMName != "")
                        {
                            AssetDataStatus[11] = "Simotion";//iP
                            AssetDataStatus[12] = DataRecordLMTemp[0];//SN
                            AssetDataStatus[13] = DataRecordLMTemp[1];//订货号

                            for (int k = 0; k < 4; k++)
                            {
                                AssetDataStatus[14 + k] = "-";
                            }
                            ArrayList LMRow = new ArrayList();
                            for (int j = 0; j < AssetDataStatus.Count(); j++)
                            {
                                LMRow.Add(AssetDataStatus[j]);
                            }

                            DatatoMySQLLM.DatatoMySQL = LMRow;
                            DatatoMySQLLM.SQLname = SQLname;
                            DatatoMySQLLM.SQLTableName = SQLAsset;
                            DatatoMySQLLM.DeviceName = AssetData[i].DeviceName;
                            DatatoMySQLLM.InverterName = LM;

                            EventPublish.DataToProtocols(DatatoMySQLLM);
                        }
                        for (int j = 0; j < AssetData[i].VectorName.Count(); j++)
                        {
                            AssetDataStatus[1] = AssetData[i].VectorName[j];
                            AssetDataStatus[6] = MMType[j].ToString();
                            AssetDataStatus[11] = "Simotion";//iP
                            AssetDataStatus[12] = DataStoreInTerms[j][0];//订货号
                            AssetDataStatus[13] = DataStoreInTerms[j][1];//SN

                            string[] Temp = new string[4];

                            Temp = GetMMData(AssetData[i].opcUaClient, AssetData[i].VectorName[j], AssetData[i].UAaddress, MMnumber[j].ToString());
                            for (int k = 0; k < 4; k++)
                            {
                                AssetDataStatus[14 + k] = Temp[k];
                            }

                            DatatoMySQLInTerms[j].SQLname = SQLname;
                            DatatoMySQLInTerms[j].SQLTableName = SQLAsset;

                            ArrayList MMRow = new ArrayList();
                            for (int k = 0; k < AssetDataStatus.Count(); k++)
                            {
                                MMRow.Add(AssetDataStatus[k]);
                            }

                            DatatoMySQLInTerms[j].DatatoMySQL = MMRow;
                            DatatoMySQLInTerms[j].DeviceName = AssetData[i].DeviceName;
                            DatatoMySQLInTerms[j].InverterName = AssetData[i].VectorName[j];

                            EventPublish.DataToProtocols(DatatoMySQLInTerms[j]);
                        }
                        AssetDataStatus[1] = AssetData[i].CUName;
                        AssetDataStatus[6] = "S120CU";
                        AssetDataStatus[11] = "Simotion";//iP
                        AssetDataStatus[12] = DataRecordTemp[0];//订货号
                        AssetDataStatus[13] = DataRecordTemp[1];//SN

                        AssetDataStatus[14] = "-";
                        AssetDataStatus[15] = "-";
                        AssetDataStatus[16] = "-";
                        AssetDataStatus[17] = "-";

                        ArrayList CURow = new ArrayList();
                        for (int j = 0; j < AssetDataStatus.Count(); j++)
                        {
                            CURow.Add(AssetDataStatus[j]);
                        }

                        DatatoMySQL.SQLname = SQLname;
                        DatatoMySQL.SQLTableName = SQLAsset;
                        DatatoMySQL.DatatoMySQL = CURow;
                        DatatoMySQL.DeviceName = AssetData[i].DeviceName;
                        DatatoMySQL.InverterName = AssetData[i].CUName;
                        EventPublish.DataToProtocols(DatatoMySQL);
                    }

                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, "资产管理错误：" + e);

                    int lineIndex = e.StackTrace?.IndexOf("line") ?? -1;
                    string ex = lineIndex >= 0 ? e.StackTrace.Substring(lineIndex, e.StackTrace.Length - lineIndex) : "";

                    MySQL.WriteLogMySQL(MySQL.Logpath, "行数：" + ex + "||||" + e + "初始化实时数据有误：" + e);//数据存入log
                }


            }

            public static string[] GetSNAndOrderNumber(OpcUaClient opc, string CUName, string DiagAddress, string ObjectNumber)
            {/*;获取订货号与SN */
                string[] SN = new string[2];
                string[] nodeIDWrite = new string[2];
                object[] WriteValue = new object[2];

                List<NodeId> nodeIdList = new List<NodeId>();
                try
                {
                    if (opc.Connected)
                    {
                        nodeIDWrite[0] = $"ns=2;s={DiagAddress}{CUName}.Params.9206[1]";
                        nodeIDWrite[1] = $"ns=2;s={DiagAddress}{CUName}.Params.9206[2]";
                        WriteValue[0] = Convert.ToUInt32(ObjectNumber);
                        WriteValue[1] = 23u;
                        opc.WriteNodes(nodeIDWrite, WriteValue);//写入获取订货号

                        for (int i = 0; i < 50; i++)
                        {
                            nodeIdList.Add(new NodeId($"ns=2;s={DiagAddress}{CUName}.Params.9208[{i.ToString()}]"));
                        }
                        List<DataValue> myV2DataValueList = new List<DataValue>();

                        myV2DataValueList = opc.ReadNodes(nodeIdList.ToArray());
                        if (myV2DataValueList[0].ToString() == "" || myV2DataValueList[0] == null)
                        {
                            MethodLibrary.WriteLog(MySQL.Logpath, "读取不到SN号" + nodeIdList[0]?.ToString());
                            SN[0] = "-";
                        }
                        else
                        {
                            SN[0] = SNnumber(myV2DataValueList);//获取SN号
                        }

                        nodeIdList = new List<NodeId>();
                        nodeIDWrite[0] = $"ns=2;s={DiagAddress}{CUName}.Params.9206[1]";
                        nodeIDWrite[1] = $"ns=2;s={DiagAddress}{CUName}.Params.9206[2]";
                        WriteValue[0] = Convert.ToUInt32(ObjectNumber);
                        WriteValue[1] = 24u;
                        opc.WriteNodes(nodeIDWrite, WriteValue);//写入获取SN

                        for (int i = 0; i < 50; i++)
                        {
                            nodeIdList.Add(new NodeId($"ns=2;s={DiagAddress}{CUName}.Params.9208[{i.ToString()}]"));
                        }

                        myV2DataValueList = new List<DataValue>();
                        myV2DataValueList = opc.ReadNodes(nodeIdList.ToArray());

                        if (myV2DataValueList[0].ToString() == "" || myV2DataValueList[0] == null)
                        {
                            MethodLibrary.WriteLog(MySQL.Logpath, "读取不到SN号" + nodeIdList[0]?.ToString());
                            SN[1] = "-";
                        }
                        else
                        {
                            SN[1] = SNnumber(myV2DataValueList);//获取订货号
                        }

                    }
                    else
                    {
                        MethodLibrary.WriteLog(MySQL.Logpath, "获取SN连接有问题");
                    }

                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath,"获取SN有误："+ CUName + "," + DiagAddress + "," + ObjectNumber+","+ e );
                }

                return SN;
            }

            public static string[] GetMMData(OpcUaClient opc, string MMName, string UAddress, string ObjectNumber)
            {/*获取电机数据：*/
                string[] Data = new string[4];
                List<NodeId> nodeIdList = new List<NodeId>();
                try
                {
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.300"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.301"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.304"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.305"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.307"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.310"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.311"));
                    nodeIdList.Add(new NodeId($"ns=2;s={UAddress}{MMName}.Params.400"));//获取电机相关参数
                    List<DataValue> myV2DataValueList = opc.ReadNodes(nodeIdList.ToArray());
                    string[] str = new string[myV2DataValueList.Count];
                    for (int i = 0; i < myV2DataValueList.Count; i++)
                    {
                        str[i] = myV2DataValueList[i].ToString();
                    }
                    Data = Program.MotorData(str);
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(MySQL.Logpath, "获取电机数据错误：" + e);
                }


                return Data;
            }

            public static string SNnumber(List<DataValue> SN)
            {
                string SNnumber = "";
                char sn = ' ';
                try
                {
                    ArrayList SNChars = new System.Collections.ArrayList();//创建查物表列表

                    for (int i = 0; i < SN.Count(); i++)
                    {
                        sn = ((char)Convert.ToInt32(SN[i].ToString()));
                        SNChars.Add(sn.ToString());
                    }
                    SNnumber = String.Join(",", (string[])SNChars.ToArray(typeof(string))).Replace(",", "").Replace("\0", "");//把查物表参数列表清单整理为字符串
                }
                catch (Exception e)
                {
                    string SNValues = "";
                    for (int i = 0; i < SN.Count; i++)
                    {
                        SNValues = SNValues + SN[i].ToString() + ",";
                    }
                    MethodLibrary.WriteLog(LogPath, "函数SNnumber：" + SNValues + "," + e);
                }
                return SNnumber;
            }

            public static void OPCUAThread(SimotionThreadStruct[] ThreadData)
            {//传入参数为线程数量
                Thread[] t = new Thread[ThreadData.Count()];//创建新线程，并赋值。
                OPCUAThreadStruct p = new OPCUAThreadStruct();
                for (int i = 0; i < ThreadData.Count(); i++)
                {//每个设备一个thread
                    t[i] = new Thread(p.OPCUAThreadReadRealData);
                    t[i].Start(ThreadData[i]);//数据传入OPCUAThread 方法。
                }

                //次要线程1

                ParameterizedThreadStart[] pts = new ParameterizedThreadStart[]{p.AuxThreadOPC};
                ThreadAuxSetOPC AuxData = new ThreadAuxSetOPC();
                AuxData.DataToAux = ThreadData;
                Thread auxThread = new Thread(pts[0]);
                auxThread.Start(AuxData);
            }

            public static void EventOPCAux(SimotionThreadStruct[] AuxEvent)
            {//变频器事件写入
                ArrayList datatype = new ArrayList();
                EventPublish.DataToProtocolStruct DatatoMySQL = new EventPublish.DataToProtocolStruct();

                string date = DateTime.Now.ToString("yyyy/MM/dd");
                string dateToSQL = date.Substring(0, 7).Replace("/", "_");

                DatatoMySQL.SQLname = SQLname;
                DatatoMySQL.SQLTableName = SQLEventDataSheetName + dateToSQL;
                DatatoMySQL.Update = false;

                ArrayList ParameterNameList = new ArrayList();//变频器参数名写入一个string类型的ArrayList

                EventPublish.DataToProtocolStruct DatatoMySQLEN = new EventPublish.DataToProtocolStruct();
                DatatoMySQLEN.SQLname = SQLname;
                DatatoMySQLEN.SQLTableName = Program.SQLEventDataSheetNameEN;
                DatatoMySQLEN.Update = false;
                string[] ObjectParameterNo = new string[] { 2.ToString(), 2131.ToString(), 2132.ToString() };
                string[] R2status = new string[2];
                try
                {//变频器事件写入部分
                    for (int i = 0; i < AuxEvent.Count(); i++)
                    {
                        if (AuxEvent[i].LMType != null)
                        {//ALM，BLM,ALM先写参数
                            List<NodeId> nodeIdList = new List<NodeId>(); //创建变量编号记录列定
                            List<DataValue> DataValues = new List<DataValue>();//原始数据列表

                            for (int k = 0; k < ObjectParameterNo.Length; k++)
                            {
                                nodeIdList.Add(new NodeId($"ns=2;s={AuxEvent[i].UAaddress}{AuxEvent[i].LMName}.Params.{ObjectParameterNo[k]}"));
                            }

                            DataValues = AuxEvent[i].opcUaClient.ReadNodes(nodeIdList.ToArray());



                            datatype.Add(AuxEvent[i].DeviceName);
                            datatype.Add(AuxEvent[i].LMName);
                            datatype.Add(date);
#if DEBUG
                            datatype.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                            datatype.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif
                            R2status = Program.Eventr2(AuxEvent[i].LMType, DataValues[0].ToString());

                            if ((DataValues[1].ToString() == "0") && (DataValues[2].ToString() == "0"))
                            {
                                datatype.Add(R2status[0]);
                                datatype.Add(R2status[1]);
                                datatype.Add("0");
                                datatype.Add("0");
                                datatype.Add("0");
                                datatype.Add("-");
                            }
                            else
                            {
                                if ((DataValues[1].ToString() != "0") && (DataValues[2].ToString() == "0"))
                                {//datatype3 datatype4 datatype5
                                    datatype.Add("故障");
                                    datatype.Add("Fault");
                                    datatype.Add(DataValues[1].ToString());
                                    datatype.Add("0");
                                    datatype.Add("2");
                                    datatype.Add("-");
                                }
                                if ((DataValues[1].ToString() == "0") && (DataValues[2].ToString() != "0"))
                                {
                                    datatype.Add("报警");
                                    datatype.Add("Alarm");
                                    datatype.Add("0");
                                    datatype.Add(DataValues[2].ToString());
                                    datatype.Add("1");
                                    datatype.Add("-");
                                }
                                if ((DataValues[1].ToString() != "0") && (DataValues[2].ToString() != "0"))
                                {
                                    datatype.Add("故障");
                                    datatype.Add("Fault");
                                    datatype.Add(DataValues[1].ToString());
                                    datatype.Add(DataValues[2].ToString());
                                    datatype.Add("2");
                                    datatype.Add("-");
                                }
                            }
                            DatatoMySQL.DatatoMySQL = datatype;
                            EventPublish.DataToProtocols(DatatoMySQL);
                            datatype.Clear();
                            ParameterNameList.Clear();
                        }
                        {
                            for (int j = 0; j < AuxEvent[i].VectorName.Count(); j++)
                            {
                                List<NodeId> nodeIdList = new List<NodeId>(); //创建变量编号记录列定
                                List<DataValue> DataValues = new List<DataValue>();//原始数据列表

                                R2status = new string[2];
                                for (int k = 0; k < ObjectParameterNo.Length; k++)
                                {
                                    nodeIdList.Add(new NodeId($"ns=2;s={AuxEvent[i].UAaddress}{AuxEvent[i].VectorName[j]}.Params.{ObjectParameterNo[k]}"));
                                }

                                DataValues = AuxEvent[i].opcUaClient.ReadNodes(nodeIdList.ToArray());

                                datatype.Add(AuxEvent[i].DeviceName);
                                datatype.Add(AuxEvent[i].VectorName[j]);
                                datatype.Add(date);
#if DEBUG
                                datatype.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                                datatype.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif

                                R2status = Program.Eventr2("S120MM", DataValues[0].ToString());

                                if ((DataValues[1].ToString() == "0") && (DataValues[2].ToString() == "0"))
                                {
                                    datatype.Add(R2status[0]);
                                    datatype.Add(R2status[1]);
                                    datatype.Add("0");
                                    datatype.Add("0");
                                    datatype.Add("0");
                                    datatype.Add("-");
                                }
                                else
                                {
                                    if ((DataValues[1].ToString() != "0") && (DataValues[2].ToString() == "0"))
                                    {//datatype3 datatype4 datatype5
                                        datatype.Add("故障");
                                        datatype.Add("Fault");
                                        datatype.Add("F" + DataValues[1].ToString());
                                        datatype.Add("0");
                                        datatype.Add("2");
                                        datatype.Add("-");
                                    }
                                    if ((DataValues[1].ToString() == "0") && (DataValues[2].ToString() != "0"))
                                    {
                                        datatype.Add("报警");
                                        datatype.Add("Alarm");
                                        datatype.Add("0");
                                        datatype.Add("A" + DataValues[2].ToString());
                                        datatype.Add("1");
                                        datatype.Add("-");
                                    }
                                    if ((DataValues[1].ToString() != "0") && (DataValues[2].ToString() != "0"))
                                    {
                                        datatype.Add("故障");
                                        datatype.Add("Fault");
                                        datatype.Add("F" + DataValues[1].ToString());
                                        datatype.Add("A" + DataValues[2].ToString());
                                        datatype.Add("2");
                                        datatype.Add("-");
                                    }
                                }
                                DatatoMySQL.DatatoMySQL = datatype;
                                EventPublish.DataToProtocols(DatatoMySQL);
                                datatype.Clear();
                                ParameterNameList.Clear();

                            }
                        }

                    }
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, "写入变频器事件错误：" + e);
                }
            }

            public static async Task FaultAndAlarmOPC(SimotionThreadStruct[] FaultData)
            {
                string[] faultParameterNo = new string[] { 945.ToString(), 949.ToString(), 948.ToString(), 2109.ToString(), 3120.ToString(), 3122.ToString(), 2130.ToString(), 2136.ToString() };
                string[] alarmParameterNo = new string[] { 2122.ToString(), 2124.ToString(), 2123.ToString(), 2125.ToString(), 3121.ToString(), 3123.ToString(), 2145.ToString(), 2146.ToString() };//5是最老，0是最新，6，7分别是turning on及of时间

                try
                {
                    DataTable dt = MySQL.ReadDataFromSQL(SQLname, SQLLastFaultSheetName);//记录最新故障

                    for (int i = 0; i < FaultData.Count(); i++)
                    {
                        List<NodeId> InfeednodeIdList = new List<NodeId>(); //创建infeed变量编号记录列表
                        List<NodeId> nodeIdList = new List<NodeId>(); //创建OPC变量编号记录列表
                        List<NodeId> InfeedAlarmnodeIds = new List<NodeId>();//创建Infeed变量编号记录列表
                        List<NodeId> InverterAlarmnodeIds = new List<NodeId>();//创建OPC变量编号记录列表

                        List<DataValue>[] InfeedFault = new List<DataValue>[faultParameterNo.Length];//存放最新故障的DataSheet
                        List<DataValue>[] InverterFault = new List<DataValue>[faultParameterNo.Length];
                        List<DataValue>[] InfeedAlarm = new List<DataValue>[alarmParameterNo.Length];//存放最新预警的DataSheet
                        List<DataValue>[] InverterAlarm = new List<DataValue>[alarmParameterNo.Length];

                        FaultStruct[] InverterFaultStruct = new FaultStruct[FaultData[i].VectorName.Count()];

                        Stopwatch sw = new Stopwatch();
                        //调用秒表计时
                        sw.Start();

                        if (FaultData[i].LMName != "")
                        {//infeed故障和预警写入变频器状态
                            DataRow[] InfeedDtLast = dt.Select("设备名称 = '" + FaultData[i].DeviceName + " ' and 变频器名称 = '" + FaultData[i].LMName + "'");//查询需要满足条件的行数

                            for (int j = 0; j < faultParameterNo.Length; j++)
                            {
                                InfeedFault[j] = new List<DataValue>();
                                for (int i1 = 0; i1 < 64; i1++)
                                {
                                    InfeednodeIdList.Add(new NodeId($"ns=2;s={FaultData[i].UAaddress}{FaultData[i].LMName}.Params.{faultParameterNo[j]}[{i1.ToString()}]"));
                                    InfeedAlarmnodeIds.Add(new NodeId($"ns=2;s={FaultData[i].UAaddress}{FaultData[i].LMName}.Params.{alarmParameterNo[j]}[{i1.ToString()}]"));
                                }
                                InfeedFault[j] = await GetBatchNodeDatasOfAsync(InfeednodeIdList, FaultData[i].opcUaClient);
                                InfeedAlarm[j] = await GetBatchNodeDatasOfAsync(InfeedAlarmnodeIds, FaultData[i].opcUaClient);
                                InfeednodeIdList = new List<NodeId>();
                                InfeedAlarmnodeIds = new List<NodeId>();
                            }

                            FaultRecord(InfeedFault, InfeedAlarm, InfeedDtLast, FaultData[i].opcUaClient, FaultData[i].UAaddress, FaultData[i].CUName, FaultData[i].DeviceName, FaultData[i].LMName);
                        }
                        {
                            for (int j = 0; j < FaultData[i].VectorName.Count(); j++)
                            {
                                InverterFaultStruct[j] = new FaultStruct();
                                DataRow[] InverterDtLast = dt.Select("设备名称 = '" + FaultData[i].DeviceName + " ' and 变频器名称 = '" + FaultData[i].VectorName[j] + "'");//查询需要满足条件的行数

                                for (int jj = 0; jj < faultParameterNo.Length; jj++)
                                {

                                    InverterFault[jj] = new List<DataValue>();

                                    for (int i3 = 0; i3 < 64; i3++)
                                    {
                                        nodeIdList.Add(new NodeId($"ns=2;s={FaultData[i].UAaddress}{FaultData[i].VectorName[j]}.Params.{faultParameterNo[jj]}[{i3.ToString()}]"));
                                        InverterAlarmnodeIds.Add(new NodeId($"ns=2;s={FaultData[i].UAaddress}{FaultData[i].VectorName[j]}.Params.{alarmParameterNo[jj]}[{i3.ToString()}]"));
                                    }

                                    InverterFault[jj] = await GetBatchNodeDatasOfAsync(nodeIdList, FaultData[i].opcUaClient);

                                    InverterAlarm[jj] = await GetBatchNodeDatasOfAsync(InverterAlarmnodeIds, FaultData[i].opcUaClient);

                                    nodeIdList = new List<NodeId>();
                                    InverterAlarmnodeIds = new List<NodeId>();
                                }


                                InverterFaultStruct[j] = FaultRecord(InverterFault, InverterAlarm, InverterDtLast, FaultData[i].opcUaClient, FaultData[i].UAaddress, FaultData[i].CUName, FaultData[i].DeviceName, FaultData[i].VectorName[j]);


                            }
                        }
                        sw.Stop();
                    }
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, "读取故障错误：" + e);
                }
            }

            //定义一个异步方法获取batch的nodeId值
            private static async Task<List<DataValue>> GetBatchNodeDatasOfAsync(List<NodeId> nodeIdList, OpcUaClient cu)
            {
                List<DataValue> dataValues = new List<DataValue>();
                if (nodeIdList != null && nodeIdList.Count > 0)
                {
                    try
                    {
                        dataValues = await cu.ReadNodesAsync(nodeIdList.ToArray());
                    }
                    catch (Exception e)
                    {
                        MethodLibrary.WriteLog(LogPath, "批量读取OPC数据错误：" + e);
                    }
                }

                return dataValues;
            }

            //添加datavalue信息到dic，如已存在，则替换。
            private void AddInfoToDic(Dictionary<string, Opc.Ua.DataValue> dic, string key, Opc.Ua.DataValue dataValue)
            {
                if (dic != null)
                {
                    if (!dic.ContainsKey(key))
                    {
                        dic.Add(key, dataValue);
                    }
                    else
                    {
                        dic[key] = dataValue;
                    }
                }
            }

            public static FaultStruct FaultRecord(List<DataValue>[] FaultList, List<DataValue>[] AlarmList, DataRow[] LastFault, OpcUaClient cu, string OPCAdrress, string CUName, string DeviceName, string InverterName)
            {
                FaultStruct faultStruct = new FaultStruct();
                faultStruct.FaultRecord = new ArrayList();
                FaultStruct lastFaultStruct = new FaultStruct();
                lastFaultStruct.LastFaultRecord = new ArrayList();

                EventPublish.DataToProtocolStruct DatatoLastFaultToMySQL = new EventPublish.DataToProtocolStruct();
                DatatoLastFaultToMySQL.SQLname = SQLname;
                DatatoLastFaultToMySQL.SQLTableName = SQLLastFaultSheetName;

                EventPublish.DataToProtocolStruct DatatoFaultToMySQL = new EventPublish.DataToProtocolStruct();
                DatatoFaultToMySQL.SQLname = SQLname;
                DatatoFaultToMySQL.SQLTableName = SQLFaultSheetName;

                string[] FaultInfo = new string[3];
                int FCount = 0;
                int ACount = 0;
                bool FaultChanged = false;
                bool AlarmChanged = false;

                lastFaultStruct.LastFaultRecord.Add(DeviceName);
                lastFaultStruct.LastFaultRecord.Add(InverterName);
                lastFaultStruct.LastFaultRecord.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now));

                if (LastFault.Count() != 0)
                {
                    string LastFaultResult = LastFault[0].ItemArray[4].ToString();
                    string LastFtnu = LastFault[0].ItemArray[6].ToString();
                    string LastFault2131 = LastFault[0].ItemArray[5].ToString();
                    string LastAlarm = LastFault[0].ItemArray[7].ToString();
                    string LastArnu = LastFault[0].ItemArray[9].ToString();
                    string LastAlarm2131 = LastFault[0].ItemArray[8].ToString();

                    for (int i = 0; i < 8; i++)
                    {
                        if ((LastFaultResult == FaultList[0][i * 8].ToString()) && (LastFtnu == FaultList[6][i * 8].ToString()) && (LastFault2131 == FaultList[2][i * 8].ToString()))
                        {
                            FCount = i * 8;
                        }
                    }

                    for (int i = 0; i < 8; i++)
                    {
                        if (AlarmList[0][8 - i].ToString() != "0")
                        {
                            ACount = 8 - i;
                            if ((LastAlarm == AlarmList[0][ACount].ToString()) && (LastArnu == AlarmList[6][ACount].ToString()) && (LastAlarm2131 == AlarmList[2][ACount].ToString()))
                            {
                                AlarmChanged = false;
                            }
                            else
                            {
                                AlarmChanged = true;
                            }
                        }
                    }

                    if (FCount == 8)
                    {
                        FaultChanged = false;
                    }
                    else
                    {
                        FaultChanged = true;
                    }


                    if ((AlarmChanged == true) || (FaultChanged == true))
                    {
                        lastFaultStruct.LastFaultRecord.Add(FaultList[0][8].ToString());
                        lastFaultStruct.LastFaultRecord.Add(FaultList[6][8].ToString());
                        lastFaultStruct.LastFaultRecord.Add(FaultList[2][8].ToString());
                        lastFaultStruct.LastFaultRecord.Add(AlarmList[0][ACount].ToString());
                        lastFaultStruct.LastFaultRecord.Add(AlarmList[6][ACount].ToString());
                        lastFaultStruct.LastFaultRecord.Add(AlarmList[2][ACount].ToString());
                        lastFaultStruct.LastFaultRecord.Add("0");
                        lastFaultStruct.LastFaultRecord.Add("0");
                        lastFaultStruct.LastFaultRecord.Add("0");
                        lastFaultStruct.LastFaultRecord.Add("0");
                        DatatoLastFaultToMySQL.DatatoMySQL = lastFaultStruct.LastFaultRecord;
                        DatatoLastFaultToMySQL.Update = true;
                        EventPublish.DataToProtocols(DatatoLastFaultToMySQL);
                    }

                }
                else
                {
                    FCount = 64;

                    int i1 = 10;
                    for (int i = 0; i < 8; i++)
                    {
                        if (AlarmList[0][8 - i].ToString() != "0")
                        {
                            i1 = i;
                            break;
                        }
                    }

                    if ((FaultList[0][8].ToString() != "0") || (i1 < 10))
                    {
                        lastFaultStruct.LastFaultRecord.Add(FaultList[0][8].ToString());
                        lastFaultStruct.LastFaultRecord.Add(FaultList[6][8].ToString());
                        lastFaultStruct.LastFaultRecord.Add(FaultList[2][8].ToString());
                        if (i1 < 10)
                        {
                            lastFaultStruct.LastFaultRecord.Add(AlarmList[0][i1].ToString());
                            lastFaultStruct.LastFaultRecord.Add(AlarmList[6][i1].ToString());
                            lastFaultStruct.LastFaultRecord.Add(AlarmList[2][i1].ToString());
                        }
                        else
                        {
                            lastFaultStruct.LastFaultRecord.Add("0");//预警
                            lastFaultStruct.LastFaultRecord.Add("0");//发生时间
                            lastFaultStruct.LastFaultRecord.Add("0");//发生毫秒
                        }
                        lastFaultStruct.LastFaultRecord.Add("0");//消除时间
                        lastFaultStruct.LastFaultRecord.Add("0");//消除毫秒
                        lastFaultStruct.LastFaultRecord.Add("0");//故障时长
                        lastFaultStruct.LastFaultRecord.Add("0");//etc
                        DatatoLastFaultToMySQL.DatatoMySQL = lastFaultStruct.LastFaultRecord;
                        DatatoLastFaultToMySQL.Update = false;
                        EventPublish.DataToProtocols(DatatoLastFaultToMySQL);
                    }
                }

                bool FirstStatus = true;
                for (int i = 0; i < FCount; i++)
                {
                    if ((FCount != 0) && (FaultList[0][i].ToString() != "0"))
                    {
                        faultStruct.FaultRecord.Add(DeviceName);
                        faultStruct.FaultRecord.Add(InverterName);
                        faultStruct.FaultRecord.Add(string.Format("{0:yyyy/MM/dd}", DateTime.Now));
#if DEBUG
                        faultStruct.FaultRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                        faultStruct.FaultRecord.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif

                        faultStruct.FaultRecord.Add(FaultList[0][i].ToString());
                        faultStruct.FaultRecord.Add(FaultList[1][i].ToString());

                        FaultInfo = FaultTimeOPC(cu, OPCAdrress, CUName, FaultList[6][i].ToString(), FaultList[7][i].ToString(), FaultList[2][i].ToString(), FaultList[3][i].ToString());//故障发生时间，故障恢复时间，故障时长

                        faultStruct.FaultRecord.Add(FaultInfo[0].ToString());
                        faultStruct.FaultRecord.Add(FaultInfo[1].ToString());
                        faultStruct.FaultRecord.Add(FaultList[4][i].ToString());
                        faultStruct.FaultRecord.Add(FaultList[5][i].ToString());//clear time
                        faultStruct.FaultRecord.Add(FaultInfo[2].ToString());
                        faultStruct.FaultRecord.Add("-");

                        DatatoFaultToMySQL.DatatoMySQL = faultStruct.FaultRecord;
                        DatatoFaultToMySQL.Update = false;
                        EventPublish.DataToProtocols(DatatoFaultToMySQL);

                        faultStruct.FaultRecord.Clear();
                    }
                }

                return faultStruct;

            }

            public static string[] FaultTimeOPC(OpcUaClient cu, string OPCUAaddress, string CUName, string cometimeday, string gotimeday, string comtimems, string gotimems)
            {//带电时间，输入的分别故障时间天数，故障时间毫秒数，故障消除时间天数和毫秒数
                string[] faulttime = new string[3];
                try
                {

                    string[] TimeData = new string[2];//上电时间，天数，毫秒数

                    List<NodeId> nodeIdListTime = new List<NodeId>();
                    for (int j = 0; j < 2; j++)
                    {
                        nodeIdListTime.Add(new NodeId($"ns=2;s={OPCUAaddress}{CUName}.Params.3102[{j.ToString()}]"));
                    }
                    List<DataValue> myV2DataValueList2 = cu.ReadNodes(nodeIdListTime.ToArray());
                    for (int j = 0; j < 2; j++)
                    {
                        TimeData[j] = myV2DataValueList2[j].ToString();
                    }
                    //故障发生时间
                    Int64 timesum;
                    Int64 days;
                    Int64 hours;
                    Int64 minutes;
                    Int64 seconds;
                    timesum = (Convert.ToInt64(TimeData[1]) - Convert.ToInt64(cometimeday)) * 1000 * 60 * 60 * 24 + Convert.ToInt64(TimeData[0]) - Convert.ToInt64(comtimems);
                    days = timesum / 1000 / 60 / 60 / 24;
                    hours = (timesum % (1000 * 60 * 60 * 24)) / 1000 / 60 / 60;
                    minutes = (timesum % (1000 * 60 * 60 * 24)) % (1000 * 60 * 60) / 1000 / 60;
                    seconds = (timesum % (1000 * 60 * 60 * 24)) % (1000 * 60 * 60) % (1000 * 60) / 1000;

                    DateTime date = System.DateTime.Now;     //获取系统时间； 
                    date = date.ToLocalTime();      //转换当地时区 
                    date = date.AddDays(-days);    //减去天数 
                    date = date.AddHours(-hours);    //减去小时数 
                    date = date.AddMinutes(-minutes);   //减去分钟数 
                    date = date.AddSeconds(-seconds);    //减去秒数

                    faulttime[0] = date.ToString();
                    //故障消除时间
                    timesum = (Convert.ToInt64(TimeData[1]) - Convert.ToInt64(gotimeday)) * 1000 * 60 * 60 * 24 + Convert.ToInt64(TimeData[0]) - Convert.ToInt64(gotimems);
                    days = timesum / 1000 / 60 / 60 / 24;
                    hours = (timesum % (1000 * 60 * 60 * 24)) / 1000 / 60 / 60;
                    minutes = (timesum % (1000 * 60 * 60 * 24)) % (1000 * 60 * 60) / 1000 / 60;
                    seconds = (timesum % (1000 * 60 * 60 * 24)) % (1000 * 60 * 60) % (1000 * 60) / 1000;

                    date = System.DateTime.Now;     //获取系统时间； 
                    date = date.ToLocalTime();      //转换当地时区 
                    date = date.AddDays(-days);    //减去天数 
                    date = date.AddHours(-hours);    //减去小时数 
                    date = date.AddMinutes(-minutes);   //减去分钟数 
                    date = date.AddSeconds(-seconds);    //减去秒数
                    faulttime[1] = date.ToString();

                    timesum = (Convert.ToInt64(gotimeday) - Convert.ToInt64(cometimeday)) * 1000 * 60 * 60 * 24 + Convert.ToInt64(gotimems) - Convert.ToInt64(comtimems);
                    faulttime[2] = (Convert.ToDouble(timesum) / 60 / 1000).ToString("0.##");
                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(LogPath, e + "FaultTime");
                }

                return faulttime;
            }


            public static void FixParameters(SimotionThreadStruct[] FixParData)
            {//固定参数
                List<NodeId> nodeIdList = new List<NodeId>();


                EventPublish.DataToProtocolStruct DatatoMySQL = new EventPublish.DataToProtocolStruct();
                ArrayList datatype1 = new ArrayList();

                DatatoMySQL.SQLname = SQLname;
                DatatoMySQL.SQLTableName = SQLInverterParameter;

                string[] ParameterNo = new string[]{
                        296.ToString(),297.ToString(),251.ToString(),252.ToString(),650.ToString(),651.ToString(), 39.ToString(), 207.ToString(),67.ToString(),305.ToString(),333.ToString(),1084.ToString(),1087.ToString(),1530.ToString(),1531.ToString(),1538.ToString(),1539.ToString(),2002.ToString(),2003.ToString(), 115.ToString(), 1800.ToString(), 210.ToString(),  //变频器固定参数
             };

                try
                {
                    DataTable dt = MySQL.ReadDataFromSQL(SQLname, SQLInverterParameter);//读参数表信息,对比是之前保存过

                    for (int j = 0; j < FixParData.Count(); j++)
                    {
                        if (FixParData[j].opcUaClient.Connected)
                        {
                            for (int i = 0; i < FixParData[j].VectorName.Count(); i++)
                            {
                                List<DataValue> myV2DataValueList = new List<DataValue>();//从Nodes收到的list
                                datatype1.Add(FixParData[j].DeviceName);
                                datatype1.Add(FixParData[j].VectorName[i]);
                                datatype1.Add(DateTime.Now.ToString("yyyy/MM/dd"));

                                nodeIdList.Add(new NodeId($"ns=2;s={FixParData[j].UAaddress}{FixParData[j].CUName}.Params.18"));//NAMUR SN
                                nodeIdList.Add(new NodeId($"ns=2;s={FixParData[j].UAaddress}{FixParData[j].CUName}.Params.9976"));//signalL

                                for (int k = 0; k < ParameterNo.Length; k++)
                                {
                                    nodeIdList.Add(new NodeId($"ns=2;s={FixParData[j].UAaddress}{FixParData[j].VectorName[i]}.Params.{ParameterNo[k]}"));
                                }
                                myV2DataValueList = FixParData[j].opcUaClient.ReadNodes(nodeIdList.ToArray());

                                if (myV2DataValueList.Count > 0)
                                {
                                    datatype1.Add(myV2DataValueList[2].ToString());
                                    datatype1.Add(myV2DataValueList[3].ToString());
                                    datatype1.Add(myV2DataValueList[0].ToString());

                                    for (int k = 4; k < myV2DataValueList.Count; k++)
                                    {
                                        datatype1.Add(Convert.ToSingle(myV2DataValueList[k].ToString()).ToString("0.##"));
                                    }
                                    datatype1.Add(Convert.ToSingle(myV2DataValueList[1].ToString()).ToString("0.##"));
                                    bool DataStoreStatus = false;
                                    for (int ii = 0; ii < dt.Rows.Count; ii++)
                                    {
                                        if (dt.Rows[ii][1].ToString() == FixParData[j].DeviceName && dt.Rows[ii][2].ToString() == FixParData[j].VectorName[i])
                                        {
                                            DatatoMySQL.DatatoMySQL = datatype1;
                                            DatatoMySQL.Update = true;
                                            DatatoMySQL.DeviceName = FixParData[j].DeviceName;
                                            DatatoMySQL.InverterName = FixParData[j].VectorName[i];

                                            EventPublish.DataToProtocols(DatatoMySQL);
                                            DataStoreStatus = true;
                                        }
                                    }
                                    if (!DataStoreStatus)
                                    {
                                        DatatoMySQL.DatatoMySQL = datatype1;
                                        DatatoMySQL.Update = false;
                                        EventPublish.DataToProtocols(DatatoMySQL);
                                    }

                                    datatype1.Clear();
                                    nodeIdList = new List<NodeId>();
                                }
                                else
                                {
                                    MethodLibrary.WriteLog(MySQL.Logpath, "固定参数读取不到数据。");
                                }
                            }
                        }
                        else
                        {
                            MethodLibrary.WriteLog(MySQL.Logpath, "固定参数OPC连接有问题");
                        }
                    }

                }
                catch (Exception e)
                {
                    MethodLibrary.WriteLog(MySQL.Logpath, $"固定参数有误OPCUA{e}");
                }
            }

            public static bool Trace1ActiveOPC(OpcUaClient cu,string UAAddress,string CUname,int InverterNO)
            {
                bool traceNotReady;
                string[] Numbervalue = new string[] { 62.ToString(), 63.ToString(), 70.ToString(), 79.ToString(), 68.ToString(), 2131.ToString(), 75.ToString(), 77.ToString() }; //读取波形的参数
                string[] ByteNumber = new string[] { 4710.ToString(), 4715.ToString(), 4716.ToString(), 4720.ToString(), 4721.ToString(), 4722.ToString(), 4723.ToString() }; //波形参数
                string[] Value = new string[] { "8", "8", "8", "4", "4096", "-2048", "4" };//波形参数值

                //初始化波形状态
                string[] nodeID01Init =new string[1];
                object[] WriteValueInit = new object[1];

                nodeID01Init[0] = $"ns=2;s={UAAddress}{CUname}.Params.4700";
                WriteValueInit[0] = (uint)0;

                cu.WriteNodes(nodeID01Init, WriteValueInit);

                //写入波形记录信号
                string[] nodeID01 = new string[8];
                object[] WriteValue1 = new object[8];
                for (int A1 = 0; A1 < 8; A1++)
                {
                    nodeID01[A1] = $"ns=2;s={UAAddress}{CUname}.Params.{4730 + A1}";
                    string BinaryNumber = Convert.ToString(Convert.ToInt32(Numbervalue[A1]), 2);
                    string InverterNumber = Convert.ToString(InverterNO, 2).PadLeft(6, '0');
                    string Number = Convert.ToString(0, 2).PadLeft(10, '0');
                    WriteValue1[A1] = Convert.ToInt32(BinaryNumber + InverterNumber + Number, 2).ToString();
                }
                cu.WriteNodes(nodeID01, WriteValue1);
                //写入波形参数值

                string[] nodeID02 = new string[ByteNumber.Length];
                object[] WriteValue2 = new object[ByteNumber.Length];
                for (int A2 = 0; A2 < ByteNumber.Length; A2++)
                {
                    nodeID02[A2] = $"ns=2;s={UAAddress}{CUname}.Params.{ByteNumber[A2]}";
                    WriteValue2[A2] = Value[A2];
                }
                cu.WriteNodes(nodeID02, WriteValue2);

                string[] nodeID02_0 = new string[1];
                object[] WriteValue2_0 = new object[1];

                nodeID02_0[0]= $"ns=2;s={UAAddress}{CUname}.Params.4711";
                string trace1 = Convert.ToString(Convert.ToInt32("2139"), 2);
                string traceInverter = Convert.ToString(InverterNO, 2).PadLeft(6, '0');
                string traceNumber = Convert.ToString(3, 2).PadLeft(10, '0');
                WriteValue2_0[0]=Convert.ToInt32(trace1 + traceInverter + traceNumber, 2).ToString();

                cu.WriteNodes(nodeID02_0, WriteValue2_0);


                string[] nodeID03 = new string[1];
                object[] WriteValue3 = new object[1];

                nodeID03[0] = $"ns=2;s={UAAddress}{CUname}.Params.4700";
                WriteValue3[0] = (uint)1;

                cu.WriteNodes(nodeID03, WriteValue3);

                MethodLibrary.Delayms(1000);
                List<NodeId> nodeIdList = new List<NodeId>(); //创建OPC变量编号记录列表
                nodeIdList.Add(new NodeId($"ns=2;s={UAAddress}{CUname}.Params.4705"));

                if (cu.ReadNodes(nodeIdList.ToArray())[0].ToString() == "2")
                {//激活后进入等待
                    traceNotReady = true;
                }
                else
                {
                    traceNotReady = false;
                }
                return traceNotReady;
            }

            public static void ReadTraceData(OpcUaClient cu,string UAAddress, string CUname, string DeviceName, string InverterName, string InverterType)
            {//OPC写波形信息
                List<NodeId> nodeIdList = new List<NodeId>();
                ArrayList TraceData = new ArrayList();
                List<string> data = new List<string>();

                string[][] Data = new string[8][];
                int count = 1024;
                for (int j = 0; j < 8; j++)
                {
                    for (int i = 0; i < count; i++)
                    {
                        nodeIdList.Add(new NodeId($"ns=2;s={UAAddress}{CUname}.Params.{4740 + j}[{i.ToString()}]"));
                    }
                }

                List<DataValue> myV2DataValueList = cu.ReadNodes(nodeIdList.ToArray());

                for (int j = 0; j < 8; j++)
                {
                    Data[j] = new string[count];
                    for (int i = 0; i < count; i++)
                    {
                        Data[j][i] = myV2DataValueList[i + count * j].ToString();
                    }
                }

                for (int i = 0; i < count; i++)
                {
                    TraceData.Add(DeviceName);
                    TraceData.Add(InverterName);
                    TraceData.Add(DateTime.Now.ToString("yyyy/MM/dd"));
#if DEBUG
                    TraceData.Add(string.Format("{0:HH:mm:ss}", DateTime.Now) + " " + DateTime.Now.Millisecond.ToString() + "ms");
#else
                    TraceData.Add(string.Format("{0:HH:mm:ss}", DateTime.Now));
#endif

                    for (int j = 0; j < 8; j++)
                    {
                        if (Data[j][i] != null)
                        {
                            TraceData.Add(Data[j][i]);
                        }
                        else
                        {
                            MethodLibrary.WriteLog(MySQL.Logpath, "读取trace错误，" + i.ToString());
                        }
                    }
                    data.Add(String.Join(",", (string[])TraceData.ToArray(typeof(string))));
                    TraceData.Clear();
                }

                string NOWDatetime = DateTime.Now.ToString("yyyy_MM_dd");
                if (InverterType == "S120MM")
                {
                    MySQL.BatchSQL(SQLname, SQLinverterFaultSheetName + NOWDatetime.Substring(0, 7), data);
                }
                else
                {
                    MySQL.BatchSQL(SQLname, SQLInfeedFaultSheetName + NOWDatetime.Substring(0, 7), data);
                }
            }

            static private bool CheckLicenceFromMySQL(SimotionThreadStruct[] KeyInfo)
            {//读数据库
                bool LicenseOK = false;
                string DatabaseLicense, licenseType;
                string licensename = "licensekey";
                string licensenameci = "licensekeyculifeday";

                int days = 0;
                int cumulativedays = 0;

                ArrayList DataStore = new ArrayList();
                string CudateNow = DateTime.Now.ToString("yyyy-MM-dd");

                int cuni = 0;

                while (LicenseOK == false)
                {

                    try
                    {//read DataTable
                        cuni++;
                        if (cuni < 2)
                        {
                            MethodLibrary.WriteLog(MySQL.Logpath, "开始读取授权");
                        }
                        DataTable VariDatacheck = MySQL.ReadDataFromSQL(SQLname, licensename);
                        DataTable VariDatalicensekeyci = MySQL.ReadDataFromSQL(SQLname, licensenameci);

                        if (VariDatacheck.Rows.Count != 0)
                        {
                            DatabaseLicense = VariDatacheck.Rows[0][1].ToString();
                            string Decryptstring = enc.DesDecrypt(DatabaseLicense);

                            licenseType = Decryptstring.Substring(13);
                            int validity = Convert.ToInt32(Decryptstring.Substring(10, 3));
                            var validity1 = "20" + Decryptstring.Substring(4, 2) + "-" + Decryptstring.Substring(6, 2) + "-" + Decryptstring.Substring(8, 2);
                            string CUnumber = Decryptstring.Substring(0, 4);
                            var CUnumber1 = CUnumber.Substring(CUnumber.Length - 1, 1);

                            MySQL.UpdateLifeDays(SQLname, licensename, "CUnumber", "1", CUnumber1);

                            DateTime TimeNow = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));

                            DateTime dt2 = Convert.ToDateTime(validity1);

                            TimeSpan sevendays = dt2.Subtract(TimeNow);
                            days = Convert.ToInt32(sevendays.TotalDays);
                            CudateNow = DateTime.Now.ToString("yyyy-MM-dd");

                            //到期时间天数
                            MySQL.UpdateLifeDays(SQLname, licensename, "lifedays", "1", days.ToString());
                            if (cuni < 2)
                            {
                                MethodLibrary.WriteLog(MySQL.Logpath, "更新授权天数");
                            }
                            if (days > 0)
                            {
                                //match vector SNnumber
                                for (int j = 0; j < KeyInfo.Count(); j++)
                                {
                                    if (cuni < 2)
                                    {
                                        MethodLibrary.WriteLog(MySQL.Logpath, "查看SN," + j.ToString());
                                    }

                                    string CUSNnumber = "";
                                    if (KeyInfo[j].SNnumber != "")
                                    {
                                        CUSNnumber = KeyInfo[j].SNnumber;
                                    }
                                    else
                                    {
                                        CUSNnumber = KeyInfo[j].r7843SNnumber;
                                        CUSNnumber = CUSNnumber.Substring(CUSNnumber.Length - licenseType.Length);
                                    }

                                    if (cuni < 2)
                                    {
                                        MethodLibrary.WriteLog(MySQL.Logpath, "SN:" + CUSNnumber + "," + j.ToString() + "," + licenseType);
                                    }

                                    string DataToThreadCUNumber = KeyInfo[j].CUOperateTime;

                                    if (CUSNnumber == licenseType)
                                    {//CUSNnumber

                                        MethodLibrary.WriteLog(MySQL.Logpath, "SN正常");

                                        if (days > 360)
                                        {//如果大于360天返回正确，停止写日期天数
                                            LicenseOK = true;
                                            //更新剩余天数
                                            MySQL.UpdateLifeDays(SQLname, licensename, "lifedays", "1", "999");
                                            MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "1");
                                            continue;
                                        }
                                        else
                                        {//如果小于360天
                                            if (VariDatalicensekeyci.Rows.Count > 0)
                                            {
                                                int Culifeday1 = Convert.ToInt32(VariDatalicensekeyci.Rows[0][2]);
                                                var Culifeday2 = VariDatalicensekeyci.Rows[0][3].ToString();
                                                DateTime date1;
                                                if (DateTime.TryParse(Culifeday2, out date1))
                                                {
                                                    TimeSpan daysspan = TimeNow.Subtract(Convert.ToDateTime(Culifeday2));
                                                    if (Convert.ToInt32(daysspan.TotalDays) < 0)
                                                    {//系统时间早于记录时间
                                                        LicenseOK = false;
                                                        MethodLibrary.WriteLog(LogPath, "系统时间不正确");
                                                        MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "0");
                                                        cumulativedays = 0;
                                                        break;
                                                    }
                                                    else if ((Convert.ToInt32(DataToThreadCUNumber) - Culifeday1) < validity)
                                                    {
                                                        LicenseOK = true;
                                                        MethodLibrary.WriteLog(LogPath, "授权正确");
                                                        cumulativedays = 0;
                                                        MySQL.UpdateLifeDays(SQLname, licensenameci, "day", "1", CudateNow);
                                                        MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "1");
                                                        break;
                                                    }
                                                }

                                                MethodLibrary.WriteLog(MySQL.Logpath, $"时间格式错误，{Culifeday1},{Culifeday2}");

                                                string CuLifeDay = DateTime.Now.ToString("yyyy-MM-dd");
                                                MySQL.UpdateLifeDays(SQLname, licensenameci, "day", "1", CuLifeDay);
                                                MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "1");
                                                continue;

                                            }
                                            else
                                            {//time is null
                                                DataStore.Add("CUlifedays");
                                                DataStore.Add(DataToThreadCUNumber);
                                                DataStore.Add(CudateNow);

                                                DateTime date1;
                                                if (DateTime.TryParse(CudateNow, out date1))
                                                {
                                                    MySQL.WriteInverterDataToMysql(SQLname, licensenameci, DataStore);
                                                    LicenseOK = true;
                                                    MethodLibrary.WriteLog(LogPath, "授权正确");
                                                    MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "1");
                                                    cumulativedays = 0;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (cuni < 2)
                                        {
                                            MethodLibrary.WriteLog(MySQL.Logpath, $"SN不正常，{CUSNnumber},{j.ToString()},{licenseType}");
                                        }

                                    }
                                }
                            }
                            if (days <= 0)
                            {
                                if (cumulativedays > 5)
                                {
                                    MethodLibrary.WriteLog(LogPath, "授权到期，请重新购买授权");
                                }
                                MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "0");
                                LicenseOK = false;
                            }

                        }
                        else
                        {
                            if (cumulativedays > 5)
                            {
                                MethodLibrary.WriteLog(LogPath, "没有license，请检查数据库");
                            }
                            MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "0");
                        }

                    }
                    catch (Exception e)
                    {
                        MethodLibrary.WriteLog(LogPath, e + "无法通过key验证，程序无法执行,获取key程序报错" + CudateNow);
                        MySQL.UpdateLifeDays(SQLname, licensename, "isvalidate", "1", "0");
                    }

                }

                cuni = 0;
                return LicenseOK;
            }
        }
    }
}
