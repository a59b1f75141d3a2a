/*
 * Value class kinds, with Undefined as the zero default.
 */
namespace Weltetor.Wildcat.Shared.MongoDb.Extensions;

public enum ValueClassType
{
    Undefined,
    Simple,
    Document,
    Array,
    Json
}
