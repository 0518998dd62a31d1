/*
 * A System.Timers.Timer that also carries an arbitrary Tag object beside its interval.
 */
using InverterEdgeV32netcore;

namespace InverterEdgeV32netcore
{
    partial class InverterEdgeV32
    {
        public class MyTimer : System.Timers.Timer
        {
            public MyTimer(double interval) : base(interval)
            {
            }

            public object Tag { get; set; }
        }
    }
}
