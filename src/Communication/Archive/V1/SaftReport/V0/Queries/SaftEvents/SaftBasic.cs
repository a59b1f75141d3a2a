using ProtoBuf;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;

/// <summary>
/// To keep the exported SAF-T schema compliant with the Event/Basic structure, but simplify for processing purposes,
/// we use this class to represent the base of a SAF-T Event data structure.
/// </summary>
[ProtoContract]
public class SaftBasic
{
    public SaftBasic()
    {
    }

    public SaftBasic(string basicId, string basicType, string predefinedBasicId, string basicDescription)
    {
        BasicId = basicId;
        BasicType = basicType;
        PredefinedBasicId = predefinedBasicId;
        BasicDescription = basicDescription;
    }

    /// <summary>
    /// All four fields are nullable strings, so a basic may omit any of them.
    /// </summary>
    [ProtoMember(1)]
    public string? BasicId { get; set; }
    [ProtoMember(2)]
    public string? BasicType { get; set; }
    [ProtoMember(3)]
    public string? PredefinedBasicId { get; set; }
    [ProtoMember(4)]
    public string? BasicDescription { get; set; }
}
