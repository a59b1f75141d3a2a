/*
 * Returns two lists of check ids, Removed and NotEmpty. Each is replaced by an empty list when
 * null is passed and is created ahead of time for protobuf-net, so neither reads back as null.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Checks.V1.Commands.RemoveEmptyReservationTableChecks;

[ProtoContract]
public sealed class RemoveEmptyReservationTableChecksCommandResponse
{
    public RemoveEmptyReservationTableChecksCommandResponse(List<Guid> removed, List<Guid> notEmpty)
    {
        Removed = removed ?? new List<Guid>();
        NotEmpty = notEmpty ?? new List<Guid>();
    }

    private RemoveEmptyReservationTableChecksCommandResponse()
    {
        Removed = new List<Guid>();
        NotEmpty = new List<Guid>();
    }

    [ProtoMember(1)] public List<Guid> Removed { get; private set; } = null!;
    [ProtoMember(2)] public List<Guid> NotEmpty { get; private set; } = null!;
}
