/*
 * Base of the response results, holding only a result type on protobuf tag 1; subtypes that add
 * fields number them from 2. ValidateData checks a JSON response before use: it reads the result
 * type from a base parse, then for error result types parses the same text again as the matching
 * subtype and requires its text fields. The error subtypes override CopyOf and
 * GetEqualityComponents to add their own fields.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Enums;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.IntegrationLogs;

[ProtoContract(IgnoreUnknownSubTypes = true)]
public class BaseResponseDto : Dto<BaseResponseDto>
{
    public BaseResponseDto(TryResultTypes resultType)
    {
        ResultType = resultType;
    }

    protected BaseResponseDto()
    {
    }

    [ProtoMember(1)]
    public TryResultTypes ResultType { get; set; }

    /// <summary>
    /// Throws ArgumentNullException when a parse yields null or a required field is missing:
    /// Message for BadRequest, and Message, Source and StackTrace for both exception types. Any
    /// other result type, such as Pending or Successful, passes with no field checks. Example: a
    /// BadRequest payload with a Message but no ValidationDetails or ErrorCode passes and returns
    /// BadRequest.
    /// </summary>
    public static TryResultTypes ValidateData(string data)
    {
        BaseResponseDto baseDto = JsonConvert.DeserializeObject<BaseResponseDto>(data)
                      ?? throw new ArgumentNullException(nameof(baseDto));
        switch (baseDto.ResultType)
        {
            case TryResultTypes.BadRequest:
                BadRequestDto badRequestDto = JsonConvert.DeserializeObject<BadRequestDto>(data)
                                    ?? throw new ArgumentNullException(nameof(badRequestDto));
                _ = badRequestDto.Message ?? throw new ArgumentNullException(nameof(badRequestDto.Message));
                break;
            case TryResultTypes.InternalException:
                InternalExceptionDto internalExceptionDto = JsonConvert.DeserializeObject<InternalExceptionDto>(data)
                                           ?? throw new ArgumentNullException(nameof(internalExceptionDto));
                _ = internalExceptionDto.Message ??
                    throw new ArgumentNullException(nameof(internalExceptionDto.Message));
                _ = internalExceptionDto.Source ??
                    throw new ArgumentNullException(nameof(internalExceptionDto.Source));
                _ = internalExceptionDto.StackTrace ??
                    throw new ArgumentNullException(nameof(internalExceptionDto.StackTrace));
                break;
            case TryResultTypes.IntegrationException:
                IntegrationExceptionDto integrationExceptionDto = JsonConvert.DeserializeObject<IntegrationExceptionDto>(data)
                                              ?? throw new ArgumentNullException(nameof(integrationExceptionDto));
                _ = integrationExceptionDto.Message ??
                    throw new ArgumentNullException(nameof(integrationExceptionDto.Message));
                _ = integrationExceptionDto.Source ??
                    throw new ArgumentNullException(nameof(integrationExceptionDto.Source));
                _ = integrationExceptionDto.StackTrace ??
                    throw new ArgumentNullException(nameof(integrationExceptionDto.StackTrace));
                break;
        }

        return baseDto.ResultType;
    }

    public override BaseResponseDto CopyOf()
    {
        return new BaseResponseDto(ResultType);
    }

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return ResultType;
    }
}
