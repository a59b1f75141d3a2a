/*
 * A [Flags] enum over long with one bit per template, so any set of templates fits into a single
 * 64-bit mask.
 */
namespace Weltetor.Wildcat.Shared.Enums;
 
/// <summary>
/// Matches the enum in z_web for gift cards
/// </summary>
[Flags]
public enum GiftCardTemplates : long
{
  None = 0,

  MerryChristmas = 1 << 0,
  HappyChristmas = 1 << 1,
  APeacefulChristmas = 1 << 2,
  ThePerfectGift = 1 << 3,

  Spring = 1 << 4,
  Summer = 1 << 5,
  Autumn = 1 << 6,
  Winter = 1 << 7,

  HappyNewYear = 1 << 8,
  ValentinesDay = 1 << 9,
  HappyEaster = 1 << 10,
  HappyMidsummer = 1 << 11,
  MothersDay = 1 << 12,
  FathersDay = 1 << 13,

  HappyBirthdayCake = 1 << 14,
  CongratulationsOnYourWedding = 1 << 15,
  CongratulationsGraduate = 1 << 16,
  HoorayItsYourBirthday = 1 << 17,
  ManyHappyReturns = 1 << 18,
  HappyBirthdayLovely = 1 << 19,
  LetThePartyBegin = 1 << 20,
  HappyBirthdayBunting = 1 << 21,

  ThankYou = 1 << 22,
  DinnerWithoutTheDishes = 1 << 23,
  DateNight = 1 << 24,
  CoffeeForTwo = 1 << 25,
  Cheers = 1 << 26,
  BrunchTime = 1 << 27,
  LunchIsOnMe = 1 << 28,
  WellDone = 1 << 29,
  /// <summary>
  /// 1 &lt;&lt; 30 still fits in a positive int, so no long literal is needed up to here.
  /// </summary>
  MyTreat = 1 << 30,
  /// <summary>
  /// From bit 31 on, the 1L literal is required. As an int, 1 &lt;&lt; 31 is negative and 1
  /// &lt;&lt; 32 wraps around to 1, which would give wrong or duplicate flags.
  /// </summary>
  FriendsNight = 1L << 31,
  DessertFirst = 1L << 32,
  SurpriseMe = 1L << 33,
  HungryPerfect = 1L << 34,
}
