/*
 * A scroller cell over the pooled view base, showing a level's text in its label.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using Zaltanix.Frameworks.MVC;
using zaltanix.game;

namespace Zaltanix.Game.UI
{
    /// <summary>A row of the level list: the level's text.</summary>
    public class LevelCellView : View<LevelData>, IEnhancedScrollerCellView
    {
        public TMP_Text label;

        public string cellIdentifier { get; set; }
        public int cellIndex { get; set; }
        public int dataIndex { get; set; }
        public bool active { get; set; }

        /// <summary>
        /// The argument is not read here: View.UpdateView has already stored it as Model, which
        /// RefreshCellView reads.
        /// </summary>
        protected override void Show(LevelData model)
        {
            RefreshCellView();
        }

        public void RefreshCellView()
        {
            label.text = Model.text;
        }
    }
}
