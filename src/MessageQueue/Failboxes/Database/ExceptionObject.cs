namespace Weltetor.Wildcat.Shared.MessageQueue.Failboxes.Database;

/// <summary>
/// The stored form of the exception that sent an envelope to the failbox.
/// </summary>
public record ExceptionObject(string Message, string? Source, string? StackTrace, string TypeName);
