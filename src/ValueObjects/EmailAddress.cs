using System.Net.Mail;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

/// <summary>
/// A valid e-mail address, stored trimmed. Unknown holds an empty address.
/// </summary>
[ProtoContract]
public class EmailAddress : ValueObject<EmailAddress>
{
    public EmailAddress(string email)
    {
        var trimmed = email?.Trim();
        if (!IsValidEmail(trimmed))
        {
            throw new ArgumentException($"'{email}' is not a valid e-mail address.", nameof(email));
        }

        Email = trimmed;
    }

    /// <summary>
    /// Used by protobuf and JSON, which read back the address they wrote, <see cref="Unknown"/> included.
    /// </summary>
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    private EmailAddress()
    {
    }

    public static EmailAddress Unknown => new() { Email = string.Empty };

    [ProtoMember(1)]
    [JsonProperty]
    [System.Text.Json.Serialization.JsonInclude]
    public string Email { get; private set; }

    public static bool IsValidEmail(string? email)
    {
        if (string.IsNullOrWhiteSpace(email))
        {
            return false;
        }

        return MailAddress.TryCreate(email, out var address) && address.Address == email && address.Host.Contains('.');
    }

    public override EmailAddress CopyOf() => new() { Email = Email };

    public override string ToString() => Email;

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Email;
    }
}
