/*
 * Slim voucher returned when a settlement-report voucher is created. It holds a published date, a
 * description, series and number strings, and a read-only collection of VoucherItemSlimModel
 * lines. The scalar properties have public setters, while the item collection can only be replaced
 * through the constructor or deserialization.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0
{
    [ProtoContract]
    public class VoucherSlimModel
    {
        public VoucherSlimModel(
            DateTime publishedDate,
            string description,
            string voucherSeries,
            string voucherNumber,
            IReadOnlyCollection<VoucherItemSlimModel> voucherItems
        )
        {
            PublishedDate = publishedDate;
            Description = description;
            VoucherSeries = voucherSeries;
            VoucherNumber = voucherNumber;
            // Stores the caller's collection reference as given, including null.
            VoucherItems = voucherItems;
        }

        /// <summary>
        /// VoucherItems is not initialized here and stays null unless protobuf-net fills it.
        /// </summary>
        private VoucherSlimModel() 
        {
        }

        [ProtoMember(1)]
        public DateTime PublishedDate { get; set; }
        
        [ProtoMember(2)]
        public string Description { get; set; }
        
        /// <summary>
        /// Series and number are carried as strings, so their format is not checked here.
        /// </summary>
        [ProtoMember(3)]
        public string VoucherSeries { get; set; }
        
        [ProtoMember(4)]
        public string VoucherNumber { get; set; }
        
        /// <summary>
        /// Exposed as IReadOnlyCollection, so callers cannot add or remove lines through this
        /// property.
        /// </summary>
        [ProtoMember(5)]
        public IReadOnlyCollection<VoucherItemSlimModel> VoucherItems { get; private set; }
    }
}
