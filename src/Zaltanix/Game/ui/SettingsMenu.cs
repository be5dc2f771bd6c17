/*
 * A PopupMenu subtype that adds no members and uses the base popup behaviour as is.
 */
using UnityEngine;
using zaltanix.ui;

namespace zaltanix.game.ui
{
    public class SettingsMenu : PopupMenu
    {
    }
}
