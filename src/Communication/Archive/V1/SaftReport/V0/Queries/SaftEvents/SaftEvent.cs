using ProtoBuf;
using Weltetor.Wildcat.Shared.AuditLogs;
using Weltetor.Wildcat.Shared.Enums;

namespace Weltetor.Wildcat.Shared.Communication.Archive.V1.SaftReport.V0.Queries.SaftEvents;

/// <summary>
/// To keep the exported SAF-T schema compliant with the Event/Basic structure, but simplify for processing purposes,
/// we use this class to represent an individual Event data structure.
/// </summary>
[ProtoContract]
public class SaftEvent
{
    public SaftEvent()
    {
    }

    public SaftEvent(string eventID, string eventType, string? employeeID, DateTime eventTime, string eventText)
    {
        EventID = eventID;
        EventType = eventType;
        EmployeeID = employeeID;
        EventTime = eventTime;
        EventText = eventText;
    }

    [ProtoMember(1)]
    public string EventID { get; set; }
    [ProtoMember(2)]
    public string EventType { get; set; }
    /// <summary>
    /// EmployeeID is the only optional field.
    /// </summary>
    [ProtoMember(3)]
    public string? EmployeeID { get; set; }
    /// <summary>
    /// EventTime travels as a DateTime, so its Kind must match between the sides.
    /// </summary>
    [ProtoMember(4)]
    public DateTime EventTime { get; set; }
    [ProtoMember(5)]
    public string EventText { get; set; }
}
