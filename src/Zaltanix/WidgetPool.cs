using UnityEngine;

namespace zaltanix
{
    /// <summary>The pool of the interface's widgets and effects, drawn above the menus.</summary>
    public class WidgetPool : ObjectPool
    {
        public static WidgetPool instance { get; private set; }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>A widget, shown; on top puts it in front of the other widgets.</summary>
        public GameObject getObject(string name, bool onTop = false)
        {
            GameObject widget = Get(name, true);
            if (onTop)
            {
                widget.transform.SetAsLastSibling();
            }
            return widget;
        }
    }
}
