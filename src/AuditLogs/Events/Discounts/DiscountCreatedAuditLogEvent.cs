/*
 * Records a discount's creation, carrying its name, type, optional AllValue and the outlets it
 * applies to, for protobuf-net by tag and for Newtonsoft.Json through the marked constructor. The
 * constructor stores each argument as given, with no checks, so a null name, metadata or outlet
 * list passes through unchanged.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Discounts
{
	[ProtoContract]
	public class DiscountCreatedAuditLogEvent : IDiscountAuditLogEvent
	{
		[JsonConstructor]
		public DiscountCreatedAuditLogEvent(
			Guid discountId,
			Guid tenantId,
			string name,
			DiscountTypes type,
			decimal? allValue,
			IReadOnlyCollection<Guid> outletIds,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.DiscountId = discountId;
			this.TenantId = tenantId;
			this.Name = name;
			this.Type = type;
			this.AllValue = allValue;
			this.OutletIds = outletIds;
			this.AuditLogMetadata = auditLogMetadata;
			this.SourceModified = sourceModified;
		}

		[ProtoMember(1)]
		public Guid DiscountId { get; private set; }

		[ProtoMember(2)]
		public Guid TenantId { get; private set; }

		[ProtoMember(3)]
		public string Name { get; private set; }

		[ProtoMember(4)]
		public DiscountTypes Type { get; private set; }

		[ProtoMember(5)]
		public decimal? AllValue { get; private set; }

		[ProtoMember(6)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		[ProtoMember(7)]
		public DateTime SourceModified { get; set; }

		/// <summary>
		/// OutletIds is a constructor parameter ahead of the metadata but carries tag 8; the tag,
		/// not the position, fixes its place in the protobuf data.
		/// </summary>
		[ProtoMember(8)]
		public IReadOnlyCollection<Guid> OutletIds { get; private set; }

		private DiscountCreatedAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 0);
	}
}
