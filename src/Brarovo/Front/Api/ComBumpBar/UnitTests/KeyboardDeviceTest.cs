/*
 * NUnit tests of InputSerializer.Deserialize, which turns a key string into SendInputStruct
 * entries. Each key yields a press with Flags 0 followed by a release with KEYEVENTF_KEYUP.
 * Bracketed text names a key or a chord joined by "+", a backslash escapes a bracket, and
 * malformed strings throw ArgumentException. The error tests call ToList inside the lambda so the
 * sequence is fully enumerated where Assert.Throws can see errors raised during enumeration.
 */
using NUnit.Framework;
using Brarovo.Front.Api.ComBumpBar.Serializer;
using static Brarovo.Front.Api.ComBumpBar.Services.Keys.WinApi;
using System.Linq;

namespace Brarovo.Front.Api.ComBumpBar.UnitTests
{
    [TestFixture]
    public class KeyboardDeviceTest
    {
        [Test]
        public void TestEmpty()
        {
            // An empty string produces no input events at all.
            Assert.IsEmpty(InputSerializer.Deserialize(""));
        }

        [Test]
        public void TestLetter_a()
        {
            // A lower-case letter maps to its key with no Shift events: two entries, KeyA down
            // then up.
            var seq = InputSerializer.Deserialize("a").ToList();

            Assert.AreEqual(2, seq.Count);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestLetters_ab()
        {
            // Plain characters are sent one after another, each released before the next is
            // pressed: A down, A up, B down, B up.
            var seq = InputSerializer.Deserialize("ab").ToList();

            Assert.AreEqual(4, seq.Count);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyB, seq[2].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[2].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyB, seq[3].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[3].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestDigit_1()
        {
            // A digit character maps to the Key1 code.
            var seq = InputSerializer.Deserialize("1").ToList();

            Assert.AreEqual(2, seq.Count);

            Assert.AreEqual(VirtualKeyCode.Key1, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.Key1, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestFunctionalKey()
        {
            // Square brackets around a name select a named key, here F8, pressed and released
            // once.
            var seq = InputSerializer.Deserialize("[F8]").ToList();

            Assert.AreEqual(2, seq.Count);

            Assert.AreEqual(VirtualKeyCode.F8, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.F8, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestSpecialKey()
        {
            // A punctuation character is looked up by the character itself; "~" gives OemTilde.
            var seq = InputSerializer.Deserialize("~").ToList();

            Assert.AreEqual(2, seq.Count);

            Assert.AreEqual(VirtualKeyCode.OemTilde, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.OemTilde, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestTab()
        {
            // Named keys are not limited to function keys; "[Tab]" gives the Tab code with the
            // usual press and release.
            var seq = InputSerializer.Deserialize("[Tab]").ToList();

            Assert.AreEqual(2, seq.Count);

            Assert.AreEqual(VirtualKeyCode.Tab, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.Tab, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestControlKey()
        {
            // In a chord the first key is held: Control down, A down, A up, Control up, four
            // events in all.
            var seq = InputSerializer.Deserialize("[Control+A]").ToList();

            Assert.AreEqual(4, seq.Count);

            Assert.AreEqual(VirtualKeyCode.Control, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[1].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[2].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[2].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.Control, seq[3].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[3].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestShiftKey()
        {
            // Shift stays down across every later key: with two keys the count is 2 + 2×2 = 6, and
            // Shift is released last.
            var seq = InputSerializer.Deserialize("[Shift+A+B]").ToList();

            Assert.AreEqual(6, seq.Count);

            Assert.AreEqual(VirtualKeyCode.Shift, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[1].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyA, seq[2].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[2].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyB, seq[3].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[3].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.KeyB, seq[4].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[4].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.Shift, seq[5].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[5].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestEscape1()
        {
            // The verbatim string passes a real backslash, which makes "[" a literal key instead
            // of the start of a name.
            var seq = InputSerializer.Deserialize(@"\[").ToList();

            Assert.AreEqual(2, seq.Count);

            Assert.AreEqual(VirtualKeyCode.OemOpenBrackets, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.OemOpenBrackets, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[1].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestEscape2()
        {
            // Inside a chord an escaped "]" is a key, OemCloseBrackets, and only the unescaped "]"
            // that follows closes the chord.
            var seq = InputSerializer.Deserialize(@"[Menu+\]]").ToList();

            Assert.AreEqual(4, seq.Count);

            Assert.AreEqual(VirtualKeyCode.Menu, seq[0].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[0].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.OemCloseBrackets, seq[1].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual(0, seq[1].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.OemCloseBrackets, seq[2].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[2].InputUnion.KeyboardInput.Flags);

            Assert.AreEqual(VirtualKeyCode.Menu, seq[3].InputUnion.KeyboardInput.VirtualCode);
            Assert.AreEqual((uint)KeyFlags.KEYEVENTF_KEYUP, seq[3].InputUnion.KeyboardInput.Flags);
        }

        [Test]
        public void TestNestedError()
        {
            // A "[" inside a bracketed chord is rejected rather than nested.
            Assert.Throws<System.ArgumentException>(() => InputSerializer.Deserialize("[Control+[A+B]]").ToList());
        }

        [Test]
        public void TestNoClosingBracket()
        {
            // A chord with no closing "]" is an error, not plain text.
            Assert.Throws<System.ArgumentException>(() => InputSerializer.Deserialize("[Control+A").ToList());
        }

        [Test]
        public void TestUnknownKey()
        {
            // Names are matched exactly: "Tabb" is unknown alone or in a chord, and "11" is not a
            // key name.
            Assert.Throws<System.ArgumentException>(() => InputSerializer.Deserialize("[Tabb]").ToList());
            Assert.Throws<System.ArgumentException>(() => InputSerializer.Deserialize("[Control+11]").ToList());
            Assert.Throws<System.ArgumentException>(() => InputSerializer.Deserialize("[Control+Tabb]").ToList());
        }

        [Test]
        public void TestInvalidEscapeChar()
        {
            // A backslash before a letter is rejected; the other tests accept it before "[" and
            // "]".
            Assert.Throws<System.ArgumentException>(() => InputSerializer.Deserialize(@"\a").ToList());
        }
    }
}
