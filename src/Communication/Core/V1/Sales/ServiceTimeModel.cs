/*
 * Protobuf contract pairing a service-time kind with the moment it applies to.
 */
using Weltetor.Wildcat.Shared.Enums;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class ServiceTimeModel {
	public ServiceTimeModel( ServiceTimeKinds kind, DateTime time ) {
		Kind = kind;
		Time = time;
	}

	/// <summary>
	/// Used by the serializer to create the instance before setting its fields.
	/// </summary>
	private ServiceTimeModel() {
	}

	[ProtoMember( 1 )]
	public ServiceTimeKinds Kind { get; private set; }

	[ProtoMember( 2 )]
	public DateTime Time { get; private set; }
}
