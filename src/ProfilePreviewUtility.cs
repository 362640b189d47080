/*
 * Builds an off-screen UMA character preview from a saved player profile and renders it through a
 * RenderTextureSystem. GeneratePreview first reloads scene references, then assembles a recipe
 * from the profile's archetype: race and DNA, base slots, optional player customization from the
 * local profile, and optional preview clothing. Building completes through a callback:
 * OnUMAGenerated runs when the character is created, attaches foot IK, adjusts a material, and
 * hands the RotateTable parent to the render system at targetPosition. Each call replaces the
 * previous RotateTable, so only one preview exists at a time.
 */
using System;
using UnityEngine;
using UMA;

public class ProfilePreviewUtility
{
    public RenderTextureSystem RenderTextureSystem = new RenderTextureSystem();

    private SlotLibrary m_slotLibrary;
    private OverlayLibrary m_overlayLibrary;
    private RaceLibrary m_raceLibrary;
    private UMAGeneratorBase m_umaGenerator;

    private readonly Vector2i m_renderTextureSize;
    public UMAData umaData;
    private RuntimeAnimatorController animator;

    private ProfileSDF _profile;

    private GameObject m_charGeneratorGameObject;
    private Animator m_animatorComponent;

    private const string FEMALE_PREFIX = "female_";
    private const string MALE_PREFIX = "male_";
    private const string UNISEX_PREFIX = "unisex_";


    public RenderTexture RenderTexture;

    public bool ShowClothing = true;
    public Vector3 targetPosition;
    private Vector3 cameraPosition;

    public Camera RenderCamera;
    public Transform TargetTransform;

    public GameObject RotateTable;
    public Light Light;
    public UMA.UMADynamicAvatar umaDynamicAvatar;
    string ProfileName;
    public ArchetypePreviewIKController FootIK;

    /// <summary>
    /// Sets targetPosition to (0, -2.15, 10) and creates the render system immediately through
    /// Reload, so RenderTexture and RenderCamera are set before any preview is generated.
    /// </summary>
    public ProfilePreviewUtility(Vector2i _renderTextureSize)
    {
        m_renderTextureSize = _renderTextureSize;
        targetPosition = new Vector3(0.0f, -0.5f-1.65f, 3f+7f);
        cameraPosition = new Vector3(0f,-0.5f-0.1f,7.54f);
        Reload();
    }

    /// <summary>
    /// Only the empty string is rejected, so a null name still reaches PlayerProfile.LoadProfile.
    /// Reload runs first so the render system is recreated if its parent object is gone, and the
    /// scene lookups repeat if the generator reference is null.
    /// </summary>
    public void GeneratePreview(string _profileName)
    {
        if(_profileName == string.Empty)
            return;
        ProfileName = _profileName;
        Reload();
        _generatePreview();

    }

    public void Cleanup()
    {
        RenderTextureSystem.Cleanup();
    }

    private void Reload()
    {
        // All four scene lookups run together and only while the generator reference is null. Once
        // a generator is found, they are not repeated.
        if (m_umaGenerator == null)
        {
            m_umaGenerator = UnityEngine.Object.FindObjectOfType<UMAGenerator>();
            m_slotLibrary = UnityEngine.Object.FindObjectOfType<SlotLibrary>();
            m_overlayLibrary = UnityEngine.Object.FindObjectOfType<OverlayLibrary>();
            m_raceLibrary = UnityEngine.Object.FindObjectOfType<RaceLibrary>();
        }


        // Creates the render system only when it has no parent object. The target is positioned
        // later through SetTargetNoCopy in OnUMAGenerated.
        if (this.RenderTextureSystem.ParentGO == null)
        {
            this.RenderTextureSystem.Create("PreviewRenderTextureSystem", new GameObject(), new Vector3(0f, -0.5f, 3f),
                new Vector3(0f, -0.2f, 7.5f), m_renderTextureSize, initializeTargetPosition: false);
            
                RenderTexture = RenderTextureSystem.RenderTex;

            RenderCamera = RenderTextureSystem.CameraGO.GetComponent<Camera>();
        }

    }

