/*
 * Exception that carries, beside its message, a separate string naming the error's kind in
 * ExceptionType.
 */
using System;

namespace Weltetor.Wildcat.Shared.Lockmanager.Sdk.Tcp
{
    public class TcpLockManagerException : Exception
    {
        public TcpLockManagerException(string exception, string message)
            : base(message)
        {
            ExceptionType = exception;
        }


        public string ExceptionType { get; init; }
    }
}
