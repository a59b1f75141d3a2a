/*
 * Protobuf-serialized Redis DTO recording a lock on an object: its Guid and a type name. It is
 * stored under a key built from the id.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Models.Cache;

[ProtoContract]
[DatabaseModelProperties(DatabaseType.Redis, Version = "1.0")]
public class LockedCache: Dto<LockedCache>, ICacheableDto
{
    public static bool ReplaceIfExists => true;
    
    public LockedCache(Guid id, string objectType)
    {
        Id = id;
        ObjectType = objectType;
    }

    [ProtoMember(1)] 
    public Guid Id { get; set; }

    [ProtoMember(2)] 
    public string ObjectType { get; set; }


    /// <summary>
    /// For a Guid g the key is "lock:" followed by g's default hyphenated 36-character string.
    /// </summary>
    public static string CacheKey(Guid id)
    {
        return $"lock:{id}";
    }
    
    public Version GetDtoVersion()
    {
       return GetType().GetHighestDatabaseVersion()!;
    }
    
    private LockedCache()
    {
    }

    /// <summary>
    /// Two locks are equal only when both Id and ObjectType match.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Id;
        yield return ObjectType;
    }

    public override LockedCache CopyOf()
    {
        return new LockedCache
        (
            Id,
            ObjectType
        );
    }
}
