/*
 * Pairs collection names with a time-to-live in seconds taken from TimeConstants. Each name is the
 * text of its own constant through nameof, so renaming a constant also changes the stored
 * collection name.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public static class DatabaseCollection
{
  /// <summary>
  /// nameof yields the text "ApiToken", so the value always follows the identifier's spelling.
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
  /// These values are in seconds: 24 hours for API tokens, one hour for the entries below.
  /// </summary>
  public const long TimeToLiveApiToken = TimeConstants.Secs24Hours;
  /// <summary>
  /// Each TTL constant pairs with the collection name of the same suffix. Because consts are copied
  /// into callers when they compile, a change in TimeConstants needs dependents to be rebuilt.
  /// </summary>
  public const long TimeToLiveTenantUser = TimeConstants.Secs60Mins;
  public const long TimeToLiveAdminUser = TimeConstants.Secs60Mins;
  public const long TimeToLiveIdentityUser = TimeConstants.Secs60Mins;
  public const long TimeToLiveCompanyMember = TimeConstants.Secs60Mins;
  public const long TimeToLiveCompany = TimeConstants.Secs60Mins;
  public const long TimeToLiveCustomer = TimeConstants.Secs60Mins;
  public const long TimeToLiveOutlet = TimeConstants.Secs60Mins;
}
