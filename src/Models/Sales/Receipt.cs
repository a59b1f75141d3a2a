/*
 * Immutable receipt description that can be serialized as JSON through the annotated constructor
 * and with protobuf-net through numbered members.
 */
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Models.Sales;

[ProtoBuf.ProtoContract]
public class Receipt
{
    /// <summary>
    /// Newtonsoft.Json fills these parameters by matching their names to JSON properties, because
    /// the setters are private.
    /// </summary>
    [JsonConstructor]
    public Receipt(
        DateTime created,
        ReceiptTypes receiptType, 
        ReceiptReceiverTypes receiverType, 
        bool needsSignature, 
        List<ReceiptText> receiptTexts)
    {
        Created = created;
        ReceiptType = receiptType;
        ReceiverType = receiverType;
        NeedsSignature = needsSignature;
        ReceiptTexts = receiptTexts;
    }

    Receipt() { } // For protobuf-net

    /// <summary>
    /// The member numbers identify fields on the wire, so changing or reusing one stops receipts
    /// serialized earlier from being read correctly.
    /// </summary>
    [ProtoBuf.ProtoMember(1)]
    public DateTime Created { get; private set; }
    
    [ProtoBuf.ProtoMember(2)]
    public ReceiptTypes ReceiptType { get; private set; }
    
    [ProtoBuf.ProtoMember(3)]
    public ReceiptReceiverTypes ReceiverType { get; private set; }
    
    [ProtoBuf.ProtoMember(4)]
    public bool NeedsSignature { get; private set; }
    
    [ProtoBuf.ProtoMember(5)]
    public List<ReceiptText> ReceiptTexts { get; private set; }
}
