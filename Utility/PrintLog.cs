using System;
using System.Diagnostics;

namespace Utility
{
    public class PrintLog
    {
        /// <summary>
        /// Writes one formatted line to the trace output.
        /// </summary>
        public static void Log(String format, params Object[] args)
        {
            Trace.WriteLine(String.Format(format, args));
        }
    }
}
