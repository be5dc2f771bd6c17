/*
 * Holds the platform achievement ids as string constants and maps a science tier number to its id.
 * The constant names give the goal, and the values are the ids reported to the platform.
 * SelectScienceAchievementId is the only logic here, and only the science ids go through it.
 */
namespace Zaltanix.Airport.Achievements
{
	/// <summary>
	/// This are the ids of the achievements configured for this game.
	/// This is for enum declaration but as constant strings so it can also be used in native code.
	/// </summary>
	public static class AchievementsIds
	{
		/// <summary>
		/// Values run from IAT_AC_1 to IAT_AC_36 in declaration order. Each value must stay unique,
		/// because two constants sharing a value would report the same achievement.
		/// </summary>
		public const string PASSENGERS_30 = "IAT_AC_1";

		public const string RESEARCH_30 = "IAT_AC_2";

		public const string BIRDS_5 = "IAT_AC_3";

		public const string INVESTORS_50 = "IAT_AC_4";

		public const string SCIENCE_1 = "IAT_AC_5";

		public const string SCIENCE_2 = "IAT_AC_6";

		public const string SCIENCE_3 = "IAT_AC_7";

		public const string SCIENCE_4 = "IAT_AC_8";

		public const string SCIENCE_5 = "IAT_AC_9";

		public const string SCIENCE_6 = "IAT_AC_10";

		public const string SCIENCE_7 = "IAT_AC_11";

		public const string SCIENCE_8 = "IAT_AC_12";

		public const string SCIENCE_9 = "IAT_AC_13";

		public const string SCIENCE_10 = "IAT_AC_14";

		public const string SCIENCE_11 = "IAT_AC_15";

		public const string SCIENCE_12 = "IAT_AC_16";

		public const string PASSENGERS_50K = "IAT_AC_17";

		public const string PASSENGERS_250K = "IAT_AC_18";

		public const string PASSENGERS_1M = "IAT_AC_19";

		public const string PASSENGERS_50M = "IAT_AC_20";

		public const string PASSENGERS_150M = "IAT_AC_21";

		public const string PASSENGERS_300M = "IAT_AC_22";

		public const string EARN_MILLION = "IAT_AC_23";

		public const string EARN_BILLION = "IAT_AC_24";

		public const string EARN_TRILLION = "IAT_AC_25";

		public const string EARN_QUADRILLION = "IAT_AC_26";

		public const string EARN_SEXTILLION = "IAT_AC_27";

		public const string EARN_DECILLION = "IAT_AC_28";

		public const string TRIP_1 = "IAT_AC_29";

		public const string TRIP_3 = "IAT_AC_30";

		public const string TRIP_5 = "IAT_AC_31";

		public const string TRIP_7 = "IAT_AC_32";

		public const string TRIP_9 = "IAT_AC_33";

		public const string TRIP_11 = "IAT_AC_34";

		public const string TRIP_13 = "IAT_AC_35";

		public const string TRIP_14 = "IAT_AC_36";

		/// <summary>
		/// Tiers are one-based: tier 1 gives SCIENCE_1 (IAT_AC_5) and tier 12 gives SCIENCE_12
		/// (IAT_AC_16).
		/// </summary>
		public static string SelectScienceAchievementId(int tier)
        {
			switch (tier)
            {
				case 1: return SCIENCE_1;
				case 2: return SCIENCE_2;
				case 3: return SCIENCE_3;
				case 4: return SCIENCE_4;
				case 5: return SCIENCE_5;
				case 6: return SCIENCE_6;
				case 7: return SCIENCE_7;
				case 8: return SCIENCE_8;
				case 9: return SCIENCE_9;
				case 10: return SCIENCE_10;
				case 11: return SCIENCE_11;
				case 12: return SCIENCE_12;
            }

			// Any tier outside 1 to 12, such as 0, a negative value or 13, falls through here, so
			// callers get an empty string instead of an exception.
			return string.Empty;
        }
	}
}
