namespace Weltetor.Wildcat.Shared.Services.ErrorCodes;

/// <summary>
/// This class is used to store information about error codes 
/// </summary>
public class ErrorCodeInfo
{
  /// <summary>
  /// Holds the static fields of one error-code type, keyed by their Guid value.
  /// </summary>
  public ErrorCodeInfo(string name, Dictionary<Guid, string> errorCodes)
  {
    Name = name;
    ErrorCodes = errorCodes;
  }

  public string Name { get; }
  public Dictionary<Guid, string> ErrorCodes { get; }
}
