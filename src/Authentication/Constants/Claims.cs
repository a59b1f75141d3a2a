namespace Weltetor.Wildcat.Shared.Authentication.Constants;

/// <summary>
/// The claim strings do not match the member names: Admin is stored as "superadmin", TenantUser as
/// "admin" and Customer as "appuser". Changing a value hides that role on existing users.
/// </summary>
public class Claims
{
    /// <summary>
    /// Global Admin
    /// </summary>
    public const string Admin = "superadmin";

    /// <summary>
    /// Tenant User, Support Staff
    /// </summary>
    public const string TenantUser = "admin";

    /// <summary>
    /// Tenant Customer
    /// </summary>
    public const string Customer = "appuser";
}