    /// <summary>
    /// Resolves a slot name by trying the name as given, then with the gender prefix, then with the
    /// unisex prefix, and returns an empty string when none exists. For isMale true and "torso" it
    /// tries "torso", "male_torso", then "unisex_torso". Callers skip slots that resolve to empty.
    /// </summary>
    protected string getMeshName(bool isMale, string name)
    {
        if (m_slotLibrary.ContainsSlot(name))
            return name;

        string meshName = (isMale ? MALE_PREFIX : FEMALE_PREFIX) + name;
        if (!m_slotLibrary.ContainsSlot(meshName))
            meshName = UNISEX_PREFIX + name;
        if (!m_slotLibrary.ContainsSlot(meshName))
            meshName = string.Empty;
        return meshName;


    }
    /// <summary>
    /// Uses the same lookup order as getMeshName but against the overlay library. An empty result
    /// makes the caller drop that overlay while keeping the slot.
    /// </summary>
    protected string getOverlayName(bool isMale, string name)
    {
        if (m_overlayLibrary.ContainsOverlay(name))
            return name;

        var overlayName = (isMale ? MALE_PREFIX : FEMALE_PREFIX) + name;
        if (!m_overlayLibrary.ContainsOverlay(overlayName))
            overlayName = UNISEX_PREFIX + name;
        if (!m_overlayLibrary.ContainsOverlay(overlayName))
            overlayName = string.Empty;
        return overlayName;
    }
    private void _generatePreview(bool animate = true)
    {


        // Destroying the old table also removes the previous character object parented under it,
        // so repeated calls do not accumulate avatars.
        if (RotateTable != null)
            UnityEngine.Object.Destroy(RotateTable);

        RotateTable = new GameObject();
        m_charGeneratorGameObject = new GameObject();

        // The character sits under RotateTable so the render system can be handed the table as its
        // target while the character keeps its own local transform.
        m_charGeneratorGameObject.transform.parent = RotateTable.transform;

        umaDynamicAvatar = m_charGeneratorGameObject.AddComponent<UMA.UMADynamicAvatar>();

        umaDynamicAvatar.Initialize();
        var umaData = umaDynamicAvatar.umaData;
        umaDynamicAvatar.umaGenerator = m_umaGenerator;
        umaData.umaGenerator = m_umaGenerator;
        umaData.umaRecipe.slotDataList = new SlotData[32];

       
        umaDynamicAvatar.Initialize();
        umaDynamicAvatar.umaGenerator = m_umaGenerator;
		umaDynamicAvatar.umaData.umaGenerator = m_umaGenerator;
        var tempRecipe = umaDynamicAvatar.umaData.umaRecipe;
        var stockProfile = PlayerProfile.LoadProfile(ProfileName);

        // An unknown archetype falls back to the base human archetype for the profile's gender.
        // isMale is then taken from the archetype actually used, not from the profile.
        var stockArchetype = Archetypes.Instance.GetArchetype(stockProfile.Archetype);
        if (stockArchetype == null)
        {

            stockArchetype = Archetypes.Instance.GetArchetype(stockProfile.IsMale ? "M_Human_Base" : "F_Human_Base");
        }

        var isMale = stockArchetype.IsMale;

       
        tempRecipe.AddDna(stockArchetype.Dna);
        if (isMale)
            tempRecipe.SetRace(m_raceLibrary.GetRace("HumanMaleDCS"));
        else
            tempRecipe.SetRace(m_raceLibrary.GetRace("HumanFemaleDCS"));

        // Each texture k is paired with Colors[k] on color channel 0, so an archetype slot needs
        // at least as many colors as textures. The finished slot is stored at the archetype's own
        // Index, replacing whatever was there.
        for (int i = 0; i < stockArchetype.BaseSlots.Count; i++)
        {
            var meshName = getMeshName(stockArchetype.IsMale, stockArchetype.BaseSlots[i].Name);
            if (meshName != string.Empty)
            {
                SlotData slot = m_slotLibrary.InstantiateSlot(meshName);
                for (int k = 0; k < stockArchetype.BaseSlots[i].Textures.Count; k++)
                {
                    var overlayName = getOverlayName(stockArchetype.IsMale,stockArchetype.BaseSlots[i].Textures[k]);
                    if (overlayName != string.Empty)
                    {
                        OverlayData od = m_overlayLibrary.InstantiateOverlay(overlayName);
					
                        od.SetColor(0, stockArchetype.BaseSlots[i].Colors[k]);
                        slot.AddOverlay(od);
                    }
                }
                umaDynamicAvatar.umaData.umaRecipe.SetSlot(stockArchetype.BaseSlots[i].Index, slot);
            }
        }

        // Customization replaces the archetype DNA with the local player's DNA and recolors fixed
        // recipe indices. It therefore relies on the base slots having placed head, eyes, body,
        // hands and feet at 0, 1, 3, 4, 5 and 6.
        if (stockArchetype.CanCustomize)
        {
                var playerprofile = PlayerProfile.LoadLocalProfile();

                tempRecipe.ClearDna();
                tempRecipe.AddDna(playerprofile.Dna);

                int headIndex = 0;
                int hairIndex = 8;
                int beardIndex = 26;
                int bodyIndex = 3;
                int handLIndex = 4;
                int handRIndex = 5;
                int footstepIndex = 6;
                int eyesIndex = 1;
                SlotData sd = umaDynamicAvatar.umaData.umaRecipe.GetSlot(headIndex);
                if (sd != null)
                    sd.GetOverlay(0).SetColor(0, playerprofile.SkinColor);


                SlotData eyes = umaDynamicAvatar.umaData.umaRecipe.GetSlot(eyesIndex);
                if (eyes != null)
                {
                    // Eye color goes on the second overlay of the eyes slot, and unlike the skin
                    // slots, that overlay is null-checked before use.
                    OverlayData hi = eyes.GetOverlay(1);
                    if (hi != null)
                        hi.SetColor(0, playerprofile.EyeColor);
                }

                SlotData sd2 = umaDynamicAvatar.umaData.umaRecipe.GetSlot(bodyIndex);
                if (sd2 != null)
                    sd2.GetOverlay(0).SetColor(0, playerprofile.SkinColor);
                
                SlotData sd3 = umaDynamicAvatar.umaData.umaRecipe.GetSlot(handLIndex);
                if (sd3 != null)
                    sd3.GetOverlay(0).SetColor(0, playerprofile.SkinColor);
                
                SlotData sd4 = umaDynamicAvatar.umaData.umaRecipe.GetSlot(handRIndex);
                if (sd4 != null)
                    sd4.GetOverlay(0).SetColor(0, playerprofile.SkinColor);

                SlotData sd5 = umaDynamicAvatar.umaData.umaRecipe.GetSlot(footstepIndex);
                if (sd5 != null)
                    sd5.GetOverlay(0).SetColor(0, playerprofile.SkinColor);

                // The hair slot's first asset tag names its overlay. A hair name not in the
                // library clears index 8 directly, while a slot with no tags leaves index 8 as the
                // archetype set it.
                if (m_slotLibrary.ContainsSlot(playerprofile.HairName))
                {
                    SlotData hair = m_slotLibrary.InstantiateSlot(playerprofile.HairName);
                    if (hair != null && hair.asset.tags.Length > 0)
                    {
                        OverlayData hi = m_overlayLibrary.InstantiateOverlay(hair.asset.tags[0]);
                        hi.SetColor(0, playerprofile.HairColor);
                        hair.AddOverlay(hi);
                        umaDynamicAvatar.umaData.umaRecipe.SetSlot(hairIndex, hair);

                    }
                }
                else
                {
                    umaDynamicAvatar.umaData.umaRecipe.slotDataList[hairIndex] = null;
                }
                if (m_slotLibrary.ContainsSlot(playerprofile.BeardName))
                {
                    SlotData beard = m_slotLibrary.InstantiateSlot(playerprofile.BeardName);
                    if (beard != null && beard.asset.tags.Length > 0)
                    {
                        OverlayData beardOverlay = m_overlayLibrary.InstantiateOverlay(beard.asset.tags[0]);
                        // Beards are tinted with HairColor, since no separate beard color is read
                        // here.
                        beardOverlay.SetColor(0, playerprofile.HairColor);
                       
                       
                        
                        beard.AddOverlay(beardOverlay);
                        umaDynamicAvatar.umaData.umaRecipe.SetSlot(beardIndex, beard);

                    }
                }
                else
                {
                    umaDynamicAvatar.umaData.umaRecipe.slotDataList[beardIndex] = null;
                }
        }


        // Clothing is applied after customization, so a preview slot with the same Index as a
        // customized slot, such as hair at 8, replaces it.
        if (ShowClothing)
        {
            for (int i = 0; i < stockArchetype.PreviewSlots.Count; i++)
            {

                var meshName = getMeshName(stockArchetype.IsMale, stockArchetype.PreviewSlots[i].Name);
                if (meshName != string.Empty)
                {
                    SlotData slot = m_slotLibrary.InstantiateSlot(meshName);
                    for (int k = 0; k < stockArchetype.PreviewSlots[i].Textures.Count; k++)
                    {
                        var overlayName = getOverlayName(stockArchetype.IsMale, stockArchetype.PreviewSlots[i].Textures[k]);
                        if (overlayName != string.Empty)
                        {
                            OverlayData od = m_overlayLibrary.InstantiateOverlay(overlayName);
                            od.SetColor(0, stockArchetype.PreviewSlots[i].Colors[k]);
                            slot.AddOverlay(od);
                        }
                    }
                    umaDynamicAvatar.umaData.umaRecipe.SetSlot(stockArchetype.PreviewSlots[i].Index, slot);
                }
            }

        }

        UMABuiltinUpdateStuffs();

    }

