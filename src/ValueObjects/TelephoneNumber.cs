/*
 * Wraps a phone number that must be in international form, with a leading plus, and must pass
 * libphonenumber validation. The string is stored exactly as given, not reformatted, and both
 * equality and ToString use it.
 */
using Weltetor.Wildcat.Shared.Exceptions;
using Newtonsoft.Json;
using PhoneNumbers;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class TelephoneNumber : ValueObject<TelephoneNumber>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public TelephoneNumber(string number)
    {
        Number = Validate(number);
    }

    private TelephoneNumber()
    {
    }

    [ProtoMember(1)] public string Number { get; private set; }

    public override TelephoneNumber CopyOf() => new(Number);

    public override string ToString()
    {
        return Number;
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Number;
    }

    private static string Validate(string number)
    {
        if (string.IsNullOrEmpty(number))
        {
            throw new BadRequestException("Phone number cannot be null or empty.");
        }

        if (!number.StartsWith("+"))
        {
            throw new BadRequestException("Phone number must include country code.");
        }

        var phoneUtil = PhoneNumberUtil.GetInstance();
        // An empty default region is passed because the leading plus already supplies the country
        // code. Unparseable input raises the library's parse exception here, not a
        // BadRequestException.
        var parsedNumber = phoneUtil.Parse(number, string.Empty);

        if (!phoneUtil.IsValidNumber(parsedNumber))
        {
            throw new BadRequestException("Phone number is not valid for the country code.");
        }

        return number;
    }
}
