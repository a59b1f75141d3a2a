/*
 * Entity with no data whose DTO form is always a new, empty EmptyDto.
 */
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.Empty;

[ProtoContract]
public class EmptyEntity : Entity, IDtoable<EmptyDto>
{
    public EmptyDto CreateDto()
    {
        return new EmptyDto();
    }
}
