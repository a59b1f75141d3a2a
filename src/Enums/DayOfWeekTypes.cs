namespace Weltetor.Wildcat.Shared.Enums;

/// <summary>
/// This type extended <see cref="DayOfWeek"/>
/// <remarks>Changed Sunday to be 64 instead of 1 to match the same value scheme as worty hours (OpeningHours) DayType.</remarks>
/// </summary>
[Flags]
public enum DayOfWeekTypes
{
  /// <summary>
  /// Unlike System.DayOfWeek, Monday is 1 and Sunday is 64, so a cast between the two gives the
  /// wrong day.
  /// </summary>
  None = 0,
  Monday = 1 << 0, // 1
  Tuesday = 1 << 1, // 2
  Wednesday = 1 << 2, // 4
  Thursday = 1 << 3, // 8
  Friday = 1 << 4, // 16
  Saturday = 1 << 5, // 32
  Sunday = 1 << 6, // 64

  // Composite masks
  Workdays = Monday | Tuesday | Wednesday | Thursday | Friday,   // 1 + 2 + 4 + 8 + 16 = 31
  Weekend = Saturday | Sunday,                                   // 32 + 64 = 96
  All = Workdays | Weekend                                       // 31 + 96 = 127
}
