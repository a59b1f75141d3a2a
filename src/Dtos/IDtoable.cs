/*
 * Lets a type produce a DTO; because T is marked out, IDtoable<Derived> converts to
 * IDtoable<Base>.
 */
namespace Weltetor.Wildcat.Shared.Dtos;

public interface IDtoable<out T>
  where T : IDto
{
  T CreateDto();
}
