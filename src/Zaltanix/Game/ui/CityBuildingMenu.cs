/*
 * Drives a building panel in which a scroller lists every building held by the injected
 * BuildingSystem, tapping a cell selects it, and buttons act on that selection or on a template
 * chosen in the dropdown. Each action calls a BuildingSystem method that returns an error code and
 * shows it through RefreshResultLabel. On success the action refreshes the resource totals and the
 * stats label, and reloads the scroller when the number of buildings changes. Update polls the
 * system every frame, finishing buildings whose build has completed and updating boost state, then
 * rewrites the time-left label for the selection. Initialize must run before the scroller is used,
 * since it sets the delegate, calls Init on the system and performs the first reload.
 */
using System;
using System.Collections.Generic;
using zaltanix.buildings;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.ui;
using Zaltanix.Game.UI;
using UnityEngine;
using UnityEngine.UI;
using EnhancedUI.EnhancedScroller;
using TMPro;
using Zaltanix.Frameworks.MVC;
using Zenject;
using Zaltanix.Frameworks.State;
using Zaltanix.Kernel;

namespace zaltanix.game.ui
{
    public class CityBuildingMenu : BasicMenu, IEnhancedScrollerDelegate
    {
        public EnhancedScroller buildingsScroller;
        public BuildingCellView buildingsCellViewPrefab;
        public TMP_Dropdown templateIdDropdown;
        public TMP_Text timeLeftLabel;
        public TMP_Text statsLabel;
        public TMP_Text resultLabel;
        public TMP_Text resourcesLabel;
        /// <summary>
        /// Injected by Zenject. The building list, timers and error codes all come from this
        /// system, so the menu keeps no building state of its own apart from the selection.
        /// </summary>
        [Inject] private BuildingSystem _buildingSystem;
        [Inject] private IGameStaticModel _gameStaticModel;
		[Inject] private UserController _userController;
		[Inject(Id = "localUserView")] private UserView _userView;

		/// <summary>
		/// The building the user last tapped, or null. Every action except the two create buttons
		/// refuses to run while it is null, and Update and RefreshStats then show "NO BUILDING
		/// SELECTED".
		/// </summary>
		private Building _selectedBuilding;

        public void Initialize()
        {
            // The delegate must be set before ReloadData, because the scroller asks it for the
            // cell count, the sizes and the views.
            buildingsScroller.Delegate = this;
            _selectedBuilding = null;

            // init the model
            _buildingSystem.Init();

            // init UI elements
            InitializeTemplateIdsDropdown();
            // Builds the list from the system's buildings after Init, through GetNumberOfCells and
            // GetCellView below.
            buildingsScroller.ReloadData();
            timeLeftLabel.text = string.Empty;
            statsLabel.text = "NO BUILDING SELECTED";
            resultLabel.text = string.Empty;
            RefreshResources();
        }

        void Update()
        {
            // Skips the per-frame polling when no system has been injected.
            if (_buildingSystem != null)
            {
                // The system's time is updated first so the completion and boost checks below read
                // the current time.
                _buildingSystem.UpdateTime();
                // A building under construction is only checked for completion, and the else
                // branch updates boost state only when no build finishes that frame, so each
                // building does at most one of the two per frame.
                for (int i = 0; i < _buildingSystem.buildings.Count; i++)
                {
                    Building building = _buildingSystem.buildings[i];
                    // finished building
                    if (building.IsBuilding && _buildingSystem.CheckBuildCompletion(building.Id))
                    {
                        // FinishBuild also writes the result label, so a completion overwrites any
                        // message from a button press on the same frame.
                        FinishBuild(building);
                    }
                    // update is boosted state
                    else if (building.IsBoosted)
                    {
                        _buildingSystem.UpdateBoostState(building.Id);
                    }
                }
            }

            // time left label
            if (_selectedBuilding != null)
            {
                string value = "BUILD TIME LEFT: ";
                if (_selectedBuilding.IsBuilding)
                {
                    // The remaining time is computed from the building's id and its current level.
                    // A building under construction with no boost shows a label such as "BUILD
                    // TIME LEFT: 12s, BOOST TIME LEFT: 0s".
                    int remainingSecs = _buildingSystem.CalculateBuildRemainingTime(_selectedBuilding.Id, _selectedBuilding.Level);
                    value += remainingSecs + "s";
                }
                else
                {
                    value += "0s";
                }
                value += ", BOOST TIME LEFT: ";
                if (_selectedBuilding.IsBoosted)
                {
                    int remainingSecs = _buildingSystem.CalculateRemainingBoostTime(_selectedBuilding.Id);
                    value += remainingSecs + "s";
                }
                else
                {
                    value += "0s";
                }
                // The label is rewritten every frame so the countdown stays current without any
                // timer event.
                timeLeftLabel.text = value;
            }
            else
            {
                timeLeftLabel.text = "NO BUILDING SELECTED";
            }
        }

