/*
 * Announces that a course on a check was forwarded, naming the check, outlet, tenant and
 * reservation. It carries the course name and its position among CourseCount courses, whether
 * forwarding was automatic, when it happened and an optional client id. With public setters and no
 * JSON constructor attribute, JSON deserialisers use the parameterless constructor.
 */
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.MessageQueue.Events.Sales.Checks;

[ProtoContract]
public class CheckCourseForwardedEvent : BaseEvent
{
    public CheckCourseForwardedEvent() { }

    public CheckCourseForwardedEvent(Guid checkId, Guid outletId, Guid tenantId, Guid reservationId,
        string courseName, int coursePosition, int courseCount, bool autoForwarded,
        DateTime forwardedAt, Guid? clientId)
    {
        CheckId = checkId;
        OutletId = outletId;
        TenantId = tenantId;
        ReservationId = reservationId;
        CourseName = courseName;
        CoursePosition = coursePosition;
        CourseCount = courseCount;
        AutoForwarded = autoForwarded;
        ForwardedAt = forwardedAt;
        ClientId = clientId;
    }

    [ProtoMember(1)] public Guid CheckId { get; set; }
    [ProtoMember(2)] public Guid OutletId { get; set; }
    [ProtoMember(3)] public Guid TenantId { get; set; }
    [ProtoMember(4)] public Guid ReservationId { get; set; }
    [ProtoMember(5)] public string CourseName { get; set; }
    /// <summary>
    /// Nothing here checks that CoursePosition lies within CourseCount.
    /// </summary>
    [ProtoMember(6)] public int CoursePosition { get; set; }
    [ProtoMember(7)] public int CourseCount { get; set; }
    [ProtoMember(8)] public bool AutoForwarded { get; set; }
    [ProtoMember(9)] public DateTime ForwardedAt { get; set; }
    [ProtoMember(10)] public Guid? ClientId { get; set; }

    /// <summary>
    /// Version 1.0 with no sub-versions, as in the other events.
    /// </summary>
    public override Version GetDtoVersion() => new Version(1, 0);
    protected override IEnumerable<Version> GetSubVersions() => [];
}
