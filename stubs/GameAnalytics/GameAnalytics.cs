// Stand-in for the GameAnalytics Unity SDK: nothing leaves the machine; each event the game sends
// is recorded (UnityEngine.StandIn.Device) as the SDK's call with its fields.
using System.Globalization;
using UnityEngine.StandIn;

namespace GameAnalyticsSDK
{
    public enum GAErrorSeverity { Undefined = 0, Debug = 1, Info = 2, Warning = 3, Error = 4, Critical = 5 }

    public enum GAResourceFlowType { Undefined = 0, Source = 1, Sink = 2 }

    public static class GameAnalytics
    {
        /// <summary>
        /// Fields are recorded exactly as given, with no checks. The SDK validates events, such as
        /// the currency code or a resource currency that was not configured, and drops any event
        /// that fails.
        /// </summary>
        public static void Initialize() => Device.Record("GameAnalytics Initialize");

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) =>
            Device.Record("GameAnalytics NewBusinessEvent " + Join(currency, Number(amount), itemType, itemId, cartType));

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature) =>
            Device.Record("GameAnalytics NewBusinessEventGooglePlay " + Join(currency, Number(amount), itemType, itemId, cartType, receipt, signature));

        public static void NewDesignEvent(string eventName) => Device.Record("GameAnalytics NewDesignEvent " + eventName);

        public static void NewDesignEvent(string eventName, float eventValue) =>
            Device.Record("GameAnalytics NewDesignEvent " + Join(eventName, Number(eventValue)));

        public static void NewErrorEvent(GAErrorSeverity severity, string message) =>
            Device.Record("GameAnalytics NewErrorEvent " + Join(severity.ToString(), message));

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Device.Record("GameAnalytics NewResourceEvent " + Join(flowType.ToString(), currency, Number(amount), itemType, itemId));

        static string Number(float value) => value.ToString(CultureInfo.InvariantCulture);

        static string Join(params string[] fields) => string.Join(" ", System.Array.ConvertAll(fields, f => f ?? "-"));
    }
}