        /// <summary>
        /// Adds one option per template id from the static model, in that order. The create buttons
        /// read the chosen option's text back as the template id, so the option text must equal the
        /// id exactly.
        /// </summary>
        private void InitializeTemplateIdsDropdown()
        {
            templateIdDropdown.ClearOptions();
            List<string> templateIds = new List<string>();
            foreach (string buildingId in _gameStaticModel.Buildings)
            {
                templateIds.Add(buildingId);
            }
            templateIdDropdown.AddOptions(templateIds);
        }

        /// <summary>
        /// Handed to each cell view as its callback, so tapping a cell makes that building the
        /// selection and refreshes the stats label.
        /// </summary>
        void SetSelectedBuilding(Building building)
        {
            _selectedBuilding = building;
            RefreshStats();
        }

        /// <summary>
        /// Null shows the placeholder text; otherwise the label reads id, template and level, for
        /// example "&lt;id&gt;, template: &lt;template&gt;, level: 2".
        /// </summary>
        private void RefreshStats()
        {
            if (_selectedBuilding == null)
            {
                statsLabel.text = "NO BUILDING SELECTED";
            }
            else
            {
                // show building info
                statsLabel.text = _selectedBuilding.Id + ", template: " + _selectedBuilding.TemplateId + ", level: " + _selectedBuilding.Level;
            }
        }

        #region IEnhancedScrollerDelegate Implementation

        /// <summary>
        /// The count is read live from the system, so after a create or a cancel of a new building
        /// the scroller must be reloaded to see the change.
        /// </summary>
        public int GetNumberOfCells(EnhancedScroller scroller)
        {
            return _buildingSystem.buildings.Count;
        }

        /// <summary>
        /// Every cell has the same fixed height of 200.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
        {
            return 200f;
        }

        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            // Asks the scroller for a recycled or new instance of the prefab; the cast relies on
            // the prefab being a BuildingCellView.
            BuildingCellView cellView = scroller.GetCellView(buildingsCellViewPrefab) as BuildingCellView;
            cellView.name = "Cell " + dataIndex.ToString();

            // get building
            Building building = _buildingSystem.buildings[dataIndex];

            // set building data
            cellView.SetData(building);
            // Cells are recycled, so the data and the callback are set again on every request
            // rather than once when the cell is made.
            cellView.SetCallback(SetSelectedBuilding);

            return cellView;
        }

        #endregion

        /// <summary>
        /// Builds one comma-separated line, for example "A: 5, B: 0" for two resources. The
        /// separator is added only once the text is non-empty, so the line has no leading comma,
        /// and no resources gives an empty label.
        /// </summary>
        private void RefreshResources()
        {
            string resourcesText = string.Empty;

            foreach (string resourceId in _gameStaticModel.Resources)
            {
                // add comma separator
                if (resourcesText.Length > 0)
                {
                    resourcesText += ", ";
                }

                int amount = 0;

				// Amounts come from the user controller, not from the building system.
				amount = _userController.GetResourceAmount(resourceId);

                // add resource line
                resourcesText += resourceId + ": " + amount;
            }

            // refresh resources label
            resourcesLabel.text = resourcesText;
        }

        /// <summary>
        /// BuildingsNone means success. Any other code is shown as its raw number, for example
        /// "ERROR: 3".
        /// </summary>
        private void RefreshResultLabel(int error)
        {
            if (error != ErrorCodes.BuildingsNone)
            {
                resultLabel.text = "ERROR: " + error;
                return;
            }
            else
            {
                resultLabel.text = "SUCCESS";
            }
        }

        /// <summary>
        /// Completes the build in the system and reports the result. Stats are refreshed only when
        /// the finished building is the selected one, compared by reference.
        /// </summary>
        private void FinishBuild(Building building)
        {
            int finishResult = _buildingSystem.FinishBuild(building.Id);
            RefreshResultLabel(finishResult);
            if (_selectedBuilding == building)
            {
                RefreshStats();
            }
        }
        
