using System;
using UnityEngine;

namespace Zaltanix.Core.Game.Bundles
{
    /// <summary>
    /// Where a bundle repository gets its bundle: the bundle's name, its URL with the hash and crc of
    /// its build, the behaviour that runs the download, and what to do when the download fails.
    /// </summary>
    public class RepositoryConfig
    {
        public string bundleName;
        public MonoBehaviour monoB;
        public string url;
        public Hash128 hash;
        public uint crc;
        public Action<object> taskOnError;
    }
}
