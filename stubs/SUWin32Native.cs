// Stand-in for the outside utilities library's Win32 keyboard input: instead of the operating
// system, SendInput keeps what it was sent in a list that can be read.
using System.Collections.Generic;

namespace Siemens.SAF.Utilities
{
    public static class SUWin32NativeDefines
    {
        public struct KEYBOARDINPUT
        {
            public uint type;
            public ushort wVk;
            public uint dwFlags;
        }
    }

    public static class SUWin32NativeFunctions
    {
        public static List<SUWin32NativeDefines.KEYBOARDINPUT> SentInputs { get; } = new List<SUWin32NativeDefines.KEYBOARDINPUT>();

        /// <summary>
        /// Takes the first nInputs entries and returns how many were taken.
        /// </summary>
        public static uint SendInput(uint nInputs, SUWin32NativeDefines.KEYBOARDINPUT[] pInputs, int cbSize)
        {
            uint taken = 0;
            for (; taken < nInputs && taken < pInputs.Length; taken++)
            {
                SentInputs.Add(pInputs[taken]);
            }

            return taken;
        }
    }
}
