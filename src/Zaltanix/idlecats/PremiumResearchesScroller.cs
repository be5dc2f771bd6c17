/*
 * Feeds premium researches to an EnhancedScroller as rows of widgets below one description cell.
 * Show rebuilds dataList from the researches marked show_in_menu and reloads the scroller at its
 * current position. The delegate methods then size the cells and fill each row from dataList. The
 * click callback is handed to rows as they are built, so it must be set before Show, and Hide
 * clears it.
 */
using System.Collections.Generic;

using Zenject;
using EnhancedUI.EnhancedScroller;
using UnityEngine;

using zaltanix.corebase.user;
using zaltanix.injection;

namespace zaltanix.idlecats{

    public class PremiumResearchesScroller : MonoBehaviour, IEnhancedScrollerDelegate {

        public EnhancedScroller enhancedScroller;
        public PremiumResearchRowCellView premiumResearchRow;
        public PremiumDescriptionCellView premiumDescription;

        public List<ResearchModel> dataList;

        [Inject]
        private GameController _gameController;
        [Inject]
        private GameStaticModel _gameStaticModel;

        private PremiumResearchWidget.OnResearchCellViewClick _clickCallback;
        private int _previousResearchLevelsCount;

        public void SetClickCallback (PremiumResearchWidget.OnResearchCellViewClick clickCallback) {
            _clickCallback = clickCallback;
        }

        public void Show(){
            dataList = new List<ResearchModel>();
            foreach(ResearchModel researchModel in _gameController.model.premiumResearches){
                if(researchModel.staticModel.show_in_menu){
                    dataList.Add(researchModel);
                }
            }

            gameObject.SetActive(true);
            enhancedScroller.Delegate = this;
            // Reloading at the current normalized position keeps the scroll offset across shows.
            float normalizedPosition = enhancedScroller.NormalizedScrollPosition;
            enhancedScroller.ReloadData(normalizedPosition);
        }

        public void Hide(){
            gameObject.SetActive(false);
            _clickCallback = null;
        }

        #region SCROLLER DELEGATE
        public int GetNumberOfCells(EnhancedScroller scroller){
            // The count is one description cell plus rows of two: 5 researches give ceil(2.5) = 3
            // rows and 4 cells, and 0 researches give 1 cell. The row prefab must hold two widgets
            // for this count to match the indexing below.
            return Mathf.CeilToInt(dataList.Count / 2f) + 1;
        }

        // This returns the size of the cell (along the scroller's movement direction) at the specified index.
        public float GetCellViewSize (EnhancedScroller scroller, int dataIndex) {
            //DESCRIPTION
            if(dataIndex == 0){
                // Index 0 is the description cell. Every row is 597 plus 97.4 of padding, 694.4 in
                // all.
                return 53.8f;
            }else{
                //PADDING + CELL + PADDING
                return 0f + 597f + 97.4f;
            }
            
        }

        public IEnhancedScrollerCellView GetCellView (EnhancedScroller scroller, int dataIndex, int cellIndex) {
            return GetPremiumResearchRowCellView(scroller, dataIndex, cellIndex);
        }

        private IEnhancedScrollerCellView GetPremiumResearchRowCellView (EnhancedScroller scroller, int dataIndex, int cellIndex) {
            //DESCRIPTION
            if(dataIndex == 0){
                PremiumDescriptionCellView cellView = scroller.GetCellView(premiumDescription) as PremiumDescriptionCellView;
                cellView.dataIndex = dataIndex;
                cellView.cellIndex = cellIndex;

                return cellView;
            }

            PremiumResearchRowCellView rowCellView = scroller.GetCellView(premiumResearchRow) as PremiumResearchRowCellView;

            // Pooled rows are injected only once, tracked by isInjected, and only when a container
            // exists.
            if (!rowCellView.isInjected && InjectionSystem.Zenject != null) {
                InjectionSystem.Zenject.InjectGameObject(rowCellView.gameObject);
                rowCellView.isInjected = true;
            }

            rowCellView.name = "Cell " + dataIndex.ToString();

            rowCellView.dataIndex = dataIndex;
            rowCellView.cellIndex = cellIndex;

            // This must come before SetResearchModel, which copies the callback into each widget.
            rowCellView.SetClickCallback(_clickCallback);

            // The shift skips the description cell. With two widgets, data index 2 becomes 1 and
            // fills items 2 and 3, and an index past the end of the list hides its slot.
            dataIndex--;
            for (int i = 0; i < rowCellView.premiumResearchWidgets.Length; i++) {
                int index = dataIndex * rowCellView.premiumResearchWidgets.Length + i;

                if (index < dataList.Count) {
                    ResearchModel model = dataList[index];
                    rowCellView.SetResearchModel(i, model);
                } else {
                    rowCellView.SetResearchModel(i, null);
                }
            }

            return rowCellView;
        }

        #endregion

        public void RefreshResearches() {
            for (int i = 0; i < enhancedScroller.activeCellViews.Count; i++) {
                IEnhancedScrollerCellView cell = enhancedScroller.activeCellViews[i];
                // The description cell is skipped. Every other active cell is a row and refreshes
                // its widgets.
                if(cell.dataIndex == 0){
                    continue;
                }

                PremiumResearchRowCellView rowCell = (PremiumResearchRowCellView)cell;
                if(rowCell != null){ 
                    rowCell.RefreshCellView();
                }
            }
        }
    }
}
