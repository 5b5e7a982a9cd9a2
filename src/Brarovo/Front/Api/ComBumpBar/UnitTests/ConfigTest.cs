using NUnit.Framework;
using Brarovo.Front.Api.ComBumpBar.Services.Config;
using System.IO;
using System.IO.Ports;
using System.Reflection;

namespace Brarovo.Front.Api.ComBumpBar.UnitTests
{
    [TestFixture]
    public class ConfigTest
    {
        /// <summary>
        /// The file prepared before the first use is read, its connection string and handshake are
        /// parsed into the port fields, and it is written back with the element it lacked.
        /// </summary>
        [Test]
        public void TestFileReadParsedAndWrittenBack()
        {
            var config = Config.Instance;

            Assert.AreEqual("COM3", config.PortName);
            Assert.AreEqual(9600, config.BaudRate);
            Assert.AreEqual(7, config.DataBits);
            Assert.AreEqual(Parity.Even, config.Parity);
            Assert.AreEqual(StopBits.Two, config.StopBits);
            Assert.AreEqual(Handshake.RequestToSend, config.PortHandshake);
            Assert.IsFalse(config.DtrEnable);
            Assert.AreEqual(3, config.Keys.Count);
            Assert.AreEqual("[Control+A]", config.Keys[2].Value);
            StringAssert.Contains("<RtsEnable>false</RtsEnable>", File.ReadAllText(TestSetup.ConfigPath));
        }

        /// <summary>
        /// Missing or unreadable parts of the connection string, a missing connection string and an
        /// unknown handshake take the defaults.
        /// </summary>
        [Test]
        public void TestMissingOrInvalidPartsTakeDefaults()
        {
            var (shortConfig, _) = Load(TestSetup.ConfigXml.Replace("COM3,9600,7,E,2", "COM4,19200"));

            Assert.AreEqual("COM4", shortConfig.PortName);
            Assert.AreEqual(19200, shortConfig.BaudRate);
            Assert.AreEqual(8, shortConfig.DataBits);
            Assert.AreEqual(Parity.None, shortConfig.Parity);
            Assert.AreEqual(StopBits.One, shortConfig.StopBits);

            var (invalidConfig, _) = Load(TestSetup.ConfigXml.Replace("COM3,9600,7,E,2", "COM4,fast,x,e,5").Replace("RTS", "rts"));

            Assert.AreEqual(1200, invalidConfig.BaudRate);
            Assert.AreEqual(8, invalidConfig.DataBits);
            Assert.AreEqual(Parity.None, invalidConfig.Parity);
            Assert.AreEqual(StopBits.One, invalidConfig.StopBits);
            Assert.AreEqual(Handshake.None, invalidConfig.PortHandshake);

            var (missingConfig, written) = Load(TestSetup.ConfigXml.Replace("<ConnectionString>COM3,9600,7,E,2</ConnectionString>", ""));

            Assert.AreEqual("COM1", missingConfig.PortName);
            Assert.AreEqual(1200, missingConfig.BaudRate);
            Assert.AreEqual(Handshake.RequestToSend, missingConfig.PortHandshake);
            StringAssert.Contains("<ConnectionString>COM1,1200,8,N,1</ConnectionString>", written);
        }

        /// <summary>
        /// A missing or malformed file gives the defaults, which are written to the file.
        /// </summary>
        [Test]
        public void TestMissingOrMalformedFileGivesDefaults()
        {
            foreach (var xml in new[] { null, "<Config><Enabled>" })
            {
                var (config, written) = Load(xml);

                Assert.AreEqual("COM1", config.PortName);
                Assert.AreEqual(1200, config.BaudRate);
                Assert.AreEqual(8, config.DataBits);
                Assert.AreEqual(Parity.None, config.Parity);
                Assert.AreEqual(StopBits.One, config.StopBits);
                Assert.AreEqual(Handshake.None, config.PortHandshake);
                Assert.IsTrue(config.DtrEnable);
                Assert.IsTrue(config.RtsEnable);
                Assert.IsFalse(config.Enabled);
                Assert.AreEqual(10, config.Keys.Count);
                StringAssert.Contains("<ConnectionString>COM1,1200,8,N,1</ConnectionString>", written);
                StringAssert.Contains("<Keys source=\"c1\" value=\"0\" />", written);
            }
        }

        /// <summary>
        /// Loads config.xml as it is given (or missing) the way Config.Instance does, then puts the
        /// prepared file back, so that no other test sees it.
        /// </summary>
        private static (Config, string) Load(string xml)
        {
            try
            {
                if (xml == null)
                    File.Delete(TestSetup.ConfigPath);
                else
                    File.WriteAllText(TestSetup.ConfigPath, xml);

                var load = typeof(Config).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
                var config = (Config)load.Invoke(null, null);
                return (config, File.ReadAllText(TestSetup.ConfigPath));
            }
            finally
            {
                File.WriteAllText(TestSetup.ConfigPath, TestSetup.ConfigXml);
            }
        }
    }
}
