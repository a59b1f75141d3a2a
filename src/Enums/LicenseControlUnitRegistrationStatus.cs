/*
 * Failures are negative and None is 0; the pending and settled states count up from 1 to 4.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum LicenseControlUnitRegistrationStatus
{
  UnRegistrationFailed = -2,
  RegistrationFailed = -1,

  None = 0,
  UnRegistrationPending = 1,
  UnRegistered = 2,
  RegistrationPending = 3,
  Registered = 4
}
