using zaltanix.coreserver.gachas;

namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>A prize a gacha gave: its type, what it is (json: a resource, item or research id) and how many.</summary>
    public class GachaPrizesModel
    {
        public GachaType Type;
        public string json;
        public int value;
    }
}
