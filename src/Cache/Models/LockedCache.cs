/*
 * A Redis-stored record that pairs a Guid with an object type name, serialized by protobuf and
 * kept under a key built from the id alone.
 */
using Weltetor.Wildcat.Shared.Databases;
using Weltetor.Wildcat.Shared.Dtos;
using Weltetor.Wildcat.Shared.Extensions;

namespace Weltetor.Wildcat.Shared.Cache.Models;

using ProtoBuf;

[ProtoContract]
[DatabaseModelProperties(DatabaseType.Redis, Version = "1.0")]
public class LockedCache : Dto<LockedCache>, ICacheableDto
{
   public LockedCache(Guid id, string objectType)
   {
      Id = id;
      ObjectType = objectType;
   }

   private LockedCache()
   {
   }

   public static bool ReplaceIfExists => true;

   [ProtoMember(1)]
   public Guid Id { get; set; }

   [ProtoMember(2)]
   public string ObjectType { get; set; }

   public static string CacheKey(Guid id)
   {
      return $"lock:{id}";
   }

   /// <inheritdoc />
   public Version GetDtoVersion()
   {
      return GetType().GetHighestDatabaseVersion();
   }

   /// <inheritdoc />
   public override LockedCache CopyOf()
   {
      return new LockedCache(Id, ObjectType);
   }

   /// <summary>
   /// CopyOf and this list both cover only Id and ObjectType, so a new field must be added to both
   /// to take part in copies and comparisons.
   /// </summary>
   protected override IEnumerable<object> GetEqualityComponents()
   {
      yield return Id;
      yield return ObjectType;
   }
}
