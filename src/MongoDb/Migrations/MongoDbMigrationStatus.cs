namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

/// <summary>
/// Ordered from least to most complete; NotFinished is the default value (zero).
/// </summary>
public enum MongoDbMigrationStatus
{
    NotFinished,
    CriticalFinished,
    CompletelyFinished
}
