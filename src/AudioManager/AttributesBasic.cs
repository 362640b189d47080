/*
 * Shows vehicle, battery and light attributes as info text, and loads, identifies and caches sound
 * clips by name. Each attribute override builds a plain string and a coloured string from the same
 * value; the two differ only in the outer format string. AudioClipManager turns a clip name into
 * an integer id. A bundle is created and stored only when the first lookup misses and the clip is
 * found in the resources root or in one of the registered folders. Later calls for that name reach
 * the cached bundle through the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AudioManager.Details;

/// <summary>
/// Shows the stored value multiplied by 100, so 0.35 is formatted as 35.
/// AttributeVehicleStartChance and AttributeLightIntensity use the same outer and numeric formats.
/// </summary>
public class AttributeVehicleDamagePassedToPlayer : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20179), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(20284))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20200), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(20284))); } }
/// <summary>
/// Also multiplies by 100 before formatting, but uses the numeric format that the unscaled
/// attributes use, not the one from the other scaled attributes.
/// </summary>
public class AttributeVehicleSteering : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20179), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(19935))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20200), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(19935))); } }
/// <summary>
/// Formats the raw value with no scaling, through its own pair of outer formats.
/// </summary>
public class AttributeVehicleMaxSteeringAngle : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20568), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(20284))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20607), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(20284))); } }
/// <summary>
/// Formats the raw value with no scaling; Braking, Traction, Drag and BatteryDischargeTimeInMinutes
/// use the identical format pair.
/// </summary>
public class AttributeVehicleAcceleration : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19916), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19973), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } }
public class AttributeVehicleBraking : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19916), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19973), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } }
/// <summary>
/// Casts the value to int, which truncates toward zero (2.9 shows as 2), and passes a localized
/// string as the third format argument.
/// </summary>
public class AttributeVehiclePlayerStaminaDrainRate : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20257), this.GetName(), (int)GetValue(_itemValue), Localization.Get(A.CX.I(20407), string.Empty)); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20344), this.GetName(), (int)GetValue(_itemValue), Localization.Get(A.CX.I(20407), string.Empty)); } }
/// <summary>
/// Adds no override, so the info strings come from AttributeBase unchanged; the other empty
/// attribute classes here behave the same way.
/// </summary>
public class AttributeVehicleMaxSpeed : AttributeBase { }
public class AttributeVehicleMetersPerLiter : AttributeBase { }
public class AttributeVehicleIdleSecondsPerLiter : AttributeBase { }
public class AttributeVehicleNoise : AttributeBase { }
public class AttributeVehicleTraction : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19916), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19973), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } }
public class AttributeVehicleDrag : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19916), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19973), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } }
public class AttributeVehicleStartDelayInSeconds : AttributeBase { }
public class AttributeVehicleStartChance : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20179), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(20284))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20200), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(20284))); } }
public class AttributeVehicleTankSize : AttributeBase { }
public class AttributeBatteryMaxLoadInVolts : AttributeBase { }
public class AttributeBatteryDischargeTimeInMinutes : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19916), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(19973), this.GetName(), GetValue(_itemValue).ToString(A.CX.I(19935))); } }
public class AttributeLightIntensity : AttributeBase { public override string GetInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20179), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(20284))); } public override string GetColoredInfoString(ItemValue _itemValue) { return string.Format(A.CX.I(20200), this.GetName(), (GetValue(_itemValue) * 100f).ToString(A.CX.I(20284))); } }
namespace AudioManager
{
    /// <summary>
    /// Maps clip names to ids and keeps one SoundBundle per id in m_AudioClipAssets.
    /// </summary>
    public class AudioClipManager
    {
        /// <summary>
        /// Chains with true, so clips load and stay in memory by default.
        /// </summary>
        public AudioClipManager() : this(true)
        {
        }
        /// <summary>
        /// Assigned at the end of every constructor, so the most recently built manager replaces
        /// any earlier one.
        /// </summary>
        public static AudioClipManager Instance;
        /// <summary>
        /// When true, clips are loaded and stored in the bundle; when false, only their existence
        /// is checked and the bundle gets null clips.
        /// </summary>
        public bool ResidentSounds;
        /// <summary>
        /// The folders are searched in the order they are added, so this order decides which match
        /// wins when several folders hold the same name.
        /// </summary>
        public AudioClipManager(bool shouldLoadSounds)
        {
            this.ResidentSounds = shouldLoadSounds;
            this.AddSoundFolder(A.CX.I(20762));
            this.AddSoundFolder(A.CX.I(20771));
            this.AddSoundFolder(A.CX.I(20780));
            this.AddSoundFolder(A.CX.I(20807));
            this.AddSoundFolder(A.CX.I(20832));
            AudioClipManager.Instance = this;
        }

        /// <summary>
        /// Folders added later are searched after these; duplicates are not filtered out.
        /// </summary>
        public void AddSoundFolder(string name)
        {
            this.m_SoundFolders.Add(name);
        }

        /// <summary>
        /// Returns 0 for null or empty input, and 0 also means "not found" for the callers. A
        /// failed load stores nothing in m_AudioClipAssets.
        /// </summary>
        public int GetAudioClipId(string clipName)
        {
            if (clipName == null || clipName.Length == 0)
            {
                return 0;
            }
            int id = this.m_StringIDAllocator.IDForString(clipName, false);
            if (id != 0)
            {
                return id;
            }
            return this.m_AddClipAssetForId(clipName);
        }

        /// <summary>
        /// Picks a random clip from the bundle, so repeated calls can return different numbered
        /// variants.
        /// </summary>
        public AudioClip GetAudioClip(string clipName)
        {
            int audioClipId = this.GetAudioClipId(clipName);
            if (audioClipId != 0)
            {
                return this.GetAudioClipFromId(audioClipId);
            }
            return null;
        }

        public AudioClip GetAudioClipFromId(int id)
        {
            SoundBundle soundBundle = this.InternalGetSoundBundleFromId(id);
            if (soundBundle == null)
            {
                return null;
            }
            return soundBundle.GetRandomAudioClip();
        }

        public SoundBundle InternalGetSoundBundleFromId(int id)
        {
            SoundBundle soundBundle;
            if (this.m_AudioClipAssets.TryGetValue(id, out soundBundle))
            {
                return soundBundle;
            }
            return null;
        }

        /// <summary>
        /// The resident path needs actual clips, while the non-resident path only needs the asset
        /// to exist. Either way the bundle is stored under its allocator id, replacing any entry
        /// with that id.
        /// </summary>
        private int m_AddClipAssetForId(string _clipName)
        {
            string clipPath;
            AudioClip[] clips = null;
            if (this.ResidentSounds)
            {
                clips = this.m_AttemptToLoadResidentSoundAsset(_clipName, out clipPath);
                if (clips == null)
                {
                    return 0;
                }
            }
            else if (!this.m_AttemptToLoadNonResidentSoundAsset(_clipName, out clipPath))
            {
                return 0;
            }
            SoundBundle soundBundle = this.m_CreateSoundWithName(_clipName, clipPath, clips);
            this.m_AudioClipAssets[soundBundle.ID] = soundBundle;
            return soundBundle.ID;
        }

        /// <summary>
        /// The mix level is looked up by the resolved path, not the friendly name. Mix is read from
        /// that entry before Master may be replaced by its parent, so the order of those two lines
        /// matters.
        /// </summary>
        private SoundBundle m_CreateSoundWithName(string _friendlyName, string _clipName, AudioClip[] _clips)
        {
            int id = this.m_StringIDAllocator.IDForString(_friendlyName);
            SoundBundle soundBundle = new SoundBundle(_friendlyName, _clips, id);
            soundBundle.Master = AudioManagerConfig.GetMixLevelForClip(_clipName);
            soundBundle.Mix = soundBundle.Master.GetSoundMix();
            if (soundBundle.Master.Master != null)
            {
                soundBundle.Master = soundBundle.Master.Master;
            }
            return soundBundle;
        }

        /// <summary>
        /// Tries the bare name first and then each folder in order. _clipPath is the bare name for
        /// a root hit, the folder-joined path for a folder hit, and null on a miss.
        /// </summary>
        private AudioClip[] m_AttemptToLoadResidentSoundAsset(string _clipName, out string _clipPath)
        {
            AudioClip[] clips = this.m_LoadClipsAtFolder(A.CX.I(20744) + _clipName);
            if (clips != null)
            {
                _clipPath = _clipName;
                return clips;
            }
            foreach (string folder in this.m_SoundFolders)
            {
                _clipPath = folder + A.CX.I(5810) + _clipName;
                clips = this.m_LoadClipsAtFolder(A.CX.I(20744) + _clipPath);
                if (clips != null)
                {
                    return clips;
                }
            }
            _clipPath = null;
            return null;
        }

        /// <summary>
        /// Follows the same search order as the resident loader but only checks existence, so both
        /// modes report the same path for the same name.
        /// </summary>
        private bool m_AttemptToLoadNonResidentSoundAsset(string _clipName, out string _clipPath)
        {
            if (this.m_ClipExists(A.CX.I(20744) + _clipName))
            {
                _clipPath = _clipName;
                return true;
            }
            foreach (string folder in this.m_SoundFolders)
            {
                _clipPath = folder + A.CX.I(5810) + _clipName;
                if (this.m_ClipExists(A.CX.I(20744) + _clipPath))
                {
                    return true;
                }
            }
            _clipPath = null;
            return false;
        }

        /// <summary>
        /// If the plain asset exists, only that clip is returned. Otherwise numbered variants from
        /// 1 upward are collected until the first gap, so x1, x2 and x4 yield two clips. Returns
        /// null rather than an empty array.
        /// </summary>
        private AudioClip[] m_LoadClipsAtFolder(string _folder)
        {
            List<AudioClip> clips = new List<AudioClip>();
            AudioClip audioClip = Resources.Load(_folder) as AudioClip;
            if (audioClip != null)
            {
                clips.Add(audioClip);
                return clips.ToArray();
            }
            int variant = 1;
            for (;;)
            {
                audioClip = Resources.Load(_folder + variant) as AudioClip;
                if (audioClip == null)
                {
                    break;
                }
                clips.Add(audioClip);
                variant++;
            }
            if (clips.Count < 1)
            {
                return null;
            }
            return clips.ToArray();
        }

        /// <summary>
        /// Loads each candidate and unloads it at once, so a probe leaves nothing held. It checks
        /// the plain name and then the name with one fixed suffix.
        /// </summary>
        private bool m_ClipExists(string _folder)
        {
            AudioClip audioClip = Resources.Load(_folder) as AudioClip;
            if (audioClip != null)
            {
                Resources.UnloadAsset(audioClip);
                return true;
            }
            audioClip = Resources.Load(_folder + A.CX.I(20759)) as AudioClip;
            if (audioClip != null)
            {
                Resources.UnloadAsset(audioClip);
                return true;
            }
            return false;
        }
        private Dictionary<int, SoundBundle> m_AudioClipAssets = new Dictionary<int, SoundBundle>();
        private List<string> m_SoundFolders = new List<string>();
        private StringIDAllocator m_StringIDAllocator = new StringIDAllocator();
    }
}
