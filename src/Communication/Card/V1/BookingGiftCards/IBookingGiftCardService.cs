/*
 * Defines the booking gift card operations as a gRPC code-first contract for protobuf-net.Grpc,
 * and the protobuf message that ReturnProductsAsync returns. Every method accepts an optional
 * CallContext. ReturnBookingGiftProductsResponse is built by its public constructor when sending
 * and by its private constructor when deserializing.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0;
using ProtoBuf;
using ProtoBuf.Grpc;

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards
{
    [ServiceContract]
    public interface IBookingGiftCardService
    {
        ValueTask<BookingGiftCardValueResponse> GetValueAsync(BookingGiftCardValueQuery query, CallContext context = default);

        ValueTask<DebitBookingGiftCardResponse> DebitAsync(DebitBookingGiftCardCommand command, CallContext context = default);

        ValueTask<CancelBookingGiftCardResponse> CancelAsync(CancelBookingGiftCardCommand command, CallContext context = default);

        ValueTask<RestoreBookingGiftCardResponse> RestoreAsync(RestoreBookingGiftCardCommand command, CallContext context = default);

        ValueTask<ReturnBookingGiftProductsResponse> ReturnProductsAsync(ReturnBookingGiftProductsCommand command, CallContext context = default);
    }
}

namespace Weltetor.Wildcat.Shared.Communication.Card.V1.BookingGiftCards.V0
{
    [ProtoContract]
    public sealed class ReturnBookingGiftProductsResponse
    {
        /// <summary>
        /// Keeps the passed lines list itself, so a null argument leaves Lines null.
        /// </summary>
        public ReturnBookingGiftProductsResponse(Guid operationId, Guid giftCardId, long returnedAtTicks, DateTime? validUntil, List<BookingGiftProductQuantity> lines)
        {
            OperationId = operationId;
            GiftCardId = giftCardId;
            ReturnedAtTicks = returnedAtTicks;
            ValidUntil = validUntil;
            Lines = lines;
        }

        /// <summary>
        /// Lines starts empty because protobuf writes no field for an empty list. Without this, a
        /// received message with no lines would leave Lines null.
        /// </summary>
        private ReturnBookingGiftProductsResponse()
        {
            Lines = [];
        }

        /// <summary>
        /// ProtoMember numbers are the wire field tags. Renumbering or reusing one breaks peers
        /// that read messages written with the old tags.
        /// </summary>
        [ProtoMember(1)]
        public Guid OperationId { get; private set; }

        [ProtoMember(2)]
        public Guid GiftCardId { get; private set; }

        [ProtoMember(3)]
        public long ReturnedAtTicks { get; private set; }

        [ProtoMember(4)]
        public DateTime? ValidUntil { get; private set; }

        [ProtoMember(5)]
        public List<BookingGiftProductQuantity> Lines { get; private set; }
    }
}
