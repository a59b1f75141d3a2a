/*
 * Storage folder prefixes; the trailing slash lets a file name be appended directly.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public static class MediaFolderPaths
{
  public const string PenguinPickupCodes = $"penguin/pickup-codes/";
}
