namespace zaltanix.corebase
{
    /// <summary>A gacha spin: its prizes (resource ids) and the amount of each.</summary>
    public class GachaSpinStaticModel
    {
        public string id;
        public string[] prizes;
        public int[] amounts;
    }
}
