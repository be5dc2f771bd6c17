/*
 * A scroller cell that shows a building in one label: SetData stores it and refreshes, Update
 * refreshes the label every frame so it follows changes to the building, and a click passes the
 * building to the callback set through SetCallback. SetData has to come before the cell's first
 * active frame, since the label is built from _building's members.
 */
using System;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using zaltanix.buildings;

namespace Zaltanix.Game.UI
{
    /// <summary>A row of the building list: the building's id, template, level and state; a touch selects it.</summary>
    public class BuildingCellView : MonoBehaviour, IEnhancedScrollerCellView, IPointerClickHandler
    {
        public TMP_Text label;

        private Building _building;
        private Action<Building> _callback;

        public string cellIdentifier { get; set; }
        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active { get; set; }

        public void SetData(Building building)
        {
            _building = building;
            RefreshCellView();
        }

        public void SetCallback(Action<Building> callback)
        {
            _callback = callback;
        }

        public void RefreshCellView()
        {
            // For building id b1, template farm, level 3, boosted and not building, this gives "b1
            // (farm) level 3 boosted".
            label.text = _building.Id + " (" + _building.TemplateId + ") level " + _building.Level
                + (_building.IsBuilding ? " building" : "") + (_building.IsBoosted ? " boosted" : "");
        }

        private void Update()
        {
            RefreshCellView();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            _callback?.Invoke(_building);
        }
    }
}
