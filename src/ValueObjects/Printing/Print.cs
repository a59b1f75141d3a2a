/*
 * A printer document holding an ordered list of outputs and two device flags. Builder methods
 * append a new output and return it for further setting. Copying rebuilds the list from copies of
 * each output, and the components include the outputs in list order.
 */
using Newtonsoft.Json;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects.Printing;

/// <summary>
/// A printer document: its outputs in order, and whether the printer opens the cash box or sounds the buzzer.
/// The builder methods append an output and hand it back for further setting.
/// </summary>
[ProtoContract]
public class Print : ValueObject<Print>
{
    /// <summary>
    /// Leaves both flags false and keeps the empty list from the property initializer.
    /// </summary>
    public Print(string type)
    {
        Type = type;
    }

    [JsonConstructor]
    public Print(string type, bool openCashBox, bool makeBuzzerSound, List<OutputBase> output)
    {
        Type = type;
        OpenCashBox = openCashBox;
        MakeBuzzerSound = makeBuzzerSound;
        // A null list becomes empty. A list that is passed in is kept as the same list, not
        // copied.
        Output = output ?? new List<OutputBase>();
    }

    private Print()
    {
    }

    [ProtoMember(1)] public string Type { get; private set; }
    [ProtoMember(2)] public bool OpenCashBox { get; private set; }
    [ProtoMember(3)] public bool MakeBuzzerSound { get; private set; }
    /// <summary>
    /// The initializer gives the single-argument and private constructors an empty list to append
    /// to.
    /// </summary>
    [ProtoMember(4)] public List<OutputBase> Output { get; private set; } = new();

    public void SetOpenCashBox(bool openCashBox) => OpenCashBox = openCashBox;

    public void SetMakeBuzzerSound(bool makeBuzzerSound) => MakeBuzzerSound = makeBuzzerSound;

    public OutputText Text(string text) => Add(new OutputText(text));

    public OutputNewLine NewLine() => Add(new OutputNewLine());

    public OutputSeparator Separator() => Add(new OutputSeparator());

    public OutputImage Image(string base64) => Add(new OutputImage(base64));

    /// <summary>
    /// The generic type lets each builder return the concrete output type, so text-only setters can
    /// be chained right after Text.
    /// </summary>
    private T Add<T>(T output) where T : OutputBase
    {
        Output.Add(output);
        return output;
    }

    /// <summary>
    /// Each output is copied through its own CopyOf, so changing an output in the copy leaves the
    /// original unchanged.
    /// </summary>
    public override Print CopyOf() => new(Type, OpenCashBox, MakeBuzzerSound, Output.Select(o => o.CopyOf()).ToList());

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return Type;
        yield return OpenCashBox;
        yield return MakeBuzzerSound;
        // Outputs are yielded one by one in order, so the same items in a different order, or one
        // extra item, give different components.
        foreach (var output in Output)
        {
            yield return output;
        }
    }
}
