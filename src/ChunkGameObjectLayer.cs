using UnityEngine;

/// <summary>
/// One layer of a chunk's game objects, shown or hidden as a whole.
/// </summary>
public class ChunkGameObjectLayer
{
    public GameObject gameObject;

    public ChunkGameObjectLayer(GameObject _gameObject)
    {
        gameObject = _gameObject;
    }

    public void Rendering(bool _on)
    {
        gameObject.SetActive(_on);
    }
}
