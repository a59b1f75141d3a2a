/*
 * Response for a bad request, carrying an optional message, validation details and error code,
 * with ResultType fixed to BadRequest by the base constructor.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

[ProtoContract]
public class BadRequestDto : BaseResponseDto
{
    public BadRequestDto(string? message, string? validationDetails, Guid? errorCode)
        : base(TryResultTypes.BadRequest)
    {
        Message = message;
        ValidationDetails = validationDetails;
        ErrorCode = errorCode;
    }

    private BadRequestDto() { }

    /// <summary>
    /// Tags start at 2 because the base type uses tag 1 for ResultType.
    /// </summary>
    [ProtoMember(2)]
    public string? Message { get; private set; }

    [ProtoMember(3)]
    public string? ValidationDetails { get; private set; }

    [ProtoMember(4)]
    public Guid? ErrorCode { get; private set; }

    public override BaseResponseDto CopyOf()
    {
        return new BadRequestDto(Message, ValidationDetails, ErrorCode);
    }

    /// <summary>
    /// ResultType is yielded first, so a bad request and another result type with equal fields give
    /// different components.
    /// </summary>
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return ResultType;
        yield return Message;
        yield return ValidationDetails;
        yield return ErrorCode;
    }
}
