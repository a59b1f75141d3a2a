/*
 * Covariant counterpart of IDtoable that produces a reduced DTO through CreateSlimDto.
 */
namespace Weltetor.Wildcat.Shared.Dtos;

public interface ISlimDtoable<out T>
  where T : IDto
{
  T CreateSlimDto();
}
