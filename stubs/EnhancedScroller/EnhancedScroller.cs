// Stand-in for the studio's variant of EnhancedUI's EnhancedScroller, whose cells implement
// IEnhancedScrollerCellView; there is no viewport, so every cell is shown.
using System.Collections.Generic;
using UnityEngine;

namespace EnhancedUI.EnhancedScroller
{
    public interface IEnhancedScrollerCellView
    {
        string cellIdentifier { get; set; }
        int cellIndex { get; set; }
        int dataIndex { get; set; }
        bool active { get; set; }
        void RefreshCellView();
    }

    public interface IEnhancedScrollerDelegate
    {
        int GetNumberOfCells(EnhancedScroller scroller);
        float GetCellViewSize(EnhancedScroller scroller, int dataIndex);
        IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex);
    }

    /// <summary>
    /// ReloadData shows every cell the delegate counts, as children of the scroller's GameObject, and
    /// recycles them by prefab. Partial: the studio framework adds its own members (SetCellController,
    /// GetCellView(IModel)) in a file of its own.
    /// </summary>
    public partial class EnhancedScroller : MonoBehaviour
    {
        readonly List<IEnhancedScrollerCellView> _active = new List<IEnhancedScrollerCellView>();
        readonly List<(IEnhancedScrollerCellView cell, Object prefab)> _recycled = new List<(IEnhancedScrollerCellView, Object)>();
        readonly Dictionary<IEnhancedScrollerCellView, Object> _prefabs = new Dictionary<IEnhancedScrollerCellView, Object>();
        float _normalizedScrollPosition;

        public IEnhancedScrollerDelegate Delegate { get; set; }

        /// <summary>The cells shown, in data order.</summary>
        public List<IEnhancedScrollerCellView> activeCellViews => _active;

        /// <summary>Where the list is scrolled, from 0 (start) to 1 (end); nothing scrolls by itself.</summary>
        public float NormalizedScrollPosition => _normalizedScrollPosition;

        /// <summary>Scrolls to a position; with no sizes in pixels, the position is the normalized one.</summary>
        public void SetScrollPosition(float scrollPosition) => _normalizedScrollPosition = Mathf.Clamp(scrollPosition, 0f, 1f);

        /// <summary>Recycles the cells shown, then asks the delegate for the count and for each cell.</summary>
        public void ReloadData(float scrollPositionFactor = 0)
        {
            foreach (IEnhancedScrollerCellView cell in _active) Recycle(cell);
            _active.Clear();
            _normalizedScrollPosition = Mathf.Clamp(scrollPositionFactor, 0f, 1f);
            if (Delegate == null) return;
            int count = Delegate.GetNumberOfCells(this);
            for (int dataIndex = 0; dataIndex < count; dataIndex++)
            {
                IEnhancedScrollerCellView cell = Delegate.GetCellView(this, dataIndex, dataIndex);
                if (cell == null) continue;
                cell.cellIndex = dataIndex;
                cell.dataIndex = dataIndex;
                cell.active = true;
                Component view = (Component)cell;
                view.transform.SetParent(transform, false);
                view.transform.SetAsLastSibling();
                _active.Add(cell);
            }
        }

        /// <summary>A cell made from the prefab: a recycled one if there is one, else a new clone under the scroller.</summary>
        public IEnhancedScrollerCellView GetCellView(IEnhancedScrollerCellView cellPrefab)
        {
            Object prefab = (Object)cellPrefab;
            int index = _recycled.FindIndex(r => r.prefab == prefab && (Object)r.cell != null);
            IEnhancedScrollerCellView cell;
            if (index >= 0)
            {
                cell = _recycled[index].cell;
                _recycled.RemoveAt(index);
                ((Component)cell).gameObject.SetActive(true);
            }
            else
            {
                cell = (IEnhancedScrollerCellView)Instantiate((Component)cellPrefab, transform);
                cell.cellIdentifier = cellPrefab.cellIdentifier;
            }
            _prefabs[cell] = prefab;
            return cell;
        }

        void Recycle(IEnhancedScrollerCellView cell)
        {
            cell.active = false;
            if ((Object)cell == null) return;
            ((Component)cell).gameObject.SetActive(false);
            if (_prefabs.TryGetValue(cell, out Object prefab)) _recycled.Add((cell, prefab));
        }
    }
}
