/*
 * Adds tenant user, admin or customer claims for a uid; only the customer claim has a delete
 * method.
 */
using System.Threading.Tasks;

namespace Weltetor.Wildcat.Shared.Authentication.Services.AuthenticationProviders;

public interface IProviderCustomClaimService
{
    Task AddTenantUserClaim(string uid);
    Task AddAdminClaim(string uid);
    Task AddCustomerClaim(string uid);
    Task DeleteCustomerClaim(string uid);
}
