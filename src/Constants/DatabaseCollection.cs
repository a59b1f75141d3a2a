namespace Weltetor.Wildcat.Shared.Constants;

public static class DatabaseCollection
{
  /// <summary>
  /// nameof ties each collection name to its identifier, so renaming the constant also renames the
  /// collection that stored data lives in.
  /// </summary>
  public const string ApiToken = nameof(ApiToken);
  public const string TenantUser = nameof(TenantUser);
  public const string AdminUser = nameof(AdminUser);
  public const string IdentityUser = nameof(IdentityUser);
  public const string CompanyMember = nameof(CompanyMember);
  public const string Company = nameof(Company);
  public const string Customer = nameof(Customer);
  public const string Outlet = nameof(Outlet);

  /// <summary>
  /// This value is in seconds: 86400 is 24 hours, the same as TimeConstants.Secs24Hours. The
  /// entries below, 3600, are one hour, the same as Secs60Mins.
  /// </summary>
  public const long TimeToLiveApiToken = 86400;
  public const long TimeToLiveTenantUser = 3600;
  public const long TimeToLiveAdminUser = 3600;
  public const long TimeToLiveIdentityUser = 3600;
  public const long TimeToLiveCompanyMember = 3600;
  public const long TimeToLiveCompany = 3600;
  public const long TimeToLiveCustomer = 3600;
  public const long TimeToLiveOutlet = 3600;
}
