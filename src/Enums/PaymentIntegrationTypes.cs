/*
 * Values start at 1, so 0 matches no member.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum PaymentIntegrationTypes
{
  AdyenECOM = 1,
  AdyenPOS = 2
}
