/*
 * Header names that clients send, both written as lowercase strings.
 */
namespace Weltetor.Wildcat.Shared.Constants;

public static class ClientHeaders
{
 /// <summary>
 /// Exclude Log
 /// </summary>
 public const string ExcludeLogs = "excludelogs";

  public const string PreOrderToken = "preorder-token";
}
