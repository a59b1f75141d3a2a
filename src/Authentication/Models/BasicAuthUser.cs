/*
 * Represents a configured basic-auth account and decodes the credentials carried in a Basic
 * Authorization header.
 */
namespace Weltetor.Wildcat.Shared.Authentication.Models;

public class BasicAuthUser : IBasicAuthUser
{
    public BasicAuthUser(Guid id, string name, string userName, string password)
    {
        Id = id;
        Name = name;
        UserName = userName;
        Password = password;
    }
    
    public BasicAuthUser()
    {
    }

    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public string UserName { get; set; } = null!;
    public string Password { get; set; } = null!;

    /// <summary>
    /// Valid only with a non-empty Id and non-empty Name, UserName and Password.
    /// </summary>
    public static bool IsValidUser(BasicAuthUser? basicAuthUser)
    {
        return basicAuthUser is not null && basicAuthUser.Id != Guid.Empty && !string.IsNullOrEmpty(basicAuthUser.Name) && !string.IsNullOrEmpty(basicAuthUser.UserName) && !string.IsNullOrEmpty(basicAuthUser.Password);
    }

    /// <summary>
    /// Null input, or text without a colon, gives null; input that is not Base64 throws
    /// FormatException. The split stops at the first colon, so 'ann:a:b' gives ann and a:b.
    /// </summary>
    public static KeyValuePair<string, string>? GetUsernameAndPassword(string? base64)
    {
        if (base64 == null)
        {
            return null;
        }

        byte[] credentialBytes = Convert.FromBase64String(base64);
        var usernameAndPasswordSplit = System.Text.Encoding.UTF8.GetString(credentialBytes).Split(':', 2);

        if (usernameAndPasswordSplit.Length != 2)
        {
            return null;
        }

        return new KeyValuePair<string, string>(usernameAndPasswordSplit[0], usernameAndPasswordSplit[1]);
    }

    /// <summary>
    /// Leaves out the password, which lets the configuration service log users.
    /// </summary>
    public override string ToString()
    {
        return $"{Name}-{Id}";
    }
}
