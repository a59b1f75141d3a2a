/*
 * Holds a cost center and a project for a voucher, both optional strings. It offers null-tolerant
 * comparison, checks for whether each is present, and a text form that joins the two with a space.
 */
using ProtoBuf;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Exceptions;
using Weltetor.Wildcat.Shared.Extensions;
using System.Text.Json.Serialization;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
	[ProtoContract]
	public class VoucherTracking : ValueObject<VoucherTracking>
	{ 
		[ProtoMember(1)]
		public string CostCenter { get; private set; }

		[ProtoMember(2)]
		public string Project { get; private set; }

		
		[Newtonsoft.Json.JsonConstructor]
		[JsonConstructor]
		public VoucherTracking(string costCenter, string project)
		{
			CostCenter = costCenter;
			Project = project;
		}

		private VoucherTracking() { }

		/// <summary>
		/// Null objects, null strings and empty strings count as the same. So (null, "P") matches
		/// ("", "P"), and two null trackings match each other.
		/// </summary>
		public static bool HaveSameValues(VoucherTracking left, VoucherTracking right)
		{
			return (left?.CostCenter ?? string.Empty) == (right?.CostCenter ?? string.Empty) &&
			       (left?.Project ?? string.Empty) == (right?.Project ?? string.Empty);
		}

		public bool HasCostCenter()
		{
			return !string.IsNullOrEmpty(CostCenter);
		}

		public bool HasProject()
		{
			return !string.IsNullOrEmpty(Project);
		}

		public override string ToString()
		{
			// A null part becomes empty text. For example, cost center "A" with a null project
			// gives "A ".
			return CostCenter + ' ' + Project;
		}

		public override VoucherTracking CopyOf()
		{
			return new VoucherTracking(CostCenter, Project);
		}

		protected override IEnumerable<object> GetEqualityComponents()
		{
			yield return CostCenter;
			yield return Project;
		}
	}
}
