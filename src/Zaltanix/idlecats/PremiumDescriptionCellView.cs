/*
 * The fixed "DESCRIPTION" cell that PremiumResearchesScroller places at data index 0. It holds no
 * data, and refreshing it does nothing.
 */
using UnityEngine;
using EnhancedUI.EnhancedScroller;

namespace zaltanix.idlecats{

    public class PremiumDescriptionCellView : MonoBehaviour, IEnhancedScrollerCellView {
        //PROPERTIES
        public string cellIdentifier { get {return "DESCRIPTION";} set{} }

        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active {get; set;}

        public void RefreshCellView () {
            
        }
    }
}
