/*
 * Describes a rejected request with an optional message, validation details and error code. It can
 * be serialized through protobuf-net and either JSON library.
 */
using ProtoBuf;
using Newtonsoft.Json;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class BadRequestObject : ValueObject<BadRequestObject>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public BadRequestObject(string? message, string? validationDetails, Guid? errorCode)
    {
        Message = message;
        ValidationDetails = validationDetails;
        ErrorCode = errorCode;
    }
    /// <summary>
    /// ErrorCode stays null with this overload, so CopyOf and GetEqualityComponents carry it as
    /// null.
    /// </summary>
    public BadRequestObject(string? message, string? validationDetails)
    {
        Message = message;
        ValidationDetails = validationDetails;
    }
    private BadRequestObject()
    {
    }
    [ProtoMember(tag: 1)]
    public string? Message { get; private set; }
    [ProtoMember(tag: 2)]
    public string? ValidationDetails { get; private set; }
    [ProtoMember(tag: 3)]
    public Guid? ErrorCode { get; private set; }

    /// <summary>
    /// The copy keeps all three values, including a null ErrorCode.
    /// </summary>
    public override BadRequestObject CopyOf() => new(Message, ValidationDetails, ErrorCode);
    protected override IEnumerable<object?> GetEqualityComponents()
    {
        yield return Message;
        yield return ValidationDetails;
        yield return ErrorCode;
    }
}
