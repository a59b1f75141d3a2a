/*
 * Records a discount being attached to one outlet as a message that protobuf-net reads and writes
 * by member tag and Newtonsoft.Json rebuilds through the marked constructor. Each value is set
 * once in the constructor, and only SourceModified can be reassigned from outside.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Discounts
{
	[ProtoContract]
	public class DiscountAddedToOutletAuditLogEvent : IDiscountAuditLogEvent
	{
		[JsonConstructor]
		public DiscountAddedToOutletAuditLogEvent(
			Guid discountId,
			Guid tenantId,
			Guid outletId,
			string name,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.DiscountId = discountId;
			this.TenantId = tenantId;
			this.OutletId = outletId;
			this.Name = name;
			this.AuditLogMetadata = auditLogMetadata;
			this.SourceModified = sourceModified;
		}

		/// <summary>
		/// Tag numbers, not declaration order, define the protobuf layout, so renumbering a member
		/// breaks reading of events already stored.
		/// </summary>
		[ProtoMember(1)]
		public Guid DiscountId { get; private set; }

		[ProtoMember(2)]
		public Guid TenantId { get; private set; }

		[ProtoMember(3)]
		public Guid OutletId { get; private set; }

		[ProtoMember(4)]
		public string Name { get; private set; }

		[ProtoMember(5)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }
		
		[ProtoMember(6)]
		public DateTime SourceModified { get; set; }

		private DiscountAddedToOutletAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 0);
	}
}
