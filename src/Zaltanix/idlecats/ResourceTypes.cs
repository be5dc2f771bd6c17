namespace zaltanix.idlecats
{
    /// <summary>The resources of an in-app's slots, in slot order: the premium resource is the first.</summary>
    public static class ResourceTypes
    {
        public enum EResourceType
        {
            ALPHACOINS,
        }
    }
}
