using System.Collections.Generic;

/// <summary>
/// The game's settings by name; a setting that was never set is false.
/// </summary>
public class GamePrefs
{
    private static readonly Dictionary<EnumGamePrefs, bool> bools = new Dictionary<EnumGamePrefs, bool>();

    public static bool GetBool(EnumGamePrefs _pref)
    {
        bool value;
        return bools.TryGetValue(_pref, out value) && value;
    }

    public static void SetBool(EnumGamePrefs _pref, bool _value)
    {
        bools[_pref] = _value;
    }
}
