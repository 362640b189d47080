using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's world: its chunks by position and the entities spawned in it.
/// </summary>
public class World
{
    private readonly Dictionary<Vector3i, Chunk> chunks = new Dictionary<Vector3i, Chunk>();
    private readonly List<Entity> entities = new List<Entity>();
    private int lastEntityId;

    /// <summary>
    /// The block that holds the point.
    /// </summary>
    public static Vector3i worldToBlockPos(Vector3 _pos)
    {
        return new Vector3i(_pos);
    }

    public void AddChunk(Chunk _chunk)
    {
        chunks[new Vector3i(_chunk.X, 0, _chunk.Z)] = _chunk;
    }

    /// <summary>
    /// The chunk that holds the block position, or null where none is loaded.
    /// </summary>
    public IChunk GetChunkFromWorldPos(Vector3i _pos)
    {
        return getChunk(_pos.x, _pos.z);
    }

    /// <summary>
    /// The terrain's height at a block column, 0 where no chunk is loaded.
    /// </summary>
    public int GetHeight(int _x, int _z)
    {
        Chunk chunk = getChunk(_x, _z);
        if (chunk == null)
        {
            return 0;
        }
        return chunk.GetHeight(_x - chunk.X * Chunk.SIZE, _z - chunk.Z * Chunk.SIZE);
    }

    private Chunk getChunk(int _x, int _z)
    {
        Chunk chunk;
        chunks.TryGetValue(new Vector3i(Mathf.FloorToInt(_x / (float)Chunk.SIZE), 0, Mathf.FloorToInt(_z / (float)Chunk.SIZE)), out chunk);
        return chunk;
    }

    /// <summary>
    /// The entity joins the world under the next free id.
    /// </summary>
    public void SpawnEntityInWorld(Entity _entity)
    {
        _entity.entityId = ++lastEntityId;
        entities.Add(_entity);
    }

    /// <summary>
    /// The player of this client, or null before it is spawned.
    /// </summary>
    public EntityPlayerLocal GetLocalPlayer()
    {
        foreach (Entity entity in entities)
        {
            EntityPlayerLocal player = entity as EntityPlayerLocal;
            if (player != null)
            {
                return player;
            }
        }
        return null;
    }
}
