/// <summary>
/// The names of the game's settings.
/// </summary>
public enum EnumGamePrefs
{
    DebugMenuEnabled,
    NoGraphicsMode,
    OptionsAllowController
}
