namespace Weltetor.Wildcat.Shared.CustomMigrations;

/// <summary>
/// This repository is only created exclusively for custom migration history
/// We reason to use the base next to standard migrations is that
/// 1. standard migration uses Microsoft.Extensions.Core
/// 2. EFCore packages take many extra megabytes for us when all we need is to write the code name
///   and name a database
/// </summary>
public interface ICustomMigrationRepository
{
  /// <summary>
  /// Use Add method to mark migration as ran after successful run.
  /// If this method is used on start-up it is recommended to used it as last procedure inside 'ExecuteAsync' method
  /// </summary>
  void Add(string migrationName);
}
