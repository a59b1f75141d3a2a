/*
 * Holds the same account mapping as AccountSettingModel plus a list of sub-settings of that type,
 * so one way of payment can carry nested accounts one level deep. Tags 1 to 9 match
 * AccountSettingModel. Here, though, tag 10 carries the sub list and tag 11 carries Custom5, while
 * in AccountSettingModel tag 10 is Custom5. The two classes therefore read each other's messages
 * differently from tag 10 on.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations;

[ProtoContract]
public class AccountSettingWayOfPaymentModel
{
    public AccountSettingWayOfPaymentModel(Guid id, string accountNumber, VoucherTrackingModel voucherTracking, string? custom1, string? custom2, string? custom3, string? custom4, string? custom5, List<AccountSettingModel> subWayOfPayments, string? feeAccountNumber = null, string? payoutAccountNumber = null)
    {
        Id = id;
        AccountNumber = accountNumber;
        VoucherTracking = voucherTracking;
        Custom1 = custom1;
        Custom2 = custom2;
        Custom3 = custom3;
        Custom4 = custom4;
        Custom5 = custom5;
        SubWayOfPayments = subWayOfPayments;
        FeeAccountNumber = feeAccountNumber;
        PayoutAccountNumber = payoutAccountNumber;
    }
    
    /// <summary>
    /// Starts the sub list empty, so a deserialized message without sub entries gives an empty list
    /// rather than null; protobuf-net adds any received entries to this list.
    /// </summary>
    private AccountSettingWayOfPaymentModel()
    {
        SubWayOfPayments = new();
    }
    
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
    
    [ProtoMember(10)] public List<AccountSettingModel> SubWayOfPayments { get; set; }
    [ProtoMember(11)] public string? Custom5 { get; set; }
}
