/*
 * Response describing an exception under the IntegrationException result type, with optional
 * message, source, stack trace and error code on tags 2 to 5. It matches InternalExceptionDto
 * field for field, so the two differ only in ResultType.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

[ProtoContract]
public class IntegrationExceptionDto : BaseResponseDto
{
    /// <summary>
    /// Every argument may be null here, though ValidateData rejects JSON of this type that lacks
    /// Message, Source or StackTrace.
    /// </summary>
    public IntegrationExceptionDto(string? message, string? source, string? stackTrace, Guid? errorCode) :
        base(TryResultTypes.IntegrationException)
    {
        Message = message;
        Source = source;
        StackTrace = stackTrace;
        ErrorCode = errorCode;
    }

    private IntegrationExceptionDto() { }

    [ProtoMember(2)]
    public string? Message { get; private set; }

    [ProtoMember(3)]
    public string? Source { get; private set; }

    [ProtoMember(4)]
    public string? StackTrace { get; private set; }

    [ProtoMember(5)]
    public Guid? ErrorCode { get; private set; }

    public override BaseResponseDto CopyOf()
    {
        return new IntegrationExceptionDto(Message, Source, StackTrace, ErrorCode);
    }

    /// <summary>
    /// Yielding ResultType keeps these components apart from an InternalExceptionDto holding
    /// identical values.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return ResultType;
        yield return Message;
        yield return Source;
        yield return StackTrace;
        yield return ErrorCode;
    }
}
