/*
 * Abstract DTO base deriving from ValueObject<T> and implementing IDto, where T is the concrete
 * DTO itself.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Dtos;

public abstract class Dto<T> : ValueObject<T>, IDto where T : Dto<T>
{
    protected Dto()
    {
    }
}
