/*
 * Loads an entity and reads its fields or sub-entities; Load and RegisterType return the loader
 * itself, so calls can be chained.
 */
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.Models;

public interface IEntityLoader
{
    IEntityLoader Load(IEntity entity);

    T GetField<T>(string name);

    IEnumerable<T> GetSubEntities<T>(string discriminatorFieldName) where T : IEntity;

    IEnumerable<string> GetAllFields();

    IEntityLoader RegisterType<T>(Func<IEntityLoader, IEntity> constructor) where T : IEntity;
}
