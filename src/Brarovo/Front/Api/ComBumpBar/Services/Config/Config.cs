/*
 * Holds the serial-port and key-mapping settings, stored as XML in config.xml under the plugin's
 * configs directory. The first read of Instance loads the file, or builds defaults when loading
 * fails. It then derives the port fields from the stored strings and writes the file back, which
 * creates a missing file. The fields marked XmlIgnore are never stored and are set only by
 * ParseConnectionString and ParseHandshake, so those must run after ConnectionString or Handshake
 * change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Xml.Serialization;
using Brarovo.Front.Api.ComBumpBar.Resources;

namespace Brarovo.Front.Api.ComBumpBar.Services.Config
{
    /// <summary>
    /// One Keys item, with Source and Value written as XML attributes; XmlSerializer builds
    /// instances through the parameterless constructor.
    /// </summary>
    [XmlRoot("Keys")]
    public sealed class KeyEntry
    {
        [XmlAttribute("source")]
        public string Source;
        [XmlAttribute("value")]
        public string Value;

        public KeyEntry()
        {
        }

        public KeyEntry(string source, string value)
        {
            Source = source;
            Value = value;
        }
    }

    [XmlRoot("Config")]
    public sealed class Config
    {
        private const string FileName = "config.xml";

        /// <summary>
        /// Evaluated on the first use of Config, so PluginContext.Integration has to be ready
        /// before then.
        /// </summary>
        private static readonly string ConfigDir = PluginContext.Integration.GetConfigsDirectoryPath();
        private static readonly string ConfigFullPath = Path.Combine(ConfigDir, FileName);

        #region Статические значения по умолчанию для конфига

        private const string DefaultPortName = "COM1";
        private const int DefaultBaudRate = 1200;
        private const int DefaultDataBits = 8;
        private const string DefaultParity = "N";
        private const string DefaultStopBits = "1";

        /// <summary>
        /// Same values as the five separate defaults, joined in the order ParseConnectionString
        /// reads them: port, baud, data bits, parity, stop bits.
        /// </summary>
        private const string DefaultConnectionString = "COM1,1200,8,N,1";

        private const string DefaultHandshake = "None";

        #endregion

        #region Значения в конфиге

        [XmlElement]
        public string ConnectionString;

        [XmlElement]
        public bool Enabled;

        #endregion

        #region Вычисленные значения параметров соединения

        /// <summary>
        /// Set only by ParseConnectionString from ConnectionString; the deserializer leaves these
        /// at type defaults.
        /// </summary>
        [XmlIgnore]
        public string PortName;

        [XmlIgnore]
        public int BaudRate;

        [XmlIgnore]
        public int DataBits;

        [XmlIgnore]
        public Parity Parity;

        [XmlIgnore]
        public StopBits StopBits;

        /// <summary>
        /// Stored text form of the handshake; ParseHandshake maps it to PortHandshake.
        /// </summary>
        [XmlElement]
        public string Handshake;

        [XmlIgnore]
        public System.IO.Ports.Handshake PortHandshake;

        [XmlElement]
        public bool DtrEnable;

        [XmlElement]
        public bool RtsEnable;

        #endregion

        [XmlArray("Keys"), XmlArrayItem("Keys")]
        public List<KeyEntry> Keys;

        #region Конструкторы

        /// <summary>
        /// Leaves every field at its type default so the deserializer fills in what the file holds;
        /// a missing Handshake element leaves Handshake null.
        /// </summary>
        private Config() : this(false) { }

        private Config(bool defaultSettings)
        {
            if (!defaultSettings)
            {
                return;
            }

            /* Use default connection parameters. */
            ConnectionString = DefaultConnectionString;
            Handshake = DefaultHandshake;
            DtrEnable = true;
            RtsEnable = true;

            /* Initialize connection parameters. */
            ParseConnectionString();
            ParseHandshake();

            Enabled = false;

            // Default mapping of ten Keys entries, each pairing a source name with a digit.
            Keys = new List<KeyEntry>
            {
                new KeyEntry("e2", "1"),
                new KeyEntry("e1", "2"),
                new KeyEntry("d2", "3"),
                new KeyEntry("d1", "4"),
                new KeyEntry("b2", "5"),
                new KeyEntry("b1", "6"),
                new KeyEntry("a2", "7"),
                new KeyEntry("a1", "8"),
                new KeyEntry("c2", "9"),
                new KeyEntry("c1", "0")
            };
        }

        #endregion

        private static Config instance;

        /// <summary>
        /// The first access loads and saves the file. Later accesses return the same object, so
        /// edits to its fields are shared until Save writes them.
        /// </summary>
        public static Config Instance => instance ?? (instance = Load());

        private static Config Load()
        {
            Config config;

            try
            {
                PluginContext.Log.InfoFormat("Loading config from {0}", ConfigFullPath);
                using (var fileStream = new FileStream(ConfigFullPath, FileMode.Open))
                using (var reader = new StreamReader(fileStream))
                {
                    config = (Config) new XmlSerializer(typeof(Config)).Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether the file is missing, unreadable or malformed, falls back to
                // the defaults. The Save below then overwrites a malformed file with those
                // defaults.
                PluginContext.Log.Warn("Failed to load config; using default settings: " + ex.Message);
                config = new Config(true);
            }

            // Run on both paths: a deserialized Config has only the stored strings, and the
            // derived port fields stay at type defaults until these calls.
            config.ParseConnectionString();
            config.ParseHandshake();

            config.Save(); // Создаём файл конфига, если его нет

            return config;
        }

        private void ParseConnectionString()
        {
            // A file lacking ConnectionString takes the default one, which Save writes back.
            // Missing trailing parts use defaults, so "COM3,9600" gives 9600 baud, 8 data bits, no
            // parity, one stop bit.
            ConnectionString = ConnectionString ?? DefaultConnectionString;
            var values = ConnectionString.Split(',');

            // Split always returns at least one element, so an empty string yields an empty port
            // name rather than COM1.
            PortName = values.Length >= 1 ? values[0] : DefaultPortName;
            // A baud rate or data-bit count that does not parse as an invariant-culture integer
            // falls back to its default, as does an unknown parity letter or stop-bit code below.
            // Example: "COM2,abc,7,E,2" gives 1200 baud, 7 data bits, even parity, two stop bits.
            BaudRate = values.Length >= 2 ? int.TryParse(values[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var baudRate) ? baudRate : DefaultBaudRate : DefaultBaudRate;
            DataBits = values.Length >= 3 ? int.TryParse(values[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out var dataBits) ? dataBits : DefaultDataBits : DefaultDataBits;
            var parity = values.Length >= 4 ? values[3] : DefaultParity;
            // Letters match case-sensitively, so "e" gives no parity.
            switch (parity)
            {
                case "E":
                    Parity = Parity.Even;
                    break;
                case "M":
                    Parity = Parity.Mark;
                    break;
                case "N":
                    Parity = Parity.None;
                    break;
                case "O":
                    Parity = Parity.Odd;
                    break;
                case "S":
                    Parity = Parity.Space;
                    break;
                default:
                    Parity = Parity.None;
                    break;
            }

            var stopBits = values.Length >= 5 ? values[4] : DefaultStopBits;
            // Only "0", "1" and "2" are recognized; anything else, such as "1.5", gives one stop
            // bit.
            switch (stopBits)
            {
                case "0":
                    StopBits = StopBits.None;
                    break;
                case "1":
                    StopBits = StopBits.One;
                    break;
                case "2":
                    StopBits = StopBits.Two;
                    break;
                default:
                    StopBits = StopBits.One;
                    break;
            }
        }

        private void ParseHandshake()
        {
            // Names match case-sensitively. Null, from a file without a Handshake element, and any
            // unknown name give no handshake.
            switch (Handshake)
            {
                case DefaultHandshake:
                    PortHandshake = System.IO.Ports.Handshake.None;
                    break;
                case "RTS":
                    PortHandshake = System.IO.Ports.Handshake.RequestToSend;
                    break;
                case "RTSXOnXOff":
                    PortHandshake = System.IO.Ports.Handshake.RequestToSendXOnXOff;
                    break;
                case "XOnXOff":
                    PortHandshake = System.IO.Ports.Handshake.XOnXOff;
                    break;
                default:
                    PortHandshake = System.IO.Ports.Handshake.None;
                    break;
            }
        }

        /// <summary>
        /// FileMode.Create replaces the whole file with the current fields. Failures are logged,
        /// not thrown, so callers cannot tell whether it saved.
        /// </summary>
        public void Save()
        {
            try
            {
                PluginContext.Log.InfoFormat("Saving config to {0}", ConfigFullPath);
                using (Stream stream = new FileStream(ConfigFullPath, FileMode.Create))
                {
                    new XmlSerializer(typeof(Config)).Serialize(stream, this);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error("Failed to save config.", ex);
            }
        }
    }
}
