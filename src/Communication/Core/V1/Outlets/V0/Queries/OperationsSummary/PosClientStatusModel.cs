/*
 * Status of one POS client in an outlet summary: id, name, test and in-use flags, last online time
 * and reported version. It has no explicit constructor, so Name stays null when not sent.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Outlets.V0.Queries.OperationsSummary;

[ProtoContract]
public class PosClientStatusModel
{
    [ProtoMember(1)]
    public Guid ClientId { get; set; }

    [ProtoMember(2)]
    public string Name { get; set; }

    [ProtoMember(3)]
    public bool IsTestClient { get; set; }

    [ProtoMember(4)]
    public bool IsInUse { get; set; }

    [ProtoMember(5)]
    public DateTime? LastOnline { get; set; }

    [ProtoMember(6)]
    public string? ClientVersion { get; set; }
}
