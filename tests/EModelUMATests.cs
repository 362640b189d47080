/*
 * Checks how the UMA player model builds its avatar recipe from a player profile or archetype, and
 * how it sets up controllers, ragdoll bones and expressions. It also covers texture rebuilds on
 * screen and focus changes, hit lookups, the T-pose restore and notices to character windows.
 * xUnit makes a new instance per test, so the constructor resets prefs, screen and scene before
 * each one. Tests either read the local player's model after one frame or spawn another player
 * through Spawn, then read recipe slots by index. The assertions show slot 8 holding hair and slot
 * 26 the beard.
 */
using System.Reflection;
using UMA;
using UMA.PoseTools;
using UnityEngine;
using Xunit;

public class EModelUMATests
{
    /// <summary>
    /// Time step handed to Host.RunFrame; every wait in these tests is one or a few frames of this
    /// length.
    /// </summary>
    private const float Frame = 0.05f;

    public EModelUMATests()
    {
        // Graphics mode is switched back on because
        // TexturesAreRebuiltOnAScreenChangeAndOnRegainedFocus turns it off, and that test measures
        // its screen changes against this fullscreen 1920x1080 start.
        GamePrefs.SetBool(EnumGamePrefs.NoGraphicsMode, false);
        Screen.SetResolution(1920, 1080, true);
        GameScene.Start();
    }

    private static EModelUMA LocalModel()
    {
        // Reads the model from the world's local player; every caller runs a frame before this.
        return GameManager.Instance.World.GetLocalPlayer().GetComponent<EModelUMA>();
    }

    /// <summary>A player spawned as the game spawns the local one, with the given profile.</summary>
    private static EModelUMA Spawn(PlayerProfile profile)
    {
        GameObject playerObject = new GameObject("OtherPlayer");
        new GameObject("Player").transform.parent = playerObject.transform;
        EntityPlayer player = playerObject.AddComponent<EntityPlayer>();
        player.playerProfile = profile;
        // The entity class follows the profile's gender. The model is added only after the entity
        // is in the world and is then initialised against it, and the trailing frame runs before
        // callers read the recipe.
        player.entityClass = EntityClass.FromString(profile.IsMale ? "playerMale" : "playerFemale");
        GameManager.Instance.World.SpawnEntityInWorld(player);
        EModelUMA model = playerObject.AddComponent<EModelUMA>();
        model.Init(GameManager.Instance.World, player);
        Host.RunFrame(Frame);
        return model;
    }

    private static string SlotName(EModelUMA model, int index)
    {
        SlotData slot = model.umaData.umaRecipe.GetSlot(index);
        // An empty recipe slot gives null, so tests can assert that a slot was left out.
        return slot == null ? null : slot.asset.slotName;
    }

    private static Color32 OverlayColor(EModelUMA model, int slot, int overlay)
    {
        // Unlike SlotName, this expects the slot to exist, so a missing slot fails the test with a
        // NullReferenceException rather than an assertion message.
        return model.umaData.umaRecipe.GetSlot(slot).GetOverlay(overlay).color;
    }

