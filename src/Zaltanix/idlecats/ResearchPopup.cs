/*
 * Shows the research list for one farm model in a scroller and remembers a normalized scroll
 * position for each farm type index, so each tab reopens where it was left. On opening,
 * OnInAnimationStart grows the position list to the model count and picks a model: the one given
 * to SetFarmModel, or else the last index, falling back to 0. It then restores that model's
 * position, wires the cell click and mode tab callbacks, and reapplies the stored research mode.
 * OnOutAnimationStart clears the chosen model and saves the position, so SetFarmModel has to be
 * called again before each opening to pick a specific farm.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.Utils;
using zaltanix.ui;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class ResearchPopup : IdleCatsBasicPopup
	{
		public Image topFrame;
		public ResearchesScroller researchesScroller;
		public ResearchModeTabButton[] researchModeTabButtons;

		[Inject] private FarmSystem _farmSystem;

		private FarmModel _farmModel;

		/// <summary>
		/// Type index of the farm being shown; it is the key used to save and restore entries of
		/// _tabScrollPositions.
		/// </summary>
		private int _lastTypeIndex = 0;

		/// <summary>
		/// One normalized scroll position per farm model, indexed by type_index. The list only
		/// grows, in OnInAnimationStart, to match the model count: with 3 models it holds entries 0
		/// to 2, each starting at 0.
		/// </summary>
		private List<float> _tabScrollPositions = new List<float>();

		#region Research Mode
		private const string KEY_RESEARCH_MODE = "ResearchMode";

		/// <summary>
		/// The mode lives in PlayerPrefs, so it survives restarts and is shared by every instance;
		/// it reads 0 when it was never set.
		/// </summary>
		public static int researchMode
		{
			get
			{
				return PlayerPrefs.GetInt(KEY_RESEARCH_MODE, 0);
			}
			set
			{
				PlayerPrefs.SetInt(KEY_RESEARCH_MODE, value);
			}
		}
		#endregion

		/// <summary>
		/// Zeroes every remembered position and returns to type index 0, keeping the list length.
		/// </summary>
		public void ResetAllScrollHistory()
		{
			for (int i = 0; i < _tabScrollPositions.Count; i++)
			{
				_tabScrollPositions[i] = 0;
			}
			_lastTypeIndex = 0;
		}

		public void ResetScrollHistory(int newTypeIndex)
		{
			// Indices past the end of the list are ignored, since entries are only added in
			// OnInAnimationStart.
			if (newTypeIndex < _tabScrollPositions.Count)
			{
				_tabScrollPositions[newTypeIndex] = 0;
			}
		}

		/// <summary>
		/// Only stores the model. The next OnInAnimationStart shows it instead of the remembered
		/// index, and OnOutAnimationStart clears it again.
		/// </summary>
		public void SetFarmModel(FarmModel newFarmModel)
		{
			_farmModel = newFarmModel;
		}

		public void OnInAnimationStart()
		{
			// Pads the list with zeros for models added since the last opening, so _lastTypeIndex
			// can index it below.
			for (int i = _tabScrollPositions.Count; i < _farmSystem.modelManager.models.Count; i++)
			{
				_tabScrollPositions.Add(0);
			}

			if (this._farmModel != null)
			{
				_lastTypeIndex = this._farmModel.staticModel.type_index;
			}
			else
			{
				// Without an explicit model, reopen the last farm; if GetModel returns null for
				// that index, fall back to index 0 and use that model.
				FarmModel farmModel = _farmSystem.GetModel(_lastTypeIndex);
				if (farmModel == null)
				{
					_lastTypeIndex = 0;
					farmModel = _farmSystem.GetModel(_lastTypeIndex);
				}

				SetFarmModel(farmModel);
			}

			float lastMenuOffset = _tabScrollPositions[_lastTypeIndex];		
			// The starting position is set before Refresh, which calls Show on the scroller.
			researchesScroller.SetStartingScrollPosition(lastMenuOffset);
			researchesScroller.SetClickCallback(OnResearchCellViewClick);

			Refresh();

			// Button indices follow array order, and that index is what OnResearchModeTabButton
			// passes to SetResearchMode.
			for (int i = 0; i < this.researchModeTabButtons.Length; i++)
			{
				ResearchModeTabButton button = this.researchModeTabButtons[i];
				button.SetIndex(i);
				button.SetRadioButtonCallback(OnResearchModeTabButton);
				
				button.Show();
			}

			// Reapplies the stored mode, which selects the matching button and refreshes prices.
			this.SetResearchMode(ResearchPopup.researchMode);
		}

		private void Refresh()
		{
			researchesScroller.SetFarmModel(_farmModel);
			researchesScroller.Show();
		}

		public void OnOutAnimationStart()
		{
			this._farmModel = null;
			// Stores the position under the farm being closed, so reopening that tab restores it.
			this._tabScrollPositions[this._lastTypeIndex] = this.researchesScroller.enhancedScroller.NormalizedScrollPosition;
		}

		public void OnOutAnimationFinish()
		{
			researchesScroller.Hide();
		}

		private void OnResearchCellViewClick(IEnhancedScrollerCellView cellView)
		{
			// The cell's dataIndex looks up its type in the scroller's cellTypes. TIER and INVALID
			// cells do nothing.
			switch (researchesScroller.cellTypes[cellView.dataIndex])
			{
				case ResearchesScroller.eCellType.MANAGER_RESEARCH:
					ManagerResearchCellView managerResearchCellView = (ManagerResearchCellView)cellView;

					// Clicks on inactive cells are ignored.
					if (!managerResearchCellView.gameObject.activeSelf)
					{
						return;
					}

					// Manager research goes up one level per click. On success the cell, its
					// upgrade effect and the scroller's required-research state are refreshed.
					bool couldUpgrade = _farmSystem.UpgradeResearch(_farmModel, managerResearchCellView.researchModel, 1);

					if (couldUpgrade)
					{
						managerResearchCellView.Refresh();
						managerResearchCellView.ShowUpgradeFx();
						researchesScroller.RefreshResearchRequired();
					}
					break;
				case ResearchesScroller.eCellType.RESEARCH:
					ResearchCellView researchCellView = (ResearchCellView)cellView;

					if (!researchCellView.gameObject.activeSelf)
					{
						return;
					}

					// Regular research upgrades by the cell's levelsEarned, which can be more than
					// one. Its levels count toward the tiers, hence RefreshResearchRequired.
					couldUpgrade = _farmSystem.UpgradeResearch(_farmModel, researchCellView.researchModel, researchCellView.levelsEarned);

					if (couldUpgrade)
					{
						researchCellView.Refresh();
						researchCellView.ShowUpgradeFx();
						researchesScroller.RefreshResearchRequired();
					}
					break;
				case ResearchesScroller.eCellType.TIER:
				case ResearchesScroller.eCellType.INVALID:
				default:
					break;
			}
		}

		/// <summary>
		/// Switches farm. It saves the current position under the old index, shows the new farm,
		/// then applies that farm's saved position both as the starting position and right away
		/// through SetScrollPosition.
		/// </summary>
		private void OnTabButtonClick(RadioButton button)
		{
			TabButton tabButton = (TabButton)button;

			this._tabScrollPositions[this._lastTypeIndex] = researchesScroller.enhancedScroller.NormalizedScrollPosition;

			this._lastTypeIndex = tabButton.farmModel.staticModel.type_index;
			this.SetFarmModel(tabButton.farmModel);
			this.Refresh();

			float lastMenuOffset = this._tabScrollPositions[this._lastTypeIndex];
			researchesScroller.SetStartingScrollPosition(lastMenuOffset);
			researchesScroller.enhancedScroller.SetScrollPosition(lastMenuOffset);
		}

		private void OnResearchModeTabButton(RadioButton button)
		{
			ResearchModeTabButton researchModeTabButton = (ResearchModeTabButton)button;

			this.SetResearchMode(researchModeTabButton.index);
		}

		/// <summary>
		/// Stores the mode, selects the button whose index matches and deselects the rest, so a
		/// mode that no button has leaves them all deselected. It then has the scroller refresh
		/// research prices.
		/// </summary>
		private void SetResearchMode(int newResearchMode)
		{
			ResearchPopup.researchMode = newResearchMode;

			for (int i = 0; i < this.researchModeTabButtons.Length; i++)
			{
				ResearchModeTabButton button = this.researchModeTabButtons[i];

				if (button.index == newResearchMode)
				{
					button.Select();
				}
				else
				{
					button.Deselect();
				}
			}

			this.researchesScroller.RefreshResearchPrices();
		}
	}
}
