/*
 * Records one custom migration run for JSON and protobuf transfer, with equality over all three
 * values.
 */
using ProtoBuf;
using Weltetor.Wildcat.Shared.Dtos;

namespace Weltetor.Wildcat.Shared.CustomMigrations;

/// <summary>
/// One recorded run of a custom migration: its name and when it ran.
/// </summary>
[ProtoContract]
public class CustomMigrationDto : Dto<CustomMigrationDto>
{
    /// <summary>
    /// Newtonsoft builds instances through this constructor.
    /// </summary>
    [Newtonsoft.Json.JsonConstructor]
    public CustomMigrationDto(Guid id, string name, DateTime created)
    {
        Id = id;
        Name = name;
        Created = created;
    }

    /// <summary>
    /// Left for protobuf, which then fills the private setters.
    /// </summary>
    private CustomMigrationDto()
    {
    }

    [ProtoMember(1)] public Guid Id { get; private set; }
    [ProtoMember(2)] public string Name { get; private set; }
    [ProtoMember(3)] public DateTime Created { get; private set; }

    public override CustomMigrationDto CopyOf() => new(Id, Name, Created);

    /// <summary>
    /// Two runs with the same name but different times are not equal.
    /// </summary>
    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Id;
        yield return Name;
        yield return Created;
    }
}
