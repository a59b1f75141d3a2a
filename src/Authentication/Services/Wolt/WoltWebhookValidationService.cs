/*
 * Checks that a webhook JWT is signed with HMAC-SHA256 under the shared secret. Issuer, audience
 * and lifetime are not checked, so only the signature decides.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Weltetor.Wildcat.Shared.Authentication.Services.Wolt;

public class WoltWebhookValidationService
{
    public static async Task<bool> ValidateRequestAsync(string? secretKey, string? tokenPayload, CancellationToken cancellationToken)
    {
        // A null or empty key, or one shorter than 50 characters, throws ArgumentException rather
        // than returning false.
        if (string.IsNullOrEmpty(secretKey) || secretKey.Length < 50)
        {
            throw new ArgumentException("secretKey length should be minimum 50 characters");
        }

        var jwt = new JwtSecurityTokenHandler();
        var secret = new HMACSHA256(Encoding.UTF8.GetBytes(secretKey));

        var validationParameters = new TokenValidationParameters
        {
            ValidateAudience = false,
            ValidateIssuer = false,
            ValidateLifetime = false,
            IssuerSigningKey = new SymmetricSecurityKey(secret.Key),
            ValidateIssuerSigningKey = true,
            ClockSkew = TimeSpan.Zero
        };
        
        // A token that fails signature validation yields IsValid false in the returned result.
        var validationResult = await jwt.ValidateTokenAsync(tokenPayload, validationParameters);
        return validationResult.IsValid;
    }
}
