/*
 * Exception without a message: its only constructor gives it CustomException's empty message.
 */
namespace Weltetor.Wildcat.Shared.Exceptions;

public class IntegrationRetryException : CustomException
{
    public IntegrationRetryException()
    {
    }
}
