/*
 * Frame for one message on the lock connection: a 40-byte header followed by a body serialized as
 * JSON or as length-prefixed protobuf. Outgoing messages are built from a command and a
 * MessageData and turned into bytes by GetRaw. Incoming frames are parsed by the byte-array
 * constructor and read lazily through GetData. Command values of 1000 and above select protobuf on
 * the wire, but the Command property holds the value with that offset removed, and GetRaw adds it
 * back. Protobuf bodies are unwrapped with a property table that SetPropertyInfoData must fill
 * beforehand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Newtonsoft;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    public class TcpMessage : IDisposable
    {
        /// <summary>
        /// 4-byte total length, 4-byte command, 16-byte id and 16-byte correlation id: 4 + 4 + 16 +
        /// 16 = 40.
        /// </summary>
        public const int HeaderLength = 40;
        private const int ProtoCommandOffset = 1000;

        #region Fields

        /// <summary>
        /// Maps each MessageData property name to its PropertyInfo; filled once and shared by all
        /// instances.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> _messageQueuePropertyTypes = [];

        private readonly bool _isProto;
        private MemoryStream _message;

        private bool _disposedValue = false;
        /// <summary>
        /// Holds the value given at construction or the last value read, and GetData reuses it when
        /// its type matches.
        /// </summary>
        private object _deserializedValue;

        #endregion Fields

        #region Constructors

        public TcpMessage(TcpCommand command, Guid id, Guid? iXCorr, MessageData data)
        {
            Command = command;
            Id = id;
            // Without a correlation id, a new one is generated.
            XCorrelationId = iXCorr != null ? (Guid)iXCorr : Guid.NewGuid();
            // Example: command 1003 marks a protobuf body and is stored as 3.
            _isProto = (int)Command >= ProtoCommandOffset;

            //We decrement by 1000 because we dont expect anonymous implementors to 
            //Deal with the protobuf layer
            if (_isProto)
                Command -= ProtoCommandOffset;

            if (data != null)
            {
                // JSON bodies hold the MessageData as UTF-8 text; protobuf bodies hold it behind a
                // 4-byte fixed length prefix.
                if (!_isProto)
                    _message = new MemoryStream(UTF8Encoding.UTF8.GetBytes(
                        JsonConvert.SerializeObject(data)));
                else
                {
                    _message = new MemoryStream();
                    Serializer.SerializeWithLengthPrefix(_message, data, PrefixStyle.Fixed32);
                }
                _deserializedValue = data;
            }
            else
                _message = new MemoryStream(0);
        }

        /// <summary>
        /// Only used by TcpConnectionManager.  Prefer constructor overload above.
        /// </summary>
        internal TcpMessage(byte[] raw)
        {
            _deserializedValue = null;
            // Bytes 0 to 3 hold the total length and are not read; the command starts at offset 4,
            // the id at 8 and the correlation id at 24.
            Command = (TcpCommand)BitConverter.ToInt32(raw, 4);

            var idBytes = new ReadOnlySpan<byte>(raw, 8, 16);
            Id = new Guid(idBytes);

            var correlationIdBytes = new ReadOnlySpan<byte>(raw, 24, 16);
            XCorrelationId = new Guid(correlationIdBytes);

            // Everything after the header is the body, so a 40-byte frame has an empty body.
            if (raw.Length > HeaderLength)
            {
                _message = new MemoryStream(raw.Length - HeaderLength);
                _message.Write(raw, HeaderLength, raw.Length - HeaderLength);
            }
            else
                _message = new MemoryStream(0);

            _isProto = (int)Command >= ProtoCommandOffset;

            //We decrement by 1000 because we dont expect anonymous implementors to 
            //Deal with the protobuf layer
            if (_isProto)
                Command -= ProtoCommandOffset;
        }

        #endregion Constructors

        #region Properties

        public TcpCommand Command { get; init; }
        public Guid Id { get; init; }
        public Guid XCorrelationId { get; init; }

        #endregion Properties

        #region Property info

        public static void SetPropertyInfoData()
        {
            // Fills only once; the lock keeps concurrent first calls from racing on Add.
            lock (_messageQueuePropertyTypes)
            {
                if (_messageQueuePropertyTypes.Count > 0)
                    return;

                foreach (var property in typeof(MessageData).GetProperties())
                    _messageQueuePropertyTypes.Add(property.Name, property);
            }
        }

        #endregion Property info

        #region Methods

        public T GetData<T>()
        {
            // A value set at construction, or read earlier as the same type, is returned without
            // parsing.
            if (_deserializedValue is T value)
                return value;
            else if (_message != null && _message.Length > 0)
            {
                // Rewinds because the raw constructor leaves the stream at its end after writing.
                _message.Position = 0;
                // JSON bodies deserialize straight into T; protobuf bodies deserialize a
                // MessageData and return its property whose name equals T's type name.
                if (!_isProto)
                    _deserializedValue = JsonConvert.DeserializeObject<T>(UTF8Encoding.UTF8.GetString(_message.ToArray()));
                else
                    _deserializedValue = ProtoUnwrap<T>(Serializer.DeserializeWithLengthPrefix<MessageData>(_message, PrefixStyle.Fixed32));
                return (T)_deserializedValue;
            }

            // An empty body gives default(T), for example null for a class.
            return default;
        }

        public Stream GetRaw()
        {
            // Example: a 10-byte body gives a frame length of 50, written as the first 4 bytes.
            var finalSize = (int)_message.Length + HeaderLength;
            var result = new MemoryStream(finalSize);
            var command = (int)Command;
            // The protobuf offset is added back, so the command on the wire still marks the body
            // format.
            if (_isProto)
                command += ProtoCommandOffset;

            result.Write(BitConverter.GetBytes(finalSize));
            result.Write(BitConverter.GetBytes(command));
            result.Write(Id.ToByteArray());
            result.Write(XCorrelationId.ToByteArray());

            _message.Position = 0;
            _message.CopyTo(result);

            // Rewound so the caller reads the frame from its start.
            result.Seek(0, SeekOrigin.Begin);
            return result;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Methods

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (_disposedValue)
                return;

            _disposedValue = true;
            _message.Dispose();
        }

        #endregion IDisposable

        private T ProtoUnwrap<T>(MessageData messageData)
        {
            // Throws KeyNotFoundException when T's name matches no MessageData property, or when
            // the table has not been filled.
            return (T)_messageQueuePropertyTypes[typeof(T).Name].GetValue(messageData);
        }
    }
}
