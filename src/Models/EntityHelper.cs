/*
 * Walks an entity graph by reflection. It collects an entity and every entity reachable through
 * its readable properties, whether a property holds an entity directly or a collection of entities
 * with a single type argument. The shared doneList both gathers the results and stops revisits, so
 * cycles end. ForAllEntities runs an action on each collected entity and starts a fresh list for
 * every root.
 */
using System.Collections;
using System.Reflection;

namespace Weltetor.Wildcat.Shared.Models;

public static class EntityHelper
{
    public static T ForAllEntities<T>(T entity, Action<IEntity> action) where T : IEntity
    {
        foreach (var item in GetAllEntities(entity, new LinkedList<IEntity>()))
        {
            action(item);
        }
        
        return entity;
    }
    
    public static List<T> ForAllEntities<T>(List<T> entities, Action<IEntity> action) where T : IEntity
    {
        foreach (var entity in entities)
        {
            foreach (var item in GetAllEntities(entity, new LinkedList<IEntity>()))
            {
                action(item);
            }
        }
        
        return entities;
    }
    
    /// <summary>
    /// Works depth first, and each newly seen entity goes to the front of doneList, so the list
    /// ends up in reverse visiting order. Example: a root A holding B, which holds C, gives C, B,
    /// A, so ForAllEntities acts on C first and A last.
    /// </summary>
    public static LinkedList<IEntity> GetAllEntities<T>(T entity, LinkedList<IEntity> doneList) where T : IEntity
    {
        if (entity == null)
        {
            return doneList;
        }

        if (doneList.Contains(entity))
        {
            return doneList;
        }

        doneList.AddFirst(entity);

        foreach (var property in entity.GetType().GetProperties())
        {
            // Only collections with exactly one generic argument that is an entity type, such as
            // List<T>, are walked. Arrays have no generic arguments and dictionaries have two, so
            // entities inside them are skipped.
            if (property.CanRead)
            {
                if (typeof(IEntity).IsAssignableFrom(property.PropertyType))
                {
                    var childEntity = property.GetValue(entity) as IEntity;
                    GetAllEntities(childEntity, doneList);
                }
                else if (typeof(IEnumerable).IsAssignableFrom(property.PropertyType) 
                    && property.PropertyType.GenericTypeArguments != null 
                    && property.PropertyType.GenericTypeArguments.Length == 1
                    && typeof(IEntity).IsAssignableFrom(property.PropertyType.GenericTypeArguments[0]))
                {
                    var list = property.GetValue(entity) as IEnumerable;
                    if (list != null)
                    {
                        foreach (var item in list)
                        {
                            GetAllEntities(item as IEntity, doneList);
                        }
                    }
                }
            }
        }
        
        return doneList;
    }
}
