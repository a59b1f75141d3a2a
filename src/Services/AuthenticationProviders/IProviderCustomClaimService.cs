/*
 * Adds tenant-user, admin or customer claims to a provider user id. Only the customer claim can be
 * deleted.
 */
namespace Weltetor.Wildcat.Shared.Services.AuthenticationProviders;

public interface IProviderCustomClaimService
{
    Task AddTenantUserClaim(string uid);
    Task AddAdminClaim(string uid);
    Task AddCustomerClaim(string uid);
    Task DeleteCustomerClaim(string uid);
}
