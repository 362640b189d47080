/*
 * Checks the occlusion manager's static switches and settings, its depth reads, layer
 * registration, and when its update arms itself. The constructor resets the scene, drops the
 * GameManager instance and resets the manager's static state, because that state would otherwise
 * carry from one test to the next.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class OcclusionManagerTests
{
    public OcclusionManagerTests()
    {
        Host.ResetScene();
        GameManager.Instance = null;
        OcclusionManager.Reset();
    }

    private static bool Armed()
    {
        // Reads the private static flag initial through reflection;
        // UpdateWaitsForTheGameAndALivingLocalPlayer uses it to see whether Update has armed.
        return (bool)typeof(OcclusionManager).GetField("initial", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    [Fact]
    public void SwitchesAndSettings()
    {
        OcclusionManager.Enable(false);
        Assert.False(OcclusionManager.IsEnabled());
        OcclusionManager.Enable(true);
        Assert.True(OcclusionManager.IsEnabled());

        // SetDebug returns the new setting.
        Assert.True(OcclusionManager.SetDebug(true));
        Assert.True(OcclusionManager.DebugOn());
        Assert.False(OcclusionManager.SetDebug(false));
        Assert.False(OcclusionManager.DebugOn());

        // SetLOD clamps into 0 to 2: -3 gives 0, 1 stays 1 and 7 gives 2.
        Assert.Equal(0, OcclusionManager.SetLOD(-3));
        Assert.Equal(1, OcclusionManager.SetLOD(1));
        Assert.Equal(2, OcclusionManager.SetLOD(7));

        OcclusionManager.SetCloseRange(40f);
        Assert.Equal(40f, OcclusionManager.OCV_CloseRange);
        OcclusionManager.SetFov(0.5f);
        Assert.Equal(0.5f, typeof(OcclusionManager).GetField("fov", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
    }

    [Fact]
    public void DepthReadsFarOutsideTheBufferAndOnUnsetCells()
    {
        int size = OcclusionManager.depthBufferSize;
        // Indices below 0, or at depthBufferSize on either axis, read 999999, and so does an
        // in-range cell not written since Reset.
        Assert.Equal(999999f, OcclusionManager.GetDepth(-1, 0));
        Assert.Equal(999999f, OcclusionManager.GetDepth(0, -1));
        Assert.Equal(999999f, OcclusionManager.GetDepth(size, 0));
        Assert.Equal(999999f, OcclusionManager.GetDepth(0, size));
        Assert.Equal(999999f, OcclusionManager.GetDepth(3, 5));
    }

    [Fact]
    public void LayersThatAreAddedRemovedAndResetStayRendered()
    {
        GameScene.Start();
        // The manager's frames run with a camera tagged MainCamera in the scene.
        GameObject camera = new GameObject("Camera") { tag = "MainCamera" };
        camera.AddComponent<Camera>();
        ChunkGameObjectLayer layer = new ChunkGameObjectLayer(new GameObject("Layer"));
        Vector3i at = new Vector3i(320, 0, 320);

        OcclusionManager.AABB aabb = new OcclusionManager.AABB();
        aabb.Add(new Vector3(4f, 4f, 4f));
        OcclusionManager.Add(layer, "chunk", at, aabb);
        Host.RunFrames(3, 0.1f);
        // After three frames the layer is still active and the box's coverage list is empty;
        // removing it and resetting also leave it active.
        Assert.True(layer.gameObject.activeInHierarchy);
        Assert.Empty(aabb.coverage);
        OcclusionManager.Remove(at);
        OcclusionManager.Reset();
        Host.RunFrame(0.1f);
        Assert.True(layer.gameObject.activeInHierarchy);
    }

    [Fact]
    public void UpdateWaitsForTheGameAndALivingLocalPlayer()
    {
        // Update stays unarmed with no GameManager, then with a world but no local player, then
        // with a player at zero health; the same player at 100 health arms it.
        OcclusionManager.Update();
        Assert.False(Armed());

        GameScene.Start();
        GameManager.Instance.World = new World();
        OcclusionManager.Update();
        Assert.False(Armed());

        EntityPlayerLocal player = new GameObject("Player").AddComponent<EntityPlayerLocal>();
        GameManager.Instance.World.SpawnEntityInWorld(player);
        player.Health = 0;
        OcclusionManager.Update();
        Assert.False(Armed());

        player.Health = 100;
        OcclusionManager.Update();
        Assert.True(Armed());
    }
}
