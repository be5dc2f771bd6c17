namespace zaltanix
{
    /// <summary>A pooled particle effect of the interface, from the widget pool.</summary>
    public class UIPooledParticle : component.PooledParticle
    {
    }
}
