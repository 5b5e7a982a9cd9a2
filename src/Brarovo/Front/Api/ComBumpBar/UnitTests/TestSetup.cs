using NUnit.Framework;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Brarovo.Front.Api.ComBumpBar.UnitTests
{
    /// <summary>
    /// Config.Instance is loaded once in a process from the folder the host was started in, so
    /// that folder and its config.xml are prepared before any test touches it.
    /// </summary>
    [SetUpFixture]
    public class TestSetup
    {
        public const string ConfigXml = @"<Config>
  <ConnectionString>COM3,9600,7,E,2</ConnectionString>
  <Enabled>false</Enabled>
  <Handshake>RTS</Handshake>
  <DtrEnable>false</DtrEnable>
  <Keys>
    <Keys source=""e2"" value=""1"" />
    <Keys source=""e1"" value=""2"" />
    <Keys source=""1b 41"" value=""[Control+A]"" />
  </Keys>
</Config>";

        public static string ConfigPath { get; private set; }

        public static LogCapture Log { get; } = new LogCapture();

        [OneTimeSetUp]
        public void CreateConfigsFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            ConfigPath = Path.Combine(folder, "config.xml");
            File.WriteAllText(ConfigPath, ConfigXml);
            Console.SetOut(Log);
        }
    }

    /// <summary>
    /// Collects what the plug-in logs through PluginContext.Log, which writes to the console.
    /// </summary>
    public sealed class LogCapture : TextWriter
    {
        private readonly object gate = new object();
        private readonly StringBuilder text = new StringBuilder();

        public override Encoding Encoding => Encoding.UTF8;

        public override void Write(char value)
        {
            lock (gate)
            {
                text.Append(value);
            }
        }

        public string Text
        {
            get
            {
                lock (gate)
                {
                    return text.ToString();
                }
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                text.Clear();
            }
        }

        /// <summary>
        /// Polls until the log holds the expected text, or fails after the bound.
        /// </summary>
        public string WaitFor(string expected, int seconds = 10)
        {
            var stopwatch = Stopwatch.StartNew();
            while (!Text.Contains(expected))
            {
                if (stopwatch.Elapsed.TotalSeconds > seconds)
                    Assert.Fail($"No \"{expected}\" in the log:\n{Text}");
                Thread.Sleep(10);
            }

            return Text;
        }
    }
}
