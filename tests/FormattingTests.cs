/*
 * Checks the number, time and date formatting extensions and reads one English text and one colour
 * from their tables. Dots group thousands and a comma marks decimals. Short units keep three
 * digits by cutting, not rounding, and long units name the scale from a million. Times split
 * seconds into units from a smallest to a largest. The tests need no scene.
 */
using System;
using Xunit;
using zaltanix;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace Game.Tests
{
    public class FormattingTests
    {
        [Fact]
        public void DotSeparatedGroupsThousandsWithDotsAndDecimalsWithAComma()
        {
            Assert.Equal("1.234.567,5", 1234567.5.ToDotSeparated());
        }

        [Fact]
        public void ShortUnitKeepsThreeDigitsCutNotRounded()
        {
            // 1999 is 1.999 K, cut to three digits as "1,99" instead of rounding up to "2".
            Assert.Equal("1,99", 1999.0.ToShortUnit(out string unit));
            Assert.Equal("K", unit);
        }

        [Fact]
        public void ShortUnitsPastTrillionTakeTwoLetters()
        {
            // 1e15, one step past trillion, is 1 of the first two-letter unit, "aa".
            Assert.Equal("1", 1e15.ToShortUnit(out string unit));
            Assert.Equal("aa", unit);
        }

        [Fact]
        public void LongUnitWritesTheWholeNumberUnderAMillionWithNoUnit()
        {
            // The decimals are cut too: .789 shows as 78, not 79.
            Assert.Equal("123.456,78", 123456.789.ToLongUnit(out string unit));
            Assert.Equal("", unit);
        }

        [Fact]
        public void LongUnitNamesTheScaleFromAMillion()
        {
            Assert.Equal("2,5", 2500000.0.ToLongUnit(out string unit));
            Assert.Equal("Million", unit);
        }

        [Fact]
        public void NoDecimalsDropsDecimalsOnlyOutsideAUnit()
        {
            Assert.Equal("1.234", 1234.56.ToLongNoDecimalsUnit(out _));
            // Below a million the decimals go; with a unit, 2.5 million keeps "2,5".
            Assert.Equal("2,5", 2500000.0.ToLongNoDecimalsUnit(out _));
        }

        [Fact]
        public void NoDecimalsInUnitCutsTheUnitsDecimalsToo()
        {
            // 1500 is 1.5 K, and the unit's decimal is cut as well, leaving "1".
            Assert.Equal("1", 1500f.ToShortNoDecimalsInUnit(out string unit));
            Assert.Equal("K", unit);
        }

        [Fact]
        public void RatesAddTheirPeriodToTheUnit()
        {
            2500000.0.ToPerSecondUnit(out string perSecond);
            Assert.Equal("150", 150.0.ToNoDecimalsPerMinuteUnit(out string perMinute));
            Assert.Equal("Million/s", perSecond);
            Assert.Equal("/min", perMinute);
        }

        [Fact]
        public void LongReadableTimeShowsTheLargestUnitsOneALine()
        {
            // 93784 seconds are 1 day (86400) plus 7384 seconds, which hold 2 hours (7200) and 184
            // seconds. Only two units are asked for, so the minutes and seconds are left out.
            Assert.Equal("1 Day\n2 Hours", 93784.ToLongReadableTime(2, TIME_UNIT.SECOND, TIME_UNIT.DAY));
        }

        [Fact]
        public void ShortReadableTimeLeavesOutEmptyUnits()
        {
            // 3605 seconds are 1 hour, 0 minutes and 5 seconds; the empty minutes are skipped.
            Assert.Equal("1h 5s", 3605.ToShortReadableTime());
        }

        [Fact]
        public void ReadableTimeOfNothingIsZeroOfTheSmallestUnit()
        {
            // 30 seconds make no whole minute, the smallest unit allowed, so the result is zero
            // minutes.
            Assert.Equal("0m", 30f.ToShortReadableTime(-1, TIME_UNIT.MINUTE, TIME_UNIT.DAY));
        }

        [Fact]
        public void CronometerLargestUnitTakesAllThatIsLeft()
        {
            // With hours as the largest unit, 90061 seconds read as 25 hours, 1 minute and 1
            // second, not as a day.
            Assert.Equal("25:01:01", 90061.ToCronometer(TIME_UNIT.SECOND, TIME_UNIT.HOUR));
        }

        [Fact]
        public void CronometerPastItsEndReadsZero()
        {
            Assert.Equal("00:00:00", (-5).ToCronometer(TIME_UNIT.SECOND, TIME_UNIT.HOUR));
        }

        [Fact]
        public void TimestampTakesAnUnspecifiedDateAsUtc()
        {
            DateTime date = new DateTime(2020, 1, 2);

            // 2020-01-01 00:00 UTC is 1577836800, and one day more gives 1577923200. DateTime
            // equality ignores Kind, so the round trip compares equal.
            Assert.Equal(1577923200, date.ToTimestamp());
            Assert.Equal(date, 1577923200.ToDate());
        }

        [Fact]
        public void EnglishTableGivesTextsWithTheCallersPlaceholders()
        {
            // The text keeps a {0} placeholder that the caller fills.
            Assert.Equal("Tier 3", string.Format(Language.Get("UI_RESEARCH_TIER_CELL_VIEW_TIER", "UI"), 3));
        }

        [Fact]
        public void ColorLibraryReadsAnAlphaWhenGiven()
        {
            Assert.Equal(0.4f, new ColorLibrary().GetAssociatedColor("evolutionPageDeselected").a, 3);
        }
    }
}
