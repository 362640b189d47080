/// <summary>
/// A size or position in whole units.
/// </summary>
public struct Vector2i
{
    public int x;
    public int y;

    public Vector2i(int _x, int _y)
    {
        x = _x;
        y = _y;
    }
}
