namespace zaltanix.coreserver.gachas
{
    /// <summary>What a gacha prize is: resources, items (boosters) or a premium research.</summary>
    public enum GachaType
    {
        RESOURCES,
        ITEMS,
        RESEARCH,
    }
}
