/// <summary>
/// A column of the world, 16 by 16 blocks wide and 256 high, with the terrain's height in each of
/// its block columns.
/// </summary>
public class Chunk : IChunk
{
    public const int SIZE = 16;

    public enum LIGHT_TYPE
    {
        SUN
    }

    private readonly int chunkX;
    private readonly int chunkZ;
    private readonly byte[] heights = new byte[SIZE * SIZE];

    public Chunk(int _chunkX, int _chunkZ)
    {
        chunkX = _chunkX;
        chunkZ = _chunkZ;
    }

    public int X
    {
        get { return chunkX; }
    }

    public int Z
    {
        get { return chunkZ; }
    }

    public Vector3i GetWorldPos()
    {
        return new Vector3i(chunkX * SIZE, 0, chunkZ * SIZE);
    }

    /// <summary>
    /// The terrain's height at a block column given in the chunk's own coordinates.
    /// </summary>
    public byte GetHeight(int _x, int _z)
    {
        return heights[_x + _z * SIZE];
    }

    /// <summary>
    /// The light at a block given in world coordinates: the sun's full light (15) above the
    /// terrain, none at or below it.
    /// </summary>
    public byte GetLight(int _x, int _y, int _z, LIGHT_TYPE _type)
    {
        return (byte)(_y > GetHeight(_x & (SIZE - 1), _z & (SIZE - 1)) ? 15 : 0);
    }

    public void SetHeight(int _x, int _z, byte _height)
    {
        heights[_x + _z * SIZE] = _height;
    }
}