    [Fact]
    public void TheLocalPlayersCustomisableAvatarTakesItsProfile()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        PlayerProfile profile = PlayerProfile.LoadLocalProfile();
        UMAData.UMARecipe recipe = model.umaData.umaRecipe;
        Assert.Equal("HumanMale", recipe.raceData.raceName);
        // Assert.Single also checks that the recipe carries exactly one DNA set before its height
        // is compared.
        Assert.Equal(0.6f, Assert.Single(recipe.dna).values["height"]);
        // Slot 2 is expected to be empty between the eyes and the torso.
        Assert.Equal(new[] { "male_head", "unisex_eyes", null, "male_torso" }, new[] { SlotName(model, 0), SlotName(model, 1), SlotName(model, 2), SlotName(model, 3) });
        Assert.Equal((Color32)profile.SkinColor, OverlayColor(model, 0, 0));
        Assert.Equal((Color32)profile.SkinColor, OverlayColor(model, 3, 0));
        Assert.Equal((Color32)profile.EyeColor, OverlayColor(model, 1, 1));
        Assert.Equal("male_hair_buzz", SlotName(model, 8));
        Assert.Equal((Color32)profile.HairColor, OverlayColor(model, 8, 0));
        Assert.Equal("male_beard_full", SlotName(model, 26));
        // For the beard, the slot and its first overlay share one name.
        Assert.Equal("male_beard_full", recipe.GetSlot(26).GetOverlay(0).asset.overlayName);
        Assert.Equal("uMa_male_animControlled", model.modelName);
        Assert.Same(model.umaData.transform, model.GetModelTransform());
        // The local player's model reports first-person view, while a model made by Spawn reports
        // false, as the next test checks.
        Assert.True(model.IsFPV);
    }

    [Fact]
    public void AFixedArchetypeKeepsItsOwnLookAndUnknownHairIsCleared()
    {
        EModelUMA veteran = Spawn(PlayerProfile.LoadProfile("Veteran"));
        Archetype soldier = Archetypes.Instance.GetArchetype("Soldier_Male");
        // Assert.Same means the recipe holds the archetype's own DNA object, so a change to one is
        // seen in the other.
        Assert.Same(soldier.Dna, Assert.Single(veteran.umaData.umaRecipe.dna));
        // Skin colour comes from the archetype's first base slot; the veteran gets the custom hair
        // slot and no beard.
        Assert.Equal((Color32)soldier.BaseSlots[0].Colors[0], OverlayColor(veteran, 0, 0));
        Assert.Equal("male_customMale_hair", SlotName(veteran, 8));
        Assert.Null(SlotName(veteran, 26));
        Assert.False(veteran.IsFPV);

        PlayerProfile bald = PlayerProfile.LoadProfile("Survivor");
        // A hair name that matches no slot and an empty beard name both leave their slots empty
        // instead of failing the build.
        bald.HairName = "no_such_hair";
        bald.BeardName = "";
        EModelUMA model = Spawn(bald);
        Assert.Null(SlotName(model, 8));
        Assert.Null(SlotName(model, 26));
    }

    [Fact]
    public void AnUnknownArchetypeFallsBackByGender()
    {
        EModelUMA stranger = Spawn(PlayerProfile.LoadProfile("Stranger"));
        // The Stranger profile gives a female model with the female race, the bob haircut and the
        // Soldier_Female DNA object.
        Assert.False(stranger.isMale);
        Assert.Equal("HumanFemale", stranger.umaData.umaRecipe.raceData.raceName);
        Assert.Equal("female_modularFemale_haircutBob02", SlotName(stranger, 8));
        Assert.Same(Archetypes.Instance.GetArchetype("Soldier_Female").Dna, Assert.Single(stranger.umaData.umaRecipe.dna));
    }

    [Fact]
    public void TheCreatedAvatarHasRagdollBonesAControllerAndTheArchetypesExpressions()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        // The head bone carries the hit tag, the ragdoll hit handler and a joint once the avatar
        // has been created.
        Transform head = model.umaData.umaRoot.transform.FindInChilds("Bip001 Head");
        Assert.Equal("E_BP_Head", head.tag);
        Assert.NotNull(head.GetComponent<RagdollWhenHit>());
        Assert.NotNull(head.GetComponent<CharacterJoint>());
        Assert.IsType<AvatarCharacterController>(model.avatarController);
        Assert.Same(model.avatarController, model.GetComponent<AvatarController>());
        // Creating the avatar leaves the local player's inventory with holdingItemChanged set.
        Assert.True(model.GetComponent<EntityPlayerLocal>().inventory.holdingItemChanged);
        Assert.NotNull(model.GetModelTransform().GetComponent<IKController>());

        UMAExpressionPlayer expressions = model.umaData.animator.gameObject.GetComponent<UMAExpressionPlayer>();
        Assert.True(expressions.enableBlinking && expressions.enableSaccades && expressions.overrideMecanimJaw);
        Assert.Equal(6f, expressions.maxBlinkDelay);
        // Expression values are indexed by a pose's position in ExpressionPlayer.PoseNames, so the
        // smile weight is looked up by name.
        Assert.Equal(0.2f, expressions.Values[System.Array.IndexOf(ExpressionPlayer.PoseNames, "mouthSmile")]);
        // The expression set and the animator controller come from the scene's single
        // UMAGenerator; this male model gets MaleExpressionSet.
        Assert.Same(Object.FindObjectOfType<UMAGenerator>().MaleExpressionSet, expressions.expressionSet);
        Assert.NotNull(expressions.expressionSet);
        Assert.Same(Object.FindObjectOfType<UMAGenerator>().suvivorController, model.umaData.animator.runtimeAnimatorController);
    }

    [Fact]
    public void ADedicatedServerGetsTheDummyControllerWithAnimatorsOff()
    {
        // GameScene.Start clears this flag at the start of every test, so a failed assertion
        // before the reset at the end does not carry it into the next test.
        GameManager.IsDedicatedServer = true;
        EModelUMA model = Spawn(PlayerProfile.LoadProfile("Ranger"));
        Assert.IsType<AvatarControllerDummy>(model.avatarController);
        // On a dedicated server the animator is disabled, and the female Ranger still gets
        // FemaleExpressionSet.
        Assert.False(model.umaData.animator.enabled);
        Assert.Same(Object.FindObjectOfType<UMAGenerator>().FemaleExpressionSet, model.umaData.animator.GetComponent<UMAExpressionPlayer>().expressionSet);
        GameManager.IsDedicatedServer = false;
    }

    [Fact]
    public void TexturesAreRebuiltOnAScreenChangeAndOnRegainedFocus()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        Assert.True(model.umaData.myRenderer.enabled);

        // Changing the resolution from 1920x1080 to 1280x720 disables the renderer and removes the
        // IK controller for one frame; the next frame shows the rebuilt avatar.
        Screen.SetResolution(1280, 720, true);
        Host.RunFrame(Frame);
        Assert.False(model.umaData.myRenderer.enabled);
        Assert.Null(model.GetModelTransform().GetComponent<IKController>());
        Host.RunFrame(Frame);
        Assert.True(model.umaData.myRenderer.enabled);

        // Leaving fullscreen at the same 1280x720 size also counts as a screen change.
        Screen.SetResolution(1280, 720, false);
        Host.RunFrame(Frame);
        Assert.False(model.umaData.myRenderer.enabled);
        Host.RunFrame(Frame);
        Assert.True(model.umaData.myRenderer.enabled);

        // Regaining focus without losing it first leaves the textures clean; a loss followed by a
        // regain marks them dirty.
        Host.SetApplicationFocus(true);
        Assert.False(model.umaData.isTextureDirty);
        Host.SetApplicationFocus(false);
        Host.SetApplicationFocus(true);
        Assert.True(model.umaData.isTextureDirty);
        Host.RunFrames(2, Frame);
        Assert.True(model.umaData.myRenderer.enabled);

        // With NoGraphicsMode on, neither the screen change nor the focus cycle disables the
        // renderer or dirties the textures.
        GamePrefs.SetBool(EnumGamePrefs.NoGraphicsMode, true);
        Screen.SetResolution(800, 600, true);
        Host.SetApplicationFocus(false);
        Host.SetApplicationFocus(true);
        Host.RunFrame(Frame);
        Assert.True(model.umaData.myRenderer.enabled);
        Assert.False(model.umaData.isTextureDirty);
    }

    [Fact]
    public void SetVisibleHidesTheModelAndItsBody()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        model.SetVisible(false);
        Assert.False(model.GetModelTransform().gameObject.activeInHierarchy);
        // The cast holds because the local player's model uses AvatarCharacterController, as the
        // creation test asserts.
        Assert.Equal(BodyAnimator.EnumState.Hidden, ((AvatarCharacterController)model.avatarController).CharacterBody.State);
        model.SetVisible(true);
        Assert.True(model.GetModelTransform().gameObject.activeInHierarchy);
    }

    [Fact]
    public void HitTransformsAreFoundByNameUnderTheRoot()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        // The damage source's name is matched against transform names under the root; an unknown
        // name, a null name and a null source all give null.
        Assert.Equal("LeftHand", model.GetHitTransform(new DamageSource("LeftHand")).name);
        Assert.Null(model.GetHitTransform(new DamageSource("Tail")));
        Assert.Null(model.GetHitTransform(new DamageSource(null)));
        Assert.Null(model.GetHitTransform(null));
    }

    [Fact]
    public void RestoringTheTPoseRenewsTheRagdollAndRebindsItsColliders()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        Transform head = model.umaData.umaRoot.transform.FindInChilds("Bip001 Head");
        Collider before = head.GetComponent<Collider>();
        PhysicsBodyInstance body = new PhysicsBodyInstance(model.umaData.umaRoot.transform);
        // restoreTPose is private, so it is called through reflection, with a physics body built
        // on the UMA root.
        typeof(EModelUMA).GetMethod("restoreTPose", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, new object[] { body });
        // Unity's overloaded == reports a destroyed object as null, while Assert.Null sees the
        // live C# reference, so the old collider's removal is checked this way.
        Assert.True(before == null);
        Assert.Single(head.GetComponentsInChildren<RagdollWhenHit>());
        // The physics body ends with exactly one collider, the one now on the head.
        Assert.Same(head.GetComponent<Collider>(), Assert.Single(body.colliders));
    }

    [Fact]
    public void CharacterWindowsAreToldOfEachUpdateUntilRemoved()
    {
        Host.RunFrame(Frame);
        EModelUMA model = LocalModel();
        XUiC_CharacterFrameWindow frame = new XUiC_CharacterFrameWindow();
        NGuiWdwCharacter window = new NGuiWdwCharacter();
        model.AddOnCharacterUpdatedListener(frame);
        // Adding the same listener twice and then removing it once leaves it unsubscribed, as the
        // null shownAvatar at the end shows.
        model.AddOnCharacterUpdatedListener(frame);
        model.AddOnCharacterUpdatedListener(window);
        // Each listener's shownAvatar is checked after the frame that follows BuildUMA, and it
        // holds the model's own umaData.
        model.BuildUMA();
        Host.RunFrame(Frame);
        Assert.Same(model.umaData, frame.shownAvatar);
        Assert.Same(model.umaData, window.shownAvatar);

        model.RemoveOnCharacterUpdatedListener(frame);
        // shownAvatar is cleared by hand so that any later notice would show up as a non-null
        // value.
        frame.shownAvatar = null;
        model.BuildUMA();
        Host.RunFrame(Frame);
        Assert.Null(frame.shownAvatar);
    }

    [Fact]
    public void HexToColorReadsSixHexDigitsOrChannelsJoinedByPlus()
    {
        // Six hex digits after # or 0x are read as red, green and blue with alpha 255, so FF8000
        // gives 255, 128, 0. In 0x00ff10AA the trailing AA is not taken as alpha.
        Assert.Equal(new Color32(255, 128, 0, 255), (Color32)EModelUMA.HexToColor("#FF8000"));
        Assert.Equal(new Color32(0, 255, 16, 255), (Color32)EModelUMA.HexToColor("0x00ff10AA"));
        // Decimal channels joined by plus include alpha, so 10+20+30+40 gives alpha 40.
        Assert.Equal(new Color32(10, 20, 30, 40), (Color32)EModelUMA.HexToColor("10+20+30+40"));
        // Too few digits and null both give white, while six non-hex characters throw
        // FormatException.
        Assert.Equal(Color.white, EModelUMA.HexToColor("#FFF"));
        Assert.Equal(Color.white, EModelUMA.HexToColor("0x0FFF"));
        Assert.Equal(Color.white, EModelUMA.HexToColor(null));
        Assert.Throws<System.FormatException>(() => EModelUMA.HexToColor("zzzzzz"));
    }
}
