using NUnit.Framework;
using Brarovo.Front.Api.ComBumpBar.Services.Keys;

namespace Brarovo.Front.Api.ComBumpBar.UnitTests
{
    [TestFixture]
    public class SendKeysTest
    {
        /// <summary>
        /// A valid key string reaches SendInput, which takes every input only when the structure
        /// has the size Windows expects.
        /// </summary>
        [Test]
        public void TestValidStringIsSent()
        {
            TestSetup.Log.Clear();

            SendKeys.SendKey("[Shift+A]");

            StringAssert.Contains("INFO SendInput: \"[Shift+A]\"", TestSetup.Log.Text);
        }

        /// <summary>
        /// A string that doesn't parse is logged and nothing is sent.
        /// </summary>
        [Test]
        public void TestUnparsableStringIsNotSent()
        {
            TestSetup.Log.Clear();

            SendKeys.SendKey("[Tabb]");

            StringAssert.Contains("WARN Failed to parse data", TestSetup.Log.Text);
            StringAssert.DoesNotContain("SendInput: \"[Tabb]\"", TestSetup.Log.Text);
        }
    }
}
