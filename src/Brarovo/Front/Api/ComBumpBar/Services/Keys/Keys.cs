using Brarovo.Front.Api.ComBumpBar.Serializer;
using static Brarovo.Front.Api.ComBumpBar.Services.Keys.WinApi;
using System;
using System.Collections.Generic;

namespace Brarovo.Front.Api.ComBumpBar.Services.Keys
{
    /// <summary>
    /// Lookup tables used when parsing key strings.
    /// </summary>
    static class Keys
    {
        /// <summary> https://learn.microsoft.com/en-us/windows/win32/inputdev/virtual-key-codes </summary>
        public static readonly Dictionary<string, VirtualKeyCode> SpecialKeyNames = new Dictionary<string, VirtualKeyCode>
        {
            { "-", (VirtualKeyCode)Convert.ToUInt16("BD", 16) },
            { "+", (VirtualKeyCode)Convert.ToUInt16("BB", 16) },
            { "\\", (VirtualKeyCode)Convert.ToUInt16("DC", 16) },
            { "[", (VirtualKeyCode)Convert.ToUInt16("DB", 16) },
            { "]", (VirtualKeyCode)Convert.ToUInt16("DD", 16) },
            { ";", (VirtualKeyCode)Convert.ToUInt16("BA", 16) },
            { "'", (VirtualKeyCode)Convert.ToUInt16("DE", 16) },
            { ",", (VirtualKeyCode)Convert.ToUInt16("BC", 16) },
            { ".", (VirtualKeyCode)Convert.ToUInt16("BE", 16) },
            { "?", (VirtualKeyCode)Convert.ToUInt16("BF", 16) },
            { "~", (VirtualKeyCode)Convert.ToUInt16("C0", 16) },
            { " ", (VirtualKeyCode)Convert.ToUInt16("20", 16) },
        };

        /// <summary>
        /// Keys in this set are held down around the other keys of a bracketed group rather than
        /// tapped.
        /// </summary>
        public static readonly HashSet<VirtualKeyCode> Modifiers = new HashSet<VirtualKeyCode>
        {
            VirtualKeyCode.Control,
            VirtualKeyCode.LeftControl,
            VirtualKeyCode.RightControl,
            VirtualKeyCode.Shift,
            VirtualKeyCode.LeftShift,
            VirtualKeyCode.RightShift,
            VirtualKeyCode.Menu,
            VirtualKeyCode.LeftAlt,
            VirtualKeyCode.RightAlt,
            VirtualKeyCode.LeftWindows,
            VirtualKeyCode.RightWindows
        };
    }
}
