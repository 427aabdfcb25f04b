/*
 * Sends trace output for the calling assembly through SLBTraceTool under one label, which the
 * static constructor names after that assembly and creates once with a seven-channel limit; each
 * method passes its level, format and arguments on under that label.
 */
using System.Reflection;
using Siemens.SAF.Libraries.Infrastructure.BTrace;

namespace Siemens.VirtualCommisioning.Utilities
{
    internal static class VCTracer
    {

        internal static readonly string ASSEMBLYLABELNAME;

        static VCTracer()
        {
            ASSEMBLYLABELNAME = Assembly.GetCallingAssembly().GetName().Name;
            SLBTraceTool.CreateBTraceLabel(ASSEMBLYLABELNAME, SLBTraceLimitEnum.CHANNELS_7);
        }

        /// <summary>
        /// Takes integer arguments only; TraceX and Text take arbitrary objects for the same
        /// format.
        /// </summary>
        internal static void Trace(SLBTraceLevelProvider lvl, string fmt, params int[] args)
        {
            SLBTraceTool.Trace(ASSEMBLYLABELNAME,lvl,fmt,args);
        }

        internal static void TraceX(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            SLBTraceTool.TraceX(ASSEMBLYLABELNAME,lvl,fmt,args);
        }

        internal static void Text(SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            SLBTraceTool.Text(ASSEMBLYLABELNAME, lvl, fmt, args);
        }

    }
}
