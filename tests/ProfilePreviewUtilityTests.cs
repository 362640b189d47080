/*
 * Checks the profile preview: it builds a UMA avatar for a named profile on a rotating table,
 * renders it through a camera into a render texture, and replaces or cleans up that setup. Fixed
 * archetypes give their own DNA and look, customisable ones take the local profile's look, and
 * unknown ones fall back to female. One preview sized 256 by 512 is made for each test after the
 * scene starts.
 */
using UMA;
using UnityEngine;
using Xunit;

public class ProfilePreviewUtilityTests
{
    private const float Frame = 0.05f;
    /// <summary>
    /// Made fresh for each test by the constructor, so previews from one test do not reach another.
    /// </summary>
    private readonly ProfilePreviewUtility preview;

    public ProfilePreviewUtilityTests()
    {
        GameScene.Start();
        preview = new ProfilePreviewUtility(new Vector2i(256, 512));
    }

    private UMAData.UMARecipe Recipe()
    {
        // The recipe is read from whichever avatar the preview holds now, so it follows a replaced
        // preview.
        return preview.umaDynamicAvatar.umaData.umaRecipe;
    }

    private string SlotName(int index)
    {
        SlotData slot = Recipe().GetSlot(index);
        return slot == null ? null : slot.asset.slotName;
    }

    [Fact]
    public void AFixedMalePreviewStandsOnLayer11UnderTheTargetWithTheAlphaShader()
    {
        preview.GeneratePreview("Veteran");
        Host.RunFrame(Frame);
        Archetype soldier = Archetypes.Instance.GetArchetype("Soldier_Male");
        // The preview uses the DCS race variants, unlike the HumanMale race asserted for the
        // in-game player model.
        Assert.Equal("HumanMaleDCS", Recipe().raceData.raceName);
        Assert.Same(soldier.Dna, Assert.Single(Recipe().dna));
        Assert.Equal((Color32)soldier.BaseSlots[0].Colors[0], (Color32)Recipe().GetSlot(0).GetOverlay(0).color);
        Assert.Equal("male_customMale_hair", SlotName(8));

        // The rotate table is the render system's target; it sits under its parent at
        // targetPosition and holds the avatar turned 180 degrees on Y.
        Assert.Same(preview.RotateTable, preview.RenderTextureSystem.TargetGO);
        Assert.Same(preview.RenderTextureSystem.ParentGO.transform, preview.RotateTable.transform.parent);
        Assert.Equal(preview.targetPosition, preview.RotateTable.transform.localPosition);
        Assert.Same(preview.RotateTable.transform, preview.TargetTransform.parent);
        Assert.Equal(new Vector3(0f, 180f, 0f), preview.TargetTransform.localEulerAngles);
        // Every transform under the table, the table included, is on layer 11.
        foreach (Transform t in preview.RotateTable.GetComponentsInChildren<Transform>())
            Assert.Equal(11, t.gameObject.layer);
        Material[] materials = preview.umaDynamicAvatar.umaData.myRenderer.materials;
        // Material 2 uses the alpha layer shader, while material 1 keeps Standard.
        Assert.Equal("RotaryHeart/Mobile/Torso+Head/AlphaLayer", materials[2].shader.name);
        Assert.Equal("Standard", materials[1].shader.name);
        Assert.NotNull(preview.FootIK);
        Assert.Same(Object.FindObjectOfType<UMAGenerator>().characterPreviewController, preview.umaDynamicAvatar.umaData.animator.runtimeAnimatorController);
        // The render texture's height is the 512 passed to the constructor, and the camera draws
        // into it.
        Assert.Equal(512, preview.RenderTexture.height);
        Assert.Same(preview.RenderTexture, preview.RenderCamera.targetTexture);
    }

    [Fact]
    public void ACustomisablePreviewTakesTheLocalProfilesLook()
    {
        PlayerProfile local = PlayerProfile.LoadLocalProfile();
        preview.GeneratePreview("Ranger");
        Host.RunFrame(Frame);
        Assert.Equal("HumanFemaleDCS", Recipe().raceData.raceName);
        // The Ranger profile takes the local profile's DNA height, colours, hair and beard, and
        // the hair and beard names are used directly as slot names.
        Assert.Equal(0.6f, Assert.Single(Recipe().dna).values["height"]);
        Assert.Equal((Color32)local.SkinColor, (Color32)Recipe().GetSlot(0).GetOverlay(0).color);
        Assert.Equal((Color32)local.EyeColor, (Color32)Recipe().GetSlot(1).GetOverlay(1).color);
        Assert.Equal(local.HairName, SlotName(8));
        Assert.Equal(local.BeardName, SlotName(26));
    }

    [Fact]
    public void AnUnknownArchetypeFallsBackAndClothingCanBeLeftOff()
    {
        preview.GeneratePreview("Stranger");
        Assert.Equal("HumanFemaleDCS", Recipe().raceData.raceName);
        Assert.Equal("female_shirt", SlotName(11));
        // The first preview was read with no frame run. With ShowClothing off, the next preview
        // leaves chest slot 11 empty but keeps the torso.
        preview.ShowClothing = false;
        preview.GeneratePreview("Stranger");
        Assert.Null(SlotName(11));
        Assert.Equal("female_torso", SlotName(3));
    }

    [Fact]
    public void TheEmptyNameIsIgnoredASecondPreviewReplacesTheFirstAndCleanupEndsIt()
    {
        // An empty name builds nothing, so no rotate table exists yet.
        preview.GeneratePreview("");
        Assert.Null(preview.RotateTable);
        preview.GeneratePreview("Veteran");
        Host.RunFrame(Frame);
        GameObject first = preview.RotateTable;
        UMADynamicAvatar firstAvatar = preview.umaDynamicAvatar;
        preview.GeneratePreview("Survivor");
        Host.RunFrame(Frame);
        // Unity's == reports destroyed objects as null, so this shows the first table and avatar
        // were destroyed when the second preview was built.
        Assert.True(first == null && firstAvatar == null);
        Assert.Same(preview.RotateTable, preview.RenderTextureSystem.TargetGO);
        Assert.Equal("male_hair_buzz", SlotName(8));

        GameObject parent = preview.RenderTextureSystem.ParentGO;
        GameObject table = preview.RotateTable;
        // Cleanup destroys the render parent and the table, and clears ParentGO.
        preview.Cleanup();
        Assert.True(parent == null && table == null);
        Assert.Null(preview.RenderTextureSystem.ParentGO);
    }
}
