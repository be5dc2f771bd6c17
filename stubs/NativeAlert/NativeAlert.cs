// Stand-in for the NativeAlert plugin (native alert dialogs): the callbacks that answer an alert's
// buttons; the first commit only clears one.
using System;
using System.Collections.Generic;

public static class NativeAlert
{
    static readonly List<Action<string>> _callbacks = new List<Action<string>>();

    public static void ClearAlertCallback(Action<string> callback) => _callbacks.Remove(callback);
}
