/*
 * A new-line output that only ends the current row and carries no content.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// Ends the current row.
/// </summary>
[ProtoContract]
public class OutputNewLine : OutputBase
{
    [JsonConstructor]
    public OutputNewLine() : base(OutputTypes.OutputNewLine)
    {
        // Set after the base constructor, so every new-line output ends its row whatever
        // OutputBase sets by default.
        IsEndOfLine = true;
    }

    /// <summary>
    /// With no state beyond its type and end-of-line flag, a new instance is an equal copy.
    /// </summary>
    public override OutputBase CopyOf() => new OutputNewLine();

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return OutputType;
        yield return IsEndOfLine;
    }
}
