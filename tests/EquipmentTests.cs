/*
 * Checks how equipped items and direct slot calls change a player model's avatar recipe: which
 * slots, overlays and colours they put in place, how headgear swaps or removes hair and adds an
 * eyebrow overlay to the head, and how clearing a slot brings back the base look. Model returns
 * the local player's model or spawns another player from a named profile. Wear fills equipment
 * slots from item types and rebuilds over one frame, and Slot and Overlays read the result. Each
 * test starts from a fresh scene after one frame.
 */
using UMA;
using UnityEngine;
using Xunit;
using Part = XMLData.Item.EnumEquipmentSlot;

public class EquipmentTests
{
    private const float Frame = 0.05f;
    /// <summary>
    /// Overlay name the head gains when headgear empties its hair slot.
    /// </summary>
    private const string Eyebrow = "unisex_HumanMaleBase00_Hair_WhiteShadowEyebrow";

    public EquipmentTests()
    {
        GameScene.Start();
        Host.RunFrame(Frame);
    }

    private static EModelUMA Model(string profileName = null, string hairName = null)
    {
        EntityPlayer player = GameManager.Instance.World.GetLocalPlayer();
        EModelUMA model = player.GetComponent<EModelUMA>();
        // With no profile name the local player's model is returned unchanged; otherwise a new
        // player is spawned, and hairName overrides the profile's hair before the model is built.
        if (profileName == null)
            return model;
        GameObject other = new GameObject("OtherPlayer");
        new GameObject("Player").transform.parent = other.transform;
        player = other.AddComponent<EntityPlayer>();
        player.playerProfile = PlayerProfile.LoadProfile(profileName);
        if (hairName != null)
            player.playerProfile.HairName = hairName;
        GameManager.Instance.World.SpawnEntityInWorld(player);
        model = other.AddComponent<EModelUMA>();
        model.Init(GameManager.Instance.World, player);
        Host.RunFrame(Frame);
        return model;
    }

    private static EModelUMA Wear(EModelUMA model, params int[] itemTypes)
    {
        // Item types go to equipment slots 0, 1, 2 and so on in argument order; later slots keep
        // whatever they held.
        Equipment equipment = ((EntityPlayer)model.entity).equipment;
        for (int i = 0; i < itemTypes.Length; i++)
            equipment.SetSlotItem(i, new ItemValue(itemTypes[i]));
        model.BuildUMA();
        Host.RunFrame(Frame);
        return model;
    }

    private static SlotData Slot(EModelUMA model, int index)
    {
        return model.umaData.umaRecipe.GetSlot(index);
    }

    private static string[] Overlays(SlotData slot)
    {
        // Names come back in overlay order, so assertions on them also check that order.
        return slot.GetOverlayList().ConvertAll(o => o.asset.overlayName).ToArray();
    }

    [Fact]
    public void AnAvatarIsBuiltWithItsEquipment()
    {
        PlayerProfile profile = PlayerProfile.LoadLocalProfile();
        ((EntityPlayer)Model().entity).equipment.SetSlotItem(7, null);
        // Wear fills equipment slots 0 to 5, after slot 7 was emptied on the line above.
        EModelUMA model = Wear(Model(), 10, 11, 14, 0, 13, 2);
        SlotData shirt = Slot(model, 11);
        Assert.Equal("male_shirt", shirt.asset.slotName);
        Assert.Equal(new[] { "unisex_shirt_cloth", "unisex_shirt_buttons" }, Overlays(shirt));
        // An overlay with no colour is white, while the shirt's second overlay is 0x20, 0x30,
        // 0x40.
        Assert.Equal(Color.white, shirt.GetOverlay(0).color);
        Assert.Equal(new Color32(0x20, 0x30, 0x40, 255), (Color32)shirt.GetOverlay(1).color);
        Assert.Equal((Color32)profile.SkinColor, (Color32)Slot(model, 4).GetOverlay(0).color);
        Assert.Equal("unisex_bandana", Slot(model, 10).asset.slotName);
        Assert.Null(Slot(model, 26));

        // With the helmet in slot 16, hair slot 8 is empty and the head gains the eyebrow overlay,
        // tinted with the profile's hair colour.
        Assert.Equal("unisex_helmet_military", Slot(model, 16).asset.slotName);
        Assert.Null(Slot(model, 8));
        Assert.Equal(new[] { "male_head_skin", Eyebrow }, Overlays(Slot(model, 0)));
        Assert.Equal((Color32)profile.HairColor, (Color32)Slot(model, 0).GetOverlay(1).color);
    }

    [Fact]
    public void HeadgearWithShortHairSwapsTheThreeNamedHaircutsAndLeavesEyebrowsOtherwise()
    {
        // The same single item gives different results: the Veteran's hair becomes the ponytail,
        // the Ranger keeps the bob, and the standard modular cut becomes its 02_alt form with one
        // matching overlay.
        Assert.Equal("male_ponyTail01", Slot(Wear(Model("Veteran"), 12), 8).asset.slotName);
        Assert.Equal("female_modularFemale_haircutBob02", Slot(Wear(Model("Ranger"), 12), 8).asset.slotName);
        EModelUMA standard = Wear(Model("Survivor", "unisex_Modular_TR_Hair_01_standard"), 12);
        Assert.Equal("unisex_Modular_TR_Hair_01_02_alt", Slot(standard, 8).asset.slotName);
        Assert.Equal(new[] { "unisex_Modular_TR_Hair_01_02_alt" }, Overlays(Slot(standard, 8)));

        // Under this item the local player's buzz cut is removed instead, and the eyebrow overlay
        // sits at index 1 on the head.
        EModelUMA buzz = Wear(Model(), 12);
        Assert.Null(Slot(buzz, 8));
        Assert.Equal(Eyebrow, Overlays(Slot(buzz, 0))[1]);
    }

