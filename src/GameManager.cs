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

    /// <summary>
    /// The sound view of the local player.
    /// </summary>
    public AudioManager.AudioManagerClientView AudioView;

    private void Awake()
    {
        Instance = this;
        this.World = new World();
        CustomInputs inputs = CustomInputs.Instance;
        new AudioManager.AudioClipManager();
        AudioManager.AudioManager.Init();
        this.spawnLocalPlayer();
    }

    private void spawnLocalPlayer()
    {
        EntityPlayerLocal player = new GameObject("Player").AddComponent<EntityPlayerLocal>();
        this.World.SpawnEntityInWorld(player);
        this.AudioView = new AudioManager.AudioManagerClientViewLocal(player, this.World);
    }

    private void Update()
    {
        CustomInputs.Instance.MyUpdate();
        OcclusionManager.Update();
        AudioManager.AudioManager.Update();
    }
}
