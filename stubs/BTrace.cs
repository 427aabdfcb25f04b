// Stand-in for the outside trace library (BTrace): each call writes one line, label and level
// first, to System.Diagnostics.Trace.
using System.Linq;
using System.Text.RegularExpressions;

namespace Siemens.SAF.Libraries.Infrastructure.BTrace
{
    public enum SLBTraceLimitEnum
    {
        CHANNELS_7
    }

    public class SLBTraceLevelProvider
    {
        private readonly string _name;

        private SLBTraceLevelProvider(string name)
        {
            _name = name;
        }

        public static SLBTraceLevelProvider Err() { return new SLBTraceLevelProvider("ERR"); }
        public static SLBTraceLevelProvider Wrn() { return new SLBTraceLevelProvider("WRN"); }
        public static SLBTraceLevelProvider T1() { return new SLBTraceLevelProvider("T1"); }

        public override string ToString()
        {
            return _name;
        }
    }

    public static class SLBTraceTool
    {
        public static void CreateBTraceLabel(string label, SLBTraceLimitEnum limit)
        {
        }

        /// <summary>
        /// printf-style: each %d takes the next argument.
        /// </summary>
        public static void Trace(string label, SLBTraceLevelProvider lvl, string fmt, params int[] args)
        {
            int next = 0;
            Write(label, lvl, Regex.Replace(fmt, "%d", m => next < args.Length ? args[next++].ToString() : m.Value));
        }

        public static void TraceX(string label, SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            Text(label, lvl, fmt, args);
        }

        /// <summary>
        /// Composite format: {0} takes the first argument.
        /// </summary>
        public static void Text(string label, SLBTraceLevelProvider lvl, string fmt, params object[] args)
        {
            Write(label, lvl, args.Any() ? string.Format(fmt, args) : fmt);
        }

        private static void Write(string label, SLBTraceLevelProvider lvl, string text)
        {
            System.Diagnostics.Trace.WriteLine(string.Format("{0} {1}: {2}", label, lvl, text));
        }
    }
}
