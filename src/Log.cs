/// <summary>
/// The game's log: one line on the console for each message.
/// </summary>
public static class Log
{
    public static void Out(string _s)
    {
        LogLibrary.LogWriter.Write("INF " + _s);
    }

    public static void Warning(string _s)
    {
        LogLibrary.LogWriter.Write("WRN " + _s);
    }
}
