/*
 * Lists company match keys; BusinessNumber, declared first, is the zero default.
 */
namespace Weltetor.Wildcat.Shared.Communication.User.V1.Companies.V1.Queries.Match
{
    public enum CompanyMatchKeys
    {
        BusinessNumber,
        Name,
        NamePrefix,
        EmailDomain,
        Phone
    }
}
