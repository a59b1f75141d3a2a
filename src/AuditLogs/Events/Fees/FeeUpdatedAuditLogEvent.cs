/*
 * Records a change to a fee as paired before and after values for its name, tax-inclusive amount
 * and SortPosition. It also records the tax ids that were added and removed and the fee's outlets.
 * The class does no comparison itself, so a pair whose old and new values are equal is stored as
 * is.
 */
using Weltetor.Wildcat.Shared.ValueObjects;
using MediatR;
using Newtonsoft.Json;
using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Weltetor.Wildcat.Shared.AuditLogs.Events.Fees
{
	[ProtoContract]
	public class FeeUpdatedAuditLogEvent : IFeeAuditLogEvent
	{
		/// <summary>
		/// The new name arrives as name and is stored in Name rather than a New-prefixed member, so
		/// JSON bound to this constructor must supply it under that name.
		/// </summary>
		[JsonConstructor]
		public FeeUpdatedAuditLogEvent(
			Guid feeId,
			Guid tenantId,
			string oldName,
			Money oldAmountInclTax,
			SortPosition oldPosition,
			string name,
			Money newAmountInclTax,
			SortPosition newPosition,
			ICollection<Guid> addedTaxIds,
			ICollection<Guid> removedTaxIds,
			IReadOnlyCollection<Guid> outletIds,
			AuditLogMetadata auditLogMetadata,
			DateTime sourceModified)
		{
			this.FeeId = feeId;
			this.TenantId = tenantId;
			this.OldName = oldName;
			this.OldAmountInclTax = oldAmountInclTax;
			this.OldPosition = oldPosition;
			this.Name = name;
			this.NewAmountInclTax = newAmountInclTax;
			this.NewPosition = newPosition;
			this.AddedTaxIds = addedTaxIds;
			this.RemovedTaxIds = removedTaxIds;
			this.OutletIds = outletIds;
			this.AuditLogMetadata = auditLogMetadata;
			this.SourceModified = sourceModified;
		}

		[ProtoMember(1)]
		public Guid FeeId { get; private set; }

		[ProtoMember(2)]
		public Guid TenantId { get; private set; }

		[ProtoMember(3)]
		public string OldName { get; private set; }

		[ProtoMember(4)]
		public Money OldAmountInclTax { get; private set; }

		[ProtoMember(5)]
		public SortPosition OldPosition { get; private set; }

		[ProtoMember(6)]
		public string Name { get; private set; }

		[ProtoMember(7)]
		public Money NewAmountInclTax { get; private set; }

		[ProtoMember(8)]
		public SortPosition NewPosition { get; private set; }

		/// <summary>
		/// AddedTaxIds and RemovedTaxIds are typed as mutable ICollection and kept by reference, so
		/// holders of the event or of the passed collections can change their contents.
		/// </summary>
		[ProtoMember(9)]
		public ICollection<Guid> AddedTaxIds { get; private set; }

		[ProtoMember(10)]
		public ICollection<Guid> RemovedTaxIds { get; private set; }

		[ProtoMember(11)]
		public IReadOnlyCollection<Guid> OutletIds { get; private set; }

		[ProtoMember(12)]
		public AuditLogMetadata AuditLogMetadata { get; private set; }

		[ProtoMember(13)]
		public DateTime SourceModified { get; set; }

		private FeeUpdatedAuditLogEvent() { }

		public Version GetDtoVersion() => new Version(1, 1);
	}
}
