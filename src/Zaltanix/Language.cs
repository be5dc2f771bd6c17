using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace zaltanix
{
    /// <summary>
    /// The game's texts, from the tables in Resources/Languages/English (a table to its keys and
    /// texts); a key with no text gives the key itself.
    /// </summary>
    public static class Language
    {
        public const string DEFAULT_TABLE = "UI";

        private static Dictionary<string, Dictionary<string, string>> _tables;

        public static string Get(string key)
        {
            return Get(key, DEFAULT_TABLE);
        }

        public static string Get(string key, string table)
        {
            if (_tables == null)
            {
                TextAsset data = Resources.Load<TextAsset>("Languages/English");
                _tables = data != null ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(data.text)
                    : new Dictionary<string, Dictionary<string, string>>();
            }
            return _tables.TryGetValue(table, out Dictionary<string, string> texts) && texts.TryGetValue(key, out string text) ? text : key;
        }
    }
}
