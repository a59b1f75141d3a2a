/*
 * Describes a serial connection as a COM port number plus its line settings. The constructors that
 * take no settings fall back to SerialPortSettings.Default. Equality compares the port and then
 * each settings field one by one.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class SerialPort : ValueObject<SerialPort>
    {
        public SerialPort(int comPort)
        {
            COMPort = comPort;
            Settings = SerialPortSettings.Default;
        }

        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public SerialPort(int comPort, SerialPortSettings settings)
        {
            COMPort = comPort;
            Settings = settings;
        }

        /// <summary>
        /// Port 0 with default settings, the same state as DefaultValue.
        /// </summary>
        public SerialPort()
        {
            COMPort = 0;
            Settings = SerialPortSettings.Default;
        }

        public static SerialPort DefaultValue => new SerialPort(0, SerialPortSettings.Default);

        [ProtoMember(1)]
        public int COMPort { get; private set; }

        [ProtoMember(2)]
        public SerialPortSettings Settings { get; private set; }

        public override SerialPort CopyOf()
        {
            // The settings are copied too, so the new port does not share a settings instance with
            // this one.
            return new SerialPort(COMPort, Settings.CopyOf());
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            // The settings are unpacked into their five fields here instead of being yielded as
            // one object.
            yield return COMPort;
            yield return Settings.BaudRate;
            yield return Settings.Parity;
            yield return Settings.DataBits;
            yield return Settings.StopBits;
            yield return Settings.Handshake;
        }
    }
}
