/*
 * Bundles a jagged array of thread parameter sets with an hour, minute and second.
 */
using InverterEdgeV32netcore;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        public struct ThreadAuxSet
        {
            public ThreadParameterStruct[][] DataToAux;
            public int hour;
            public int minute;
            public int second;
        }
    }
}
