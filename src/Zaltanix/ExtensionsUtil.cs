using System;
using System.Collections.Generic;
using System.Globalization;
using Zaltanix.Core.Game.Utils.ExtensionMethods;

namespace zaltanix
{
    /// <summary>
    /// The game's conversions of numbers, times and dates to text, as extension methods and as static calls.
    /// Numbers group thousands with dots and write decimals after a comma (1.234.567,5). A big number is
    /// written in steps of a thousand with its unit given apart, cut (never rounded up) to the decimals
    /// shown: short units K, M, B, T, then aa, ab ... az, ba ...; long units from a million on: Million,
    /// Billion ... Vigintillion, then the short ones. Times are written from the largest unit down.
    /// </summary>
    public static class ExtensionsUtil
    {
        private const string DEFAULT_FORMAT = "#,0.##";
        private const int SIGNIFICANT = -1;

        private static readonly NumberFormatInfo DotFormat = new NumberFormatInfo
        {
            NumberGroupSeparator = ".",
            NumberDecimalSeparator = ",",
            NumberGroupSizes = new[] { 3 },
            NegativeSign = "-"
        };

        private static readonly string[] ShortUnits = { "", "K", "M", "B", "T" };

        private static readonly string[] LongUnits =
        {
            "", "Thousand", "Million", "Billion", "Trillion", "Quadrillion", "Quintillion", "Sextillion",
            "Septillion", "Octillion", "Nonillion", "Decillion", "Undecillion", "Duodecillion", "Tredecillion",
            "Quattuordecillion", "Quindecillion", "Sexdecillion", "Septendecillion", "Octodecillion",
            "Novemdecillion", "Vigintillion"
        };

        private static readonly int[] UnitSeconds = { 1, 60, 3600, 86400 };
        private static readonly string[] ShortTimeUnits = { "s", "m", "h", "d" };
        private static readonly string[] LongTimeUnits = { "Second", "Minute", "Hour", "Day" };

        /// <summary>The number with its thousands grouped by dots: 1234567 gives "1.234.567", 4.99 gives "4,99".</summary>
        public static string ToDotSeparated(this double value, string format = DEFAULT_FORMAT)
        {
            return value.ToString(format, DotFormat);
        }

        public static string ToDotSeparated(this float value, string format = DEFAULT_FORMAT)
        {
            return Widen(value).ToDotSeparated(format);
        }

        public static string ToDotSeparated(this int value, string format = DEFAULT_FORMAT)
        {
            return value.ToString(format, DotFormat);
        }

        public static string ToDotSeparated(this long value, string format = DEFAULT_FORMAT)
        {
            return value.ToString(format, DotFormat);
        }

        /// <summary>Three significant digits and a short unit: 1234 gives "1,23" and "K", 12.5 gives "12,5" and "".</summary>
        public static string ToShortUnit(this double value, out string unit)
        {
            return ToUnit(value, 1, false, SIGNIFICANT, SIGNIFICANT, out unit);
        }

        /// <summary>As ToShortUnit, but a number under a thousand has no decimals: 12.5 gives "12".</summary>
        public static string ToShortNoDecimalsUnit(this double value, out string unit)
        {
            return ToUnit(value, 1, false, 0, SIGNIFICANT, out unit);
        }

        /// <summary>No decimals at all, in a short unit too: 1500 gives "1" and "K".</summary>
        public static string ToShortNoDecimalsInUnit(this double value, out string unit)
        {
            return ToUnit(value, 1, false, 0, 0, out unit);
        }

        public static string ToShortNoDecimalsInUnit(this float value, out string unit)
        {
            return Widen(value).ToShortNoDecimalsInUnit(out unit);
        }

        /// <summary>
        /// The whole number with two decimals under a million ("123.456,78" and ""), above it three decimals
        /// and a long unit ("1,234" and "Million").
        /// </summary>
        public static string ToLongUnit(this double value, out string unit)
        {
            return ToUnit(value, 2, true, 2, 3, out unit);
        }

        /// <summary>As ToLongUnit, but a number under a million has no decimals: 123456.78 gives "123.456".</summary>
        public static string ToLongNoDecimalsUnit(this double value, out string unit)
        {
            return ToUnit(value, 2, true, 0, 3, out unit);
        }

        /// <summary>As ToLongUnit, the unit a second: 12.5 gives "12,5" and "/s", 2500000 gives "2,5" and "Million/s".</summary>
        public static string ToPerSecondUnit(this double value, out string unit)
        {
            string number = value.ToLongUnit(out unit);
            unit += "/s";
            return number;
        }

        /// <summary>As ToShortNoDecimalsUnit, the unit a minute: 150 gives "150" and "/min", 1500 gives "1,5" and "K/min".</summary>
        public static string ToNoDecimalsPerMinuteUnit(this double value, out string unit)
        {
            string number = value.ToShortNoDecimalsUnit(out unit);
            unit += "/min";
            return number;
        }

        /// <summary>
        /// The time in whole units from the largest non-zero one, at most <paramref name="units"/> of them (all
        /// down to <paramref name="smallest"/> when not positive), leaving out empty ones, a line each:
        /// 90061 s gives "1 Day\n1 Hour\n1 Minute\n1 Second"; with 2 units "1 Day\n1 Hour".
        /// </summary>
        public static string ToLongReadableTime(this int seconds, int units = -1, TIME_UNIT smallest = TIME_UNIT.SECOND,
            TIME_UNIT largest = TIME_UNIT.DAY)
        {
            return ReadableTime(seconds, units, smallest, largest, true);
        }

