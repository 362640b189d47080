/// <summary>
/// The debug log by channel: each message goes to the game's log under its channel's name.
/// </summary>
public static class DebugLog
{
    public static void To(string _channel, string _message)
    {
        LogLibrary.LogWriter.Write("DBG [" + _channel + "] " + _message);
    }
}
