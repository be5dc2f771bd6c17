/*
 * The in-game editor finds its tabs once in Awake and draws them with immediate-mode GUI on each
 * pass: a row of buttons, then the chosen tab's editor. Every change of tab goes through Select,
 * so the old tab is disabled before the new one is enabled. Clicking the open tab's button closes
 * it, and disabling the editor closes any open tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace zaltanix.gameeditor
{
    /// <summary>
    /// The in-game editor: a menu bar with a button a tab (every IGameEditorMenu with a static
    /// instance), and the chosen tab below it.
    /// </summary>
    public class GameEditor : MonoBehaviour
    {
        public static GameEditor instance { get; private set; }

        public GameEditorSettings settings = new GameEditorSettings();

        private List<IGameEditorMenu> _menus;
        private IGameEditorMenu _selected;

        private void Awake()
        {
            instance = this;
            // Only types in this assembly are searched. A type is dropped when it has no public
            // static instance property, its instance is null, or it is hidden from the menu bar.
            // Ordinal sorting keeps the button order the same under every culture.
            _menus = GetType().Assembly.GetTypes()
                .Where(t => typeof(IGameEditorMenu).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => t.GetProperty("instance", BindingFlags.Public | BindingFlags.Static)?.GetValue(null) as IGameEditorMenu)
                .Where(menu => menu != null && menu.showInMenuBar)
                .OrderBy(menu => menu.name, StringComparer.Ordinal)
                .ToList();
        }

        private void OnGUI()
        {
            GUILayout.BeginHorizontal();
            foreach (IGameEditorMenu menu in _menus)
            {
                if (GUILayout.Button(menu.name))
                {
                    Select(menu == _selected ? null : menu);
                }
            }
            GUILayout.EndHorizontal();
            _selected?.DrawEditor();
        }

        private void OnDisable()
        {
            Select(null);
        }

        private void Select(IGameEditorMenu menu)
        {
            _selected?.Disable();
            _selected = menu;
            _selected?.Enable();
        }
    }
}
