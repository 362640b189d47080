// Stand-in for the UMA avatar library's generator. It is the renderer's place, so it builds no mesh:
// the first build of an avatar makes its root with the race's bones, an Animator with the avatar's
// controller and a SkinnedMeshRenderer with a material per slot; every build clears the dirty flags
// and raises OnCharacterCreated the first time, OnCharacterUpdated after.
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
    public abstract class UMAGeneratorBase : MonoBehaviour
    {
        public bool IsDedicatedServer;

        public abstract void addDirtyUMA(UMAData umaToAdd);
    }

    public class UMAGeneratorBuiltin : UMAGeneratorBase
    {
        public RuntimeAnimatorController suvivorController;
        public RuntimeAnimatorController characterPreviewController;
        public PoseTools.UMAExpressionSet MaleExpressionSet;
        public PoseTools.UMAExpressionSet FemaleExpressionSet;

        private readonly List<UMAData> dirtyList = new List<UMAData>();

        /// <summary>The scene's references: the controllers and expression sets, from Data/Resources/UMA.</summary>
        private void Awake()
        {
            this.suvivorController = Resources.Load<RuntimeAnimatorController>("UMA/SurvivorController");
            this.characterPreviewController = Resources.Load<RuntimeAnimatorController>("UMA/PreviewController");
            this.MaleExpressionSet = Resources.Load<PoseTools.UMAExpressionSet>("UMA/MaleExpressionSet");
            this.FemaleExpressionSet = Resources.Load<PoseTools.UMAExpressionSet>("UMA/FemaleExpressionSet");
        }

        public override void addDirtyUMA(UMAData umaToAdd)
        {
            if (umaToAdd != null && !this.dirtyList.Contains(umaToAdd))
                this.dirtyList.Add(umaToAdd);
        }

        private void Update()
        {
            this.OnDirtyUpdate();
        }

        /// <summary>Builds every avatar waiting; true when one was built.</summary>
        public bool OnDirtyUpdate()
        {
            List<UMAData> waiting = new List<UMAData>(this.dirtyList);
            this.dirtyList.Clear();
            foreach (UMAData umaData in waiting)
            {
                if (umaData != null)
                    this.Build(umaData);
            }
            return waiting.Count > 0;
        }

        private void Build(UMAData umaData)
        {
            bool first = umaData.umaRoot == null;
            if (first)
            {
                umaData.umaRoot = new GameObject("Root");
                umaData.umaRoot.transform.parent = umaData.transform;
                if (umaData.umaRecipe.raceData != null)
                {
                    foreach (string bone in umaData.umaRecipe.raceData.boneNames)
                        new GameObject(bone).transform.parent = umaData.umaRoot.transform;
                }
                umaData.animator = umaData.gameObject.AddComponent<Animator>();
                UMADynamicAvatar avatar = umaData.GetComponent<UMADynamicAvatar>();
                if (avatar != null)
                    umaData.animator.runtimeAnimatorController = avatar.animationController;
                GameObject rendererObject = new GameObject("UMARenderer");
                rendererObject.transform.parent = umaData.transform;
                umaData.myRenderer = rendererObject.AddComponent<SkinnedMeshRenderer>();
            }
            if (first || umaData.isMeshDirty || umaData.isTextureDirty)
            {
                List<Material> materials = new List<Material>();
                foreach (SlotData slot in umaData.umaRecipe.slotDataList)
                {
                    if (slot != null)
                        materials.Add(new Material(Shader.Find("Standard")) { name = slot.asset.slotName });
                }
                umaData.myRenderer.materials = materials.ToArray();
            }
            if (first || umaData.isMeshDirty)
                umaData.myRenderer.sharedMesh = new Mesh { name = "UMAMesh" };
            umaData.dirty = false;
            umaData.isShapeDirty = false;
            umaData.isTextureDirty = false;
            umaData.isMeshDirty = false;
            if (first)
                umaData.RaiseCreated();
            else
                umaData.RaiseUpdated();
        }
    }

    public class UMAGenerator : UMAGeneratorBuiltin
    {
    }
}
