/*
 * Integration is 0 and therefore the default; AddOn is 1.
 */
namespace Weltetor.Wildcat.Shared.Enums;

public enum IntegrationModes
{
  Integration = 0,
  AddOn = 1
}
