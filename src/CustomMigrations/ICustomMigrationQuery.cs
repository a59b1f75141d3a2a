using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.CustomMigrations;

public interface ICustomMigrationQuery : IBaseQuery<CustomMigrationDto, CustomMigrationDto>
{
  /// <summary>
  /// Use this method to check if migration has been already ran.
  /// </summary>
  Task<bool> AnyByNameAsync(string name, CancellationToken cancellationToken);
  /// <summary>
  /// GetAllAsync returns every recorded migration with no filter.
  /// </summary>
  Task<List<CustomMigrationDto>> GetAllAsync(CancellationToken cancellationToken);
}
