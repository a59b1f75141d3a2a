/*
 * Holds basic-auth credentials and offers static helpers that validate a user and split a Base64
 * "user:password" value. Through IBasicAuthUser, callers see the identity but not the password.
 */
using Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

namespace Weltetor.Wildcat.Shared.Authentication.Services;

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
    public string Name { get; set; }
    public string UserName { get; set; }
    public string Password { get; set; }

    public static bool IsValidUser(BasicAuthUser basicAuthUser)
    {
        // Valid only when the user is non-null with a non-empty Id and non-empty Name, UserName
        // and Password.
        return basicAuthUser != null &&
               basicAuthUser.Id != Guid.Empty &&
               !string.IsNullOrEmpty(basicAuthUser.Name) &&
               !string.IsNullOrEmpty(basicAuthUser.UserName) &&
               !string.IsNullOrEmpty(basicAuthUser.Password);
    }

    /// <summary>
    /// Returns null for null input or when the decoded UTF-8 text doesn't split on ':' into exactly
    /// two parts. For example, "alice:secret" gives (alice, secret), while a value with a second
    /// ':' gives null. Text that isn't Base64 makes Convert.FromBase64String throw FormatException.
    /// </summary>
    public static KeyValuePair<string, string>? GetUsernameAndPassword(String base64)
    {
        if (base64 == null)
        {
            return default;
        }

        // decode authentication header
        byte[] decodedBytes = Convert.FromBase64String(base64);
        string[] usernamePassword = System.Text.Encoding.UTF8.GetString(decodedBytes).Split(':');

        // check if username and password are in correct format
        if (usernamePassword.Length != 2)
        {
            return default;
        }

        return new KeyValuePair<string, string>(usernamePassword[0], usernamePassword[1]);
    }

    public override string ToString()
    {
        // Produces Name-Id, for example "Alice-<guid>".
        return $"{Name}-{Id}";
    }
}
