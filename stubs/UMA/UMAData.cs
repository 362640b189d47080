// Stand-in for the UMA avatar library's UMAData: an avatar's recipe and what the generator built
// from it, with the dirty flags that tell the generator what to rebuild.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
    public class UMAData : MonoBehaviour
    {
        public UMAGeneratorBase umaGenerator;
        public UMARecipe umaRecipe = new UMARecipe();
        public Animator animator;
        public GameObject umaRoot;
        public SkinnedMeshRenderer myRenderer;
        public float atlasResolutionScale = 1f;
        public bool dirty;
        public bool isShapeDirty;
        public bool isTextureDirty;
        public bool isMeshDirty;

        public event Action<UMAData> OnCharacterCreated;
        public event Action<UMAData> OnCharacterUpdated;

        public void Dirty()
        {
            this.Dirty(true, true, true);
        }

        /// <summary>Marks what needs rebuilding and, the first time, hands the avatar to its generator.</summary>
        public void Dirty(bool dnaDirty, bool textureDirty, bool meshDirty)
        {
            this.isShapeDirty |= dnaDirty;
            this.isTextureDirty |= textureDirty;
            this.isMeshDirty |= meshDirty;
            if (this.dirty)
                return;
            this.dirty = true;
            if (this.umaGenerator != null)
                this.umaGenerator.addDirtyUMA(this);
        }

        public void SetSlot(int index, SlotData slot)
        {
            this.umaRecipe.SetSlot(index, slot);
        }

        public SlotData GetSlot(int index)
        {
            return this.umaRecipe.GetSlot(index);
        }

        public void SetSlots(SlotData[] slots)
        {
            this.umaRecipe.slotDataList = slots;
        }

        internal void RaiseCreated()
        {
            this.OnCharacterCreated?.Invoke(this);
        }

        internal void RaiseUpdated()
        {
            this.OnCharacterUpdated?.Invoke(this);
        }

        /// <summary>What an avatar is made of: its race, its DNA and its slots by index.</summary>
        public class UMARecipe
        {
            public RaceData raceData;
            public List<UMADnaBase> dna = new List<UMADnaBase>();
            public SlotData[] slotDataList = new SlotData[0];

            public void AddDna(UMADnaBase dna)
            {
                this.dna.Add(dna);
            }

            public void ClearDna()
            {
                this.dna.Clear();
            }

            public void SetRace(RaceData raceData)
            {
                this.raceData = raceData;
            }

            /// <summary>Sets the slot at that index; the list grows to hold it.</summary>
            public void SetSlot(int index, SlotData slot)
            {
                if (index >= this.slotDataList.Length)
                    Array.Resize(ref this.slotDataList, index + 1);
                this.slotDataList[index] = slot;
            }

            /// <summary>The slot at that index, or null past the end.</summary>
            public SlotData GetSlot(int index)
            {
                return index >= 0 && index < this.slotDataList.Length ? this.slotDataList[index] : null;
            }
        }
    }

    /// <summary>The component that makes an avatar: it holds the avatar's UMAData and hands it to the generator.</summary>
    public class UMADynamicAvatar : MonoBehaviour
    {
        public UMAData umaData;
        public UMAGeneratorBase umaGenerator;
        public RuntimeAnimatorController animationController;

        public void Initialize()
        {
            if (this.umaData == null)
            {
                this.umaData = this.gameObject.GetComponent<UMAData>();
                if (this.umaData == null)
                    this.umaData = this.gameObject.AddComponent<UMAData>();
            }
        }

        /// <summary>The avatar is to be built anew for its race.</summary>
        public void UpdateNewRace()
        {
            if (this.umaData.umaGenerator == null)
                this.umaData.umaGenerator = this.umaGenerator;
            this.umaData.Dirty(true, true, true);
        }
    }
}
