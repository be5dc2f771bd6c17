// Stand-in for the PlayerPrefsX script: bools kept in PlayerPrefs as the ints 1 and 0.
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool SetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        return true;
    }

    public static bool GetBool(string name, bool defaultValue = false) =>
        PlayerPrefs.HasKey(name) ? PlayerPrefs.GetInt(name, defaultValue ? 1 : 0) == 1 : defaultValue;
}
