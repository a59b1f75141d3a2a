/*
 * Carries one account mapping as a protobuf-net contract. It holds an id, the main account number,
 * voucher tracking, optional fee and payout accounts, and five free-form custom strings. Callers
 * build it with the public constructor. The serializer uses the private parameterless constructor
 * and then fills the properties by their tag numbers.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations;

[ProtoContract]
public class AccountSettingModel
{
    /// <summary>
    /// Fee and payout account numbers are optional and default to null. The argument order differs
    /// from the tag order, and only the tag numbers decide the wire layout.
    /// </summary>
    public AccountSettingModel(Guid id, string accountNumber, VoucherTrackingModel voucherTracking, string? custom1, string? custom2, string? custom3, string? custom4, string? custom5, string? feeAccountNumber = null, string? payoutAccountNumber = null)
    {
        Id = id;
        AccountNumber = accountNumber;
        VoucherTracking = voucherTracking;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
        FeeAccountNumber = feeAccountNumber;
        PayoutAccountNumber = payoutAccountNumber;
    }
    
    private AccountSettingModel() { }
    
    /// <summary>
    /// Required is a data-annotations marker that only validators act on; protobuf-net does not
    /// enforce it while serializing or deserializing.
    /// </summary>
    [Required]
    [ProtoMember(1)] public Guid Id { get; set; }
    
    [Required]
    [ProtoMember(2)] public string AccountNumber { get; set; }
    
    [ProtoMember(3)] public VoucherTrackingModel VoucherTracking { get; set; }
    
    [ProtoMember(4)] public string? FeeAccountNumber { get; set; }
    [ProtoMember(5)] public string? PayoutAccountNumber { get; set; }
    
    [ProtoMember(6)] public string? Custom1 { get; set; }
    [ProtoMember(7)] public string? Custom2 { get; set; }
    [ProtoMember(8)] public string? Custom3 { get; set; }
    [ProtoMember(9)] public string? Custom4 { get; set; }
    [ProtoMember(10)] public string? Custom5 { get; set; }
}
