/*
 * Maps colour names to Unity colours. It loads the JSON table from Resources on the first lookup
 * and parses each hex string on every call.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    /// <summary>The game's named colours, from Resources/Data/ColorLibrary (a name to "#RRGGBB" or "#RRGGBBAA" each).</summary>
    public class ColorLibrary
    {
        private Dictionary<string, string> _colors;

        public Color GetAssociatedColor(string key)
        {
            if (_colors == null)
            {
                TextAsset data = Resources.Load<TextAsset>("Data/ColorLibrary");
                // A missing asset leaves an empty table, so every lookup then warns and gives
                // white.
                _colors = data != null ? JsonConvert.DeserializeObject<Dictionary<string, string>>(data.text) : new Dictionary<string, string>();
            }
            if (!_colors.TryGetValue(key, out string hex))
            {
                Debug.LogWarning("ColorLibrary: no colour " + key);
                return Color.white;
            }
            // For "#FF8000", channels at 1, 3 and 5 give 255/255 = 1, 128/255 ≈ 0.502 and 0. With
            // only seven characters, alpha is 1.
            return new Color(Channel(hex, 1), Channel(hex, 3), Channel(hex, 5), hex.Length > 7 ? Channel(hex, 7) : 1f);
        }

        private static float Channel(string hex, int start)
        {
            return System.Convert.ToInt32(hex.Substring(start, 2), 16) / 255f;
        }
    }
}
