using NUnit.Framework;
using Brarovo.Front.Api.ComBumpBar.Services.Config;
using Brarovo.Front.Api.ComBumpBar.Services.SerialPortListener;
using System;
using System.Reflection;

namespace Brarovo.Front.Api.ComBumpBar.UnitTests
{
    [TestFixture]
    public class ComBumpBarPluginTest
    {
        [SetUp]
        public void ClearLog()
        {
            Config.Instance.Enabled = true;
            TestSetup.Log.Clear();
        }

        /// <summary>
        /// A disabled plug-in says so and starts no listener; Dispose is harmless twice.
        /// </summary>
        [Test]
        public void TestDisabledPluginStartsNoListener()
        {
            Config.Instance.Enabled = false;

            var plugin = new ComBumpBarPlugin();
            plugin.Dispose();
            plugin.Dispose();

            StringAssert.Contains("Plugin disabled in config file", TestSetup.Log.Text);
            StringAssert.DoesNotContain("Opening port", TestSetup.Log.Text);
        }

        /// <summary>
        /// An enabled plug-in opens the port with the file's settings, and a port that doesn't
        /// exist is tried again 10 s later until Dispose stops it.
        /// </summary>
        [Test]
        public void TestEnabledPluginOpensPortAndRetries()
        {
            const string opening = "INFO Opening port: COM3,9600,7,E,2, Handshake=RTS, DtrEnable=False, RtsEnable=False";

            var plugin = new ComBumpBarPlugin();
            var log = TestSetup.Log.WaitFor("Schedule retry in 10000 ms");
            StringAssert.Contains(opening, log);
            StringAssert.Contains("WARN Failed to open port", log);

            TestSetup.Log.Clear();
            TestSetup.Log.WaitFor(opening, 30);

            var listener = Listener(plugin);
            plugin.Dispose();
            plugin.Dispose();
            TestSetup.Log.Clear();
            listener.TryOpenPort();
            Assert.IsEmpty(TestSetup.Log.Text);
        }

        /// <summary>
        /// Two codes in one read each send their keys, in the order they came.
        /// </summary>
        [Test]
        public void TestCodesSendTheirKeysInOrder()
        {
            using (var plugin = new ComBumpBarPlugin())
            {
                Raise(plugin, 0xe2, 0xe1);

                var log = TestSetup.Log.WaitFor("SendInput: \"2\"");
                Assert.Less(log.IndexOf("SendInput: \"1\""), log.IndexOf("SendInput: \"2\""));
            }
        }

        /// <summary>
        /// A code split over two reads still matches, and its head is not dropped meanwhile.
        /// </summary>
        [Test]
        public void TestCodeSplitOverTwoReadsMatches()
        {
            using (var plugin = new ComBumpBarPlugin())
            {
                Raise(plugin, 0x1b);
                Raise(plugin, 0x41);

                var log = TestSetup.Log.WaitFor("SendInput: \"[Control+A]\"");
                StringAssert.DoesNotContain("Unknown pattern", log);
            }
        }

        /// <summary>
        /// An unknown leftover after a matched code is dropped with a warning once no data has come
        /// for 100 ms, so that the next code matches again.
        /// </summary>
        [Test]
        public void TestUnknownLeftoverIsDropped()
        {
            using (var plugin = new ComBumpBarPlugin())
            {
                Raise(plugin, 0xe2, 0xff);

                TestSetup.Log.WaitFor("WARN Unknown pattern \"ff\" deleted");
                TestSetup.Log.WaitFor("SendInput: \"1\"");

                TestSetup.Log.Clear();
                Raise(plugin, 0xe2);
                TestSetup.Log.WaitFor("SendInput: \"1\"");
            }
        }

        private static SerialPortListener Listener(ComBumpBarPlugin plugin)
        {
            var field = typeof(ComBumpBarPlugin).GetField("serialPortListener", BindingFlags.NonPublic | BindingFlags.Instance);
            return (SerialPortListener)field.GetValue(plugin);
        }

        /// <summary>
        /// Raises the listener's OnData as a read from the port would, since Mono's SerialPort
        /// never raises DataReceived.
        /// </summary>
        private static void Raise(ComBumpBarPlugin plugin, params byte[] data)
        {
            var listener = Listener(plugin);
            var onData = typeof(SerialPortListener).GetField("OnData", BindingFlags.NonPublic | BindingFlags.Instance);
            ((EventHandler<byte[]>)onData.GetValue(listener)).Invoke(listener, data);
        }
    }
}
