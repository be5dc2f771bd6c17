// Stand-in for Unity's Hash128: a 128-bit hash written as 32 hex digits.
namespace UnityEngine
{
    public struct Hash128
    {
        readonly string _hex;

        Hash128(string hex) { _hex = hex.ToLowerInvariant(); }

        public static Hash128 Parse(string hashString) => new Hash128(hashString);

        public override string ToString() => _hex;
    }
}
