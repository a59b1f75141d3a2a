/*
 * Non-negative duration under 24 hours, stored as hours and minutes. The constructor checks the
 * range, and the static helpers build instances from hours or from a TimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class WorkTime : ValueObject<WorkTime>
    {
        [ProtoMember(1)]
        public int Hours { get; private set; }

        [ProtoMember(2)]
        public int Minutes { get; private set; }

        [Newtonsoft.Json.JsonConstructor]
        [JsonConstructor]
        public WorkTime(int hours, int minutes)
        {
            Hours = hours;
            Minutes = minutes;

            // Checked first, against the combined TimeSpan. So (23, 60) becomes 24:00 and fails
            // here with the hours message, not the minutes one. (22, 75) becomes 23:15, passes
            // this check, and then fails the minutes check.
            if (ToTimeSpan.TotalHours >= 24)
            {
                throw new ArgumentException("Worktime cannot be more than 23 hours and 59 minutes");
            }

            if (minutes > 59)
            {
                throw new ArgumentException("Worktime minutes cannot be more than 59 minutes");
            }

            // A negative value such as (-1, 0) passes both checks above and throws here.
            if (hours < 0 || minutes < 0)
            {
                throw new ArgumentException("Worktime cannot be negative");
            }
        }

        public WorkTime(int hours) : this(hours, 0)
        {
        }

        private WorkTime() { }

        [Newtonsoft.Json.JsonIgnore]
        [JsonIgnore]
        public TimeSpan ToTimeSpan => new TimeSpan(Hours, Minutes, 0);

        /// <summary>
        /// Each read builds a new instance.
        /// </summary>
        public static WorkTime Min => new WorkTime(0, 0);
        public static WorkTime Max => new WorkTime(23, 59);

        public static WorkTime FromHours(int hours)
        {
            return new WorkTime(hours, 0);
        }

        public static WorkTime TimeSpanToWorkTime(TimeSpan timeSpan)
        {
            // TotalHours is truncated to a whole number. For example, 2 h 30 m gives (2, 30),
            // while 1 day 2 h 30 m gives 26 hours and the constructor throws.
            return new WorkTime((int) timeSpan.TotalHours, timeSpan.Minutes);
        }

        public override WorkTime CopyOf()
        {
            return new WorkTime(Hours, Minutes);
        }

        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return Hours;
            yield return Minutes;
        }
    }
}
