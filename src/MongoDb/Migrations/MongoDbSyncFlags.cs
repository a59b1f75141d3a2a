/*
 * Bit flags for a sync pass; None is zero, and Forced and Rebuilding can be combined.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Migrations;

[Flags]
public enum MongoDbSyncFlags
{
    None = 0,
    Forced = 1,
    Rebuilding = 2
}
