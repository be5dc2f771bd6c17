/*
 * Feeds a farm's researches to an EnhancedScroller, acting as its delegate. Show builds three
 * lists that run side by side, indexed by data index: cellTypes, _researches and _tiers.
 * GetCellView then takes a pooled cell for a row, injects it once, fills it from the three lists
 * and shows it. The setters for the farm, the callback and, optionally, the scroll position must
 * run before Show. The two Refresh methods update only the cells currently on screen.
 */
using System.Collections.Generic;
using System.Linq;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using Zenject;
using zaltanix.injection;

namespace zaltanix.idlecats
{
    /// <summary>
    /// The list of a farm's researches: its managers (tier -1) first, then each research tier's
    /// header followed by that tier's researches, in tier order. cellTypes gives each row's kind by
    /// data index.
    /// </summary>
    public class ResearchesScroller : MonoBehaviour, IEnhancedScrollerDelegate
    {
        public enum eCellType
        {
            MANAGER_RESEARCH,
            RESEARCH,
            TIER,
            INVALID,
        }

        public EnhancedScroller enhancedScroller;
        public ManagerResearchCellView managerResearchCellView;
        public ResearchCellView researchCellView;
        public ResearchTierCellView researchTierCellView;

        /// <summary>
        /// Always the same length as _researches and _tiers. Rows with no research or no tier hold
        /// null in those lists.
        /// </summary>
        public List<eCellType> cellTypes = new List<eCellType>();

        [Inject] private GameStaticModel _gameStaticModel;
        [Inject] private FarmSystem _farmSystem;

        private readonly List<ResearchModel> _researches = new List<ResearchModel>();
        private readonly List<ResearchTierStaticModel> _tiers = new List<ResearchTierStaticModel>();
        private FarmModel _farmModel;
        private ResearchCellView.OnResearchCellViewClick _clickCallback;
        /// <summary>
        /// Handed to ReloadData on every Show.
        /// </summary>
        private float _startingScrollPosition;

        public void SetFarmModel(FarmModel farmModel)
        {
            _farmModel = farmModel;
        }

        public void SetClickCallback(ResearchCellView.OnResearchCellViewClick clickCallback)
        {
            _clickCallback = clickCallback;
        }

        public void SetStartingScrollPosition(float position)
        {
            _startingScrollPosition = position;
        }

        public void Show()
        {
            // Clearing all three lists makes a repeated Show rebuild the rows rather than append
            // to them.
            cellTypes.Clear();
            _researches.Clear();
            _tiers.Clear();
            // Manager researches are the ones with tier -1. Each gets its tier through TierOf.
            foreach (ResearchModel research in _farmModel.researches.Where(r => r.tier == -1))
            {
                Add(eCellType.MANAGER_RESEARCH, research, TierOf(research));
            }
            // Researches whose tier has no static data come next, as plain rows with a null tier,
            // before the first header.
            foreach (ResearchModel research in _farmModel.researches.Where(r => r.tier != -1 && _farmSystem.GetResearchTier(r.tier) == null))
            {
                Add(eCellType.RESEARCH, research, null);
            }
            // For example, one manager and a tier 0 holding researches a and b give cellTypes
            // [MANAGER_RESEARCH, TIER, RESEARCH, RESEARCH], _researches [manager, null, a, b] and
            // _tiers [tier -1, tier 0, tier 0, tier 0].
            foreach (ResearchTierStaticModel tier in _gameStaticModel.researchTiers.Values.OrderBy(t => t.id))
            {
                Add(eCellType.TIER, null, tier);
                foreach (ResearchModel research in _farmModel.researches.Where(r => r.tier == tier.id))
                {
                    Add(eCellType.RESEARCH, research, tier);
                }
            }
            // The object is activated before the reload, and the delegate is set again each time
            // so that the reload reads this object's lists.
            gameObject.SetActive(true);
            enhancedScroller.Delegate = this;
            enhancedScroller.ReloadData(_startingScrollPosition);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // The cells' own copies of the callback are cleared by their OnDisable when this
            // object is deactivated.
            _clickCallback = null;
        }

        /// <summary>The tier states again, after a research level changed what the tiers need.</summary>
        public void RefreshResearchRequired()
        {
            // Only the cells on screen are refreshed. Cells recycled later are refilled by
            // GetCellView and refresh in their own Show.
            foreach (IEnhancedScrollerCellView cell in enhancedScroller.activeCellViews)
            {
                switch (cell)
                {
                    case ManagerResearchCellView manager: manager.Refresh(); break;
                    case ResearchCellView research: research.Refresh(); break;
                    // A tier header only re-checks its lock.
                    case ResearchTierCellView tier: tier.RefreshTierState(); break;
                }
            }
        }

