/*
 * Describes one opening-hours rule: an open or closed state for a day of the week, bound to a
 * Period and a TimePeriod. The JSON constructor rejects a null Period or TimePeriod. Protobuf
 * fills the properties through the private constructor, which skips those checks.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Weltetor.Wildcat.Shared.Enums;
using ProtoBuf;

namespace Weltetor.Wildcat.Shared.ValueObjects
{
    [ProtoContract]
    public class OpenHourDefinition : ValueObject<OpenHourDefinition>
    {
        [JsonConstructor]
        [System.Text.Json.Serialization.JsonConstructor]
        public OpenHourDefinition(OpeningHoursStates state, DayOfWeekTypes dayOfWeek, Period period, TimePeriod timePeriod)
        {
            State = state;
            DayOfWeek = dayOfWeek;
            Period = period ?? throw new ArgumentNullException(nameof(period));
            TimePeriod = timePeriod ?? throw new ArgumentNullException(nameof(timePeriod));
        }

        // For protobuf-net
        private OpenHourDefinition() { }

        [ProtoMember(1)]
        public OpeningHoursStates State { get; private set; }
        [ProtoMember(2)]
        public DayOfWeekTypes DayOfWeek { get; private set; }
        [ProtoMember(3)]
        public Period Period { get; private set; }
        [ProtoMember(4)]
        public TimePeriod TimePeriod { get; private set; }

        /// <summary>
        /// Copies Period and TimePeriod through their own CopyOf so the copy shares neither; the
        /// two enum values copy by value.
        /// </summary>
        public override OpenHourDefinition CopyOf()
        {
            return new OpenHourDefinition(State, DayOfWeek, Period.CopyOf(), TimePeriod.CopyOf());
        }

        /// <summary>
        /// Equality covers all four properties, so two rules for the same day with different
        /// periods are distinct.
        /// </summary>
        protected override IEnumerable<object> GetEqualityComponents()
        {
            yield return State;
            yield return DayOfWeek;
            yield return Period;
            yield return TimePeriod;
        }
    }
}