    [Fact]
    public void SetEquipmentSlotByNamesAndColourStringsOnTheBaseAndAnUpperLayer()
    {
        EModelUMA model = Model();
        // Short names get a prefix: head becomes male_head on this male model, and shirt_buttons
        // becomes unisex_shirt_buttons.
        model.SetEquipmentSlot(Part.Head, "head", "head_skin", Color.blue, 0, true, true, true);
        Assert.Equal("male_head", Slot(model, 0).asset.slotName);
        Assert.Equal(Color.blue, Slot(model, 0).GetOverlay(0).color);

        // The colour string skinColor takes the model's SkinColor and #102030 is parsed as hex;
        // colours pair with overlays by position.
        model.SetEquipmentSlot(Part.Chest, "shirt", new[] { "shirt_cloth", "shirt_buttons" }, new[] { "skinColor", "#102030" }, 1, true, true, true);
        SlotData shirt = Slot(model, 11);
        Assert.Equal("male_shirt", shirt.asset.slotName);
        Assert.Equal((Color32)model.SkinColor, (Color32)shirt.GetOverlay(0).color);
        Assert.Equal(new Color32(0x10, 0x20, 0x30, 255), (Color32)shirt.GetOverlay(1).color);
        Host.RunFrame(Frame);

        // The slot name null keeps the existing slot object and replaces only its overlays, so the
        // texture is marked dirty but the mesh is not.
        model.SetEquipmentSlot(Part.Chest, "null", new[] { "shirt_buttons" }, 1, true, true, true);
        Assert.Same(shirt, Slot(model, 11));
        Assert.Equal(new[] { "unisex_shirt_buttons" }, Overlays(shirt));
        Assert.True(model.umaData.isTextureDirty);
        Assert.False(model.umaData.isMeshDirty);
        Host.RunFrame(Frame);

        // Setting cape on the same chest layer leaves the shirt in place and marks nothing dirty.
        model.SetEquipmentSlot(Part.Chest, "cape", "cape", 1, true, true, true);
        Assert.Same(shirt, Slot(model, 11));
        Assert.False(model.umaData.dirty);

        // Layer 2 on the head puts the helmet in slot 16 with a white overlay, empties the hair
        // and adds the eyebrow overlay.
        model.SetEquipmentSlot(Part.Head, "helmet_military", new[] { "helmet_military" }, 2, false, true, true);
        Assert.Equal("unisex_helmet_military", Slot(model, 16).asset.slotName);
        Assert.Equal(Color.white, Slot(model, 16).GetOverlay(0).color);
        Assert.Null(Slot(model, 8));
        Assert.Equal(Eyebrow, Overlays(Slot(model, 0))[1]);
    }

    [Fact]
    public void ClearingRestoresTheBaseLookAndTheHairUnderHeadgear()
    {
        PlayerProfile profile = PlayerProfile.LoadLocalProfile();
        EModelUMA model = Model();
        model.SetEquipmentSlot(Part.Eyes, "eyes", new[] { "eyes_white" }, new[] { "#FF0000" }, 0, true, true, true);
        // Clearing layer 0 on the eyes brings back the base eye overlays, with the first one white
        // and the profile's eye colour on the iris.
        model.ClearEquipmentSlot(Part.Eyes, 0);
        Assert.Equal(new[] { "unisex_eyes_white", "unisex_eyes_iris" }, Overlays(Slot(model, 1)));
        Assert.Equal(Color.white, Slot(model, 1).GetOverlay(0).color);
        Assert.Equal((Color32)profile.EyeColor, (Color32)Slot(model, 1).GetOverlay(1).color);

        model.SetEquipmentSlot(Part.Head, "hat_cowboy", "hat_cowboy", 2, true, true, true);
        Assert.Null(Slot(model, 8));
        // Clearing the head's layer 2 empties slot 16, restores the profile's hair and hair
        // colour, and takes the eyebrow overlay off the head.
        model.ClearEquipmentSlot(Part.Head, 2);
        Assert.Null(Slot(model, 16));
        Assert.Equal("male_hair_buzz", Slot(model, 8).asset.slotName);
        Assert.Equal((Color32)profile.HairColor, (Color32)Slot(model, 8).GetOverlay(0).color);
        Assert.Equal(new[] { "male_head_skin" }, Overlays(Slot(model, 0)));
        Assert.Equal((Color32)profile.SkinColor, (Color32)Slot(model, 0).GetOverlay(0).color);

        // Clearing chest layer 1 leaves slot 11 empty and marks the avatar data dirty.
        model.ClearEquipmentSlot(Part.Chest, 1);
        Assert.Null(Slot(model, 11));
        Assert.True(model.umaData.dirty);
    }
}
