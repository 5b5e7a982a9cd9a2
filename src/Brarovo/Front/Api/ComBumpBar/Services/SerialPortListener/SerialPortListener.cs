/*
 * Opens the configured serial port and raises OnData with each chunk of bytes read from it. A
 * failed open is logged and retried every 10 seconds until it succeeds or Dispose cancels
 * openPortCts. Reads happen on the port's DataReceived event under gate, and events are raised in
 * order on a chained task outside that lock. Dispose sets the flag, stops retries, and detaches
 * and closes the port.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace Brarovo.Front.Api.ComBumpBar.Services.SerialPortListener
{
    class SerialPortListener: IDisposable
    {
        public event EventHandler<byte[]> OnData;

        private readonly object gate = new object();
        private readonly TimeSpan portOpenRetryInterval = TimeSpan.FromSeconds(10);
        private SerialPort port;
        private bool disposed;
        private CancellationTokenSource openPortCts = new CancellationTokenSource();
        private Task raiseEventTask = Task.CompletedTask;

        /// <summary>
        /// Returns whether or not the port opened; a failure only schedules retries.
        /// </summary>
        public void Start()
        {
            TryOpenPort();
        }

        public void TryOpenPort()
        {
            try
            {
                lock (gate)
                {
                    if (disposed)
                        return;

                    var config = Config.Config.Instance;

                    PluginContext.Log.Info($"Opening port: {config.ConnectionString}, Handshake={config.Handshake}, "
                        + $"DtrEnable={config.DtrEnable}, RtsEnable={config.RtsEnable}");

                    port = new SerialPort(config.PortName, config.BaudRate, config.Parity, config.DataBits, config.StopBits)
                    {
                        Handshake = config.PortHandshake,
                        DtrEnable = config.DtrEnable,
                        RtsEnable = config.RtsEnable
                    };

                    // The handler is attached only after Open succeeds, so a failed attempt leaves
                    // no subscription on the port; both stay under the lock so that Dispose can't
                    // run between them and leave the port open.
                    port.Open();
                    port.DataReceived += Port_DataReceived;
                }

                PluginContext.Log.Info("Port opened");
            }
            catch (Exception ex)
            {
                PluginContext.Log.Warn($"Failed to open port: {ex.Message}. Schedule retry in {portOpenRetryInterval.TotalMilliseconds} ms");

                port = null;

                // NotOnCanceled skips the retry once Dispose cancels the token; a retry that still
                // starts returns at the disposed check.
                Task.Delay(portOpenRetryInterval, openPortCts.Token)
                    .ContinueWith(_ => TryOpenPort(), TaskContinuationOptions.NotOnCanceled);
            }
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // The port is read under the lock, so that Dispose can't close it meanwhile.
            lock (gate)
            {
                if (disposed || e.EventType == SerialData.Eof)
                    return;

                var readLength = port.BytesToRead;

                var localBuffer = new byte[readLength];
                var readBytes = port.Read(localBuffer, 0, readLength);

                // Read may return fewer bytes than BytesToRead reported, e.g. 5 of 8, and the
                // array is shrunk to those 5.
                Array.Resize(ref localBuffer, readBytes);

                // Each event gets its own array, and chaining raises OnData once per chunk in read
                // order after the lock is released, so handlers run without holding gate.
                raiseEventTask = raiseEventTask.ContinueWith(_ => OnData?.Invoke(this, localBuffer));
            }
        }

        public void Dispose()
        {
            lock (gate)
            {
                if (disposed)
                    return;

                disposed = true;

                openPortCts.Cancel();

                if (port != null)
                {
                    port.DataReceived -= Port_DataReceived;
                    port.Close();
                }
            }
        }
    }
}
