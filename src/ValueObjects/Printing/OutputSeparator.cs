/*
 * A separator output that closes the current row with a line and carries no other content.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// Ends the current row with a horizontal line.
/// </summary>
[ProtoContract]
public class OutputSeparator : OutputBase
{
    [JsonConstructor]
    public OutputSeparator() : base(OutputTypes.OutputSeparator)
    {
        // Set after the base constructor, so a separator always ends its row and the next output
        // starts a new row.
        IsEndOfLine = true;
    }

    /// <summary>
    /// The only state is the type and the flag, so a new instance is an equal copy.
    /// </summary>
    public override OutputBase CopyOf() => new OutputSeparator();

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return OutputType;
        yield return IsEndOfLine;
    }
}
