// The start: Unity's part and no more. It creates the scene's objects and runs frames; what the
// game does in them, and what it prints, is the game's own.
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 60;
        new GameObject("UMAGenerator").AddComponent<UMA.UMAGenerator>();
        new GameObject("SlotLibrary").AddComponent<UMA.SlotLibrary>();
        new GameObject("OverlayLibrary").AddComponent<UMA.OverlayLibrary>();
        new GameObject("RaceLibrary").AddComponent<UMA.RaceLibrary>();
        new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("OptionsControls").AddComponent<NGuiWdwOptionsControls>();
        Host.RunFrames(frames, 1f / 30f);
        return 0;
    }
}
