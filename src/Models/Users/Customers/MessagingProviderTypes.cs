/*
 * Push messaging providers; Firebase is zero and therefore the default value.
 */
namespace Weltetor.Wildcat.Shared.Models.Users.Customers;

public enum MessagingProviderTypes
{
	Firebase = 0,
	OneSignal = 1,
}
