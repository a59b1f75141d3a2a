namespace Weltetor.Wildcat.Shared.Models.Empty;

/// <summary>
/// A DTO with no members: every instance equals every other.
/// </summary>
public partial class EmptyDto
{
    public override EmptyDto CopyOf() => new();

    protected override IEnumerable<object> GetEqualityComponents() => Enumerable.Empty<object>();
}
