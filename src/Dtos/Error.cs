namespace Weltetor.Wildcat.Shared.Dtos;

/// <summary>
/// The body of an error response: { "Message": ... }, the shape the exception middleware writes too.
/// </summary>
public class Error<T>
{
    public Error(T message)
    {
        Message = message;
    }

    public T Message { get; }
}
