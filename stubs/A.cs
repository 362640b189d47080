// Stand-in for the game's hidden string table. The code hides some of its strings behind numeric
// keys; they stay hidden here: I returns the key's own digits, with no table and no decoder.
namespace A
{
    public static class CX
    {
        public static string I(int key)
        {
            return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
