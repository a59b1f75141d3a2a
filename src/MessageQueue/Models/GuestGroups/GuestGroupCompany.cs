/*
 * Protobuf contract for one company link inside a guest group message: the link's own Id and
 * timestamps plus the linked CompanyId. Members 1 to 4 fix the wire layout.
 */
using System;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.GuestGroups;

[ProtoContract]
public class GuestGroupCompany
{
    public GuestGroupCompany(Guid id, DateTime created, DateTime modified, Guid companyId)
    {
        Id = id;
        Created = created;
        Modified = modified;
        CompanyId = companyId;
    }

    public GuestGroupCompany()
    {
    }

    [ProtoMember(1)] public Guid Id { get; set; }
    [ProtoMember(2)] public DateTime Created { get; set; }
    [ProtoMember(3)] public DateTime Modified { get; set; }
    [ProtoMember(4)] public Guid CompanyId { get; set; }
}
