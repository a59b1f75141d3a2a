/*
 * Both methods return arrays of paired entity and request types.
 */
using System;

namespace Weltetor.Wildcat.Shared.Cache.Services;

public interface ICacheTypeService
{
    (Type EntityType, Type RequestType)[] GetAttachedEntityTypes();

    (Type EntityType, Type RequestType)[] GetCacheKeyAttachedEntityTypes();
}
