using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.MessageQueue.Models.Reservations
{
    /// <summary>
    /// Represents a payment record attached to a reservation.
    /// Each payment corresponds to a checkout created in the Sales service.
    /// </summary>
    [ProtoContract]
    public class ReservationPayment
    {
        /// <summary>
        /// Every field is written as it is given, with no checks, so a null checkout id or a zero
        /// amount is stored unchanged.
        /// </summary>
        public ReservationPayment(
            ReservationPaymentKinds kind,
            Guid? checkoutId,
            decimal amount,
            decimal reservationFee,
            ReservationPaymentStatuses status)
        {
            Kind = kind;
            CheckoutId = checkoutId;
            Amount = amount;
            ReservationFee = reservationFee;
            Status = status;
        }

        /// <summary>
        /// protobuf-net builds the object through this public constructor and then fills each
        /// tagged property.
        /// </summary>
        public ReservationPayment() { }

        /// <summary>Gets or sets the kind of payment.</summary>
        [ProtoMember(1)]
        public ReservationPaymentKinds Kind { get; set; }

        /// <summary>
        /// Gets or sets the checkout ID from the Sales service.
        /// May be null if the checkout was not yet created.
        /// </summary>
        [ProtoMember(2)]
        public Guid? CheckoutId { get; set; }

        /// <summary>Gets or sets the payment amount.</summary>
        [ProtoMember(3)]
        public decimal Amount { get; set; }

        /// <summary>Gets or sets the reservation fee.</summary>
        [ProtoMember(4)]
        public decimal ReservationFee { get; set; }

        /// <summary>Gets or sets the payment status.</summary>
        [ProtoMember(5)]
        public ReservationPaymentStatuses Status { get; set; }
    }
}
