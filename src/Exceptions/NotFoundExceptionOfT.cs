/*
 * The message is the type's simple name plus " not found", for example "Order not found".
 */
namespace Weltetor.Wildcat.Shared.Exceptions;

public class NotFoundException<T> : CustomException
{
    public NotFoundException()
        : base(typeof(T).Name + " not found")
    {
    }
}
