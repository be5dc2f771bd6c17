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

        public const int BuildingsNotFound = 1001;
        public const int BuildingsAlreadyExists = 1002;
        public const int BuildingsInvalidTemplate = 1003;
        public const int BuildingsNotEnoughResources = 1004;
        public const int BuildingsIsBuilding = 1005;
        public const int BuildingsNotBuilding = 1006;
        public const int BuildingsNotFinished = 1007;
        public const int BuildingsMaxLevel = 1008;
        public const int BuildingsInvalidLevel = 1009;
        public const int BuildingsAlreadyBoosted = 1010;

        public const int ItemsInventoryNotFound = 2001;
        public const int ItemsSlotEmpty = 2002;
        public const int ItemsSlotTaken = 2003;
        public const int ItemsInvalidSlot = 2004;
        public const int ItemsNotFound = 2005;
        public const int ItemsInvalidTemplate = 2006;
        public const int ItemsInventoryFull = 2007;
        public const int ItemsNotEnoughQuantity = 2008;

        /// <summary>A quest claim the client refuses before calling, as the server would.</summary>
        public const int QuestNotCompleted = 301;
        public const int QuestAlreadyClaimed = 302;
    }
}
