using System;
using UnityEngine;

namespace zaltanix.corebase
{
    /// <summary>The game's version and where the store page is.</summary>
    [Serializable]
    public class GameSettings
    {
        public string APP_VERSION = Application.version;
        public string URL_GOOGLE_PLAY = "https://play.google.com/store/apps";
    }
}
