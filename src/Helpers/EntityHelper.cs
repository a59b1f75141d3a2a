using System.Collections;
using System.Reflection;
using Weltetor.Wildcat.Shared.Models;

namespace Weltetor.Wildcat.Shared.Helpers;

/// <summary>
/// Walks entity object graphs by reflection so one action can be applied to every reachable
/// IEntity, including those in child collections.
/// </summary>
public static class EntityHelper
{
    // Supports entity trees
    public static T ForAllEntities<T>(T entity, Action<IEntity> action) where T : IEntity
    {
        // A fresh list per call means each entity in this tree is visited once, even if it is
        // reachable along several paths.
        var entities = GetAllEntities(entity, new LinkedList<IEntity>());
        foreach (var item in entities)
        {
            action.Invoke(item);
        }
        return entity;
    }

    // Supports lists of entities
    public static List<T> ForAllEntities<T>(List<T> entities, Action<IEntity> action) where T : IEntity
    {
        foreach (var entity in entities)
        {
            // Each root gets its own done-list, so an entity shared by two roots in the list is
            // visited once per root.
            var allEntities = GetAllEntities(entity, new LinkedList<IEntity>());
            foreach (var item in allEntities)
            {
                action.Invoke(item);
            }
        }
        return entities;
    }

    // Gets all the entities in an entity tree
    public static LinkedList<IEntity> GetAllEntities<T>(T entity, LinkedList<IEntity> doneList) where T : IEntity
    {
        // A null entity or null navigation property ends that branch and leaves the list
        // unchanged.
        if (entity == null)
        {
            return doneList;
        }

        // If the node is already done then stop to avoid circular reference infinite loop
        if (doneList.Contains(entity))
        {
            return doneList;
        }

        // Add to the front of the list
        doneList.AddFirst(entity);

        // Only public instance properties are inspected; fields and non-public properties are
        // never walked.
        var properties = entity.GetType().GetProperties();
        foreach (var property in properties)
        {
            // Properties without getters are not visited
            if (!property.CanRead)
            {
                continue;
            }
            // Single entity properties
            if (typeof(IEntity).IsAssignableFrom(property.PropertyType))
            {
                // The value is read even if the property's declared type is an entity, so a getter
                // that throws stops the whole walk.
                GetAllEntities(property.GetValue(entity) as IEntity, doneList);
            }
            // Entity collection properties
            else if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType) &&
                property.PropertyType.GenericTypeArguments is { Length: 1 } &&
                typeof(IEntity).IsAssignableFrom(property.PropertyType.GenericTypeArguments[0]))
            {
                // Only collections with exactly one generic argument that is an IEntity type are
                // walked; dictionaries and arrays are skipped.
                var pChildren = property.GetValue(entity) as IEnumerable;
                if (pChildren != null)
                {
                    foreach (var item in pChildren)
                    {
                        // Items that are not IEntity become null through the cast and are ignored
                        // by the null check.
                        GetAllEntities(item as IEntity, doneList);
                    }
                }
            }
        }
        // Because entities are added at the front, the last entity reached comes first and the
        // root comes last.
        return doneList;
    }
}
