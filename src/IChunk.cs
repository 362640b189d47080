/// <summary>
/// A chunk of the world, as the world hands it out.
/// </summary>
public interface IChunk
{
    Vector3i GetWorldPos();
}
