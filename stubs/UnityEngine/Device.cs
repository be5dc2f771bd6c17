// Stand-in for the device's outside services (not a Unity class): what the game asks of them is
// printed as "[device] ..." and kept in Device.Requests.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    public static class Device
    {
        static readonly List<string> _requests = new List<string>();

        static Device() => Engine.Resetting += () => _requests.Clear();

        public static IReadOnlyList<string> Requests => _requests;

        internal static void Record(string request)
        {
            _requests.Add(request);
            Console.WriteLine("[device] " + request);
        }
    }
}
