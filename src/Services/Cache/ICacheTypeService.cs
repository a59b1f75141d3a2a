/*
 * Returns arrays of Type pairs, each a key type with its payload type.
 */
namespace Weltetor.Wildcat.Shared.Services.Cache;

public interface ICacheTypeService
{
    (Type Key, Type Payload)[] GetAttachedEntityTypes();
    (Type Key, Type Payload)[] GetCacheKeyAttachedEntityTypes();
}
