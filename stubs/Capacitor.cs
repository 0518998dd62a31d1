// Stand-in for capacitor_alone_dll, the separate capacitor-analysis library, which is not to be had.
// Main_entry only writes to the log that the stand-in ran.
using InverterEdgeV32netcore;

namespace capacitor_alone_dll
{
    public class Capacitor
    {
        public void Main_entry()
        {
            MethodLibrary.WriteLog(MethodLibrary.MethodLibLogpath, "capacitor_alone_dll stand-in: no capacitor analysis");
        }
    }
}
