namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

/// <summary>
/// Ordered from least to most complete; Starting is the default value (zero). Started means the
/// blocking migrations and model registration are done.
/// </summary>
public enum MongoDbMigrationStatus
{
    Starting,
    Started,
    CompletelyFinished
}
