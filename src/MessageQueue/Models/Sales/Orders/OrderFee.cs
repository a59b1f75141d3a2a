/*
 * Describes one fee on an order as a protobuf-net message stored in Order.Fees, with its amounts
 * including and excluding tax and a list of tax lines. The parameterless constructor leaves Name
 * and Taxes null until they are set.
 */
using Weltetor.Wildcat.Shared.Dtos;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Sales.Orders
{
    [ProtoContract]
    public class OrderFee(
        Guid id,
        Guid feeId,
        string name,
        decimal amountInclTax,
        decimal amountExclTax,
        List<OrderTax> taxes) : IMessageQueueDto, IVersionableDto
    {
        public OrderFee() : this(
            default,
            default,
            default!,
            default,
            default,
            default!) { }

        [ProtoMember(1)] public Guid Id { get; set; } = id;
        [ProtoMember(2)] public Guid FeeId { get; set; } = feeId;
        [ProtoMember(3)] public string Name { get; set; } = name;
        [ProtoMember(4)] public decimal AmountInclTax { get; set; } = amountInclTax;
        [ProtoMember(5)] public decimal AmountExclTax { get; set; } = amountExclTax;
        [ProtoMember(6)] public List<OrderTax> Taxes { get; set; } = taxes;

        /// <summary>
        /// Reports a fixed 3.0, independent of the 3.1 reported by the enclosing Order.
        /// </summary>
        public Version GetDtoVersion()
        {
            return new Version(3, 0);
        }
    }
}
