// Stand-in for TextMesh Pro (TMPro): the text components keep their text and colour, the dropdown its
// options and selected index; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";

        public string text { get => m_text; set => m_text = value; }
    }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Text in the world.</summary>
    public class TextMeshPro : TMP_Text { }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;

        public List<OptionData> options { get => m_Options; set => m_Options = value; }

        /// <summary>The selected option's index, kept within the options.</summary>
        public int value { get => m_Value; set => m_Value = Math.Max(0, Math.Min(value, m_Options.Count - 1)); }

        public void AddOptions(List<string> options) => m_Options.AddRange(options.Select(o => new OptionData { text = o }));

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }
    }
}
