/// <summary>
/// The debug log's channels.
/// </summary>
public static class LogLibraryDefinitions
{
    public const string Debug_Audio = "Audio";
}
