/// <summary>
/// A chunk of the world, as the world hands it out.
/// </summary>
public interface IChunk
{
    Vector3i GetWorldPos();

    byte GetLight(int _x, int _y, int _z, Chunk.LIGHT_TYPE _type);
}
