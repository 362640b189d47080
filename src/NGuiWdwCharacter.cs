using UMA;

/// <summary>
/// The character window: it shows the player's avatar as it was last updated.
/// </summary>
public class NGuiWdwCharacter
{
    public UMAData shownAvatar;

    public void umaData_OnCharacterUpdated(UMAData _umaData)
    {
        shownAvatar = _umaData;
    }
}
