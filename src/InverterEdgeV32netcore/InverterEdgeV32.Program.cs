/*
 * Holds the program's static configuration: database and table names, parameter tables whose rows
 * pair a parameter number with a type tag (often plus a third index column), trace setup values,
 * timer periods and shared flags. It also holds a few routines that work on this configuration.
 * WriteDatarecodToProtocol reads the datarecord rows of one date, filters and labels their columns
 * as the protocolpost table directs, and posts one payload per row to the URL held in
 * protocoloptions. CreatNewAllTableOneYear creates yearly tables for nine base names and prunes
 * history once a six-month-old realdata table exists. ReorganizeData and ReorganizeArray regroup
 * ThreadParameterStruct arrays so work can be spread over threads, and GenerateTestArray with
 * GenerateRandomIP builds random input for them. Every field here is static, so all threads of the
 * process see the same values.
 */
using System;
using System.Threading;
using System.Data;
using System.Data.Common;
using MySql.Data;
using Microsoft.EntityFrameworkCore;
using System.Net.Sockets;
using System.Collections;
using Dec;
using MQTTnet;
using OpcUaHelper;
using Opc.Ua;
using NPOI.SS.Formula.Functions;
using NPOI.XSSF.Util;
using Org.BouncyCastle.Utilities;
using NPOI.HSSF.Record;
using System.Diagnostics.Metrics;
using MySqlConnector;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Linq;
using NPOI.SS.Formula;
using System.Threading.Channels;
using System.Runtime.InteropServices;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32


    {

        public partial class Program
        {


            //拓扑信息，用二维数组来记录，记录拓扑内的所有vector。CUnumber为拓扑数量，左边行记录拓扑的数量，右边行记录每个拓扑内vector的硬件信息

            //最大vector的数量
            public static int MaxCUnumber = 100;

            /// <summary>
            /// Holds one row of hardware details per inverter; the constructor fixes the row count,
            /// and each row has 24 string slots, of which the field comment names the first six.
            /// </summary>
            public  class SINAMICSInvert                   //封装每个逆变器的数据集
            {
                public string[,] VectorInfo;          //记录硬件信息[0,..]EventDataDriverType[1,..]EventDataVectorType[2,..]EventDataIP[3,..]DeviceExecCycle[4,..]驱动描述[5,..]逆变器名称               
                /// <summary>
                /// inverterNumber sets only the first dimension; a row index at or above it throws
                /// IndexOutOfRangeException.
                /// </summary>
                public SINAMICSInvert(int inverterNumber)                       //初始化最大的inverter数量
                {
                    // Every slot starts as null, so readers must expect null until a value has
                    // been stored.
                    VectorInfo = new string[inverterNumber, 24];
                    //根据设备数量分配内存空间

                }
            }



            /// <summary>
            /// The single shared instance is sized for 100 inverters, the same figure MaxCUnumber
            /// holds, but the two are set separately and changing one does not change the other.
            /// </summary>
            private static InverterEdgeV32.Program.SINAMICSInvert Inverter = new InverterEdgeV32.Program.SINAMICSInvert(100);   //动态分配内存


            /* **********************************************************写入数据库的相关变量模块*************************************************************/

            //实时数据点表
            public static string SQLRealDataSheetName = "realdata";
            /// <summary>
            /// These realdata names, with the user-defined, fault and event record names below, are
            /// the base names passed to MySQL.CreatNewTableOneYear and MySQL.DelHistoryTable in
            /// CreatNewAllTableOneYear; renaming one changes which tables are created and pruned.
            /// </summary>
            public static string SQLRealData_ALMSheetName = "realdata_alm";
            public static string SQLRealData_SLMSheetName = "realdata_slm";
            public static string SQLRealData_BLMSheetName = "realdata_blm";
            public static string SQLRealData_CUSheetName = "realdata_cu";


            //事件数据ED表
            public static string SQLEventDataSheetName = "eventrecord";
            public static string SQLEventDataSheetNameEN = "eventrecord_en";


            //一次故障数据FR表
            public static string SQLFaultSheetName = "faultrecord";

            //逆变器故障表
            public static string SQLinverterFaultSheetName = "inverterfaultrecord";

            //投入故障
            public static string SQLInfeedFaultSheetName = "infeedfaultrecord";

            //最新故障记录表
            public static string SQLLastFaultSheetName = "inforecord";

            //静态数据写入参数表
            public static string SQLInverterParameter = "inverterparameter";

            //静态数据资产信息表
            public static string SQLAsset = "assetrecord";

            //时序数据表
            public static string SQLCurrentRecord = "currentrecord";


            //写入FR表数据表
            public static string SQLDataRecord = "datarecord";

            /* **********************************************************配置表*************************************************************/

            //数据库名字
            public static string SQLname = "inverteredge_v4_0_0";



            //用户配置表
            public static string SQLUserConfig = "userdataconfig";
            //用户自定义表
            public static string SQLUserDefined = "userdefined";




            /* **********************************************************参数设置表*************************************************************/


            //参数设置表
            public static string SQLParameters = "parametersetting";


            /// <summary>
            /// Rows are {parameter number, type tag} pairs with no third column, unlike the drive
            /// tables below, so indexing column 2 of this table would throw.
            /// </summary>
            public static string[,] P107 = new string[,]{//107
             {"107","i16" },
             {"101","u16" },
            };
            //备份文件路径
            public static string SQLBackupPath = "databackup";
            public static string SQLDataPath = "Data";


            //逆变器参数列表
            public static string SQLInverterConfig = "inverterconfig";


            //资产检测项目
            public static string[,] asset = new string[,]{
              {"203","i16" },
              {"200","u16" },
              {"300","i16" },
              {"301","u16" },
              {"304","float" },
              {"305","float" },
              {"307","float" },
              {"310","float" },
              {"311","float" },
              {"400","i16" },

            };

            //构件参数
            public static string[,] S120MMParamters = new string[,]
            {
                {"2","i16" ,"0"},//1.traceLabel
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"898","u16" ,"0"},

                {"899","u16" ,"0"},//trace 2

                {"70","float" ,"0"},

                {"62","float" ,"0"},

                {"63","float" ,"0"},//8.


                {"68","float" ,"0"},//10.

                {"79","float" ,"0"},
                {"80","float" ,"0"},
                {"37","float" ,"3"},//13.

                {"35","float" ,"0"},//14.

                {"37","float" ,"1"},//15.
                {"32","float" ,"0"},//
                {"76","float" ,"0"},
                {"78","float" ,"0"},//18.

                {"251","u32" ,"0"},//19.

                {"207","float" ,"0"},
                {"305","float" ,"0"},//21.
                {"1801","float" ,"0"},
                {"39","float" ,"1"},
                {"39","float" ,"2"},//24

            };


            /// <summary>
            /// Each row is {parameter number, type tag, third value}; the same number can appear
            /// twice with different third values, such as 37 with 3 and 1 or 42 with 1 and 2, so
            /// the third column is part of what tells entries apart. This table, the one above it
            /// and G120Paramters each hold 23 rows, and their type tags agree position by position.
            /// </summary>
            public static string[,] SL150MMParamters = new string[,]
            {
                {"2","i16" ,"0"},//1.
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"898","u16" ,"0"},

                {"899","u16" ,"0"},//trace 2

                {"62","float" ,"0"},

                {"62","float" ,"0"},

                {"63","float" ,"0"},//8.


                {"68","float" ,"0"},//10.

                {"79","float" ,"0"},
                {"80","float" ,"0"},
                {"37","float" ,"3"},//13.

                {"35","float" ,"0"},//14.

                {"37","float" ,"1"},//15.
                {"32","float" ,"0"},//
                {"76","float" ,"0"},
                {"78","float" ,"0"},//18.

                {"251","u32" ,"0"},//19.

                {"207","float" ,"0"},
                {"305","float" ,"0"},//21.
                {"62","float" ,"0"},
                {"42","float" ,"1"},
                {"42","float" ,"2"},//24

            };


            /// <summary>
            /// Differs from S120MMParamters only at positions 10, 11 and 14, where 31, 33 and 37
            /// with index 0 stand instead of 79, 80 and 37 with index 1.
            /// </summary>
            public static string[,] G120Paramters = new string[,]
            {
                {"2","i16" ,"0"},
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"898","u16" ,"0"},

                {"899","u16" ,"0"},//trace 2

                {"70","float" ,"0"},

                {"62","float" ,"0"},

                {"63","float" ,"0"},//8.


                {"68","float" ,"0"},//10.

                {"31","float" ,"0"},
                {"33","float" ,"0"},
                {"37","float" ,"3"},//13.

                {"35","float" ,"0"},//14.

                {"37","float" ,"0"},
                {"32","float" ,"0"},//
                {"76","float" ,"0"},
                {"78","float" ,"0"},//18.

                {"251","u32" ,"0"},//19.

                {"207","float" ,"0"},
                {"305","float" ,"0"},
                {"1801","float" ,"0"},//21.
                {"39","float" ,"1"},
                {"39","float" ,"2"},//24

            };

            /// <summary>
            /// Only four rows; the first three match the opening three rows of every drive and
            /// infeed table in this class.
            /// </summary>
            public static string[,] CUParamters = new string[,]
            {
                {"2","i16" ,"0"},
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"9976","float" ,"0"}//真有功
            };


            /// <summary>
            /// The first six rows are identical in BLMParamters, SLMParamters and ALMParamters; the
            /// other two tables extend this same prefix.
            /// </summary>
            public static string[,] BLMParamters = new string[,]
            {
                {"2","i16" ,"0"},
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"898","u16" ,"0"},

                {"899","u16" ,"0"},//trace 2

                {"70","float" ,"0"},//DC电压
            };


            public static string[,] SLMParamters = new string[,]
            {
                {"2","i16" ,"0"},
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"898","u16" ,"0"},

                {"899","u16" ,"0"},//trace 2
                {"70","float" ,"0"},//DC电压
                {"66","float" ,"0"},
                {"68","float" ,"0"},//8.
                {"82","float" ,"0"},
                {"3405","u16" ,"0"},//VDCmeasured
                {"3661","float","0" },
                {"3662","float" ,"0"},
            };


            /// <summary>
            /// The first twelve rows equal SLMParamters row for row, and the last two rows are the
            /// only additions.
            /// </summary>
            public static string[,] ALMParamters = new string[,]
            {
                {"2","i16" ,"0"},
                {"2131","u16" ,"0"},
                {"2132","u16" ,"0"},
                {"898","u16" ,"0"},

                {"899","u16" ,"0"},//trace 2

                {"70","float" ,"0"},//DC电压
                {"66","float" ,"0"},//
                {"68","float" ,"0"},
                {"82","float" ,"0"},//8.
                {"3405","u16" ,"0"},
                {"3661","float" ,"0"},
                {"3662","float" ,"0"},
                {"74","float" ,"0"},//AC电压测量值
                {"88","float" ,"0"},//转速有效值

            };




            //**************/trace1各个参数配置/****************

            public static string[,] inverterTrace1SettingParameterNo = new string[,]
                {
                    //trace selcet time 0-3

                    {"4710","i16","0"},//模式:traceSelectTrace1: 4 实时信号 1.评估 2.缓存 
                    {"4715","u32","0"},//BasicSamplingFactor
                    {"4716","u32","0"},//TimeBase:0:100us;1:200us;
                    {"4720","float","0"},//触发延时时间 SELECT PARAMETER TRACE 1 TRIGGER PARAMETER 1
                    {"4721","float" ,"0"},// 负时间，负值表示从 缓存 会话 的开始开始，0 值表示从缓存会话开始处开始记录。常量 模式:selectTCDest . 2147483647
                    {"4722","float","0" },//触发范围下限  同步时间 模式:traceF generatorSignal设置 0单发；1循环 
                    {"4723","float" ,"0"},//触发范围上限-高限 模式 DEST AND TRIGGER 0启动前触发；2启动后触发 
                    {"4711","u32" ,"0"},// 模式 弦波
                };


            //**************/trace2各个参数配置/****************
            public static string[] inverterTrace1SettingParameterValue = new string[]
            {
                "6","8","8","4","4096","-2048","4","0"//trace1main

            };

            /// <summary>
            /// Seven values, the same count as the rows of inverterTrace2SettingParameterNo, just
            /// as the eight trace 1 values match the eight rows of
            /// inverterTrace1SettingParameterNo; adding a row to either parameter table leaves the
            /// value list out of step unless a value is added at the same position.
            /// </summary>
            public static string[] inverterTrace2SettingParameterValue = new string[]
             {
                    "2","1","0.25","300.25","-30","0.25","1"//trace1supplyment
             };
            /// <summary>
            /// Every row carries 1 in the third column, while the trace 1 rows carry 0, and that
            /// column is all that separates rows with the same parameter number across the two
            /// tables.
            /// </summary>
            public static string[,] inverterTrace2SettingParameterNo = new string[,]
                    {
                    //trace selcet time 4-10
                    {"4710","i16","1"},//模式:traceSelectTrace1: 4 实时信号 1.评估 2.缓存 
                    {"4712","float","1"},//触发延时时间 SELECT PARAMETER TRACE 2 TRIGGER PARAMETER 1
                    {"4720","float","1"},//负时间， 4721-14 负值表示 从缓存会话的开始开始， 0 值表示从缓存会话开始处开始记录。常量 真2147483647 模式:selectTCDest
                    {"4721","float","1"},//触发范围下限  同步时间 模式:traceF generatorSignal设置 0 单发；1循环 
                    {"4722","float","1"},//触发范围上限  高限 DEST AND TRIGGER 0启动前触发；2启动后触发 
                    {"4723","float","1"},//触发阈值
                    {"4711","u32","1"},// 模式 弦波
                    };

            /// <summary>
            /// Eight consecutive signal numbers; the two trace 1 fault trigger lists and
            /// inverterTrace1RecordParameterNo also hold eight entries each.
            /// </summary>
            public static string[,] inverterTrace1SettingSignalParameterNo = new string[,]
                    {
               {"4730","u32","0"},
               {"4731","u32","0"},
               {"4732","u32","0"},
               {"4733","u32","0"},
               {"4734","u32","0" },
               {"4735","u32","0"},
               {"4736","u32","0" },
               {"4737","u32","0"},
                    };

            //触发故障传动参数Fault events
            public static string[] inverterTrace1FaultTriggerMMParameterNo = new string[]
                //process parameters
                { "62", "63","70", "79", "68","2131", "75", "77" };

            /// <summary>
            /// Rows are {number, index}, so 69 appears three times with indexes 0, 1 and 2; the
            /// four rows match the four numbers in inverterTrace2RecordParameterNo.
            /// </summary>
            public static string[,] inverterTrace2FaultTriggerMMParameterNo = new string[,]
                {
                    {"69","0"},
                    {"69","1"},
                    {"69","2"},
                    {"66","0"},
                };

            /// <summary>
            /// Eight plain numbers like the MM trigger list above, with no type tags, since these
            /// one-dimensional lists store numbers only.
            /// </summary>
            public static string[] inverterTrace1FaultTriggerLMParameterNo = new string[]
                { "66", "82", "2131", "70", "68", "72", "3661", "3662" };

            //触发必须记录的参数列表
            public static string[] inverterTrace1RecordParameterNo = new string[]
               { "4740", "4741", "4742", "4743", "4744", "4745", "4746", "4747" };

            //信号记录参数列表
            public static string[] inverterTrace2RecordParameterNo = new string[]
            {
                "4750",//255P
                "4751",//255P
                "4752",//255P
                "4753",//255P
            };


            //Parameterbuffer    

            public static string[,] faultParameterNo = new string[,]
                {
                    {"952","u16" },//功率部件故障
                    {"945","u16" },//测量电路故障
                    {"949","u16" },//控制单元故障
                    {"948","u32" },//故障时间
                    {"2109","u32" },//故障代码
                    {"3120","u32" },//故障代码-->DO-->故障代码
                    {"3122","u32" },//故障代码-->DO-->3120的KTP
                    {"2130","u16" },//故障代码2
                    {"2136","u16" },//超时警报
                };


            /// <summary>
            /// Two-column {number, type tag} rows like faultParameterNo; both tables hold nine
            /// rows.
            /// </summary>
            public static string[,] alarmParameterNo = new string[,]
                {//r2122-最新警报的编号 r2124-周期报警的编号r2123-最新的代码
                    {"2111","u16" },
                    {"2122","u16" },
                    {"2124","i32" },
                    {"2123","u32" },
                    {"2125","u32" },
                    {"3121","u32" },
                    {"3123","u32" },
                    {"2145","u16" },
                    {"2146","u16" },
                };

            //MMfixparameter
            public static string[,] MMfixparameters = new string[,]
                {
                    {"296","u16" },//欠压阈值
                    {"297","u16" },//过压阈值
                    {"251","u32" },///SDC上次一个极限
                    {"252","u32" },//SDC接通极限
                    {"650","u32" },//上次最大极限
                    {"651","u32" },//上次整流极限
                    {"39","float" },//r9976有功电流电流二乘
                    {"207","float" },//输出功率
                    {"67","float" },//测量温度
                    {"305","float" },//直流母线电源
                    {"333","float" },//输出容量
                    {"1084","float" },//Powerunit
                    {"1087","float" },
                    {"1530","float" },
                    {"1531","float" },
                    {"1538","float" },
                    {"1539","float" },
                    {"2002","float" },//overloadCalc
                    {"2003","float" },
                    {"115","float" },
                    {"1800","float" },
                    {"210","u16" },//AC接触器控制
                };


            //MMfixparameter
            public static string[,] SL150MMfixparameters = new string[,]
                {
                    {"251","u32" },///SDC上次一个极限
                    {"252","u32" },//SDC接通极限
                    {"42","float" },//r9976有功电流电流二乘
                    {"207","float" },//输出功率
                    {"67","float" },//测量温度
                    {"305","float" },//直流母线电源
                    {"333","float" },//输出容量
                    {"1084","float" },//Powerunit
                    {"1087","float" },
                    {"1530","float" },
                    {"1531","float" },
                    {"1538","float" },
                    {"1539","float" },
                    {"2002","float" },//overloadCalc
                    {"2003","float" },
                    {"115","float" },//utiliz
                    {"210","u16" },//AC接触器控制
                };


            /// <summary>
            /// Two {number, type tag} rows; 9976 is also the fourth row of CUParamters.
            /// </summary>
            public static string[,] CUfixparameters = new string[,]
                                {
                                    {"9976","float" },//zhenyouyougonglv-->单位数据
                                    {"18", "u32"},
                                };
            /// <summary>
            /// A one-row table, still declared two-dimensional so it is read with the same [row,
            /// column] indexing as the others.
            /// </summary>
            public static string[,] QualityParameter = new string[,]
                   {
                    {"37","float"},//实际滤波频率-->只有s150

                   };







            //匹配线程信息


            public static ThreadParameterStruct[][] DataToThread = new ThreadParameterStruct[CUnumber][];
            //设置线程入参


            /***********************************************事件等待函数8以及发送入参参数的相关配置包***************************************************************/
            //设置等待事件
            private static ManualResetEvent envent = new ManualResetEvent(false);


            //********************enc***********************************
            static Enc enc = new Enc();  //密钥工作参数 ， 1.密匙	2.助记词	3	助记解码后


            #region 主线程，通讯线程



            /* ***************************触发记录信息****************************   */



            public static int AuxCount = 0;

            /* ***************************数据库备份&创建新表5年****************************   */
            public static MySQL.MySQLReturnDate MySQLBackup = new MySQL.MySQLReturnDate();
            /// <summary>
            /// 6 * 3600 * 1000 = 21,600,000 milliseconds, or six hours, well inside int range;
            /// AuxThread uses it as the timer interval.
            /// </summary>
            public static int Auxtime = 6 * 3600 * 1000; //项目正式运行使用
            /// <summary>
            /// 12 * 3600 * 1000 = 43,200,000 milliseconds, or twelve hours, still inside int range.
            /// </summary>
            public static int OPCAuxtime = 12 * 3600 * 1000; //项目正式运行使用


            /* ***************************数据库备份&创建新表5年****************************   */
            public static bool AuxThreadActive = false;






            /* ***************************前置线程****************************   */
            public static bool configok = false;


            /* ***************************前置线程****************************   */
            public static bool configChanged = false;


            /* ***************************前置线程****************************   */
            // 创建一个全局的object实例
            public static object lockObj = new object();            //建立软锁


            //主线程停止，不写入相应的参数到plc变量中，用于设置参数处
            public static bool stopMainThread = false;


            public static string InverterEdgeVersion = "4.0.0";//20240417
            public partial class ThreadStruct
            {

                /// <summary>
                /// Creates a MyTimer with Auxtime as its interval, attaches AuxThread1 to its
                /// Elapsed event and returns at once; the periodic work happens in that handler,
                /// not in this method.
                /// </summary>
                public void AuxThread(object? sender)
                {
                    // Tag keeps the caller's argument on the timer object itself.
                    MyTimer auxTimer = new MyTimer(1)
                    {
                        Tag = sender
                    };
                    // If sender is non-null and not a ThreadAuxSet, this cast throws
                    // InvalidCastException before the timer is enabled or started.
                    ThreadAuxSet Asset = (ThreadAuxSet)sender;
                    auxTimer.Enabled = true;
                    // Auxtime is read once here, so a later change to Program.Auxtime does not
                    // alter a timer that is already running.
                    auxTimer.Interval = Program.Auxtime;
                    auxTimer.Start();
                    auxTimer.Elapsed += AuxThread1;                                    //创建写入相应标志位的线程

                }



            }
            #endregion 主线程，通讯线程

            /// <summary>
            /// Posts every datarecord row of the date returned by MySQL.GetDateForSendDatarecord,
            /// and only from 04:00 local time onward. protocolpost decides what goes out: its row p
            /// lines up with datarecord column p + 3. KPI rows flagged 1 supply a label suffix, and
            /// KPI rows with any other flag mark the column to drop. Any exception inside the read
            /// and send loop is logged and ends the pass.
            /// </summary>
            public static void WriteDatarecodToProtocol()
            {
                ArrayList datalist = new ArrayList();
                ArrayList datatimelist = new ArrayList();
                ArrayList timelsit = new ArrayList();
                ArrayList indexlist = new ArrayList();

                int count = 0;
                int sqlcount = 0;
                string url = "";

                // The "yyyy/MM/dd" form puts the two-digit day at characters 8 and 9, so dayToday
                // is the day of month as text, with a leading zero below ten.
                string dayToday = DateTime.Now.ToLocalTime().ToString("yyyy/MM/dd").Substring(8, 2);
                // Only the first two characters, the 24-hour hour, are parsed, so the body runs
                // only when the local hour is 4 or later; between 00:00 and 03:59 the call does
                // nothing.
                if (Convert.ToInt32(DateTime.Now.ToLocalTime().ToString("HH:ss:G").Substring(0, 2)) > 3)
                {
                    string recordDate = MySQL.GetDateForSendDatarecord(SQLname, "datarecord");

                    // A returned date shorter than 10 characters skips the whole send and leaves
                    // Currentday unchanged.
                    if (recordDate.Length >= 10)
                    {
                        // Characters 8-9 of recordDate are taken as its day of month, the same place dayToday
                        // takes them from.
                        Currentday = recordDate.Substring(8, 2);

                        Console.WriteLine(dayToday + "," + Currentday);

                        try
                        {
                            // All four tables are read before anything is sent, and datarecord is
                            // filtered to recordDate by MySQL.GetDatarecord; a failure in any read
                            // jumps to the catch, so nothing is posted on that pass.
                            DataTable dt = MySQL.ReadDataFromSQL(SQLname, "protocolpost");
                            sqlcount = dt.Rows.Count;
                            DataTable datatb = MySQL.GetDatarecord(SQLname, "datarecord", recordDate);
                            DataTable optiontb = MySQL.ReadDataFromSQL(SQLname, "protocoloptions");
                            DataTable inverter = MySQL.ReadDataFromSQL(SQLname, "inverterparameter");

                            // Row 0 of protocoloptions supplies the URL from column 4 and the
                            // payload format from column 5; an empty options table throws here and
                            // is logged by the catch.
                            url = optiontb.Rows[0][4].ToString();
                            string data_format = optiontb.Rows[0][5].ToString();
                            #region 实时数据发送
                            for (int i = 0; i < sqlcount; i++)
                            {
                                if (dt.Rows[i][4].ToString() != null && dt.Rows[i][4].ToString() == "KPI")
                                {
                                    count += 1;
                                }
                            }
                            // Splits the KPI rows of protocolpost: flag "1" in column 5 adds
                            // column 3 to timelsit as a label suffix, and any other flag records
                            // the row index in indexlist as a column to drop. Rows that are not
                            // KPI are neither labelled nor dropped.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (dt.Rows[i][4].ToString() == "KPI")
                                {
                                    if (dt.Rows[i][5].ToString() == "1")
                                    {
                                        timelsit.Add(dt.Rows[i][3].ToString());

                                    }
                                    else
                                    {
                                        // indexlist fills in rising order of i, and the removal
                                        // loop below depends on that order.
                                        indexlist.Add(i);
                                    }

                                }

                            }
                            // With no datarecord rows for the date, this section is skipped, but
                            // Currentday is still updated after the try block.
                            if (datatb.Rows.Count > 0)
                            {
                                for (int i = 0; i < datatb.Rows.Count; i++)
                                {
                                    for (int j = 0; j < inverter.Rows.Count; j++)
                                    {
                                        // A datarecord row matches an inverterparameter row when
                                        // columns 1 and 2 both agree; if several rows match, the
                                        // last one wins because each match overwrites column 61.
                                        if (datatb.Rows[i][2].ToString() == inverter.Rows[j][2].ToString() && datatb.Rows[i][1].ToString() == inverter.Rows[j][1].ToString())
                                        {
                                            // The value lands in column 61 of the in-memory table,
                                            // so it is sent as one of the values collected below;
                                            // datarecord needs at least 62 columns or this throws.
                                            datatb.Rows[i][61] = inverter.Rows[j][7].ToString();
                                        }
                                    }
                                }
                                for (int j = 0; j < datatb.Rows.Count; j++)
                                {

                                    // Starting at column 3 makes datalist position p hold column p
                                    // + 3, lining up with protocolpost row p; the timestamp in
                                    // column 3 is therefore value 0.
                                    for (int i = 3; i < datatb.Columns.Count; i++)//其他415个参数,需要写进去的参数前，有的需要判断后才可读取。需要增加判断，通过CUBAOTYPE参数判断需要怎么写进去。
                                    {
                                        datalist.Add(datatb.Rows[j][i].ToString());
                                    }



                                    // Each RemoveAt shifts later items down by one, so delidx is
                                    // subtracted to keep hitting the original positions. Example:
                                    // indexlist {2, 5} removes position 2, then position 5 - 1 =
                                    // 4, which now holds the original item 5. This works only
                                    // because indexlist is ascending.
                                    int delidx = 0;
                                    for (int i = 0; i < indexlist.Count; i++)
                                    {
                                        datalist.RemoveAt(Convert.ToInt16(indexlist[i]) - delidx);
                                        delidx++;
                                    }
                                    for (int i = 0; i < datalist.Count; i++)
                                    {
                                        // Each remaining value is named column 1 + "_" + column 3
                                        // + the timelsit suffix at the same position. timelsit
                                        // must hold at least as many entries as datalist has left,
                                        // otherwise the indexer throws, the catch logs it and no
                                        // later rows are sent.
                                        datatimelist.Add(datatb.Rows[j][1].ToString() + "_" + datatb.Rows[j][3].ToString() + timelsit[i]);
                                    }
                                    // datatimelist and datalist go in as parallel lists of equal
                                    // length, built in the same order above, together with the
                                    // format and columns 1 and 2.
                                    string plc = EventPublish.RealDataPost(data_format, datatimelist, datalist, datatb.Rows[j][1].ToString(), datatb.Rows[j][2].ToString());
                                    // The timestamp comes from column 3 and is reformatted; a
                                    // value that Convert.ToDateTime cannot parse throws and ends
                                    // the pass through the catch.
                                    Dictionary<string, string> data = new Dictionary<string, string> {
                                      { "timestamp", Convert.ToDateTime(datatb.Rows[j][3]).ToString("yyyy-MM-dd HH:mm:ss") },
                                      { "plc", plc }
                                };
                                    MethodLibrary.WriteLog(MySQL.Logpath, (Convert.ToDateTime(datatb.Rows[j][3]).ToString("yyyy-MM-dd HH:mm:ss")) + plc);
                                    #region 数据发送
                                    // The response text is only logged, so an unsuccessful reply
                                    // for one row does not stop the loop unless Post throws.
                                    string posttext = EventPublish.Post(url, data);
                                    MethodLibrary.WriteLog(MySQL.Logpath, "写入datarecord," + data_format + "," + url + "," + datatb.Rows[j][2].ToString() + "," + posttext + "," + Convert.ToDateTime(datatb.Rows[j][3]).ToString("yyyy-MM-dd HH:mm:ss"));
                                    // Both lists are declared outside the row loop, so without
                                    // clearing them each row would also resend the values and
                                    // names of every earlier row.
                                    datalist.Clear();
                                    datatimelist.Clear();
                                    #endregion
                                }
                            }
                            #endregion
                        }
                        catch (Exception exc)
                        {
                            // The exception is logged and swallowed, so the caller never sees a
                            // failure.
                            MethodLibrary.WriteLog(MySQL.Logpath, "写入post-datarecord错误，" + exc.ToString());
                        }
                        // Runs whether or not the try block succeeded, so a failed pass still sets
                        // Currentday to today's day.
                        Currentday = dayToday;
                        Console.WriteLine(dayToday + "," + Currentday);
                    }

                }
            }

            /// <summary>
            /// Asks the database layer to create the yearly tables for nine base names, then calls
            /// DelHistoryTable with 6 for the same nine names, but only when the realdata table
            /// from six months back exists.
            /// </summary>
            public static void CreatNewAllTableOneYear()
            {
                // The creation list and the deletion list below hold the same nine names, so every
                // table family created here is also pruned.
                MySQL.CreatNewTableOneYear(SQLRealDataSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_ALMSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_BLMSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_CUSheetName);
                MySQL.CreatNewTableOneYear(SQLRealData_SLMSheetName);
                MySQL.CreatNewTableOneYear(SQLUserDefined);
                MySQL.CreatNewTableOneYear(SQLInfeedFaultSheetName);
                MySQL.CreatNewTableOneYear(SQLinverterFaultSheetName);
                MySQL.CreatNewTableOneYear(SQLEventDataSheetName);

                //删除
                int MonthAgo = 6;//保留n个月以内的数据

                //删除历史表
                string currentSheetName = SQLRealDataSheetName + DateTime.Now.ToLocalTime().AddMonths(-MonthAgo).ToString("yyyy_MM_dd").Substring(0, 7);
                // The probe name is "realdata" plus the "yyyy_MM" part of the date six months
                // back, which is the first seven characters of "yyyy_MM_dd"; when that table is
                // absent, none of the nine deletions run.
                if (MySQL.GetAllTableName(SQLname, currentSheetName).ContainSheetName)
                {
                    MySQL.DelHistoryTable(SQLRealDataSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLRealData_ALMSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLRealData_BLMSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLRealData_CUSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLRealData_SLMSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLUserDefined, MonthAgo);
                    MySQL.DelHistoryTable(SQLinverterFaultSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLInfeedFaultSheetName, MonthAgo);
                    MySQL.DelHistoryTable(SQLEventDataSheetName, MonthAgo);

                }

            }

            #region 矩阵打乱，使得通讯线程CU均匀排布
            /// <summary>
            /// Deals every item out round-robin, counting across rows in order, into numGroups rows
            /// of newGroupSize slots: item k goes to group k % numGroups, slot k / numGroups, so
            /// neighbouring items land in different groups. With 12 items and size 5, the groups
            /// receive items 0,3,6,9 / 1,4,7,10 / 2,5,8,11, and slot 4 of each keeps its default
            /// value. newGroupSize must be positive.
            /// </summary>
            public static ThreadParameterStruct[][] ReorganizeData(ThreadParameterStruct[][] dataToThread, int newGroupSize)
            {
                int total = dataToThread.Length;
                // The group count covers the items of every row, so no slot index passes
                // newGroupSize. Example: 3 rows of 4 items with newGroupSize 5 give
                // ceil(12 / 5) = 3 groups, and item 7 goes to group 1, slot 2.
                int numGroups = (int)Math.Ceiling((double)dataToThread.Sum(row => row.Length) / newGroupSize);

                // Rows start null and are allocated on first use; numGroups never exceeds the item
                // count, so every group receives at least one item. With no items at all,
                // numGroups is 0 and an empty array is returned.
                ThreadParameterStruct[][] threadParametersArray = new ThreadParameterStruct[numGroups][];
                int currentIndex = 0;
                for (int i = 0; i < total; i++)
                {

                    for (int j = 0; j < dataToThread[i].Length; j++)
                    {
                        if (threadParametersArray[currentIndex % numGroups] is null)
                        {
                            threadParametersArray[currentIndex % numGroups] = new ThreadParameterStruct[newGroupSize];
                        }
                        // Slots past the last dealt item keep the element type's default value, so
                        // callers must tell them apart from real entries.
                        threadParametersArray[currentIndex % numGroups][currentIndex / numGroups] = dataToThread[i][j];
                        currentIndex = currentIndex + 1;
                    }


                }
                return threadParametersArray;
            }



            //生成测试矩阵
            static ThreadParameterStruct[][] GenerateTestArray()
            {
                // 创建随机数生成器
                Random rand = new Random();
                // At most 100 rows are made, and the loop stops as soon as 100 or more items
                // exist, so the last row can push the total past 100 by up to five.
                int total = 100;
                int count1 = 0;
                // 创建数组
                ThreadParameterStruct[][] testArray = new ThreadParameterStruct[total][];


                for (int i = 0; i < total; i++)
                {
                    // 随机生成子数组的长度
                    if (rand.Next(0, 2) == 0)//创建元素索引的大小

                    {
                        // Roughly half the rows hold a single Non-S120 item with its own random
                        // address.
                        testArray[i] = new ThreadParameterStruct[1];
                        testArray[i][0].VectorType = "Non-S120";
                        testArray[i][0].HostIP = GenerateRandomIP();
                        count1 += 1;
                    }
                    else
                    {
                        // The other rows hold 1 to 6 S120 items that all share one address,
                        // because the upper bound of Next is exclusive.
                        int subarrayLength = rand.Next(1, 7);
                        testArray[i] = new ThreadParameterStruct[subarrayLength];//该索引中的元素个数
                        string hostIP = GenerateRandomIP();
                        for (int j = 0; j < subarrayLength; j++)
                        {
                            testArray[i][j].VectorType = "S120";
                            testArray[i][j].HostIP = hostIP;
                            count1 += 1;
                        }
                    }
                    if (count1 >= total) break;
                }
                // Rows after the break are still null and are dropped here, so the result can be
                // shorter than 100.
                return testArray.Where(x => x != null).ToArray();
            }

            //生成随机IP
            static string GenerateRandomIP()
            {
                // A new Random on each call; the third octet is drawn from 0 to 169 and the fourth
                // from 1 to 100, since both upper bounds are exclusive.
                Random rand = new Random();

                return "192.168." + rand.Next(0, 170).ToString() + "." + rand.Next(1, 101).ToString();
            }


            /// <summary>
            /// Regroups items by HostIP so that items sharing an address end up in the same row,
            /// packing whole address groups into rows of about ten items. With ten or fewer input
            /// rows, no regrouping is done.
            /// </summary>
            static ThreadParameterStruct[][] ReorganizeArray(ThreadParameterStruct[][] dataToThread)
            {
                Dictionary<string, List<ThreadParameterStruct>> dict = new Dictionary<string, List<ThreadParameterStruct>>();

                List<ThreadParameterStruct> allItems = new List<ThreadParameterStruct>();

                // Convert input to list and populate dictionary
                foreach (var sub in dataToThread)
                {
                    foreach (var item in sub)
                    {
                        // Every item needs a non-null HostIP, because a null dictionary key throws
                        // ArgumentNullException.
                        if (dict.ContainsKey(item.HostIP))
                        {
                            dict[item.HostIP].Add(item);
                        }
                        else
                        {
                            dict[item.HostIP] = new List<ThreadParameterStruct> { item };
                        }
                    }
                }

                // Sort the dictionary based on the IP addresses
                dict = dict.OrderByDescending(kv => kv.Value.Count).ToDictionary(kv => kv.Key, kv => kv.Value);

                // Convert dictionary values back to array
                ThreadParameterStruct[][] result;
                // The rebuilt dictionary receives the groups largest first. This test counts input
                // rows, not items, so ten rows holding many items are still returned ungrouped.
                if (dataToThread.Count() > 10)
                {
                    result = new ThreadParameterStruct[10][];
                    int currentIndex = 0;
                    int CPUcounter = 0;
                    foreach (var entry in dict)
                    {
                        int lengthToAdd = entry.Value.Count;
                        // The array grows by ten rows whenever currentIndex reaches its end, so
                        // the modulo below never wraps; rows that are never used stay null.
                        if (currentIndex >= result.Length)
                        {
                            // Expand the result array to allocate space for new elements
                            Array.Resize(ref result, result.Length + 10);
                        }

                        // Calculate the index within the result array for the current entry
                        int idx = (currentIndex + CPUcounter / 10) % result.Length;
                        // CPUcounter is always below 10 when idx is computed, so CPUcounter / 10
                        // is 0 and idx equals currentIndex. Each address group is appended whole
                        // and is never split across rows.
                        if (result[idx] == null)
                        {
                            result[idx] = entry.Value.ToArray();
                        }
                        else
                        {
                            // Append elements to the end of the subarray
                            List<ThreadParameterStruct> subarrayList = new List<ThreadParameterStruct>(result[idx]);
                            subarrayList.AddRange(entry.Value);
                            result[idx] = subarrayList.ToArray();
                        }

                        // Update counters
                        CPUcounter += lengthToAdd;
                        // A row closes once its running count reaches 10, and the remainder
                        // carries into the next row. Example: groups of 8, 6, 4 and 3 give row 0 =
                        // 8 + 6 (count 14, carry 4) and row 1 = 4 + 3 (count 4 + 7 = 11, carry 1),
                        // so rows can hold more or fewer than ten items.
                        if (CPUcounter >= 10)
                        {
                            currentIndex++;
                            CPUcounter %= 10;
                        }
                    }
                }
                else
                {
                    // The result is the input array instance itself, so changes made through it
                    // show up in the caller's array.
                    result = new ThreadParameterStruct[dataToThread.Count()][];
                    result = dataToThread;

                }

                return result;


            }
            #endregion

        }
    }
}
