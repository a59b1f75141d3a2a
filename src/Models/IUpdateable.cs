/*
 * Entity with an id that can be updated from any IEntityDto.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models;

public interface IUpdateable
{
    Guid Id { get; }

    void Update(IEntityDto dto);
}
