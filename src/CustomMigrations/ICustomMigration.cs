using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.CustomMigrations;

/// <summary>
/// Implementations describe one startup migration. Name is the key that is recorded once it has
/// run.
/// </summary>
public interface ICustomMigration
{
  /// <summary>
  /// This Id is used to lock the migration when necessary
  /// </summary>
  Guid LockId { get; }

  /// <summary>
  /// Migration name should be unique.
  /// </summary>
  string Name { get; }

  /// <summary>
  /// IsSingle if false is picked when considering multi-tenancy. 
  /// When set to false a database is picked to be executed with this migration.
  /// </summary>
  bool IsSingle { get; }

  /// <summary>
  /// Order number tells how first or last this migration will start. This will not allow other migration to cut first on the pre-set migration
  /// </summary>
  SortPosition Position { get; }

  /// <summary>
  /// If this is on this will allow the migration to execute as background process on start-up and will not stop the service from executing only.
  /// This will not prevent the service from reporting as healthy.
  /// </summary>
  bool RunAsync { get; }

  /// <summary>
  /// If this is on this will prevent host from starting as healthy until this migration reports DONE.
  /// </summary>
  bool WaitWithExecution { get; }

  /// <summary>
  /// A migration should honour the token, because with RunAsync it may still be running when the
  /// host shuts down.
  /// </summary>
  Task ExecuteAsync(CancellationToken cancellationToken);
}
