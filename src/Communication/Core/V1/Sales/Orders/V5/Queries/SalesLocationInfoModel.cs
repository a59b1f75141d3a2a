/*
 * Pairs a sales location type with an optional location id; the private constructor is there for
 * the serializer.
 */
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class SalesLocationInfoModel
{
    public SalesLocationInfoModel(SalesLocationTypes type, Guid? salesLocationId)
    {
        Type = type;
        SalesLocationId = salesLocationId;
    }

    private SalesLocationInfoModel()
    {
        
    }

    [ProtoMember(1)]public SalesLocationTypes Type { get; private set; }
    /// <summary>
    /// Unlike Type, SalesLocationId has a protected setter, so a derived class may change it after
    /// construction.
    /// </summary>
    [ProtoMember(2)]public Guid? SalesLocationId { get; protected set; }
}
