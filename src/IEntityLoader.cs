using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared;

public interface IEntityLoader
{
    /// <summary>
    /// Returns NEW entity loader instance for the given entity.
    /// // Following example loads Guid Id field of the entity with type EntityTypes.PromotionLink from the entity (entity must be of that type).
    /// This example assumes "Id" field: entity.GetFieldValue("Id").
    /// which is the same as executing: entityLoader.Load(entity).GetField<Guid>("Id");
    /// </summary>
    IEntityLoader Load(IEntity entity);

    /// <summary>
    /// Returns requested field as strongly typed value.
    /// Will return null if field is not found.
    /// </summary>
    T GetField<T>(string name);

    /// <summary>
    /// Returns child entity collection
    /// </summary>
    IEnumerable<T> GetSubEntities<T>(string discriminatorFieldName) where T : IEntity;

    /// <summary>
    /// Will return all field names for the current entity.
    /// </summary>
    IEnumerable<string> GetAllFields();

    /// <summary>
    /// Registers constructor for the given type.
    /// </summary>
    IEntityLoader RegisterType<T>(Func<IEntityLoader, IEntity> constructor) where T : IEntity;
}
