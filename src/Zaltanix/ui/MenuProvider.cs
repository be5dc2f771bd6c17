using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace zaltanix.ui
{
    /// <summary>
    /// Gives the menus by name: a menu is made from its prefab the first time it is asked for,
    /// under the menus' parent and injected, and the same one is given after that. A menu whose
    /// prefab is active is shown from the start (its in animation plays at its first frame); the
    /// others wait for Show.
    /// </summary>
    public class MenuProvider : MonoBehaviour
    {
        public List<BasicMenu> menuPrefabs = new List<BasicMenu>();
        public Transform menusParent;

        [Inject] private DiContainer _container;

        private readonly Dictionary<string, BasicMenu> _menus = new Dictionary<string, BasicMenu>();

        public T GetMenuNow<T>(string name) where T : BasicMenu
        {
            if (!_menus.TryGetValue(name, out BasicMenu menu) || menu == null)
            {
                BasicMenu prefab = menuPrefabs.Find(m => m.name == name);
                if (prefab == null)
                {
                    Debug.LogError("MenuProvider: no menu named " + name);
                    return null;
                }
                GameObject created = _container.InstantiatePrefab(prefab.gameObject, menusParent);
                created.name = name;
                menu = created.GetComponent<BasicMenu>();
                if (menu.isVisible)
                {
                    menu.AnimateInAtStart();
                }
                _menus[name] = menu;
            }
            return menu as T;
        }

        public void GetMenu<T>(string name, Action<T> callback) where T : BasicMenu
        {
            callback(GetMenuNow<T>(name));
        }
    }
}
