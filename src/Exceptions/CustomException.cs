/*
 * Common base for the application's exceptions, derived from ApplicationException; the
 * parameterless constructor passes an empty message.
 */
using System;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.Exceptions;

public class CustomException : ApplicationException
{
    public CustomException()
        : base(string.Empty)
    {
    }

    public CustomException(string message)
        : base(message)
    {
    }

    [JsonConstructor]
    public CustomException(string message, Exception innerException)
        : base(message, innerException)
    {
    }

    /// <summary>
    /// Set to true by every public LockedException constructor; nothing else here sets it.
    /// </summary>
    [Obsolete]
    public bool SkipCommit { get; set; }
}
