namespace zaltanix
{
    /// <summary>
    /// The error codes that calls and systems report. 0 means no error, for the server and for the
    /// building and item systems alike.
    /// </summary>
    public static class ErrorCodes
    {
        public const int None = 0;
        public const int BuildingsNone = 0;
        public const int ItemsNone = 0;

        /// <summary>The server could not be reached; set by the client, never sent by the server.</summary>
        public const int ConnectionError = -1;

        public const int ServerUnderMaintenance = 1;
        public const int ClientVersionRequireUpdate = 2;
        public const int ErrorDownloadingGameData = 3;
        public const int SocialNetworkLinkDoesNotExist = 4;

        /// <summary>A quest claim the client refuses before calling, as the server would.</summary>
        public const int QuestNotCompleted = 301;
        public const int QuestAlreadyClaimed = 302;
    }
}
