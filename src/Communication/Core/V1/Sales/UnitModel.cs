/*
 * Protobuf contract for a unit of measure: a display name and a unit type.
 */
using Weltetor.Wildcat.Shared.Enums;

using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Core.V1.Sales;

[ProtoContract]
public class UnitModel {
	public UnitModel( string name, UnitTypes type ) {
		Name = name;
		Type = type;
	}

	private UnitModel() {
	}

	[ProtoMember( 1 )]
	public string Name { get; private set; }

	[ProtoMember( 2 )]
	public UnitTypes Type { get; private set; }
}
