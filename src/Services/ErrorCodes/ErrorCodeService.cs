/*
 * Collects error codes by reflection. Every assembly loaded at call time is scanned for types
 * marked with ErrorCode, and each such type's public static fields become a map from their Guid
 * value to the field name. Results are grouped per type under the type's full name.
 */
using System.Reflection;
using Weltetor.Wildcat.Shared.Attributes;
using Serilog;

namespace Weltetor.Wildcat.Shared.Services.ErrorCodes;
public class ErrorCodeService : IErrorCodeService
{
  private readonly ILogger _logger;
  public ErrorCodeService(ILogger logger)
  {
    _logger = logger;
  }

  public async Task<List<ErrorCodeInfo>> GetErrorCodesAsync(CancellationToken cancellationToken)
  {
    await Task.CompletedTask;

    var typesWithErrorCodes = AppDomain.CurrentDomain.GetAssemblies()
      .SelectMany(assembly =>
      {
        try
        {

          return assembly.GetTypes();
        }
        catch (ReflectionTypeLoadException)
        {
          // An assembly whose types fail to load adds nothing, and the scan of the other
          // assemblies continues.
          return Array.Empty<Type>();
        }
      })
      .Where(type => type.IsDefined(attributeType: typeof(ErrorCode), inherit: false));

    var result = new List<ErrorCodeInfo>();
    foreach (var type in typesWithErrorCodes)
    {
      var codes = new Dictionary<Guid, string>();
      foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public))
      {
        // Every public static field of a marked type must hold a Guid; any other value throws when
        // it is unboxed.
        var id = (Guid)field!.GetValue(null);
        var name = field!.Name;
        // When a Guid repeats within one type, the first field is kept and the later one is
        // logged. Repeats across different types are not checked.
        if (!codes.ContainsKey(id))
          codes.Add(id, name);
        else
          _logger.Error($"A dupliate of error code {id} already exists cannot add error {name}");
      }
      result.Add(new(type.FullName!, codes));
    }

    return result;
  }
}
