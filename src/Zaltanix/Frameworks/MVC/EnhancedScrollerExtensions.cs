using System.Runtime.CompilerServices;
using EnhancedUI.EnhancedScroller;

namespace Zaltanix.Frameworks.MVC
{
    /// <summary>
    /// The studio's scroller members: a scroller may take its cells from a pooled controller, which
    /// makes the cell view of a model.
    /// </summary>
    public static class EnhancedScrollerExtensions
    {
        private static readonly ConditionalWeakTable<EnhancedScroller, GenericPooledController> CellControllers =
            new ConditionalWeakTable<EnhancedScroller, GenericPooledController>();

        public static void SetCellController(this EnhancedScroller scroller, GenericPooledController controller)
        {
            CellControllers.AddOrUpdate(scroller, controller);
        }

        /// <summary>The cell view of a model, from the scroller's pooled controller.</summary>
        public static IEnhancedScrollerCellView GetCellView(this EnhancedScroller scroller, IModel model)
        {
            return CellControllers.TryGetValue(scroller, out GenericPooledController controller)
                ? controller.Show(model) as IEnhancedScrollerCellView
                : null;
        }
    }
}
