/*
 * Turns bytes from a serial device into simulated keystrokes. When the config enables the plugin,
 * the constructor starts a SerialPortListener whose OnData chunks become hex text appended to a
 * shared buffer. Configured Source patterns are matched at the buffer's start, and each match
 * queues SendKeys.SendKey with that entry's Value. Leftovers are dropped once no new data arrives
 * for 100 ms. The buffer, the timer source and the disposed flag are guarded by gate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brarovo.Front.Api.Attributes;
using Brarovo.Front.Api.ComBumpBar.Services.Config;
using Brarovo.Front.Api.ComBumpBar.Services.Keys;
using Brarovo.Front.Api.ComBumpBar.Services.SerialPortListener;

namespace Brarovo.Front.Api.ComBumpBar
{
    [PluginLicenseModuleId(ModuleId)]
    public sealed class ComBumpBarPlugin : IFrontPlugin
    {
        internal const int ModuleId = 21016318;

        private readonly SerialPortListener serialPortListener;
        private bool disposed;
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();
        private readonly object gate = new object();

        /// <summary>
        /// Hex text received but not yet consumed by a pattern; cleared by matching or by the 100
        /// ms timer.
        /// </summary>
        private string fullDataStr = string.Empty;

        private readonly TimeSpan clearBufferTimeout = TimeSpan.FromMilliseconds(100);
        private CancellationTokenSource clearBufferCts = new CancellationTokenSource();
        private Task sendKeyboardInputTask = Task.CompletedTask;

        public ComBumpBarPlugin()
        {
            // When disabled, the listener stays null and nothing is pushed, so Dispose only sets
            // the flag.
            if (!Services.Config.Config.Instance.Enabled)
            {
                PluginContext.Log.Info("Plugin disabled in config file");
                return;
            }

            PluginContext.Log.Info("Plugin starting...");

            serialPortListener = new SerialPortListener();
            serialPortListener.Start();
            serialPortListener.OnData += SerialPortListener_OnData;

            subscriptions.Push(serialPortListener);
        }

        private void SerialPortListener_OnData(object sender, byte[] e)
        {
            // Bytes 0x1B and 0x41 become "1b 41", the form in which configured Source patterns are
            // compared.
            var serialString = string.Join(" ", e.Select(item => item.ToString("x2")));

            PluginContext.Log.Info($"[{Services.Config.Config.Instance.PortName}] <- \"{serialString}\"");

            lock (gate)
            {
                // Cancelled before the disposed check, so each new chunk, even one arriving after
                // Dispose, stops a pending clear timer.
                clearBufferCts.Cancel();
                if (disposed)
                    return;

                // Join then Trim keeps single spaces: an empty buffer plus "41" gives " 41",
                // trimmed to "41"; "1b" plus "41" gives "1b 41".
                fullDataStr = string.Join(" ", fullDataStr, serialString).Trim();

                while (true)
                {
                    // The first entry in config order whose Source prefixes the buffer wins.
                    var key = Services.Config.Config.Instance.Keys.FirstOrDefault(pair => fullDataStr.StartsWith(pair.Source));
                    if (key == null)
                        break;

                    // Buffer "1b 41 0d" with Source "1b 41" leaves " 0d", trimmed to "0d", and the
                    // loop looks for another match.
                    fullDataStr = fullDataStr.Substring(key.Source.Length, fullDataStr.Length - key.Source.Length).Trim();

                    PluginContext.Log.Info($"Pattern found: \"{key.Source}\"");

                    // Chaining runs each send after the previous one ends, whatever its outcome,
                    // so keys go out in match order and outside the lock.
                    sendKeyboardInputTask = sendKeyboardInputTask.ContinueWith(_ => Services.Keys.SendKeys.SendKey(key.Value));
                }

                if (!string.IsNullOrEmpty(fullDataStr))
                {
                    var cancellation = clearBufferCts = new CancellationTokenSource();
                    Task.Delay(clearBufferTimeout, cancellation.Token)
                        .ContinueWith(_ =>
                        {
                            lock (gate)
                            {
                                // The check of this timer's own source covers a cancel that raced
                                // with the delay completing, since NotOnCanceled alone cannot
                                // catch it, even once newer data has replaced the field.
                                if (cancellation.IsCancellationRequested || string.IsNullOrEmpty(fullDataStr))
                                    return;

                                PluginContext.Log.Warn($"Unknown pattern \"{fullDataStr}\" deleted");
                                fullDataStr = string.Empty;
                            }
                        }, TaskContinuationOptions.NotOnCanceled);
                }
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                if (disposed)
                    return;

                disposed = true;
            }

            if (serialPortListener != null)
                serialPortListener.OnData -= SerialPortListener_OnData;

            // A RemotingException from one disposable is swallowed so the rest are still popped
            // and disposed.
            while (subscriptions.Any())
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.Remoting.RemotingException) { }
        }
    }
}
