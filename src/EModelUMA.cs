/*
 * Builds and maintains a UMA avatar for a player entity, from its archetype, its profile and its
 * equipped items. Awake finds the scene's generator and libraries. Init resolves the archetype and
 * then calls createModel, which leads to GenerateOneUMA: that sets the DNA and race, fills the
 * slots through DefineSlots (DefineBaseSlots, then BuildUMA) and asks the generator to build. The
 * generator's created callback then sets up the ragdoll, the avatar controller and the
 * expressions, and subscribes to later updates. Slots live in a 32-entry array indexed by
 * equipment slot plus eight times the layer, and baseSlots records the base look so cleared
 * equipment can restore it. Update binds equipment once generation settles and rebuilds textures
 * after resolution or focus changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UMA;
using UnityEngine;

public class EModelUMA : EModelPlayer
{
    /// <summary>
    /// Number of layers per equipment slot. With eight base slots this sizes the slot array to 8 *
    /// 4 = 32, so a layer from 0 to 3 keeps every computed index inside it.
    /// </summary>
    public const int MAX_LAYERS = 4;

    /// <summary>
    /// Gender and unisex prefixes are tried in turn by the name-resolving helpers when a bare mesh
    /// or overlay name isn't in a library.
    /// </summary>
    private const string FemalePrefix = "female_";
    private const string MalePrefix = "male_";
    private const string UnisexPrefix = "unisex_";
    private const string MaleRace = "HumanMale";
    private const string FemaleRace = "HumanFemale";
    public SlotLibrary slotLibrary;
    public OverlayLibrary overlayLibrary;
    public RaceLibrary raceLibrary;
    public UMA.UMAGeneratorBase generator;
    public UMAData umaData;
    public RuntimeAnimatorController animationController;

    /// <summary>
    /// Copied onto the UMA data only by SetUMAData.
    /// </summary>
    public float atlasResolutionScale;
    public bool isMale;

    /// <summary>
    /// The three colors start as Color.clear and are filled in from archetype base slots or from
    /// the player profile while the slots are defined.
    /// </summary>
    private Color skinColor = Color.clear;
    private Color hairColor = Color.clear;
    private EntityPlayer entityPlayer;
    private Color eyeColor = Color.clear;
    /// <summary>
    /// Set whenever slots change. Update then waits until the UMA data is no longer dirty before
    /// rebinding equipment transforms and the IK controller.
    /// </summary>
    private bool equipmentChanged = false;
    /// <summary>
    /// Last seen screen width and full-screen flag. checkForScreenChange compares against these to
    /// spot a resolution change.
    /// </summary>
    private int lastScreenWidth;
    /// <summary>
    /// True while textures are being regenerated. Update keeps the renderer hidden until the
    /// texture rebuild finishes.
    /// </summary>
    private bool rebuildingTextures = false;
    private bool lastFullScreen;
    private UpdateLightOnPlayers updateLight;
    private Archetype archetype;
    /// <summary>
    /// Starts true, so only a focus gain that follows a focus loss triggers a texture rebuild.
    /// </summary>
    private bool hadFocus = true;
    /// <summary>
    /// Base look keyed by slot index (equipment slot + 8 * layer). ClearEquipmentSlot and
    /// DefineBaseSlots use it to put back skin, hair and similar slots after equipment is removed.
    /// </summary>
    private Dictionary<int, BaseSlotData> baseSlots;

    public Color SkinColor
    {
        get { return this.skinColor; }
        set { this.skinColor = value; }
    }

    /// <summary>
    /// Unity calls this before Init. FindObjectOfType returns null when no such object is in the
    /// scene, so a UMAGenerator must exist or the last line throws.
    /// </summary>
    public void Awake()
    {
        this.generator = UnityEngine.Object.FindObjectOfType<UMAGenerator>();
        this.slotLibrary = UnityEngine.Object.FindObjectOfType<SlotLibrary>();
        this.overlayLibrary = UnityEngine.Object.FindObjectOfType<OverlayLibrary>();
        this.raceLibrary = UnityEngine.Object.FindObjectOfType<RaceLibrary>();
        // The local-player component is tried first and the general player component is the
        // fallback; later code reads playerProfile from whichever is found.
        this.entityPlayer = base.transform.GetComponent<EntityPlayerLocal>();
        if (this.entityPlayer == null)
            this.entityPlayer = base.transform.GetComponent<EntityPlayer>();
        this.lastScreenWidth = Screen.width;
        this.lastFullScreen = Screen.fullScreen;
        this.generator.IsDedicatedServer = GameManager.IsDedicatedServer;
    }

    /// <summary>
    /// The archetype must be resolved before createModel, because createModel and GenerateOneUMA
    /// read its gender, DNA and slots.
    /// </summary>
    public override void Init(World _world, Entity _entity)
    {
        this.entity = _entity;
        this.ragdollChance = EntityClass.list[this.entity.entityClass].RagdollOnDeathChance;
        this.bHasRagdoll = EntityClass.list[this.entity.entityClass].HasRagdoll;
        this.modelTransformParent = base.transform.Find("Player");
        this.archetype = Archetypes.Instance.GetArchetype(this.entityPlayer.playerProfile.Archetype);
        if (this.archetype == null)
        {
            Log.Warning("Could not find archetype: " + this.entityPlayer.playerProfile.Archetype + ", defaulting based on gender.");
            // An unknown archetype name falls back to "Soldier_Male" or "Soldier_Female", chosen
            // by the profile's gender.
            this.archetype = Archetypes.Instance.GetArchetype("Soldier_" + (!this.entityPlayer.playerProfile.IsMale ? "Female" : "Male"));
        }
        this.createModel(_world, EntityClass.list[this.entity.entityClass]);
        // Without a "Player" child nothing was built in createModel, so the view switch is skipped
        // as well.
        if (this.modelTransformParent == null)
            return;
        // The first argument is true only for the local player, which selects first-person
        // handling.
        this.SwitchModelAndView(this.entity is EntityPlayerLocal, EntityClass.list[this.entity.entityClass].bIsMale);
    }

    /// <summary>
    /// Does nothing when there is no "Player" child to parent the avatar under.
    /// </summary>
    protected override void createModel(World _world, EntityClass _ec)
    {
        if (this.modelTransformParent == null)
            return;
        this.isMale = this.archetype.IsMale;
        // The entity class's mesh is cleared because the avatar's mesh comes from UMA generation
        // instead.
        _ec.mesh = null;
        Transform modelTransform = this.GenerateOneUMA(_ec);
        modelTransform.parent = this.modelTransformParent;
        modelTransform.name = "uMa_" + (this.isMale ? "male" : "female") + "_animControlled";
        modelTransform.localPosition = Vector3.zero;
        modelTransform.localEulerAngles = Vector3.zero;
        modelTransform.tag = "Player";
        modelTransform.gameObject.SetActive(true);
        this.modelName = modelTransform.name;
        // Flags the new avatar, so Update binds equipment transforms once the first generation
        // pass is done.
        this.equipmentChanged = true;
        this.updateLight = modelTransform.gameObject.AddComponent<UpdateLightOnPlayers>();
        this.updateLight.IsSkinnedMesh = true;
        this.updateLight.transform.parent = modelTransform.transform;
        modelTransform.gameObject.AddComponent<AnimationEventBridge>();
    }

    /// <summary>
    /// Generation finishes asynchronously: the created handler is attached before Dirty, so the
    /// first build reports back to onCharacterCreated.
    /// </summary>
    protected Transform GenerateOneUMA(EntityClass _ec)
    {
        GameObject gameObject = new GameObject("UMAAvatar");
        UMADynamicAvatar dynamicAvatar = gameObject.AddComponent<UMADynamicAvatar>();
        dynamicAvatar.Initialize();
        this.umaData = dynamicAvatar.umaData;
        dynamicAvatar.umaGenerator = this.generator;
        this.umaData.umaGenerator = this.generator;
        UMAData.UMARecipe umaRecipe = dynamicAvatar.umaData.umaRecipe;
        this.isMale = this.archetype.IsMale;
        // A non-customizable archetype uses its own DNA. Otherwise the player's saved DNA shapes
        // the body.
        if (!this.archetype.CanCustomize)
            umaRecipe.AddDna(this.archetype.Dna);
        else
            umaRecipe.AddDna(this.entityPlayer.playerProfile.Dna);
        // The race is chosen only by gender, using the HumanMale or HumanFemale race from the race
        // library.
        umaRecipe.SetRace(!this.isMale ? this.raceLibrary.GetRace(FemaleRace) : this.raceLibrary.GetRace(MaleRace));
        this.DefineSlots(_ec);
        // The cast requires the generator to be a UMAGeneratorBuiltin; any other generator type
        // makes this line throw InvalidCastException.
        dynamicAvatar.animationController = ((UMAGeneratorBuiltin)this.generator).suvivorController;
        this.umaData.OnCharacterCreated += this.onCharacterCreated;
        this.umaData.Dirty();
        dynamicAvatar.UpdateNewRace();
        return gameObject.transform;
    }

    /// <summary>
    /// Runs after each regeneration once onCharacterCreated has subscribed it. It reattaches the
    /// animator, refreshes the view, expressions and lighting, and reapplies visibility to the
    /// newly built model.
    /// </summary>
    public void onCharacterUpdated(UMAData _umaData)
    {
        if (!this.IsFPV && this.avatarController is AvatarCharacterController)
        {
            AvatarCharacterController characterController = (AvatarCharacterController)this.avatarController;
            // Regeneration can produce a new animator, so the third-person body gets it only while
            // it still has none.
            if (this.umaData.animator != null && characterController.CharacterBody.Animator == null)
                characterController.CharacterBody.Animator = this.umaData.animator;
        }
        if (this.modelTransformParent != null)
            this.SwitchModelAndView(this.IsFPV, EntityClass.list[this.entity.entityClass].bIsMale);
        this.umaExpressions();
        if (this.updateLight != null)
            this.updateLight.ForceUpdate();
        Transform modelTransform = this.GetModelTransform();
        if (modelTransform == null)
            return;
        // The regenerated model is activated to match the current visibility, so an avatar hidden
        // before the rebuild stays hidden.
        modelTransform.gameObject.SetActive(this.visible);
    }

    /// <summary>
    /// Besides the base visibility, this forwards the flag to the avatar controller and the model
    /// object, which may not exist before the first build.
    /// </summary>
    public override void SetVisible(bool _bVisible)
    {
        base.SetVisible(_bVisible);
        if (this.avatarController != null)
            this.avatarController.SetVisible(_bVisible);
        Transform modelTransform = this.GetModelTransform();
        if (modelTransform == null)
            return;
        modelTransform.gameObject.SetActive(this.visible);
    }

    /// <summary>
    /// Called once by UMA when the avatar is first generated. The rigged skeleton exists only from
    /// this point, so the ragdoll and controller setup wait for it.
    /// </summary>
    public void onCharacterCreated(UMAData _umaData)
    {
        this.SetupRagdollBones(_umaData.umaRoot.transform);
        // A dedicated server gets a dummy controller and disables every Animator under the entity,
        // so the skeleton isn't animated there.
        if (!GameManager.IsDedicatedServer)
        {
            this.createAvatarController(EntityClass.list[this.entity.entityClass]);
        }
        else
        {
            this.avatarController = base.transform.gameObject.AddComponent<AvatarControllerDummy>();
            Animator[] componentsInChildren = base.transform.GetComponentsInChildren<Animator>();
            for (int index = 0; index < componentsInChildren.Length; ++index)
                componentsInChildren[index].enabled = false;
        }
        if (this.modelTransformParent != null)
            this.SwitchModelAndView(this.IsFPV, EntityClass.list[this.entity.entityClass].bIsMale);
        (this.entity as EntityAlive).inventory.ForceHoldingItemUpdate();
        this.umaExpressions();
        if (this.updateLight != null)
            this.updateLight.ForceUpdate();
        // Remote entities get their model's active state set to the current visibility here; for
        // other entities that step happens only in later updates.
        if (this.entity.isEntityRemote)
        {
            Transform modelTransform = this.GetModelTransform();
            if (modelTransform != null)
                modelTransform.gameObject.SetActive(this.visible);
        }
        // Subscribed only now, so updates before the first creation don't reach
        // onCharacterUpdated.
        this.umaData.OnCharacterUpdated += this.onCharacterUpdated;
    }

    /// <summary>
    /// Each call adds the listener and one more copy of this model's own handler.
    /// </summary>
    public void AddOnCharacterUpdatedListener(NGuiWdwCharacter _listener)
    {
        this.umaData.OnCharacterUpdated += _listener.umaData_OnCharacterUpdated;
        this.umaData.OnCharacterUpdated += this.onCharacterUpdated;
    }

    public void AddOnCharacterUpdatedListener(XUiC_CharacterFrameWindow _listener)
    {
        // Removing first keeps repeated calls from stacking: removing an unsubscribed delegate is
        // a no-op, and the remove/add pair leaves this model's own handler count unchanged.
        this.RemoveOnCharacterUpdatedListener(_listener);
        this.umaData.OnCharacterUpdated += _listener.umaData_OnCharacterUpdated;
        this.umaData.OnCharacterUpdated += this.onCharacterUpdated;
    }

    public void RemoveOnCharacterUpdatedListener(XUiC_CharacterFrameWindow _listener)
    {
        this.umaData.OnCharacterUpdated -= _listener.umaData_OnCharacterUpdated;
        this.umaData.OnCharacterUpdated -= this.onCharacterUpdated;
    }

    /// <summary>
    /// Each frame: check for a screen change, finish pending equipment binding, manage the hidden
    /// renderer during texture rebuilds, and push the avatar back to the generator while it has no
    /// mesh.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        this.checkForScreenChange();
        // Equipment transforms and IK are bound only after generation settles, because the bones
        // they attach to may be replaced while the data is dirty.
        if (this.equipmentChanged && !this.umaData.dirty)
        {
            this.equipmentChanged = false;
            (base.transform.GetComponent<Entity>() as EntityAlive).AssignEquipmentTransforms();
            this.AddIKController();
        }
        if (this.rebuildingTextures)
        {
            // Once textures are clean, the renderer is shown again. For a character controller it
            // is shown only if the body's state is Visible, so first-person setups stay hidden.
            if (!this.umaData.isTextureDirty)
            {
                if (this.avatarController is AvatarCharacterController)
                    this.umaData.myRenderer.enabled = (this.avatarController as AvatarCharacterController).CharacterBody.State == BodyAnimator.EnumState.Visible;
                else
                    this.umaData.myRenderer.enabled = true;
                this.rebuildingTextures = false;
            }
            else
            {
                // While textures are still dirty, the renderer stays off, IK is removed and a
                // texture-only rebuild is requested again.
                this.umaData.myRenderer.enabled = false;
                this.RemoveIKController();
                this.umaData.Dirty(false, true, false);
            }
        }
        // If the renderer or its mesh is still missing, the avatar is queued and the generator is
        // stepped directly; this repeats every frame until a mesh exists.
        if (this.umaData.myRenderer != null && this.umaData.myRenderer.sharedMesh != null)
            return;
        UMAGeneratorBuiltin generator = this.generator as UMAGeneratorBuiltin;
        generator.addDirtyUMA(this.umaData);
        generator.OnDirtyUpdate();
    }

    /// <summary>
    /// Unity focus message. Regaining focus after losing it marks textures dirty, except on
    /// dedicated servers or with graphics disabled.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (!this.hadFocus && focus && (!GameManager.IsDedicatedServer && !GamePrefs.GetBool(EnumGamePrefs.NoGraphicsMode)))
        {
            this.rebuildingTextures = true;
            this.umaData.isTextureDirty = true;
        }
        this.hadFocus = focus;
    }

    /// <summary>
    /// Unlike the focus and screen paths, this also marks DNA dirty.
    /// </summary>
    protected void rebuildTextures()
    {
        this.umaData.Dirty(true, true, false);
    }

    /// <summary>
    /// Only width and the full-screen flag are compared, so a change of height alone does not
    /// trigger a rebuild. Either change sets the same two flags that Update acts on.
    /// </summary>
    protected void checkForScreenChange()
    {
        if (GameManager.IsDedicatedServer || GamePrefs.GetBool(EnumGamePrefs.NoGraphicsMode))
            return;
        if (this.lastScreenWidth != Screen.width)
        {
            this.lastScreenWidth = Screen.width;
            this.rebuildingTextures = true;
            this.umaData.isTextureDirty = true;
        }
        else
        {
            if (this.lastFullScreen == Screen.fullScreen)
                return;
            this.lastFullScreen = Screen.fullScreen;
            this.rebuildingTextures = true;
            this.umaData.isTextureDirty = true;
        }
    }

    protected void SetUMAData()
    {
        this.umaData.atlasResolutionScale = this.atlasResolutionScale;
    }

    /// <summary>
    /// Base slots are set first, so BuildUMA, which resets the slot array and reapplies archetype,
    /// profile and equipment, has colors already captured.
    /// </summary>
    protected void DefineSlots(EntityClass _ec)
    {
        this.DefineBaseSlots(_ec);
        this.BuildUMA();
    }

    /// <summary>
    /// Lookup order is the exact name, then the gender-prefixed name, then the unisex name, and an
    /// empty string if none exists. For example, "shirt" on a male becomes "male_shirt" if only
    /// that exists, or "unisex_shirt" if only that exists.
    /// </summary>
    protected string getMeshName(bool isMale, string name)
    {
        if (this.slotLibrary.ContainsSlot(name))
            return name;
        string meshName = (!isMale ? FemalePrefix : MalePrefix) + name;
        if (!this.slotLibrary.ContainsSlot(meshName))
            meshName = UnisexPrefix + name;
        if (!this.slotLibrary.ContainsSlot(meshName))
            meshName = string.Empty;
        return meshName;
    }

    /// <summary>
    /// Same fallback order as the mesh lookup, applied to the overlay library.
    /// </summary>
    protected string getOverlayName(bool isMale, string name)
    {
        if (this.overlayLibrary.ContainsOverlay(name))
            return name;
        string overlayName = (!isMale ? FemalePrefix : MalePrefix) + name;
        if (!this.overlayLibrary.ContainsOverlay(overlayName))
            overlayName = UnisexPrefix + name;
        if (!this.overlayLibrary.ContainsOverlay(overlayName))
            overlayName = string.Empty;
        return overlayName;
    }

    /// <summary>
    /// Rebuilds the whole recipe: archetype base slots with name resolution, profile customization,
    /// equipped items, then item masks and hair replacement. It ends by dirtying everything.
    /// </summary>
    public void BuildUMA()
    {
        bool isMale = this.archetype.IsMale;
        this.umaData.umaRecipe.ClearDna();
        this.umaData.umaRecipe.AddDna(this.archetype.Dna);
        // A fresh 32-entry array drops every slot set earlier, including equipment from
        // SetEquipmentSlot.
        this.umaData.SetSlots(new SlotData[32]);
        for (int i = 0; i < this.archetype.BaseSlots.Count; ++i)
        {
            string name = this.getMeshName(this.archetype.IsMale, this.archetype.BaseSlots[i].Name);
            if (name != string.Empty)
            {
                SlotData slotData = this.slotLibrary.InstantiateSlot(name);
                for (int k = 0; k < this.archetype.BaseSlots[i].Textures.Count; ++k)
                {
                    string overlayName = this.getOverlayName(this.archetype.IsMale, this.archetype.BaseSlots[i].Textures[k]);
                    if (overlayName != string.Empty)
                    {
                        OverlayData o = this.overlayLibrary.InstantiateOverlay(overlayName);
                        // Overlay k takes color k from the archetype, so each base slot's Colors
                        // list must be at least as long as its Textures list.
                        o.SetColor(0, this.archetype.BaseSlots[i].Colors[k]);
                        slotData.AddOverlay(o);
                    }
                }
                // An inner head slot supplies the hair color and an inner chest slot the skin
                // color. An inner eyes slot with at least two colors supplies eye color from its
                // second entry.
                if (this.archetype.BaseSlots[i].EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Head && this.archetype.BaseSlots[i].EquipmentLayer == EquipmentLayers.Inner)
                    this.hairColor = this.archetype.BaseSlots[i].Colors[0];
                else if (this.archetype.BaseSlots[i].EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Chest && this.archetype.BaseSlots[i].EquipmentLayer == EquipmentLayers.Inner)
                    this.skinColor = this.archetype.BaseSlots[i].Colors[0];
                else if (this.archetype.BaseSlots[i].EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Eyes && this.archetype.BaseSlots[i].EquipmentLayer == EquipmentLayers.Inner && this.archetype.BaseSlots[i].Colors.Count > 1)
                    this.eyeColor = this.archetype.BaseSlots[i].Colors[1];
                this.umaData.umaRecipe.SetSlot(this.archetype.BaseSlots[i].Index, slotData);
            }
        }
        // Profile customization replaces the archetype DNA and recolors the skin-bearing slots.
        // Hair and beard come from the profile's names, and a name missing from the library leaves
        // that slot empty.
        if (this.archetype.CanCustomize && (this.entity as EntityPlayer) != null)
        {
            PlayerProfile playerProfile = (this.entity as EntityPlayer).playerProfile;
            this.umaData.umaRecipe.ClearDna();
            this.umaData.umaRecipe.AddDna(playerProfile.Dna);
            int headIndex = 0;
            int hairIndex = 8;
            // The beard index here differs from the one in DefineBaseSlots.
            int beardIndex = 26;
            int bodyIndex = 3;
            int handLIndex = 4;
            int handRIndex = 5;
            int footstepIndex = 6;
            int eyesIndex = 1;
            this.hairColor = playerProfile.HairColor;
            this.skinColor = playerProfile.SkinColor;
            this.eyeColor = playerProfile.EyeColor;
            SlotData headSlot = this.umaData.umaRecipe.GetSlot(headIndex);
            if (headSlot != null)
                headSlot.GetOverlay(0).SetColor(0, playerProfile.SkinColor);
            SlotData eyesSlot = this.umaData.umaRecipe.GetSlot(eyesIndex);
            if (eyesSlot != null)
            {
                OverlayData overlay = eyesSlot.GetOverlay(1);
                if (overlay != null)
                    overlay.SetColor(0, playerProfile.EyeColor);
            }
            SlotData bodySlot = this.umaData.umaRecipe.GetSlot(bodyIndex);
            if (bodySlot != null)
                bodySlot.GetOverlay(0).SetColor(0, playerProfile.SkinColor);
            SlotData handLSlot = this.umaData.umaRecipe.GetSlot(handLIndex);
            if (handLSlot != null)
                handLSlot.GetOverlay(0).SetColor(0, playerProfile.SkinColor);
            SlotData handRSlot = this.umaData.umaRecipe.GetSlot(handRIndex);
            if (handRSlot != null)
                handRSlot.GetOverlay(0).SetColor(0, playerProfile.SkinColor);
            SlotData footstepSlot = this.umaData.umaRecipe.GetSlot(footstepIndex);
            if (footstepSlot != null)
                footstepSlot.GetOverlay(0).SetColor(0, playerProfile.SkinColor);
            if (this.slotLibrary.ContainsSlot(playerProfile.HairName))
            {
                SlotData hair = this.slotLibrary.InstantiateSlot(playerProfile.HairName);
                // A hair slot's first asset tag names its overlay. A slot with no tags is not
                // placed, which leaves the archetype's hair at that index.
                if (hair != null && hair.asset.tags.Length > 0)
                {
                    OverlayData o = this.overlayLibrary.InstantiateOverlay(hair.asset.tags[0]);
                    o.SetColor(0, playerProfile.HairColor);
                    hair.AddOverlay(o);
                    this.umaData.umaRecipe.SetSlot(hairIndex, hair);
                }
            }
            else
                this.umaData.umaRecipe.slotDataList[hairIndex] = null;
            if (this.slotLibrary.ContainsSlot(playerProfile.BeardName))
            {
                SlotData beard = this.slotLibrary.InstantiateSlot(playerProfile.BeardName);
                if (beard != null && beard.asset.tags.Length > 0)
                {
                    OverlayData o = this.overlayLibrary.InstantiateOverlay(beard.asset.tags[0]);
                    o.SetColor(0, playerProfile.HairColor);
                    beard.AddOverlay(o);
                    this.umaData.umaRecipe.SetSlot(beardIndex, beard);
                }
            }
            else
                this.umaData.umaRecipe.slotDataList[beardIndex] = null;
        }
        int hairSlotIndex = 8;
        // The hair present before equipment is applied is kept, so the code can tell afterwards
        // whether equipment removed it.
        SlotData previousHair = this.umaData.umaRecipe.GetSlot(hairSlotIndex);
        if (this.entity is EntityPlayer)
        {
            EntityPlayer entity = this.entity as EntityPlayer;
            ItemValue[] items = entity.equipment.GetItems();
            for (int i = 0; i < items.Length; ++i)
            {
                if (items[i] != null)
                {
                    ItemClass itemClass = ItemClass.GetForId(items[i].type);
                    if (itemClass != null && itemClass.UmaSlotData != null)
                    {
                        string name = this.getMeshName(isMale, itemClass.UmaSlotData.Name);
                        if (name != string.Empty)
                        {
                            SlotData slotData = this.slotLibrary.InstantiateSlot(name);
                            for (int k = 0; k < itemClass.UmaSlotData.Textures.Count; ++k)
                            {
                                string overlayName = this.getOverlayName(isMale, itemClass.UmaSlotData.Textures[k]);
                                if (overlayName != string.Empty)
                                {
                                    OverlayData o = this.overlayLibrary.InstantiateOverlay(overlayName);
                                    o.SetColor(0, this.getColorFromString(itemClass.UmaSlotData.Colors[k]));
                                    slotData.AddOverlay(o);
                                }
                            }
                            // An item's slot replaces whatever is at its index; when two items
                            // share an index, the later one in the equipment array wins.
                            this.umaData.umaRecipe.SetSlot(itemClass.UmaSlotData.Index, slotData);
                        }
                    }
                }
            }
            // Masks are applied only after all equipment slots are set, so a mask from one item
            // can clear a slot filled by another.
            for (int i = 0; i < items.Length; ++i)
            {
                ItemClass itemClass = items[i] != null ? ItemClass.GetForId(items[i].type) : null;
                if (itemClass != null && itemClass.UmaSlotData != null)
                {
                    for (int k = 0; k < itemClass.UmaSlotData.Masks.Count; ++k)
                    {
                        UMASlot.Mask mask = itemClass.UmaSlotData.Masks[k];
                        this.umaData.umaRecipe.SetSlot(mask.Index, null);
                    }
                }
            }
            // This runs only when equipment emptied a hair slot that had hair before. A head item
            // with ShowAltHair swaps known hairstyles, matched by substring in this order, for
            // their alternate meshes.
            if (this.umaData.umaRecipe.GetSlot(hairSlotIndex) == null && previousHair != null)
            {
                for (int i = 0; i < items.Length; ++i)
                {
                    ItemClass itemClass = items[i] != null ? ItemClass.GetForId(items[i].type) : null;
                    if (itemClass != null && itemClass.UmaSlotData != null && itemClass.UmaSlotData.EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Head)
                    {
                        if (itemClass.UmaSlotData.ShowAltHair)
                        {
                            if (previousHair.asset.slotName.Contains("male_customMale"))
                                this.umaData.SetSlot(hairSlotIndex, this.slotLibrary.InstantiateSlot(this.getMeshName(isMale, "male_ponyTail01"), new List<OverlayData>()
                    {
                      this.overlayLibrary.InstantiateOverlay(this.getOverlayName(isMale, "male_ponyTail01"), this.hairColor)
                    }));
                            else if (previousHair.asset.slotName.Contains("female_modularFemale_haircutBob02"))
                                this.umaData.SetSlot(hairSlotIndex, this.slotLibrary.InstantiateSlot(this.getMeshName(isMale, "female_modularFemale_haircutBob02"), new List<OverlayData>()
                    {
                      this.overlayLibrary.InstantiateOverlay(this.getOverlayName(isMale, "female_modularFemale_haircutBob02"), this.hairColor)
                    }));
                            else if (previousHair.asset.slotName.Contains("unisex_Modular_TR_Hair_01_standard"))
                                this.umaData.SetSlot(hairSlotIndex, this.slotLibrary.InstantiateSlot(this.getMeshName(isMale, "unisex_Modular_TR_Hair_01_02_alt"), new List<OverlayData>()
                    {
                      this.overlayLibrary.InstantiateOverlay(this.getOverlayName(isMale, "unisex_Modular_TR_Hair_01_02_alt"), this.hairColor)
                    }));
                            else
                            {
                                // Otherwise the hair slot is cleared and the eyebrow overlay is
                                // added to the head. The fewer-than-two-overlays check keeps it
                                // from being added again on a later rebuild.
                                SlotData headSlot = this.umaData.GetSlot(0);
                                if (headSlot != null && headSlot.OverlayCount < 2)
                                {
                                    this.umaData.SetSlot(hairSlotIndex, null);
                                    // An AltHairColor equal to Color.cyan falls back to the
                                    // current hair color.
                                    headSlot.AddOverlay(this.overlayLibrary.InstantiateOverlay(this.getOverlayName(isMale, "unisex_HumanMaleBase00_Hair_WhiteShadowEyebrow"), this.archetype.AltHairColor != Color.cyan ? this.archetype.AltHairColor : this.hairColor));
                                    this.umaData.SetSlot(0, headSlot);
                                }
                            }
                        }
                        else
                        {
                            SlotData headSlot = this.umaData.GetSlot(0);
                            if (headSlot != null && headSlot.OverlayCount < 2)
                            {
                                this.umaData.SetSlot(hairSlotIndex, null);
                                headSlot.AddOverlay(this.overlayLibrary.InstantiateOverlay(this.getOverlayName(isMale, "unisex_HumanMaleBase00_Hair_WhiteShadowEyebrow"), this.archetype.AltHairColor != Color.cyan ? this.archetype.AltHairColor : this.hairColor));
                                this.umaData.SetSlot(0, headSlot);
                            }
                        }
                    }
                }
            }
        }
        this.umaData.Dirty(true, true, true);
    }

    /// <summary>
    /// Unlike BuildUMA, slot and overlay names are used exactly as written in the archetype,
    /// without prefix resolution. Each placed slot is also recorded in baseSlots for later
    /// restoration.
    /// </summary>
    protected void DefineBaseSlots(EntityClass _ec)
    {
        this.baseSlots = new Dictionary<int, BaseSlotData>();
        int baseSlotCount = 8;
        this.umaData.SetSlots(new SlotData[baseSlotCount * MAX_LAYERS]);
        for (int i = 0; i < this.archetype.BaseSlots.Count; ++i)
        {
            if (this.slotLibrary.ContainsSlot(this.archetype.BaseSlots[i].Name))
            {
                SlotData slotData = this.slotLibrary.InstantiateSlot(this.archetype.BaseSlots[i].Name);
                for (int k = 0; k < this.archetype.BaseSlots[i].Textures.Count; ++k)
                {
                    if (this.overlayLibrary.ContainsOverlay(this.archetype.BaseSlots[i].Textures[k]))
                    {
                        OverlayData o = this.overlayLibrary.InstantiateOverlay(this.archetype.BaseSlots[i].Textures[k]);
                        o.SetColor(0, this.archetype.BaseSlots[i].Colors[k]);
                        slotData.AddOverlay(o);
                    }
                }
                this.umaData.umaRecipe.SetSlot(this.archetype.BaseSlots[i].Index, slotData);
                // BaseSlotData keeps references to the archetype's Textures and Colors data
                // through the list constructor's copied arrays, so later color edits change only
                // the copies.
                this.baseSlots[this.archetype.BaseSlots[i].Index] = new BaseSlotData(this.archetype.BaseSlots[i].EquipmentSlot, this.archetype.BaseSlots[i].Name, this.archetype.BaseSlots[i].Textures, this.archetype.BaseSlots[i].Colors, (int)this.archetype.BaseSlots[i].EquipmentLayer);
                if (this.archetype.BaseSlots[i].EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Head && this.archetype.BaseSlots[i].EquipmentLayer == EquipmentLayers.Inner)
                    this.hairColor = this.archetype.BaseSlots[i].Colors[0];
                else if (this.archetype.BaseSlots[i].EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Chest && this.archetype.BaseSlots[i].EquipmentLayer == EquipmentLayers.Inner)
                    this.skinColor = this.archetype.BaseSlots[i].Colors[0];
                else if (this.archetype.BaseSlots[i].EquipmentSlot == XMLData.Item.EnumEquipmentSlot.Eyes && this.archetype.BaseSlots[i].EquipmentLayer == EquipmentLayers.Inner && this.archetype.BaseSlots[i].Colors.Count > 1)
                    this.eyeColor = this.archetype.BaseSlots[i].Colors[1];
            }
        }
        // Profile colors override the archetype ones. They are written both into the live overlays
        // and into the baseSlots records, so restoring a base slot later keeps the player's
        // colors.
        if (this.archetype.CanCustomize)
        {
            this.umaData.umaRecipe.ClearDna();
            this.umaData.umaRecipe.AddDna(this.entityPlayer.playerProfile.Dna);
            int headIndex = 0;
            int hairIndex = 8;
            int beardIndex = 2;
            int bodyIndex = 3;
            int handLIndex = 4;
            int handRIndex = 5;
            int footstepIndex = 6;
            int eyesIndex = 1;
            this.hairColor = this.entityPlayer.playerProfile.HairColor;
            this.skinColor = this.entityPlayer.playerProfile.SkinColor;
            this.eyeColor = this.entityPlayer.playerProfile.EyeColor;
            SlotData headSlot = this.umaData.umaRecipe.GetSlot(headIndex);
            if (headSlot != null)
            {
                headSlot.GetOverlay(0).SetColor(0, this.skinColor);
                if (this.baseSlots.ContainsKey(headIndex))
                    this.baseSlots[headIndex].overlayColors[0] = this.skinColor;
            }
            SlotData eyesSlot = this.umaData.umaRecipe.GetSlot(eyesIndex);
            if (eyesSlot != null)
            {
                // Eye color goes on the eyes slot's second overlay; when that overlay is absent,
                // the stored record is left as it was.
                OverlayData overlay = eyesSlot.GetOverlay(1);
                if (overlay != null)
                {
                    overlay.SetColor(0, this.eyeColor);
                    if (this.baseSlots.ContainsKey(eyesIndex))
                        this.baseSlots[eyesIndex].overlayColors[1] = this.eyeColor;
                }
            }
            SlotData bodySlot = this.umaData.umaRecipe.GetSlot(bodyIndex);
            if (bodySlot != null)
            {
                bodySlot.GetOverlay(0).SetColor(0, this.skinColor);
                if (this.baseSlots.ContainsKey(bodyIndex))
                    this.baseSlots[bodyIndex].overlayColors[0] = this.skinColor;
            }
            SlotData handLSlot = this.umaData.umaRecipe.GetSlot(handLIndex);
            if (handLSlot != null)
            {
                handLSlot.GetOverlay(0).SetColor(0, this.skinColor);
                if (this.baseSlots.ContainsKey(handLIndex))
                    this.baseSlots[handLIndex].overlayColors[0] = this.skinColor;
            }
            SlotData handRSlot = this.umaData.umaRecipe.GetSlot(handRIndex);
            if (handRSlot != null)
            {
                handRSlot.GetOverlay(0).SetColor(0, this.skinColor);
                if (this.baseSlots.ContainsKey(handRIndex))
                    this.baseSlots[handRIndex].overlayColors[0] = this.skinColor;
            }
            SlotData footstepSlot = this.umaData.umaRecipe.GetSlot(footstepIndex);
            if (footstepSlot != null)
            {
                footstepSlot.GetOverlay(0).SetColor(0, this.skinColor);
                if (this.baseSlots.ContainsKey(footstepIndex))
                    this.baseSlots[footstepIndex].overlayColors[0] = this.skinColor;
            }
            if (this.slotLibrary.ContainsSlot(this.entityPlayer.playerProfile.HairName))
            {
                SlotData hair = this.slotLibrary.InstantiateSlot(this.entityPlayer.playerProfile.HairName);
                if (hair != null && hair.asset.tags.Length > 0)
                {
                    OverlayData o = this.overlayLibrary.InstantiateOverlay(hair.asset.tags[0]);
                    o.SetColor(0, this.hairColor);
                    hair.AddOverlay(o);
                    if (!this.baseSlots.ContainsKey(hairIndex))
                    {
                        // With no recorded hair base, a new one is created on the Head slot at
                        // layer 1, which gives 8 from the key formula when the Head slot's value
                        // is 0.
                        this.baseSlots[hairIndex] = new BaseSlotData(XMLData.Item.EnumEquipmentSlot.Head, hair.asset.slotName, hair.asset.tags[0], this.hairColor, 1);
                    }
                    else
                    {
                        // meshName is a field of a struct copy, so the record is read, changed and
                        // written back. Setting it in place on the dictionary entry wouldn't
                        // compile.
                        BaseSlotData hairSlot = this.baseSlots[hairIndex];
                        hairSlot.meshName = hair.asset.slotName;
                        hairSlot.overlayNames[0] = o.asset.overlayName;
                        this.baseSlots[hairIndex] = hairSlot;
                        this.baseSlots[hairIndex].overlayColors[0] = this.hairColor;
                    }
                    this.umaData.umaRecipe.SetSlot(hairIndex, hair);
                }
            }
            else
            {
                this.umaData.umaRecipe.slotDataList[hairIndex] = null;
                if (this.baseSlots.ContainsKey(hairIndex))
                    this.baseSlots.Remove(hairIndex);
            }
            // A beard is placed only when the profile is male. Otherwise the beard slot and its
            // record are cleared.
            if (this.slotLibrary.ContainsSlot(this.entityPlayer.playerProfile.BeardName) && this.entityPlayer.playerProfile.IsMale)
            {
                SlotData beard = this.slotLibrary.InstantiateSlot(this.entityPlayer.playerProfile.BeardName);
                if (beard != null && beard.asset.tags.Length > 0)
                {
                    OverlayData o = this.overlayLibrary.InstantiateOverlay(beard.asset.tags[0]);
                    o.SetColor(0, this.hairColor);
                    beard.AddOverlay(o);
                    if (!this.baseSlots.ContainsKey(beardIndex))
                    {
                        this.baseSlots[beardIndex] = new BaseSlotData(XMLData.Item.EnumEquipmentSlot.Face, beard.asset.slotName, beard.asset.tags[0], this.hairColor, 0);
                    }
                    else
                    {
                        BaseSlotData beardSlot = this.baseSlots[beardIndex];
                        beardSlot.meshName = beard.asset.slotName;
                        beardSlot.overlayNames[0] = o.asset.overlayName;
                        this.baseSlots[beardIndex] = beardSlot;
                        this.baseSlots[beardIndex].overlayColors[0] = this.hairColor;
                    }
                    this.umaData.umaRecipe.SetSlot(beardIndex, beard);
                }
            }
            else
            {
                this.umaData.umaRecipe.slotDataList[beardIndex] = null;
                if (this.baseSlots.ContainsKey(beardIndex))
                    this.baseSlots.Remove(beardIndex);
            }
        }
        // Reapplying every record with baseMesh true uses the stored names as-is, and it sets the
        // dirty flags and equipmentChanged through SetEquipmentSlot.
        foreach (BaseSlotData _baseSlotData in this.baseSlots.Values)
            this.SetEquipmentSlot(_baseSlotData, true, false, true, true);
    }

    /// <summary>
    /// Uses the enum member's name as the property suffix, so the key becomes "Player_" followed by
    /// that name.
    /// </summary>
    protected void CreateBaseLayer(XMLData.Item.EnumEquipmentSlot _es, ref Dictionary<int, BaseSlotData> _baseSlotData, EntityClass _ec, int _baseSlotCount)
    {
        this.CreateBaseLayer(_es, _es.ToString(), ref _baseSlotData, _ec, _baseSlotCount);
    }

    protected void CreateBaseLayer(
      XMLData.Item.EnumEquipmentSlot _es,
      string _slotName,
      ref Dictionary<int, BaseSlotData> _baseSlotData,
      EntityClass _ec,
      int _baseSlotCount)
    {
        // Reads a layer number from the property value, with the mesh and overlay in its two
        // parameters. A missing key adds nothing, and a value that isn't an integer makes
        // int.Parse throw.
        string key = string.Format("Player_{0}", _slotName);
        if (!_ec.Properties.Values.ContainsKey(key))
            return;
        int layer = int.Parse(_ec.Properties.Values[key]);
        string mesh = _ec.Properties.Params1[key];
        string overlay = _ec.Properties.Params2[key];
        // Hair and Tat entries are tinted with the hair color. Outer gets a second "Eye_Detail"
        // overlay in the eye color, Beard keeps Color.clear (default overlay color), and anything
        // else uses the skin color.
        if (_slotName.Contains("Hair") || _slotName.Contains("Outer") || (_slotName.Contains("Beard") || _slotName.Contains("Tat")))
        {
            if (_slotName.Contains("Hair") || _slotName.Contains("Tat"))
                _baseSlotData.Add((int)_es + _baseSlotCount * layer, new BaseSlotData(_es, mesh, overlay, this.hairColor, layer));
            else if (_slotName.Contains("Outer"))
                _baseSlotData.Add((int)_es + _baseSlotCount * layer, new BaseSlotData(_es, mesh, new string[2]
                {
          overlay,
          "Eye_Detail"
                }, new Color[2]{ Color.white, this.eyeColor }, layer));
            else
                _baseSlotData.Add((int)_es + _baseSlotCount * layer, new BaseSlotData(_es, mesh, overlay, layer));
        }
        else
            _baseSlotData.Add((int)_es + _baseSlotCount * layer, new BaseSlotData(_es, mesh, overlay, this.skinColor, layer));
    }

    /// <summary>
    /// Layer 0 restores the recorded base slot or empties the index. Higher layers empty their
    /// index, and for a Head item on layer 2 the head and hair base slots are restored first.
    /// </summary>
    public void ClearEquipmentSlot(XMLData.Item.EnumEquipmentSlot equipSlot, int layer)
    {
        int baseSlotCount = 8;
        // For example, a slot whose enum value is 3 on layer 2 clears index 3 + 8 * 2 = 19.
        int index = (int)equipSlot + baseSlotCount * layer;
        if (layer > 0)
        {
            if (equipSlot == XMLData.Item.EnumEquipmentSlot.Head && layer == 2 && this.baseSlots.ContainsKey(8))
            {
                this.SetEquipmentSlot(this.baseSlots[0], true, false, true, true);
                this.SetEquipmentSlot(this.baseSlots[8], true, false, true, true);
                this.umaData.SetSlot(index, null);
            }
            else
                this.umaData.SetSlot(index, null);
        }
        else
        {
            if (this.baseSlots.ContainsKey((int)equipSlot))
                this.SetEquipmentSlot(this.baseSlots[(int)equipSlot], true, false, true, true);
            else
                this.umaData.SetSlot((int)equipSlot, null);
            // Returns before the final Dirty call; the restore path dirties through
            // SetEquipmentSlot.
            return;
        }
        this.umaData.Dirty(true, true, true);
    }

    public void SetEquipmentSlot(XMLData.Item.EnumEquipmentSlot equipSlot, string mesh, string overlay, int layer, bool showHair, bool showBeard, bool showHead)
    {
        // Passing Color.white rather than Color.clear means the single overlay is instantiated
        // with an explicit white color.
        this.SetEquipmentSlot(equipSlot, mesh, new string[1] { overlay }, new Color[1] { Color.white }, layer, false, showHair, showBeard, showHead);
    }

    public void SetEquipmentSlot(
      XMLData.Item.EnumEquipmentSlot equipSlot,
      string mesh,
      string overlay,
      Color color,
      int layer,
      bool showHair,
      bool showBeard,
      bool showHead)
    {
        this.SetEquipmentSlot(equipSlot, mesh, new string[1] { overlay }, new Color[1] { color }, layer, false, showHair, showBeard, showHead);
    }

    public void SetEquipmentSlot(
      XMLData.Item.EnumEquipmentSlot equipSlot,
      string mesh,
      string[] overlays,
      string[] colors,
      int layer,
      bool showHair,
      bool showBeard,
      bool showHead)
    {
        // Each color string goes through getColorFromString, so "none", "default" and "null"
        // become white and "skinColor" takes the current skin color.
        Color[] colorValues = new Color[colors.Length];
        for (int index = 0; index < colors.Length; ++index)
            colorValues[index] = this.getColorFromString(colors[index]);
        this.SetEquipmentSlot(equipSlot, mesh, overlays, colorValues, layer, false, showHair, showBeard, showHead);
    }

    public void SetEquipmentSlot(
      XMLData.Item.EnumEquipmentSlot equipSlot,
      string mesh,
      string[] overlays,
      int layer,
      bool showHair,
      bool showBeard,
      bool showHead)
    {
        // A new Color array holds Color.clear in every entry, so all overlays are instantiated
        // with their default colors.
        this.SetEquipmentSlot(equipSlot, mesh, overlays, new Color[overlays.Length], layer, false, showHair, showBeard, showHead);
    }

    /// <summary>
    /// Restores a recorded base look. By default baseMesh is true, so stored names skip prefix
    /// resolution, and hair is not shown.
    /// </summary>
    public void SetEquipmentSlot(
      EModelUMA.BaseSlotData _baseSlotData,
      bool _baseMesh = true,
      bool _showHair = false,
      bool _showBeard = true,
      bool _showHead = true)
    {
        this.SetEquipmentSlot(_baseSlotData.equipSlot, _baseSlotData.meshName, _baseSlotData.overlayNames, _baseSlotData.overlayColors, _baseSlotData.layer, _baseMesh, _showHair, _showBeard, _showHead);
    }

    /// <summary>
    /// Places or recolors one slot at index equipSlot + 8 * layer. If a non-"null" mesh name does
    /// not resolve to a library slot, the method returns without changing anything.
    /// </summary>
    public void SetEquipmentSlot(
      XMLData.Item.EnumEquipmentSlot equipSlot,
      string _mesh,
      string[] overlays,
      Color[] colors,
      int layer,
      bool baseMesh,
      bool showHair,
      bool showBeard,
      bool showHead)
    {
        int baseSlotCount = 8;
        int slotIndex = (int)equipSlot + baseSlotCount * layer;
        // Base meshes and the "null" marker keep their names. Equipment meshes go through prefix
        // resolution, which may yield an empty name that then fails the library check.
        string name = !baseMesh && !_mesh.Equals("null") ? this.getMeshName(_mesh) : _mesh;
        // The literal string "null" means no mesh should be instantiated. The existing slot at
        // slotIndex is kept, and only its overlays are rebuilt below.
        if (!name.Equals("null"))
        {
            if (this.slotLibrary.ContainsSlot(name))
            {
                this.umaData.SetSlot(slotIndex, this.slotLibrary.InstantiateSlot(name));
                // A head item above layer 0, with a recorded hair base, hides or swaps the hair
                // the same way BuildUMA does, but it always tints the fallback eyebrow overlay
                // with the current hair color.
                if (equipSlot == XMLData.Item.EnumEquipmentSlot.Head && layer > 0 && !baseMesh && this.baseSlots.ContainsKey(8))
                {
                    int hairIndex = 8;
                    EModelUMA.BaseSlotData baseSlotData = this.baseSlots[hairIndex];
                    if (baseSlotData.meshName != null)
                    {
                        if (showHair)
                        {
                            if (baseSlotData.meshName.Contains("male_customMale"))
                                this.umaData.SetSlot(hairIndex, this.slotLibrary.InstantiateSlot(this.getMeshName("male_ponyTail01"), new List<OverlayData>()
                {
                  this.overlayLibrary.InstantiateOverlay(this.getOverlayName("male_ponyTail01"), this.hairColor)
                }));
                            else if (baseSlotData.meshName.Contains("female_modularFemale_haircutBob02"))
                                this.umaData.SetSlot(hairIndex, this.slotLibrary.InstantiateSlot(this.getMeshName("female_modularFemale_haircutBob02"), new List<OverlayData>()
                {
                  this.overlayLibrary.InstantiateOverlay(this.getOverlayName("female_modularFemale_haircutBob02"), this.hairColor)
                }));
                            else if (baseSlotData.meshName.Contains("unisex_Modular_TR_Hair_01_standard"))
                                this.umaData.SetSlot(hairIndex, this.slotLibrary.InstantiateSlot(this.getMeshName("unisex_Modular_TR_Hair_01_02_alt"), new List<OverlayData>()
                {
                  this.overlayLibrary.InstantiateOverlay(this.getOverlayName("unisex_Modular_TR_Hair_01_02_alt"), this.hairColor)
                }));
                            else
                            {
                                SlotData slot = this.umaData.GetSlot(0);
                                if (slot != null && slot.OverlayCount < 2)
                                {
                                    this.umaData.SetSlot(hairIndex, null);
                                    slot.AddOverlay(this.overlayLibrary.InstantiateOverlay(this.getOverlayName("unisex_HumanMaleBase00_Hair_WhiteShadowEyebrow"), this.hairColor));
                                    this.umaData.SetSlot(0, slot);
                                }
                            }
                        }
                        else
                        {
                            SlotData slot = this.umaData.GetSlot(0);
                            if (slot != null && slot.OverlayCount < 2)
                            {
                                this.umaData.SetSlot(hairIndex, null);
                                slot.AddOverlay(this.overlayLibrary.InstantiateOverlay(this.getOverlayName("unisex_HumanMaleBase00_Hair_WhiteShadowEyebrow"), this.hairColor));
                                this.umaData.SetSlot(0, slot);
                            }
                        }
                    }
                }
            }
            else
                return;
        }
        if (!baseMesh)
        {
            // Overlay names are resolved in place, so a caller's array is overwritten with the
            // resolved, possibly empty, names.
            for (int i = 0; i < overlays.Length; ++i)
                overlays[i] = this.getOverlayName(overlays[i]);
        }
        // If name is "null" and nothing was ever placed at slotIndex, targetSlot is null here and
        // the OverlayCount access throws.
        SlotData targetSlot = this.umaData.GetSlot(slotIndex);
        // Existing overlays are cleared so the list below replaces them rather than adding to
        // them.
        if (targetSlot.OverlayCount > 0)
            this.umaData.GetSlot(slotIndex).GetOverlayList().Clear();
        for (int i = 0; i < overlays.Length; ++i)
        {
            if (this.overlayLibrary.ContainsOverlay(overlays[i]))
            {
                // Colors are matched by index. Overlays past the end of colors, or paired with
                // Color.clear, use the overlay's default color, and names the library doesn't hold
                // are skipped.
                if (i < colors.Length && colors[i] != Color.clear)
                    targetSlot.AddOverlay(this.overlayLibrary.InstantiateOverlay(overlays[i], colors[i]));
                else
                    targetSlot.AddOverlay(this.overlayLibrary.InstantiateOverlay(overlays[i]));
            }
        }
        // The mesh flag of UMA's Dirty call is set only when a new mesh was placed, so a
        // recolor-only call rebuilds DNA and textures without regenerating the mesh.
        this.umaData.Dirty(true, true, !name.Equals("null"));
        this.equipmentChanged = true;
    }

    protected void GenerateUMAShapes()
    {
        this.umaData.umaRecipe.AddDna(this.entityPlayer.playerProfile.Dna);
    }

    /// <summary>
    /// Unlike the two-argument version, a name that already carries a prefix is kept and the bare
    /// unprefixed name is never tried. Otherwise the gender prefix, then the unisex prefix, must
    /// exist in the library. For example, a female "hat" gives "female_hat" or "unisex_hat", and an
    /// empty string if neither exists.
    /// </summary>
    protected string getMeshName(string name)
    {
        string meshName = (!this.isMale ? FemalePrefix : MalePrefix) + name;
        if (name.StartsWith(MalePrefix) || name.StartsWith(FemalePrefix) || name.StartsWith(UnisexPrefix))
            meshName = name;
        else if (!this.slotLibrary.ContainsSlot(meshName))
            meshName = UnisexPrefix + name;
        if (!this.slotLibrary.ContainsSlot(meshName))
            meshName = string.Empty;
        return meshName;
    }

    /// <summary>
    /// Same rules as the one-argument mesh lookup, checked against the overlay library.
    /// </summary>
    protected string getOverlayName(string name)
    {
        string overlayName = (!this.isMale ? FemalePrefix : MalePrefix) + name;
        if (name.StartsWith(MalePrefix) || name.StartsWith(FemalePrefix) || name.StartsWith(UnisexPrefix))
            overlayName = name;
        else if (!this.overlayLibrary.ContainsOverlay(overlayName))
            overlayName = UnisexPrefix + name;
        if (!this.overlayLibrary.ContainsOverlay(overlayName))
            overlayName = string.Empty;
        return overlayName;
    }

    protected Color getColorFromString(string color)
    {
        // "null", "default" and "none" give white, "skinColor" gives the current skin color, and
        // any other string is parsed by HexToColor.
        return !(color.Equals("null") || color.Equals("default") || color.Equals("none")) ? (!(color.Equals("skinColor")) ? EModelUMA.HexToColor(color) : this.skinColor) : Color.white;
    }

    /// <summary>
    /// Null or short input gives white. A string containing "+" is handed to Utils.ParseColor32.
    /// Otherwise "0x" and "#" are stripped and the first six hex digits give RGB with full alpha:
    /// "#FF8000" gives (255, 128, 0, 255). Characters after the sixth are ignored, and non-hex
    /// digits make byte.Parse throw FormatException.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        if (hex == null)
            return Color.white;
        if (hex.Contains("+"))
            return Utils.ParseColor32(hex);
        if (hex.Length < 6)
            return Color.white;
        hex = hex.Replace("0x", "").Replace("#", "");
        if (hex.Length < 6)
            return Color.white;
        return new Color32(byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber), byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber), byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber), byte.MaxValue);
    }

    /// <summary>
    /// Looks up the damage source's named transform under the UMA root. Returns null when the
    /// source or name is missing, or when no child has that name.
    /// </summary>
    public override Transform GetHitTransform(DamageSource _damageSource)
    {
        if (this.umaData.umaRoot.transform != null && _damageSource != null && _damageSource.getHitTransformName() != null)
            return this.umaData.umaRoot.transform.FindInChilds(_damageSource.getHitTransformName());
        return null;
    }

    /// <summary>
    /// Tags the "Bip001 Head" bone for hit detection, then adds ragdoll components from the loaded
    /// asset at that bone. The asset is unloaded right after use.
    /// </summary>
    private void SetupRagdollBones(Transform _transform)
    {
        Transform t = _transform.FindInChilds("Bip001 Head");
        t.tag = "E_BP_Head";
        RagdollAsset resource = Resources.Load<RagdollAsset>("Entities/kenney");
        if (resource != null)
        {
            resource.AddRagdollComponents(t);
            Resources.UnloadAsset(resource);
        }
    }

    /// <summary>
    /// Rebuilds the ragdoll from scratch: every existing ragdoll part under the UMA root is
    /// destroyed, components are added again from the asset, and the physics body rebinds to the
    /// new colliders.
    /// </summary>
    protected override void restoreTPose(PhysicsBodyInstance physicsBody)
    {
        base.restoreTPose(physicsBody);
        Transform transform = this.umaData.umaRoot.transform;
        Collider[] colliders = transform.GetComponentsInChildren<Collider>();
        Rigidbody[] rigidbodies = transform.GetComponentsInChildren<Rigidbody>();
        CharacterJoint[] joints = transform.GetComponentsInChildren<CharacterJoint>();
        RagdollWhenHit[] ragdollHandlers = transform.GetComponentsInChildren<RagdollWhenHit>();
        // DestroyImmediate removes the components before BindColliders runs this frame. Joints go
        // before rigidbodies because a CharacterJoint requires a Rigidbody, and Unity won't remove
        // a Rigidbody while a joint still depends on it.
        foreach (RagdollWhenHit o in ragdollHandlers)
            UnityEngine.Object.DestroyImmediate(o);
        foreach (UnityEngine.Object o in colliders)
            UnityEngine.Object.DestroyImmediate(o);
        foreach (UnityEngine.Object o in joints)
            UnityEngine.Object.DestroyImmediate(o);
        foreach (UnityEngine.Object o in rigidbodies)
            UnityEngine.Object.DestroyImmediate(o);
        Transform t = transform.FindInChilds("Bip001 Head");
        RagdollAsset resource = Resources.Load<RagdollAsset>("Entities/kenney");
        if (resource != null)
        {
            resource.AddRagdollComponents(t);
            Resources.UnloadAsset(resource);
        }
        physicsBody.BindColliders();
    }

    /// <summary>
    /// Replaces the animator's expression player with a new one configured from the archetype:
    /// head, neck, jaw and eye overrides, blink timing and saccades, starting pose values, and the
    /// gender's expression set.
    /// </summary>
    private void umaExpressions()
    {
        if (this.umaData.animator == null)
            return;
        UMA.PoseTools.UMAExpressionPlayer _expressionPlayer = this.umaData.animator.gameObject.GetComponent<UMA.PoseTools.UMAExpressionPlayer>();
        if (_expressionPlayer != null)
            _expressionPlayer.Reset();
        // After DestroyImmediate, Unity's overloaded equality makes a destroyed component compare
        // equal to null, so the check below adds a fresh player.
        UnityEngine.Object.DestroyImmediate(_expressionPlayer);
        if (_expressionPlayer == null)
            _expressionPlayer = this.umaData.animator.gameObject.AddComponent<UMA.PoseTools.UMAExpressionPlayer>();
        _expressionPlayer.overrideMecanimNeck = true;
        _expressionPlayer.overrideMecanimHead = true;
        _expressionPlayer.overrideMecanimJaw = true;
        _expressionPlayer.overrideMecanimEyes = true;
        _expressionPlayer.enableBlinking = this.archetype.ExpressionData.BlinkingEnabled;
        _expressionPlayer.minBlinkDelay = this.archetype.ExpressionData.BlinkMinDelay;
        _expressionPlayer.maxBlinkDelay = this.archetype.ExpressionData.BlinkMaxDelay;
        _expressionPlayer.enableSaccades = this.archetype.ExpressionData.SaccadesEnabled;
        float[] values = _expressionPlayer.Values;
        for (int index = 0; index < UMA.PoseTools.ExpressionPlayer.PoseNames.Length; ++index)
        {
            string poseName = UMA.PoseTools.ExpressionPlayer.PoseNames[index];
            // Only pose entries still at zero take the archetype's value, so nonzero values
            // already in the array are kept.
            if (this.archetype.ExpressionData.ExpressionValues.ContainsKey(poseName) && values[index] == 0f)
                values[index] = this.archetype.ExpressionData.ExpressionValues[poseName];
        }
        _expressionPlayer.Values = values;
        // Rebind makes the animator pick up the replaced expression component and the new pose
        // values.
        this.umaData.animator.Rebind();
        if (_expressionPlayer == null)
            return;
        // If the generator has no expression set for this gender, the method returns and the new
        // player keeps whatever set it started with.
        if (this.archetype.IsMale)
        {
            if (((UMAGeneratorBuiltin)this.generator).MaleExpressionSet == null)
                return;
            _expressionPlayer.expressionSet = ((UMAGeneratorBuiltin)this.generator).MaleExpressionSet;
        }
        else
        {
            if (((UMAGeneratorBuiltin)this.generator).FemaleExpressionSet == null)
                return;
            _expressionPlayer.expressionSet = ((UMAGeneratorBuiltin)this.generator).FemaleExpressionSet;
        }
    }

    /// <summary>
    /// A value type: reading it from the dictionary returns a copy, so changes to meshName or layer
    /// must be written back, while changes inside the two arrays reach the stored record directly.
    /// </summary>
    public struct BaseSlotData
    {
        public XMLData.Item.EnumEquipmentSlot equipSlot;
        public string meshName;
        public string[] overlayNames;
        public Color[] overlayColors;
        public int layer;

        /// <summary>
        /// With this overload, the single overlay keeps its default color, because SetEquipmentSlot
        /// treats Color.clear as "no color".
        /// </summary>
        public BaseSlotData(
          XMLData.Item.EnumEquipmentSlot equipSlot,
          string mesh,
          string overlay,
          int layer)
        {
            this.equipSlot = equipSlot;
            this.meshName = mesh;
            this.overlayNames = new string[1] { overlay };
            this.overlayColors = new Color[1] { Color.clear };
            this.layer = layer;
        }

        public BaseSlotData(
          XMLData.Item.EnumEquipmentSlot equipSlot,
          string mesh,
          string overlay,
          Color color,
          int layer)
        {
            this.equipSlot = equipSlot;
            this.meshName = mesh;
            this.overlayNames = new string[1] { overlay };
            this.overlayColors = new Color[1] { color };
            this.layer = layer;
        }

        public BaseSlotData(
          XMLData.Item.EnumEquipmentSlot equipSlot,
          string mesh,
          string[] overlays,
          Color[] colors,
          int layer)
        {
            this.equipSlot = equipSlot;
            this.meshName = mesh;
            this.overlayNames = overlays;
            this.overlayColors = colors;
            this.layer = layer;
        }

        /// <summary>
        /// Copies both lists into new arrays, so later edits to the record's colors don't change
        /// the source lists.
        /// </summary>
        public BaseSlotData(
          XMLData.Item.EnumEquipmentSlot equipSlot,
          string mesh,
          List<string> overlays,
          List<Color> colors,
          int layer)
        {
            this.equipSlot = equipSlot;
            this.meshName = mesh;
            this.overlayNames = overlays.ToArray();
            this.overlayColors = colors.ToArray();
            this.layer = layer;
        }
    }
}
