/*
 * Protobuf command carrying an outlet's accounting settings for one integration type. The settings
 * are split into payment ways, product groups, taxes and fees. The public constructor stores the
 * lists as passed. The private one, used when deserializing, starts every list empty.
 */
using Weltetor.Wildcat.Shared.Enums;
using CorrelationId;
using System;
using System.Collections.Generic;
using ProtoBuf;
namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Integrations.Update
{
    [ProtoContract]
    public class UpdateAccountingDetailsCommand
    {
        /// <summary>
        /// Lists are stored as passed, so a null argument stays null until the command is
        /// serialized.
        /// </summary>
        public UpdateAccountingDetailsCommand(IntegrationTypes type, Guid tenantId, Guid outletId, List<AccountSettingWayOfPaymentModel> wayOfPayments, List<AccountSettingModel> productGroups, List<AccountSettingModel> taxes, List<AccountSettingModel> fees)
        {
            Type = type;
            TenantId = tenantId;
            OutletId = outletId;
            WayOfPayments = wayOfPayments;
            ProductGroups = productGroups;
            Taxes = taxes;
            Fees = fees;
        }
        /// <summary>
        /// Protobuf sends nothing for an empty repeated field, so without these lists a received
        /// command with no taxes, for example, would have a null Taxes list instead of an empty
        /// one.
        /// </summary>
        private UpdateAccountingDetailsCommand() {
            WayOfPayments = new List<AccountSettingWayOfPaymentModel>();
            ProductGroups = new List<AccountSettingModel>();
            Taxes = new List<AccountSettingModel>();
            Fees = new List<AccountSettingModel>();
        }

        [ProtoMember(1)]
        public IntegrationTypes Type { get; set; }

        [ProtoMember(2)]
        public Guid TenantId { get; set; }

        [ProtoMember(3)]
        public Guid OutletId { get; set; }

        [ProtoMember(4)]
        public List<AccountSettingWayOfPaymentModel> WayOfPayments { get; set; }

        [ProtoMember(5)]
        public List<AccountSettingModel> ProductGroups { get; set; }

        [ProtoMember(6)]
        public List<AccountSettingModel> Taxes { get; set; }

        [ProtoMember(7)]
        public List<AccountSettingModel> Fees { get; set; }
    }
}
