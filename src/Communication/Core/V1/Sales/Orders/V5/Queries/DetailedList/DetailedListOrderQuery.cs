/*
 * Paged request for an outlet's detailed orders, with an optional From time that defaults to null.
 * Limit and Offset page the results; for example, Limit 50 with Offset 100 asks for the third
 * block of fifty.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales.Orders.V5.Queries.DetailedList;

[ProtoContract]
public class DetailedListOrderQuery
{
public DetailedListOrderQuery(Guid outletId, int limit, int offset, DateTime? from = null)
  {
    OutletId = outletId;
    From = from;
    Limit = limit;
    Offset = offset;
  }

  private DetailedListOrderQuery()
  {
  }

  [ProtoMember(1)] public Guid OutletId { get; set; }
  [ProtoMember(2)] public DateTime? From { get; set; }

  [ProtoMember(3)]
  public int Limit { get; set; }

  [ProtoMember(4)]
  public int Offset { get; set; }
}
