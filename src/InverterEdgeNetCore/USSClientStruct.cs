namespace InverterEdgeNetCore
{
    /// <summary>
    /// One USS drive: its gateway address, names and client. A struct, because USSthread writes
    /// fields of its fault monitor's DataToSQLMonitor.r2Data, which nothing assigns.
    /// </summary>
    internal struct USSClientStruct
    {
        public string HostIP;
        public string HostPort;
        public string InverterType;
        public string DeviceName;
        public string InverterName;
        public string CUName;
        public bool Connected;
        public bool InforDone;
        public PNUSS USSpro;
    }
}
