using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.GuestGroups;

/// <summary>
/// Represents guest group data to and from publisher.
/// </summary>
/// <remarks>
/// If new member is added. Heavily depending on the context.
/// Version should be updated according to following rules:
/// E.g. Current version is 4.5:
///  - 4.6 - if the change is backward-compatible and could be released as a minor version
///  - 5.0 - if the change is breaking and consumers will be failing to parse messages
/// If new version is released, alter version override in <see cref="GuestGroup.GetDtoVersion" />
/// </remarks>
[ProtoContract]
public class GuestGroup : IMessageQueueDto
{
    /// <summary>
    /// Deleted carries a soft-delete time; a null value means the group is live.
    /// </summary>
    public GuestGroup(
        Guid id, string name, DateTime created, DateTime modified,
        Guid tenantId, bool isDefault, Guid? signInDiscountId, Guid? walletDiscountId, DateTime? deleted, 
        List<GuestGroupCustomer> customers, List<GuestGroupCompany> companies)
    {
        Id = id;
        Name = name;
        Created = created;
        Modified = modified;
        TenantId = tenantId;
        IsDefault = isDefault;
        SignInDiscountId = signInDiscountId;
        WalletDiscountId = walletDiscountId;
        Deleted = deleted;
        Customers = customers;
        Companies = companies;
    }

    /// <summary>
    /// Required by protobuf-net to create the group before members are filled.
    /// </summary>
    public GuestGroup()
    {
    }

    /// <summary>
    /// Tags 1 to 11 are the wire contract; add new members with tag 12 and up.
    /// </summary>
    [ProtoMember(1)] public Guid Id { get; set; }

    [ProtoMember(2)] public string Name { get; set; }
    [ProtoMember(3)] public DateTime Created { get; set; }
    [ProtoMember(4)] public DateTime Modified { get; set; }
    [ProtoMember(5)] public Guid TenantId { get; set; }
    [ProtoMember(6)] public bool IsDefault { get; set; }
    [ProtoMember(7)] public Guid? SignInDiscountId { get; set; }
    [ProtoMember(8)] public Guid? WalletDiscountId { get; set; }
    [ProtoMember(9)] public DateTime? Deleted { get; set; }
    /// <summary>
    /// Lists may come back null when empty, since protobuf-net writes nothing for an empty list.
    /// </summary>
    [ProtoMember(10)] public List<GuestGroupCustomer> Customers { get; set; }
    [ProtoMember(11)] public List<GuestGroupCompany> Companies { get; set; }

    public Version GetDtoVersion()
    {
        // Raise this when members change; the nested company and customer types have no version of
        // their own.
        return new Version(1, 1);
    }
}
