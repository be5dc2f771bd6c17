/*
 * One scroller row holding a fixed array of premium research widgets. The scroller sets the click
 * callback first, then assigns a model to each slot. A slot given a model receives that callback
 * and is shown, and a slot given null is hidden.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;

namespace zaltanix.idlecats{

    public class PremiumResearchRowCellView : MonoBehaviour, IEnhancedScrollerCellView {
        
        public Transform layoutTransform;
        public PremiumResearchWidget[] premiumResearchWidgets;

        private PremiumResearchWidget.OnResearchCellViewClick _clickCallback;
        private int _sortingOrder;

        //PROPERTIES
        public string cellIdentifier {get; set;}

        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active {get; set;}
        public bool isInjected {get; set;}

        public void SetClickCallback (PremiumResearchWidget.OnResearchCellViewClick clickCallback) {
            _clickCallback = clickCallback;
        }

        public void SetSortingOrder(int sortingOrder){
            _sortingOrder = sortingOrder;
        }

        /// <summary>
        /// The callback is copied into the widget at this moment, so SetClickCallback must be
        /// called first.
        /// </summary>
        public void SetResearchModel(int widgetIndex, ResearchModel model){
            PremiumResearchWidget premiumResearchWidget = premiumResearchWidgets[widgetIndex];
            if (model != null) {
				premiumResearchWidget.SetResearchModel(model);
                premiumResearchWidget.SetClickCallback( _clickCallback);
                premiumResearchWidget.Show();
			} else {
				premiumResearchWidget.Hide();
			}
        }

        public void RefreshCellView() {
            foreach(PremiumResearchWidget widget in premiumResearchWidgets){
                // Slots without a model are skipped, and a widget's own OnDisable clears its
                // model.
                if(widget.researchModel != null){
                    widget.Refresh();
                }
            }
        }

        #region UNITY
        void OnDisable () {
            // Every widget is hidden, so a reused row shows only the slots that SetResearchModel
            // shows again.
            for (int i = 0; i < premiumResearchWidgets.Length; i++) {
                PremiumResearchWidget widget = premiumResearchWidgets[i];
                widget.Hide();
            }
        }
        #endregion
    }
}