    /// <summary>
    /// Requires the scene generator to be a UMAGeneratorBuiltin, since its
    /// characterPreviewController becomes the avatar's animation controller. The creation handler
    /// is subscribed before UpdateNewRace so it is attached before the build starts.
    /// </summary>
    void UMABuiltinUpdateStuffs()
    {
        UMAGeneratorBuiltin umaGenerator = m_umaGenerator as UMAGeneratorBuiltin;
        umaDynamicAvatar.animationController = umaGenerator.characterPreviewController;
        umaDynamicAvatar.umaData.OnCharacterCreated += OnUMAGenerated;
        umaDynamicAvatar.UpdateNewRace();
    }
    void OnUMAGenerated(UMAData umaData)
    {
        // Foot IK is added only when the generated character has an Animator in its hierarchy.
        m_animatorComponent = m_charGeneratorGameObject.GetComponentInChildren<Animator>();

        if (null != m_animatorComponent)
        {
            FootIK = m_animatorComponent.transform.gameObject.AddComponent<ArchetypePreviewIKController>();
        }
        var skinnedMesh = m_charGeneratorGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinnedMesh != null)
        {
            // Material index 2 gets the AlphaLayer shader on both the per-renderer materials array
            // and the shared materials, and only when the renderer has at least three.
            if (skinnedMesh.materials != null)
            {
                if (skinnedMesh.materials.Length > 2)
                {
                    if (skinnedMesh.materials[2] != null)
                    {
                        skinnedMesh.materials[2].shader = Shader.Find("RotaryHeart/Mobile/Torso+Head/AlphaLayer");
                    }
                }
            }
            if (skinnedMesh.sharedMaterials != null)
            {
                if (skinnedMesh.sharedMaterials.Length > 2)
                {
                    if (skinnedMesh.sharedMaterials[2] != null)
                    {
                        skinnedMesh.sharedMaterials[2].shader = Shader.Find("RotaryHeart/Mobile/Torso+Head/AlphaLayer");
                    }
                }
            }
        }

        // The character is turned 180 degrees about the up axis and re-zeroed under RotateTable,
        // then the table is placed at targetPosition by the render system.
        m_charGeneratorGameObject.transform.Rotate(Vector3.up, 180f);

        m_charGeneratorGameObject.transform.localPosition = Vector3.zero;


       
        RenderTextureSystem.SetTargetNoCopy(RotateTable, targetPosition, true);
        TargetTransform = m_charGeneratorGameObject.transform;
        // Layer 11 is applied recursively to the render system's target object and everything
        // beneath it.
        Utils.SetLayerRecursively(RenderTextureSystem.TargetGO, 11);


        // The parameter umaData shadows the field, so this unsubscribes from the data that raised
        // the event. Later rebuilds of the same avatar therefore do not rerun this setup or add
        // another IK component.
        umaData.OnCharacterCreated -= OnUMAGenerated;

    }




}
