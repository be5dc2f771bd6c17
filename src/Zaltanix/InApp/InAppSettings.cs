namespace zaltanix.inapp
{
    /// <summary>The store purchases' project settings. The template game sets none: the skus come with its in-apps.</summary>
    public class InAppSettings
    {
    }
}
