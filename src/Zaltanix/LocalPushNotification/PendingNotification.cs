namespace zaltanix.localpushnotification
{
    /// <summary>
    /// A local notification to show on the device some seconds from now: its texts, the data it
    /// carries back to the game, the request code that identifies it (-1: the device picks one) and
    /// whether it sums up a group of notifications.
    /// </summary>
    public class PendingNotification
    {
        public PendingNotification(string title, string subtitle, string tickerText, string extraData, int secondsFromNow, int requestCode, bool isGroupSummary)
        {
            this.title = title;
            this.subtitle = subtitle;
            this.tickerText = tickerText;
            this.extraData = extraData;
            this.secondsFromNow = secondsFromNow;
            this.requestCode = requestCode;
            this.isGroupSummary = isGroupSummary;
        }

        public string title;
        public string subtitle;
        public string tickerText;
        public string extraData;
        public int secondsFromNow;
        public int requestCode;
        public bool isGroupSummary;
    }
}
