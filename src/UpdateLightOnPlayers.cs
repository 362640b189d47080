using UnityEngine;

/// <summary>
/// Keeps a player model's lighting up to date. It drives the engine's renderer, so it holds its
/// setting and lights nothing.
/// </summary>
public class UpdateLightOnPlayers : MonoBehaviour
{
    public bool IsSkinnedMesh;

    public void ForceUpdate()
    {
    }
}
