/*
 * Shows the player's infinity seeds, the earning bonus they give, and how many seeds a prestige
 * would earn right now. It starts the prestige once the player confirms. Opening fills the fixed
 * labels, resets the mode and the earned amount, and decides whether prestige is locked behind a
 * goal. Update then recomputes the earned amount every frame and swaps the enabled and disabled
 * buttons only when the mode changes. The prestige button opens a confirmation popup. Its accept
 * handler resets the research popup's scroll history, passes the earned amount to the game
 * controller and hides this popup.
 */
using Zaltanix.Core.Ads;
using zaltanix.corebase;
using zaltanix.idlecats;
using Zaltanix.Core.Game.Base;
using Zaltanix.Core.Game.AssetsProviders;
using System;
using Zaltanix.Core.Audio;
using Zaltanix.Core.Game.Base.Builders.Components;
using Zaltanix.Core.Encoding.Base85;
using Zaltanix.Core.Game.Controllers.Scenes;
using Zaltanix.Core.Game.Managers.Pools;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.Frameworks.SaveSystem;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.coreserver.entities;
using zaltanix.ui;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Random = System.Random;
using TMPro;
using UnityEngine.Events;
using MenuProvider = zaltanix.ui.MenuProvider;
using ConfirmationPopup = zaltanix.idlecats.ConfirmationPopup;

namespace zaltanix.idlecats
{
	public class PrestigePopup : IdleCatsBasicPopup
	{
		[Zenject.Inject]
		private GameController _gameController;
		[Zenject.Inject]
		private GameStaticModel _gameStaticModel;
		[Zenject.Inject]
		private FarmSystem _farmSystem;
		[Zenject.Inject]
		private MapSystem _mapSystem;
		[Zenject.Inject]
		private SaveSystem _saveSystem;
		[Zenject.Inject]
		private MenuProvider _menuProvider;
		[Zenject.Inject]
		private UserController _userController;
		
		/// <summary>
		/// NONE matches neither button state, so the first Update after opening always sets the
		/// buttons.
		/// </summary>
		public enum eMode
		{
			NONE,
			ENABLED,
			DISABLED
		}

		private eMode _mode;

		public TextMeshProUGUI infinitySeedsLabel;
		public TextMeshProUGUI earningBonusLabel;
		public TextMeshProUGUI descriptionLabel;
		public TextMeshProUGUI prestigeEarnedLabel;

		public BasicButton prestigeButton;
		public BasicButton disabledPrestigeButton;
		public GameObject goalWidget;
		public TextMeshProUGUI goalDescriptionLabel;
		public GameObject prestigeFrameObject;

		public InfoWidget infinitySeedsInfoWidget;
		
		public TextMeshProUGUI ancientSeedsLabel;
		public InfoWidget ancientSeedsInfoWidget;

		private GameModel _gameModel;
		private GameConfigStaticModel _gameConfig;
		/// <summary>
		/// Written by Update every frame and read by both click handlers.
		/// </summary>
		private double _infinitySeedsEarned;

		/// <summary>
		/// While locked, Update still refreshes the earned label but never touches the buttons.
		/// </summary>
		private bool _isPrestigeLocked;

		public void OnInAnimationStart()
		{
			_gameModel = _gameController.model;
			_gameConfig = _gameStaticModel.GetGameConfig();
			var suf = "";

			// The amount is shortened with a unit suffix. A space and the suffix are appended only
			// when a suffix comes back.
			var infinitySeeds = ExtensionsUtil.ToShortNoDecimalsUnit(_gameModel.infinitySeeds, out suf);
			if (!string.IsNullOrEmpty(suf))
			{
				infinitySeeds += " " + suf;
			}
			
			infinitySeedsLabel.text = infinitySeeds;
			double bonus = _farmSystem.GetInfinitySeedsBonus();
			// The bonus is a fraction per seed, scaled to a percent. For example, 0.02 is shown as
			// "2".
			var bonusToShow = (bonus * 100).ToDotSeparated("N0"); 
			descriptionLabel.text = string.Format(Language.Get("UI_PRESTIGE_POPUP_DESCRIPTION", "UI"), bonusToShow);

			// The total bonus is seeds times the per-seed bonus. For example, 150 seeds at 0.02
			// gives 3, shown as "+300%".
			var earningBonus = _gameModel.infinitySeeds * bonus;
			earningBonusLabel.text=  "+" + (earningBonus * 100).ToDotSeparated("N0") + "%";
			
			_mode = eMode.NONE;
			_infinitySeedsEarned = 0;

			// Locked only when the player has no seeds, no tutorial is running, and the prestige
			// tutorial can still be enabled. In that case the goal widget replaces the prestige
			// frame and both buttons are hidden.
			if (_gameModel.infinitySeeds == 0 && !_userController.View.Model.isTutorialRunning &&
			    _gameController.prestigeTutorial.CanBeEnabled())
			{
				_isPrestigeLocked = true;
				goalWidget.SetActive(true);
				prestigeFrameObject.SetActive(false);
				prestigeButton.gameObject.SetActive(false);
				disabledPrestigeButton.gameObject.SetActive(false);
				goalDescriptionLabel.text = string.Format(Language.Get("UI_PRESTIGE_POPUP_GOAL_DESCRIPTION", "UI"),
					_gameConfig.tutorial_infinity_seeds.ToString());
			}
			else
			{
				// When unlocked, the buttons are left to Update, which picks one on its first run.
				_isPrestigeLocked = false;
				goalWidget.SetActive(false);
				prestigeFrameObject.SetActive(true);
			}
			
			// HideNow closes the info widgets instantly on open. OnOutAnimationStart uses the
			// animated Hide.
			infinitySeedsInfoWidget.HideNow();
			ancientSeedsInfoWidget.HideNow();
			ancientSeedsLabel.text = _userController.GetResourceAmount("ancient_seeds").ToDotSeparated("N0");
			ancientSeedsInfoWidget.label.text = string.Format(Language.Get("UI_PRESTIGE_POPUP_ANCIENT_SEEDS_INFO", "UI"), 
				(_gameConfig.ancient_seed_bonus * 100).ToString("N0"));
		}

