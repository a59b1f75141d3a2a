/*
 * A named unit with a unit type. The constructor rejects null, empty or whitespace names. Equality
 * compares name and type with ordinary string equality, so the case of the name matters.
 */
using Weltetor.Wildcat.Shared.Enums;
using Weltetor.Wildcat.Shared.Extensions;
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects;

[ProtoContract]
public class Unit : ValueObject<Unit>
{
    [JsonConstructor]
    [System.Text.Json.Serialization.JsonConstructor]
    public Unit(string name, UnitTypes type)
    {
        if (name.IsNullEmptyOrWhiteSpace()) throw new ArgumentException("The name of unit is not valid!");

        Name = name;
        Type = type;
    }

    private Unit()
    {
    }

    #region Properties

    [ProtoMember(1)] public string Name { get; private set; }

    [ProtoMember(2)] public UnitTypes Type { get; private set; }

    #endregion

    /// <summary>
    /// Goes through the constructor, so the name check runs again.
    /// </summary>
    public override Unit CopyOf() => new(Name, Type);

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Name;
        yield return Type;
    }
}
