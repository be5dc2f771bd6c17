// Stand-in for Unity's old WWW class: only its URL escaping is called (spaces become '+').
using System.Net;

namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
