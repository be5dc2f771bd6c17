using Newtonsoft.Json;
using UnityEngine;

namespace zaltanix.corebase
{
    /// <summary>An asset bundle to download: where from, and the hash and crc of its build.</summary>
    public class BundleModel
    {
        public string name;
        public string URL;
        public string hash;
        public string crc;

        /// <summary>Bundles with a lower priority are loaded first.</summary>
        public int priority;

        public BundleModel(string name, string url, string hash, string crc)
        {
            this.name = name;
            URL = url;
            this.hash = hash;
            this.crc = crc;
        }

        [JsonIgnore]
        public Hash128 HASH => Hash128.Parse(hash);

        [JsonIgnore]
        public uint CRC => uint.Parse(crc);
    }
}
