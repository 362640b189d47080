using UMA;

/// <summary>
/// The character frame of the game's windows: it shows the player's avatar as it was last updated.
/// </summary>
public class XUiC_CharacterFrameWindow
{
    public UMAData shownAvatar;

    public void umaData_OnCharacterUpdated(UMAData _umaData)
    {
        shownAvatar = _umaData;
    }
}
