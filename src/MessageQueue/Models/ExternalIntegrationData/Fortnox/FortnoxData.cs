/*
 * Holds the token values kept for a Fortnox connection and wraps them in FortnoxData so that the
 * integration record can carry them. Both are plain settable classes with parameterless
 * constructors for deserializers.
 */
namespace Weltetor.Wildcat.Shared.MessageQueue.Models.ExternalIntegrationData.Fortnox;

public class FortnoxAuthToken
{
    public FortnoxAuthToken(string accessToken, string refreshToken, string scope, int expiresIn, string tokenType)
    {
        AccessToken = accessToken;
        RefreshToken = refreshToken;
        Scope = scope;
        ExpiresIn = expiresIn;
        TokenType = tokenType;
    }

    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
    public string Scope { get; set; }
    /// <summary>
    /// ExpiresIn is stored as given, and no issue time is kept beside it in this class.
    /// </summary>
    public int ExpiresIn { get; set; }
    public string TokenType { get; set; }

    public FortnoxAuthToken()
    {
    }
}


public class FortnoxData
{
    public FortnoxData(FortnoxAuthToken authToken)
    {
        AuthToken = authToken;
    }

    public FortnoxAuthToken AuthToken { get; set; }

    public FortnoxData()
    {
    }
}
