/*
 * Abstract base for a migration step: subclasses give its name, ordering position and flags, and
 * do the work in ExecuteAsync, which receives a manager and a migration data record.
 */
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

public abstract class MongoDbMigration
{
  public abstract string Name { get; }

  public abstract bool IsSingle { get; }

  public abstract SortPosition Position { get; }

  public abstract bool RunAsync { get; }

  public abstract Task ExecuteAsync(MongoDbMigrationManager mongoDbMigrationManager, MongoDbMigrationData mongoDbMigrationData, CancellationToken cancellationToken);
}
