/*
 * Records when a service should happen as a kind plus a time. The one-argument constructor means a
 * specified time, while AsSoonAsPossible and None carry placeholder times. Equals and
 * GetEqualityComponents both reduce the time to whole minutes, so two values in the same minute
 * count as equal.
 */
using Weltetor.Wildcat.Shared.Common;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class ServiceTime : ValueObject<ServiceTime>
    {
        [Newtonsoft.Json.JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public ServiceTime(ServiceTimeKinds kind, DateTime time)
        {
            Kind = kind;
            Time = time;
        }

        public ServiceTime(DateTime time)
            : this(ServiceTimeKinds.AtSpecifiedTime, time) { }

        ServiceTime() { }

        /// <summary>
        /// Stamped with UtcNow on every read, so two reads in the same minute compare equal and
        /// reads in different minutes do not.
        /// </summary>
        public static ServiceTime AsSoonAsPossible => new ServiceTime(ServiceTimeKinds.AsSoonAsPossible, DateTime.UtcNow);
        /// <summary>
        /// DateTime.MinValue has zero ticks, so minute truncation leaves it unchanged.
        /// </summary>
        public static ServiceTime None => new ServiceTime(ServiceTimeKinds.None, DateTime.MinValue);

        [ProtoMember(1)]
        public ServiceTimeKinds Kind { get; private set; }

        [ProtoMember(2)]
        public DateTime Time { get; private set; }

        public override ServiceTime CopyOf()
        {
            return new ServiceTime(Kind, Time);
        }

        /// <summary>
        /// Times are compared only to the minute, so times within the same minute are equal.
        /// GetEqualityComponents yields the time truncated to the minute to match.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (obj is not ServiceTime st)
            {
                return false;
            }

            if (Kind != st.Kind)
            {
                return false;
            }

            if (CompareTimeWithMinutePrecision(Time, st.Time) != 0)
            {
                return false;
            }

            return true;
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Kind;
            // Drops the ticks past the last full minute, so 10:15:42.5 becomes 10:15:00; Ticks is
            // never negative, so the time only moves back.
            yield return Time.AddTicks(-(Time.Ticks % TimeSpan.TicksPerMinute));
        }

        private int CompareTimeWithMinutePrecision(DateTime firstTime, DateTime secondTime)
        {
            return DateTimeComparer.MinutePrecision().Compare(firstTime, secondTime);
        }
    }
}
