/*
 * Carries one entity to event handlers; the entity can be replaced through its setter.
 */
using System;

namespace Weltetor.Wildcat.Shared.Models;

public class BeforeEventsDispatchArgs : EventArgs
{
    public BeforeEventsDispatchArgs(IEntity entity)
    {
        Entity = entity;
    }

    public IEntity Entity { get; set; }
}
