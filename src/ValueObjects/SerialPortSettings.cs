/*
 * Holds the line parameters of a serial connection: baud rate, parity, data bits, stop bits and
 * handshake. Protobuf tags 1 to 5 give each field a fixed slot. Default supplies 9600 baud, 8 data
 * bits, no parity, one stop bit and no handshake.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class SerialPortSettings : ValueObject<SerialPortSettings>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public SerialPortSettings(int baudRate, Parity parity, int dataBits, StopBits stopBits, Handshake handshake)
        {
            BaudRate = baudRate;
            Parity = parity;
            DataBits = dataBits;
            StopBits = stopBits;
            Handshake = handshake;
        }

        SerialPortSettings() { }

        /// <summary>
        /// Built anew on each read; SerialPort falls back to it whenever no settings are given.
        /// </summary>
        public static SerialPortSettings Default => new SerialPortSettings(9600, Weltetor.Wildcat.Shared.ValueObjects.Parity.None, 8, Weltetor.Wildcat.Shared.ValueObjects.StopBits.One, Weltetor.Wildcat.Shared.ValueObjects.Handshake.None);

        [ProtoMember(1)]
        public int BaudRate { get; private set; }

        [ProtoMember(2)]
        public Parity Parity { get; private set; }

        [ProtoMember(3)]
        public int DataBits { get; private set; }

        [ProtoMember(4)]
        public StopBits StopBits { get; private set; }

        [ProtoMember(5)]
        public Handshake Handshake { get; private set; }

        public override SerialPortSettings CopyOf()
        {
            return new SerialPortSettings(BaudRate, Parity, DataBits, StopBits, Handshake);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            // The order matches the ProtoMember tags, and all five fields are yielded, so a change
            // in any of them makes two settings differ.
            yield return BaudRate;
            yield return Parity;
            yield return DataBits;
            yield return StopBits;
            yield return Handshake;
        }
    }
}
