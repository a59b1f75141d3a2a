/*
 * Groups optional credential settings for each authentication method into one options object. Each
 * method has its own nested settings class, and a method's property stays null when its section is
 * absent from configuration.
 */
using Weltetor.Wildcat.Shared.Authentication.Models;

namespace Weltetor.Wildcat.Shared.Authentication;

public class AuthenticationOptions
{
    /// <summary>
    /// The underscore property names match the snake_case keys of a Google service account key
    /// file, so that JSON shape binds field by field.
    /// </summary>
    public FirebaseCredentialDetails? FirebaseCredentials { get; set; }
    public BasicAuthenticationOptions? BasicCredentials { get; set; }
    public DeliverectAuthenticationOptions? DeliverectCredentials { get; set; }
    public PreOrderAuthenticationOptions? PreOrderCredentials { get; set; }
    public PenguinLockersAuthenticationOptions? PenguinLockersCredentials { get; set; }
    
    

    public AuthenticationOptions()
    {
        
    }

    public class FirebaseCredentialDetails
    {
        public string? Type { get; set; }

        public string? Project_id { get; set; }

        public string? Private_key_id { get; set; }

        public string? Private_key { get; set; }

        public string? Client_email { get; set; }

        public string? Client_id { get; set; }

        public string? Auth_uri { get; set; }

        public string? Token_uri { get; set; }

        public string? Auth_provider_x509_cert_url { get; set; }

        public string? Client_x509_cert_url { get; set; }
    }

    public class BasicAuthenticationOptions
    {
        /// <summary>
        /// A null list and an empty list both mean no basic users are configured.
        /// </summary>
        public List<BasicAuthUser>? Users { get; set; }
    }

    public class DeliverectAuthenticationOptions
    {
        public string? HmacKey { get; set; }
    }

    public class PreOrderAuthenticationOptions
    {
        public string? SecretKey { get; set; }
    }

    public class PenguinLockersAuthenticationOptions
    {
        public string? BearerToken { get; set; }
    }
}
