/*
 * Protobuf query that names the tenant, outlet and terminal whose card token is being requested.
 * The public constructor rejects empty ids.
 */
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.AdyenIntegrations.V0.Queries.CardDetail
{
    [ProtoContract]
    public class CardDetailAdyenIntegrationQuery
    {
        public CardDetailAdyenIntegrationQuery(Guid tenantId, Guid outletId, Guid terminalId)
        {
            // The ids are checked in order, and the first empty one throws. The name is passed as
            // the exception message, not as the parameter name.
            if (tenantId == Guid.Empty)
                throw new ArgumentException("tenantId");
            if (outletId == Guid.Empty)
                throw new ArgumentException("outletId");
            if (terminalId == Guid.Empty)
                throw new ArgumentException("terminalId");

            TenantId = tenantId;
            OutletId = outletId;
            TerminalId = terminalId;
        }
        /// <summary>
        /// Used by protobuf-net when it deserializes the query.
        /// </summary>
        private CardDetailAdyenIntegrationQuery()
        {
        }

        [ProtoMember(1)]
        public Guid TenantId { get; }

        [ProtoMember(2)]
        public Guid OutletId { get; }

        [ProtoMember(3)]
        public Guid TerminalId { get; }

    }

}
