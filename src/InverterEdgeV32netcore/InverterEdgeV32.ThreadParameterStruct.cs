using System;
using System.Collections;
using static InverterEdgeV32netcore.MethodLibrary;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        /// <summary>
        /// A value type: a copy taken from an array element or a foreach gets its own scalar and
        /// string fields, so changes must be written back, while its array and ArrayList fields
        /// stay shared.
        /// </summary>
        public struct ThreadParameterStruct
        {
            public S7Struct Client;
            public ParameterStruct[] parameters;
            public SQLData insertdata;
            public String DeviceName;
            public String VectorName;
            public String VectorType;
            public String P505;
            public String[] P2000;
            public String r2;
            public String DCVoltage;
            public String[] TraceVectorType;//add on 2019/04/25
            public int[] TraceInverterNO;//add on 2019/04/25
            public int[] TraceNO;//add on 2019/04/25
            public String[] Trace2VectorType;//add on 2019/04/25
            public int[] Trace2InverterNO;//add on 2019/04/25
            public int[] Trace2NO;//add on 2019/04/25
            public int actualtracenumber;//add on 2019/04/25
            public int actualtrace2number;//add on 2019/04/25
            public int ThreadNumber;//add on 2019/04/25
            public String HostIP;
            public String SNnumber;
            public String r7843SNnumber;//temporary on 20210319
            public String CUOperateTime;//add on 2022/06/26
            public TraceStruct trace1;//add 20211031
            public TraceStruct trace2;//add 20211028
            public Boolean traceon;//add 20211028
            public Boolean dataon;//add 20211028 判断是否自动采集
            public Boolean NoSimotion;//add 20211206 创建无Simotion结构
            /// <summary>
            /// Untyped ArrayList; items come back as object and need a cast.
            /// </summary>
            public ArrayList invaidNO;//add 20220626 保存无法联网的编号
            public ArrayList OfflineNO;//add 20220627 保存已拔线的编号
            public Boolean NoAxis;
        }
    }

}