        public static string ToLongReadableTime(this float seconds, int units = -1, TIME_UNIT smallest = TIME_UNIT.SECOND,
            TIME_UNIT largest = TIME_UNIT.DAY)
        {
            return ReadableTime((long)Math.Floor(seconds), units, smallest, largest, true);
        }

        /// <summary>As ToLongReadableTime, with one letter a unit on one line: 90061 s gives "1d 1h 1m 1s".</summary>
        public static string ToShortReadableTime(this int seconds, int units = -1, TIME_UNIT smallest = TIME_UNIT.SECOND,
            TIME_UNIT largest = TIME_UNIT.DAY)
        {
            return ReadableTime(seconds, units, smallest, largest, false);
        }

        public static string ToShortReadableTime(this float seconds, int units = -1, TIME_UNIT smallest = TIME_UNIT.SECOND,
            TIME_UNIT largest = TIME_UNIT.DAY)
        {
            return ReadableTime((long)Math.Floor(seconds), units, smallest, largest, false);
        }

        /// <summary>
        /// Two digits a unit from the largest to the smallest, the largest taking all that is left:
        /// 90061 s from SECOND to HOUR gives "25:01:01". A time past its end reads zero.
        /// </summary>
        public static string ToCronometer(this int seconds, TIME_UNIT smallest, TIME_UNIT largest)
        {
            long[] amounts = Split(seconds, smallest, largest);
            List<string> parts = new List<string>();
            for (int unit = (int)largest; unit >= (int)smallest; unit--)
            {
                parts.Add(amounts[unit].ToString("00", CultureInfo.InvariantCulture));
            }
            return string.Join(":", parts);
        }

        /// <summary>Unix seconds of the date; a date of unspecified kind is taken as UTC.</summary>
        public static int ToTimestamp(this DateTime date)
        {
            DateTime utc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
            return (int)new DateTimeOffset(utc).ToUnixTimeSeconds();
        }

        /// <summary>The UTC date of unix seconds.</summary>
        public static DateTime ToDate(this int timestamp)
        {
            return DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
        }

        /// <summary>The enum value of that name, in any letter case.</summary>
        public static T ToEnum<T>(this string name) where T : struct, Enum
        {
            return Enum.Parse<T>(name, true);
        }

        /// <summary>The double written as the float reads (4.99f gives 4.99, not 4.98999977).</summary>
        private static double Widen(float value)
        {
            return double.Parse(value.ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        private static string ToUnit(double value, int firstScale, bool longNames, int plainDecimals, int scaledDecimals,
            out string unit)
        {
            unit = string.Empty;
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return value.ToString(CultureInfo.InvariantCulture);
            }

            double size = Math.Abs(value);
            int scale = 0;
            if (size >= Math.Pow(1000, firstScale))
            {
                scale = firstScale;
                while (size >= Math.Pow(1000, scale + 1))
                {
                    scale++;
                }
            }

            decimal number = (decimal)(size / Math.Pow(1000, scale));
            if (scale > 0 && number >= 1000)
            {
                number /= 1000;
                scale++;
            }

            int decimals = scale == 0 ? plainDecimals : scaledDecimals;
            if (decimals == SIGNIFICANT)
            {
                decimals = number < 10 ? 2 : number < 100 ? 1 : 0;
            }
            decimal step = (decimal)Math.Pow(10, decimals);
            number = decimal.Truncate(number * step) / step;

            if (scale > 0)
            {
                unit = UnitName(scale, longNames);
            }
            string text = number.ToString("#,0." + new string('#', decimals), DotFormat);
            return value < 0 && number > 0 ? "-" + text : text;
        }

        private static string UnitName(int scale, bool longNames)
        {
            if (longNames && scale < LongUnits.Length)
            {
                return LongUnits[scale];
            }
            if (scale < ShortUnits.Length)
            {
                return ShortUnits[scale];
            }
            int letters = scale - ShortUnits.Length;
            return new string(new[] { (char)('a' + letters / 26), (char)('a' + letters % 26) });
        }

        private static string ReadableTime(long seconds, int units, TIME_UNIT smallest, TIME_UNIT largest, bool longNames)
        {
            long[] amounts = Split(seconds, smallest, largest);
            int first = (int)largest;
            while (first > (int)smallest && amounts[first] == 0)
            {
                first--;
            }
            int last = units > 0 ? Math.Max(first - units + 1, (int)smallest) : (int)smallest;

            List<string> parts = new List<string>();
            for (int unit = first; unit >= last; unit--)
            {
                if (amounts[unit] > 0 || parts.Count == 0 && unit == last)
                {
                    parts.Add(longNames
                        ? amounts[unit] + " " + LongTimeUnits[unit] + (amounts[unit] == 1 ? "" : "s")
                        : amounts[unit] + ShortTimeUnits[unit]);
                }
            }
            return string.Join(longNames ? "\n" : " ", parts);
        }

        private static long[] Split(long seconds, TIME_UNIT smallest, TIME_UNIT largest)
        {
            long[] amounts = new long[UnitSeconds.Length];
            long rest = Math.Max(seconds, 0);
            for (int unit = (int)largest; unit >= (int)smallest; unit--)
            {
                amounts[unit] = rest / UnitSeconds[unit];
                rest %= UnitSeconds[unit];
            }
            return amounts;
        }
    }
}
