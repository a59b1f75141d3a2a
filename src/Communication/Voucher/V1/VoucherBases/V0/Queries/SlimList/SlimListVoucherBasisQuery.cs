/*
 * Query message for the slim form of chosen voucher bases within an outlet. It carries the outlet
 * id plus a list of voucher-basis ids.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Voucher.V1.VoucherBases.V0.Queries.SlimList
{
    [ProtoContract]
    public class SlimListVoucherBasisQuery
    {
        public SlimListVoucherBasisQuery(Guid outletId, List<Guid> voucherBasisIds)
        {
            OutletId = outletId;
            // Stores the caller's list reference as given, including null.
            VoucherBasisIds = voucherBasisIds;
        }

        /// <summary>
        /// Starts with an empty list so that a message carrying no ids deserializes to an empty
        /// list rather than null.
        /// </summary>
        private SlimListVoucherBasisQuery() 
        {
            VoucherBasisIds = new List<Guid>();
        }

        [ProtoMember(1)]
        public Guid OutletId { get; private set; }

        [ProtoMember(2)]
        public List<Guid> VoucherBasisIds { get; private set; }
    }
}
