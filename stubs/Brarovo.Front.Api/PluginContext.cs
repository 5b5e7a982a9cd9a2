// Stand-in for the Front host's API: the log writes to the console and the configs folder is the
// folder the host was started in.
using System;
using System.IO;

namespace Brarovo.Front.Api
{
    /// <summary>
    /// What the host hands to its plug-ins.
    /// </summary>
    public static class PluginContext
    {
        public static PluginLog Log { get; } = new PluginLog();

        public static PluginIntegration Integration { get; } = new PluginIntegration();
    }

    /// <summary>
    /// Writes each message with its level to the console.
    /// </summary>
    public sealed class PluginLog
    {
        public void Info(string message) => Write("INFO", message);

        public void InfoFormat(string format, params object[] arguments) => Write("INFO", string.Format(format, arguments));

        public void Warn(string message) => Write("WARN", message);

        public void Error(string message, Exception exception) => Write("ERROR", message + " " + exception);

        private static void Write(string level, string message) => Console.WriteLine($"{level} {message}");
    }

    /// <summary>
    /// The host's folders.
    /// </summary>
    public sealed class PluginIntegration
    {
        public string GetConfigsDirectoryPath() => Directory.GetCurrentDirectory();
    }
}
