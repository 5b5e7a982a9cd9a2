/*
 * Static lookup tables for building Windows keyboard input: single characters naming punctuation
 * keys and the space bar, mapped to their virtual-key codes, and the set of modifier key codes.
 * The test file expects "~" and an escaped "[" to yield OemTilde and OemOpenBrackets, matching
 * entries here.
 */
using Brarovo.Front.Api.ComBumpBar.Serializer;
using static Brarovo.Front.Api.ComBumpBar.Services.Keys.WinApi;
using System.Collections.Generic;

namespace Brarovo.Front.Api.ComBumpBar.Services.Keys
{
    static class Keys
    {
        /// <summary> https://learn.microsoft.com/en-us/windows/win32/inputdev/virtual-key-codes </summary>
        public static readonly Dictionary<string, VirtualKeyCode> SpecialKeyNames = new Dictionary<string, VirtualKeyCode>
        {
            { "-", VirtualKeyCode.OemMinus },
            { "+", VirtualKeyCode.OemPlus },
            { "\\", VirtualKeyCode.OemPipe },
            { "[", VirtualKeyCode.OemOpenBrackets },
            { "]", VirtualKeyCode.OemCloseBrackets },
            { ";", VirtualKeyCode.OemSemicolon },
            { "'", VirtualKeyCode.OemQuotes },
            { ",", VirtualKeyCode.OemComma },
            { ".", VirtualKeyCode.OemPeriod },
            { "?", VirtualKeyCode.OemQuestion },
            { "~", VirtualKeyCode.OemTilde },
            { " ", VirtualKeyCode.Space },
        };

        /// <summary>
        /// Generic and left/right variants of Control, Shift, Alt (virtual code Menu) and both
        /// Windows keys; in the tests a modifier in a chord is pressed first and released last.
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
