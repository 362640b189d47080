using UnityEngine;

/// <summary>
/// The game's start: Unity wakes it with the scene. Awake makes the World; Update runs the game's
/// per-frame parts.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    /// <summary>
    /// False: this is the client.
    /// </summary>
    public static bool IsDedicatedServer = false;

    public World World;

    private void Awake()
    {
        Instance = this;
        this.World = new World();
        CustomInputs inputs = CustomInputs.Instance;
        new AudioManager.AudioClipManager();
    }

    private void Update()
    {
        CustomInputs.Instance.MyUpdate();
        OcclusionManager.Update();
    }
}
