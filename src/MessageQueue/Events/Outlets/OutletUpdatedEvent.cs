/*
 * Event holding an outlet's new and previous state, built from JSON through the two-argument
 * constructor or from protobuf through tags 1 and 2; it reports version 3.0.
 */
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Outlets;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Outlets;

[ProtoContract]
public class OutletUpdatedEvent : BaseEvent
{
    [JsonConstructor]
    public OutletUpdatedEvent(Outlet outlet, Outlet oldOutlet)
    {
        Outlet = outlet;
        OldOutlet = oldOutlet;
    }

    private OutletUpdatedEvent()
    {
    }

    [ProtoMember(1)] public Outlet Outlet { get; set; }

    [ProtoMember(2)] public Outlet OldOutlet { get; set; }

    public override Version GetDtoVersion()
    {
        return new Version(3, 0);
    }

    protected override IEnumerable<Version> GetSubVersions()
    {
        // Only the new Outlet's version is yielded; OldOutlet contributes none.
        yield return Outlet.GetDtoVersion();
    }
}
