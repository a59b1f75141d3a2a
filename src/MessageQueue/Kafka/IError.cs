namespace Weltetor.Wildcat.Shared.MessageQueue.Kafka;

/// <summary>
/// Contains information related to Error and/or Exception
/// </summary>
public interface IError
{
    /// <summary>
    /// <c>true</c> if error is set
    /// </summary>
    public bool IsError { get; }
    /// <summary>
    /// Human-readable description of the error.
    /// </summary>
    public string Reason { get; }
    /// <summary>
    /// <c>true</c> if this error should result in the termination of the client instance.
    /// </summary>
    public bool IsFatal { get; }
    /// <summary>
    /// Error Code
    /// </summary>
    public int Code { get; }
    /// <summary>
    /// <c>true</c> if this error originated on the broker
    /// </summary>
    public bool IsBrokerError { get; }
    /// <summary>
    /// <c>true</c> if this error originated in the local client instance (and the rest of the fields will be undefined).
    /// </summary>
    public bool IsLocalError { get; }
}
