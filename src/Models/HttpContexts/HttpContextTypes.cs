/*
 * Kinds of authentication a request context carries, starting at None (zero).
 */
namespace Weltetor.Wildcat.Shared.Models.HttpContexts;

public enum HttpContextTypes
{
    None,
    BearerToken,
    ApiToken,
    BasicAuth
}
