/*
 * A key, value and name triple for a receipt. It is serialized as JSON through its constructor and
 * with protobuf-net through members 1 to 3.
 */
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales;

[ProtoBuf.ProtoContract]
public class ReceiptText
{
    [JsonConstructor]
    public ReceiptText(
        string key,
        string value,
        string name)
    {
        Key = key;
        Value = value;
        Name = name;
    }

    ReceiptText() { } // For protobuf-net

    [ProtoBuf.ProtoMember(1)]
    public string Key { get; private set; }
    
    [ProtoBuf.ProtoMember(2)]
    public string Value { get; private set; }
    
    [ProtoBuf.ProtoMember(3)]
    public string Name { get; private set; }
}
