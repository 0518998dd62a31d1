/*
 * Provides change-notification holders and a shell command runner. MyClass and FaultClass each
 * keep a string and raise their event when a different string is assigned. The payload is read
 * from r2Data: a DataToEvent for MyClass, the jagged thread-parameter array for FaultClass.
 * Callers must set r2Data before changing MyValue, because subscribers get that field, not the new
 * string. Cmd runs one command through a hidden cmd.exe and waits for it to exit.
 */
using System.Diagnostics;
 
 
 
using System.Net.Sockets;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System.Collections;
using Newtonsoft.Json.Linq;
using NPOI.XSSF.UserModel;
using NPOI.XWPF.UserModel;
using NPOI.HSSF.UserModel;
using System.Numerics;
using NPOI.SS.Formula;
using OpcUaHelper;
using InverterEdgeV32netcore;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
 
        public partial class Program
        {
            public partial class ThreadStruct
            {
                public ThreadStruct()
                {
                }
            };

            public class MyClass // 事件 comment
            {
                public DataToEvent r2Data;
                private string myValue;
                public event MyValueChanged OnMyValueChanged; //声明了一个类型为 MyValueChanged 的对象
                public string MyValue
                {
                    get { return myValue; }
                    set
                    {
                        // This is an ordinal string comparison, so assigning the same text again
                        // raises nothing. Because myValue starts null, the first non-null
                        // assignment always fires.
                        if (value != myValue)
                        {
                            // The event fires before myValue is stored, so a handler that reads
                            // MyValue still sees the previous string.
                            WhenMyValueChange(r2Data);
                        }
                        myValue = value;
                    }
                }

                private void WhenMyValueChange(DataToEvent eventData)
                {
                    // The check keeps a change with no subscribers from throwing.
                    if (OnMyValueChanged != null)
                        OnMyValueChanged(eventData); //监听到了改变需要发出变动通知
                }
                public delegate void MyValueChanged(DataToEvent eventData);//定义一个带参数的委托
            }
            public class FaultClass // 事件 comment
            {
                public ThreadParameterStruct[][] r2Data;
                private string myValue;
                public event MyValueChanged OnMyValueChanged; //声明了一个类型为 MyValueChanged 的对象
                public string MyValue
                {
                    get { return myValue; }
                    set
                    {
                        if (value != myValue)
                        {
                            // The order matches MyClass: handlers receive whatever array r2Data
                            // holds at this moment.
                            WhenMyValueChange(r2Data);
                        }
                        myValue = value;
                    }
                }

                private void WhenMyValueChange(ThreadParameterStruct[][] faultData)
                {
                    if (OnMyValueChanged != null)
                        OnMyValueChanged(faultData); //监听到了改变需要发出变动通知
                }
                public delegate void MyValueChanged(ThreadParameterStruct[][] faultData);//定义一个带参数的委托
            };

            public class Cmd
            {
                /// <summary>
                /// 执行cmd
                /// </summary>
                /// <param name="workingDirectory">执行路径</param>
                /// <param name="command">命令</param>
                public static void StartCmd(string workingDirectory, string command)
                {
                    Process p = new Process();
                    p.StartInfo.FileName = "cmd.exe";           // 设定需要执行的命令
                    p.StartInfo.WorkingDirectory = workingDirectory;     //设定cmd的工作目录
                    p.StartInfo.UseShellExecute = false;        // 不使用系统外壳程序启动
                    p.StartInfo.RedirectStandardInput = true;   // 可以重定向输入
                    p.StartInfo.RedirectStandardOutput = true;  // 可以重定向输出
                    p.StartInfo.RedirectStandardError = true;   // 可以重定向错误输出
                    p.StartInfo.CreateNoWindow = true;          // 不创建窗口
                    p.Start();                                  // 启动程序
                    p.BeginErrorReadLine();                     // 错误输出异步读走，管道不会写满
                    p.StandardInput.WriteLine(command);         //输入命令
                    // Sending exit makes cmd.exe end after the command finishes, so ReadToEnd
                    // below can return.
                    p.StandardInput.WriteLine("exit");          // 结束的标志
                    // This blocks until cmd.exe closes its output, and the text is discarded.
                    p.StandardOutput.ReadToEnd();               // 获取输出
                    p.Close();
                }
            };
            /// <summary>
            /// The payload that MyClass hands to its subscribers.
            /// </summary>
            public struct DataToEvent
            {
                public ArrayList DataToSQL;
                public string VectorType;
                public string r2status;
            };
        };


    }
}
