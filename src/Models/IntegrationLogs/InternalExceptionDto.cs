/*
 * Response describing an exception under the InternalException result type, with optional message,
 * source, stack trace and error code on tags 2 to 5. It has the same shape as
 * IntegrationExceptionDto, and only the result type set by the base constructor tells the two
 * apart.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

[ProtoContract]
public class InternalExceptionDto : BaseResponseDto
{
    /// <summary>
    /// Nulls are accepted here, but ValidateData fails on JSON of this type whose Message, Source
    /// or StackTrace is missing.
    /// </summary>
    public InternalExceptionDto(string? message, string? source, string? stackTrace, Guid? errorCode) : base(
        TryResultTypes.InternalException)
    {
        Message = message;
        Source = source;
        StackTrace = stackTrace;
        ErrorCode = errorCode;
    }

    private InternalExceptionDto() { }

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
        return new InternalExceptionDto(Message, Source, StackTrace, ErrorCode);
    }

    /// <summary>
    /// ResultType comes first, so an IntegrationExceptionDto with the same four values yields
    /// different components.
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
