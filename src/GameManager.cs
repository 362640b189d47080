using UnityEngine;

/// <summary>
/// The game's start: Unity wakes it with the scene. Awake makes the World and sets going what the
/// game runs from the start: the key bindings, the clip lookup, the sounds and the local player.
/// Update runs the game's per-frame parts.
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

    /// <summary>
    /// The local player: its entity with the local profile, and its avatar under its "Player" child.
    /// </summary>
    private void spawnLocalPlayer()
    {
        GameObject playerObject = new GameObject("LocalPlayer");
        new GameObject("Player").transform.parent = playerObject.transform;
        EntityPlayerLocal player = playerObject.AddComponent<EntityPlayerLocal>();
        player.playerProfile = PlayerProfile.LoadLocalProfile();
        player.entityClass = EntityClass.FromString(player.playerProfile.IsMale ? "playerMale" : "playerFemale");
        this.World.SpawnEntityInWorld(player);
        playerObject.AddComponent<EModelUMA>().Init(this.World, player);
        this.AudioView = new AudioManager.AudioManagerClientViewLocal(player, this.World);
    }

    private void Update()
    {
        CustomInputs.Instance.MyUpdate();
        OcclusionManager.Update();
        AudioManager.AudioManager.Update();
    }
}
