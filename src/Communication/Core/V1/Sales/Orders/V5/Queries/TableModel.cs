/*
 * Identifies a table by its id and its number; both are set once, by the constructor or by the
 * serializer.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries;

[ProtoContract]
public class TableModel
{
    public TableModel(Guid id, int number)
    {
        Id = id;
        Number = number;
    }
    
    private TableModel() { }
    
    [ProtoMember(1)]
    public Guid Id { get; private set; }
    
    [ProtoMember(2)]
    public int Number { get; private set; }
}
