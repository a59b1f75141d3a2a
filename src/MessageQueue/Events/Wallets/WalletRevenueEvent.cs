/*
 * Records revenue on a wallet: the wallet ID and the transaction that produced the revenue. It is
 * at version 1.0 and returns an empty sub-version list.
 */
using Weltetor.Wildcat.Shared.MessageQueue;
using Weltetor.Wildcat.Shared.MessageQueue.Models.Wallets;
using ProtoBuf;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Wallets
{
    [ProtoContract]
    public class WalletRevenueEvent : BaseEvent
    {
        public WalletRevenueEvent(Guid walletId, Transaction revenueTransaction)
        {
            WalletId = walletId;
            RevenueTransaction = revenueTransaction;
        }

        public WalletRevenueEvent()
        {
        }

        [ProtoMember(1)]
        public Guid WalletId { get; set; }
        /// <summary>
        /// Carries the full Transaction object, written as a nested value under tag 2.
        /// </summary>
        [ProtoMember(2)]
        public Transaction RevenueTransaction { get; set; }

        public override Version GetDtoVersion()
        {
            return new Version(1, 0);
        }

        protected override IEnumerable<Version> GetSubVersions()
        {
            return Enumerable.Empty<Version>();
        }
    }
}