		public void OnOutAnimationStart()
		{
			infinitySeedsInfoWidget.Hide();
			ancientSeedsInfoWidget.Hide();
		}
		
		private void Update()
		{
			// _gameModel stays null until the first open, so Update does nothing before then.
			if (_gameModel == null)
			{
				return;
			}

			_infinitySeedsEarned = _farmSystem.GetPrestigeEarned();
			// A player with no seeds, for whom the prestige tutorial can no longer be enabled,
			// gets the configured tutorial extra on top of the computed amount. This can enable
			// the button even when the computed amount is 0.
			if (!_gameController.prestigeTutorial.CanBeEnabled() && _gameController.model.infinitySeeds <= 0)
			{
				_infinitySeedsEarned += _gameConfig.tutorial_extra_infinity_seeds;
			}
			var suf = "";

			var infinitySeedsEarned = ExtensionsUtil.ToShortNoDecimalsUnit(_infinitySeedsEarned, out suf);
			if (!string.IsNullOrEmpty(suf))
			{
				infinitySeedsEarned += " " + suf;
			}
			
			prestigeEarnedLabel.text = infinitySeedsEarned;
			
			if (!_isPrestigeLocked)
			{
				if (_infinitySeedsEarned > 0)
				{
					// The button objects are toggled only on a mode change, not on every frame.
					if (_mode != eMode.ENABLED)
					{
						_mode = eMode.ENABLED;
						prestigeButton.gameObject.SetActive(true);
						disabledPrestigeButton.gameObject.SetActive(false);
					}
				}
				else
				{
					if (_mode != eMode.DISABLED)
					{
						_mode = eMode.DISABLED;
						prestigeButton.gameObject.SetActive(false);
						disabledPrestigeButton.gameObject.SetActive(true);
					}
				}

			}
		}

		public void OnPrestigeButtonClick()
		{
			// Taps are ignored while the popup is not visible or when there is nothing to earn.
			if (!isVisible || _infinitySeedsEarned <= 0)
				return;

			var confirmationPopup = _menuProvider.GetMenuNow<ConfirmationPopup>("ConfirmationPopup");
			confirmationPopup.SetDescriptionText(Language.Get("UI_PRESTIGE_POPUP_CONFIRMATION", "UI"));
			confirmationPopup.SetAcceptButtonText(Language.Get("UI_ACCEPT_BUTTON", "UI"));
			confirmationPopup.SetCancelButtonText(Language.Get("UI_CANCEL_BUTTON", "UI"));
			confirmationPopup.SetCancelAsNativeBackButton();
			confirmationPopup.SetAcceptButtonCallback(OnPrestigeAcceptButtonClick);
			confirmationPopup.Show();
		}
		

		private void OnPrestigeAcceptButtonClick()
		{
		    // The research popup's scroll history is cleared before the prestige runs.
		    var researchPopup = _menuProvider.GetMenuNow<ResearchPopup>("ResearchPopup");
			researchPopup.ResetAllScrollHistory();

			// Passes the amount from the last Update, including any tutorial extra.
			_gameController.DoPrestige(_infinitySeedsEarned, false);

			Hide();
		}

		public void OnInfinitySeedsInfoButtonClick()
		{
			infinitySeedsInfoWidget.Show();
		}

		public void OnAncientSeedsInfoButtonClick()
		{
			ancientSeedsInfoWidget.Show();
		}
	}
}