		public void OnCreateButtonClick()
        {
            // The text of the chosen dropdown option is used as the template id, and the system
            // supplies a fresh building id for it.
            string templateId = templateIdDropdown.options[templateIdDropdown.value].text;
            string buildingId = _buildingSystem.GetNewBuildingId(templateId);
            // On failure the method returns before any refresh, so the list and the resource label
            // stay as they were.
            int result = _buildingSystem.Create(buildingId, templateId);
            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }
            // refresh view
            RefreshResources();
            // A reload is needed because the new building changes the cell count.
            buildingsScroller.ReloadData();
        }

        public void OnCreateInstantlyButtonClick()
        {
            string templateId = templateIdDropdown.options[templateIdDropdown.value].text;
            string buildingId = _buildingSystem.GetNewBuildingId(templateId);
            // Same flow as OnCreateButtonClick, but through the system's instant create call.
            int result = _buildingSystem.CreateInstantly(buildingId, templateId);

            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }

            // refresh resources
            RefreshResources();

            // refresh view
            buildingsScroller.ReloadData();
        }

        public void OnBuildButtonClick()
        {
            if (_selectedBuilding == null)
            {
                resultLabel.text = "ERROR: NO BUILDING SELECTED";
                return;
            }

            // The build starts from the building's current level. The list is not reloaded because
            // the building count does not change, only the stats.
            int result = _buildingSystem.Build(_selectedBuilding.Id, _selectedBuilding.Level);

            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }

            // refresh resources
            RefreshResources();

            RefreshStats();
        }

        public void OnBuildInstantlyButtonClick()
        {
            if (_selectedBuilding == null)
            {
                resultLabel.text = "ERROR: NO BUILDING SELECTED";
                return;
            }

            // Same flow as OnBuildButtonClick, but through the instant build call.
            int result = _buildingSystem.BuildInstantly(_selectedBuilding.Id, _selectedBuilding.Level);

            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }

            // refresh resources
            RefreshResources();

            RefreshStats();
        }

        public void OnCancelButtonClick()
        {
            if (_selectedBuilding == null)
            {
                resultLabel.text = "ERROR: NO BUILDING SELECTED";
                return;
            }

            // After a successful cancel, a building whose Level is below zero counts as never
            // built and leaves the list, so the selection is cleared and the scroller reloaded.
            int result = _buildingSystem.CancelBuild(_selectedBuilding.Id);

            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }

            // if new building, remove from selection
            if (_selectedBuilding.Level < 0)
            {
                // remove selected
                _selectedBuilding = null;

                // refresh view
                buildingsScroller.ReloadData();
            }

            // refresh resources
            RefreshResources();

            // If the selection was cleared above, this shows "NO BUILDING SELECTED".
            RefreshStats();
        }

        public void OnFinishBuildInstantlyButtonClick()
        {
            if (_selectedBuilding == null)
            {
                resultLabel.text = "ERROR: NO BUILDING SELECTED";
                return;
            }

            // After a successful call, only the resource label is refreshed; the stats label is
            // not updated here.
            int result = _buildingSystem.FinishBuildInstantly(_selectedBuilding.Id);

            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }

            // refresh resources
            RefreshResources();
        }

        public void OnCollectResourcesButtonClick()
        {
            if (_selectedBuilding == null)
            {
                resultLabel.text = "ERROR: NO BUILDING SELECTED";
                return;
            }

            // CollectResources returns the collected amount rather than an error code, so the
            // result label is written directly instead of through RefreshResultLabel.
            int successfullyCollected = _buildingSystem.CollectResources(_selectedBuilding.Id);

            BuildingStaticModel buildingStaticModel = _gameStaticModel.GetBuilding(_selectedBuilding.TemplateId);
            // The produced resource id is read from the template's resource_produced list, indexed
            // by the building's current Level.
            string resourceId = buildingStaticModel.resource_produced[_selectedBuilding.Level];

			resultLabel.text = "SUCCESS, resources collected: " + successfullyCollected + ", resource id: " + resourceId;

            // refresh resources
            RefreshResources();
        }

        public void OnBoostProductionButtonClick()
        {
            if (_selectedBuilding == null)
            {
                resultLabel.text = "ERROR: NO BUILDING SELECTED";
                return;
            }

            // While the building is boosted, Update keeps calling UpdateBoostState on it every
            // frame.
            int result = _buildingSystem.BoostProduction(_selectedBuilding.Id);

            RefreshResultLabel(result);
            // something went wrong
            if (result != ErrorCodes.BuildingsNone)
            {
                return;
            }

            // refresh resources
            RefreshResources();
        }
    }
}
