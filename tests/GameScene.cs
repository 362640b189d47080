using UMA;
using UnityEngine;

/// <summary>The scene as Unity loads it: the UMA generator and libraries, then the game's start.</summary>
public static class GameScene
{
    public static void Start()
    {
        Host.ResetScene();
        GameManager.IsDedicatedServer = false;
        new GameObject("UMAGenerator").AddComponent<UMAGenerator>();
        new GameObject("SlotLibrary").AddComponent<SlotLibrary>();
        new GameObject("OverlayLibrary").AddComponent<OverlayLibrary>();
        new GameObject("RaceLibrary").AddComponent<RaceLibrary>();
        new GameObject("GameManager").AddComponent<GameManager>();
    }
}
