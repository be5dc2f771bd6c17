/*
 * A scroller cell that shows one research tier's number and how many more research levels the farm
 * still needs to reach it. The owner sets the farm model and tier model before Show. Show writes
 * the tier label and then calls RefreshTierState, which can be called again later to update the
 * remaining count. Disabling the object drops both models and the click callback, so they have to
 * be set again before the next Show.
 */
using EnhancedUI.EnhancedScroller;
using Zaltanix.Core.Game.Utils;
using TMPro;
using UnityEngine;

namespace zaltanix.idlecats
{
    public class ResearchTierCellView : MonoBehaviour, IEnhancedScrollerCellView
    {
        public TextMeshProUGUI tierLabel;
        public TextMeshProUGUI researchRequiredLabel;
        public GameObject researchRequiredWidget;

        private ResearchCellView.OnResearchCellViewClick _clickCallback;

        #region IEnhancedScrollerCellView
        public string cellIdentifier
        {
            // The identifier is fixed and assignments are ignored.
            get { return "TIER"; }
            set { }
        }

        public int cellIndex
        {
            get;
            set;
        }

        public int dataIndex
        {
            get;
            set;
        }

        public bool active
        {
            get;
            set;
        }
        #endregion

        public bool isInjected
        {
            get;
            set;
        }    

        public FarmModel farmModel 
        {
            get;
            private set;
        }

        public ResearchTierStaticModel researchTierStaticModel 
        {
            get;
            private set;
        }

        public void SetFarmModel(FarmModel newFarmModel) 
        {
            farmModel = newFarmModel;
        }

        public void SetResearchTierStaticModel(ResearchTierStaticModel newResearchTierStaticModel) 
        {
            researchTierStaticModel = newResearchTierStaticModel;
        }

        public void SetClickCallback(ResearchCellView.OnResearchCellViewClick clickCallback) 
        {
            _clickCallback = clickCallback;
        }

        public void Show() 
        {
            gameObject.SetActive(true);

            // The localised format string receives the tier id as its first argument.
            tierLabel.text = string.Format(Language.Get("UI_RESEARCH_TIER_CELL_VIEW_TIER", "UI"), researchTierStaticModel.id);

            RefreshTierState();
        }

        public void RefreshTierState()
        {
            // Show Researches Remaining To This Tier
            int researchesCountToThisTierAway = researchTierStaticModel.required_researches - farmModel.researchLevelsCount;
            if ( researchesCountToThisTierAway > 0 ) {
                researchRequiredLabel.text = researchesCountToThisTierAway.ToDotSeparated();
                researchRequiredWidget.SetActive( true );
            } else {
                researchRequiredWidget.SetActive( false );
            }
        }
        
        public void Hide() 
        {
            gameObject.SetActive(false);
        }

        public void RefreshCellView() {}

        private void OnDisable() 
        {
            // Clearing the references on disable means a reused cell must get its models and
            // callback again before Show or RefreshTierState.
            _clickCallback = null;

            farmModel = null;
            researchTierStaticModel = null;
        }
    }
}// namespace