        /// <summary>The prices again, after the research mode changed.</summary>
        public void RefreshResearchPrices()
        {
            foreach (IEnhancedScrollerCellView cell in enhancedScroller.activeCellViews)
            {
                switch (cell)
                {
                    // Tier headers are skipped because they show no price.
                    case ManagerResearchCellView manager: manager.Refresh(); break;
                    case ResearchCellView research: research.Refresh(); break;
                }
            }
        }

        public int GetNumberOfCells(EnhancedScroller scroller) => cellTypes.Count;

        /// <summary>
        /// Tier headers are 80 high and every other row is 200.
        /// </summary>
        public float GetCellViewSize(EnhancedScroller scroller, int dataIndex) => cellTypes[dataIndex] == eCellType.TIER ? 80f : 200f;

        /// <summary>The row's cell, named "Cell " and its data index as the other scrollers name theirs.</summary>
        public IEnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
        {
            IEnhancedScrollerCellView cell = NewCellView(scroller, dataIndex);
            if (cell != null)
            {
                ((Component)cell).name = "Cell " + dataIndex;
            }
            return cell;
        }

        private IEnhancedScrollerCellView NewCellView(EnhancedScroller scroller, int dataIndex)
        {
            switch (cellTypes[dataIndex])
            {
                case eCellType.MANAGER_RESEARCH:
                {
                    // The cast holds because GetCellView hands back an instance of the prefab
                    // passed in.
                    ManagerResearchCellView cell = (ManagerResearchCellView)Cell(scroller, managerResearchCellView);
                    cell.SetFarmModel(_farmModel);
                    cell.SetResearchModel(_researches[dataIndex]);
                    cell.SetResearchTierStaticModel(_tiers[dataIndex]);
                    cell.SetClickCallback(_clickCallback);
                    cell.dataIndex = dataIndex;
                    // Show runs last, because it reads the models set just above.
                    cell.Show();
                    return cell;
                }
                case eCellType.RESEARCH:
                {
                    ResearchCellView cell = (ResearchCellView)Cell(scroller, researchCellView);
                    cell.SetFarmModel(_farmModel);
                    cell.SetResearchModel(_researches[dataIndex]);
                    cell.SetClickCallback(_clickCallback);
                    cell.dataIndex = dataIndex;
                    cell.Show();
                    return cell;
                }
                case eCellType.TIER:
                {
                    ResearchTierCellView cell = (ResearchTierCellView)Cell(scroller, researchTierCellView);
                    cell.SetFarmModel(_farmModel);
                    cell.SetResearchTierStaticModel(_tiers[dataIndex]);
                    cell.dataIndex = dataIndex;
                    cell.Show();
                    return cell;
                }
                default:
                    // No cell is made here, and GetCellView then skips naming it.
                    return null;
            }
        }

        private void Add(eCellType type, ResearchModel research, ResearchTierStaticModel tier)
        {
            // All three lists grow together, which keeps the data indexes aligned.
            cellTypes.Add(type);
            _researches.Add(research);
            _tiers.Add(tier);
        }

        /// <summary>A manager's tier: its own when the data has one, else one that needs no research levels.</summary>
        private ResearchTierStaticModel TierOf(ResearchModel research)
        {
            // When the tier is not found, a new object is made on each call with only its id set.
            return _farmSystem.GetResearchTier(research.tier) ?? new ResearchTierStaticModel { id = research.tier };
        }

        /// <summary>A cell from the scroller's pool, injected the first time it is used.</summary>
        private static IEnhancedScrollerCellView Cell(EnhancedScroller scroller, IEnhancedScrollerCellView prefab)
        {
            // EnhancedScroller either reuses a recycled cell with the prefab's identifier or
            // creates a new one.
            IEnhancedScrollerCellView cell = scroller.GetCellView(prefab);
            // Without a container, isInjected stays false, so the cell is injected on a later use
            // once a container exists.
            if (InjectionSystem.Zenject != null)
            {
                switch (cell)
                {
                    case ManagerResearchCellView manager when !manager.isInjected:
                        InjectionSystem.Zenject.InjectGameObject(manager.gameObject);
                        manager.isInjected = true;
                        break;
                    case ResearchCellView research when !research.isInjected:
                        InjectionSystem.Zenject.InjectGameObject(research.gameObject);
                        research.isInjected = true;
                        break;
                    case ResearchTierCellView tier when !tier.isInjected:
                        InjectionSystem.Zenject.InjectGameObject(tier.gameObject);
                        tier.isInjected = true;
                        break;
                }
            }
            return cell;
        }
    }
}
