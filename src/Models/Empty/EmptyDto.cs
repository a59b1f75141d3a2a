using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.Models.Empty;

using ProtoBuf;

[ProtoContract]
public partial class EmptyDto : Dto<EmptyDto>, ICacheableDto
{
}
