using Zenject;

namespace zaltanix.corebase
{
    /// <summary>Creates chests through the container (BindFactory&lt;ChestModel, ChestFactory&gt;).</summary>
    public class ChestFactory : PlaceholderFactory<ChestModel>
    {
    }
}
