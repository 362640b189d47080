/*
 * Holds one named sound's settings, its list of clip-to-source mappings and the per-entity
 * playback data keyed by an entity id, and turns play requests into instantiated AudioSource
 * objects. A caller reserves an id with GetPlayID, or calls RegisterEntity, which validates the
 * clip index and finds or creates the entity's AudioEntityData. Play then loads the clip and
 * prefabs through GetClip, using the shared caches on AudioManager, places and parents the
 * sources, and hands them to that AudioEntityData. Play looks the entity up with the dictionary
 * indexer, so the entity must be registered first. Stop and StopAll forward to the same per-entity
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace AudioManager
{
    #region AudioData  
    public class AudioData
    {
        #region Variables

        public string name;
        public int MaxVoices;
        /// <summary>
        /// Cap on the number of entries in playingEntities. GetPlayID checks it before any lookup,
        /// so with the default of 1 every call is refused once one entity is tracked.
        /// </summary>
        public uint MaxEntities;

        /// <summary>
        /// default soundsettings
        /// </summary>
        public float LocalCrouchVolumeScale;
        public float CrouchNoiseScale;
        public float NoiseScale;
        public float MaxRepeatRate;

        /// <summary>
        /// soundsettings
        /// </summary>
        public NoiseData noiseData;

        public bool PlayLoopImmediatelyOnRequest;
        /// <summary>
        /// clips
        /// </summary>
        public List<ClipSourceMap> audioClipMap;
        /// <summary>
        /// (entityID, info)
        /// </summary>
        public Dictionary<int, AudioEntityData> playingEntities;

        #endregion
        #region Constructors

        /// <summary>
        /// Every limit and scale starts at 1, both collections start empty and noiseData starts
        /// null. A new instance therefore has no clips, and IsValid rejects every index until
        /// audioClipMap is filled.
        /// </summary>
        public AudioData(string _name)
        {
            name = _name;
            MaxVoices = 1;
            MaxEntities = 1;
            LocalCrouchVolumeScale = 1;
            CrouchNoiseScale = 1;
            NoiseScale = 1;
            MaxRepeatRate = 1;
            audioClipMap = new List<ClipSourceMap>();
            playingEntities = new Dictionary<int, AudioEntityData>();
            noiseData = null;
            PlayLoopImmediatelyOnRequest = false;
        }

        #endregion

        #region IsValid
        /// <summary>
        /// Clamps an out-of-range index to 0 instead of failing when clips exist. With 3 entries,
        /// index 5 becomes 0, and the caller plays the first clip through the ref. An empty list
        /// returns false. An entry also fails when its clip name or local source name is null, but
        /// an empty string passes here.
        /// </summary>
        private bool IsValid(ref int _index)
        {
            if (_index >= audioClipMap.Count)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Requested SoundIndex is too high");
                if (audioClipMap.Count > 0)
                    _index = 0;
                else
                    return false;
            }

            ClipSourceMap _csm = audioClipMap[_index];

            if (_csm.clipName == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "No clip name assigned for key index");
                return false;
            }

            if (audioClipMap[_index].audioSourceName == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "No audio source assigned for key index");
                return false;
            }
            return true;
        }

        #endregion

        #region RegisterEntity
        public void RegisterEntity(Entity _sourceEntity, Vector3 _position)
        {
            // Without an entity, the id is the hash of the position's string form, so requests at
            // positions that print identically share one entry.
            int entityId = (_sourceEntity != null) ? _sourceEntity.entityId : _position.ToString().GetHashCode();

            AudioEntityData _details = null;

            // Look for pre-existing entity in list
            if (!playingEntities.TryGetValue(entityId, out _details))
            {
                // create new entityData
                AudioEntity newEntity = (_sourceEntity != null) ? new AudioEntity(_sourceEntity) : new AudioEntity(_position);
                _details = new AudioEntityData(this, newEntity);

                // Entity-backed entries copy the entity transform's position at the moment of
                // registration.
                if (_sourceEntity != null)
                    _details.srcEntity.position = _details.srcEntity.entity.transform.position;

                playingEntities.Add(newEntity.entityId, _details);
            }
        }
        #endregion

        #region GetPlayID
        /// <summary>
        /// Returns -1 when the request is refused: too many tracked entities, an empty list or
        /// invalid clip entry, or a busy entity with no queue target. A non-negative _networkPlayID
        /// is returned as is right after the cap check, without validating the index or creating
        /// entity data. Otherwise the id comes from the entity's AudioEntityData.GetPlayID.
        /// </summary>
        public int GetPlayID(Entity _sourceEntity, Vector3 _position, int _index, int _queueAfter = -1, int _networkPlayID = -1, float _delay = 0)
        {
            // limit to max of entity instances
            if (playingEntities.Count >= MaxEntities)
                return -1;

            // use originating ID as the new one
            if (_networkPlayID >= 0)
                return _networkPlayID;

            // use random index
            if (_index < 0)
                _index = UnityEngine.Random.Range(0, audioClipMap.Count);

            // check for valid sound request
            if (!IsValid(ref _index))
                return -1;

            int entityId = (_sourceEntity != null) ? _sourceEntity.entityId : _position.ToString().GetHashCode();

            AudioEntityData _details = null;

            // Look for pre-existing entity in list
            if (playingEntities.TryGetValue(entityId, out _details))
            {
                // A busy entity is still accepted when _queueAfter names a play to wait behind.
                if (_details.CanPlay() == false && _queueAfter < 0)
                    return -1;
            }

            // Same creation steps as RegisterEntity, so a first request from an entity also
            // registers it for the later Play call.
            if (_details == null)
            {
                // create new entityData
                AudioEntity newEntity = (_sourceEntity != null) ? new AudioEntity(_sourceEntity) : new AudioEntity(_position);
                _details = new AudioEntityData(this, newEntity);

                if (_sourceEntity != null)
                    _details.srcEntity.position = _details.srcEntity.entity.transform.position;

                playingEntities.Add(newEntity.entityId, _details);
            }

            int playID = _details.GetPlayID(_networkPlayID);

            return playID;
        }
        #endregion

        #region Get Clip

        /// <summary>
        /// Both out arrays get two slots before any check, so even on a false return the caller
        /// receives whatever was instantiated so far. For example, the first object survives when
        /// the second prefab is missing, and Play destroys it. Assets enter the static caches only
        /// when loading succeeds, so a missing asset goes through Resources.Load again on every
        /// call. Both sources share the one clip.
        /// </summary>
        private bool GetClip(out GameObject[] a_audioObject, out AudioSource[] a_audioSource, string _clipName, string _asSource1, string _asSource2 = "")
        {
            a_audioObject = new GameObject[2];
            a_audioSource = new AudioSource[2];

            // setup first soundsource object

            AudioClip clip = null;
            if(AudioManager.audioClipCache.TryGetValue(_clipName, out clip) == false)
            {
                clip = (AudioClip)Resources.Load(_clipName, typeof(AudioClip));

                if (clip != null)
                    AudioManager.audioClipCache.Add(_clipName, clip);
            }

            if (clip == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Audio file not found "  + _clipName + ".wav");
                return false;
            }

            GameObject audioObject = null;
            if(AudioManager.audioObjectCache.TryGetValue(_asSource1, out audioObject) == false)
            {
                audioObject = (GameObject)Resources.Load(_asSource1, typeof(GameObject));

                if (audioObject != null)
                    AudioManager.audioObjectCache.Add(_asSource1, audioObject);
            }

            if (audioObject == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Prefab not found at " + _asSource1 + ".wav");
                return false;
            }

            a_audioObject[0] = UnityEngine.Object.Instantiate(audioObject);
            if (a_audioObject[0] == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Failed to instantiate " + _asSource1 + ".wav");
                return false;
            }

            a_audioSource[0] = a_audioObject[0].GetComponent<AudioSource>();

            if (a_audioSource[0] == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "No AudioSource component " + _asSource1 + ".wav");
                return false;
            }

            a_audioSource[0].clip = clip;

            // Slot 1 stays null unless a non-blank second source name is given, and callers test
            // it before using it.
            a_audioObject[1] = null;
            a_audioSource[1] = null;

            // setup second soundsource object, if one is specified
            if (_asSource2 != null)
            {
                // Null, empty and whitespace-only names all skip the second source.
                if (string.IsNullOrWhiteSpace(_asSource2) == false)
                {
                    GameObject audioObject2 = null;
                    if (AudioManager.audioObjectCache.TryGetValue(_asSource2, out audioObject2) == false)
                    {
                        audioObject2 = (GameObject)Resources.Load(_asSource2, typeof(GameObject));

                        if (audioObject2 != null)
                            AudioManager.audioObjectCache.Add(_asSource2, audioObject2);
                    }

                    if (audioObject2 == null)
                    {
                        DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Prefab not found at " + _asSource2 + ".wav");
                        return false;
                    }

                    a_audioObject[1] = UnityEngine.Object.Instantiate(audioObject2);
                    if (a_audioObject[1] == null)
                    {
                        DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Failed to instantiate " + _asSource2 + ".wav");
                        return false;
                    }

                    a_audioSource[1] = a_audioObject[1].GetComponent<AudioSource>();

                    if (a_audioSource[1] == null)
                    {
                        DebugLog.To(LogLibraryDefinitions.Debug_Audio, "No AudioSource component " + _asSource2 + ".wav");
                        return false;
                    }

                    a_audioSource[1].clip = clip;
                }
            }

            return true;
        }

        #endregion

        #region Play

        /// <summary>
        /// Public entry point: turns a negative index into a random one, validates it, then wraps
        /// the entity or bare position in an AudioEntity. With an empty clip list, Random.Range(0,
        /// 0) gives 0 and IsValid rejects it.
        /// </summary>
        public void Play(Entity _sourceEntity, Vector3 _position, int _index, int _queueAfter, int _networkPlayID, float _delay, bool _network)
        {
            // use random index
            if (_index < 0)
                _index = UnityEngine.Random.Range(0, audioClipMap.Count);

            // check for valid sound request
            if (!IsValid(ref _index))
                return;

            AudioEntity newEntity = (_sourceEntity != null) ? new AudioEntity(_sourceEntity) : new AudioEntity(_position);
            Play(newEntity, _index, _queueAfter, _networkPlayID, _delay, _network);
        }
        /// <summary>
        /// Builds the sources and passes them to the entity's AudioEntityData. The playingEntities
        /// indexer throws KeyNotFoundException if the entity was not registered beforehand through
        /// GetPlayID or RegisterEntity.
        /// </summary>
        private void Play(AudioEntity _entity, int _index, int _queueAfter, int _networkPlayID, float _delay, bool _network)
        {
            // retrieve ref to assets
            GameObject[] ao = null;
            AudioSource[] asr = null;

            ClipSourceMap _currentClip = audioClipMap[_index];
            if (_currentClip.networkAudioSourceName == null || string.IsNullOrWhiteSpace(_currentClip.networkAudioSourceName))
                _network = false;   // this clip does not have a network sound source, so force as not network

            // The network source is requested whenever the clip names one, even when _network was
            // set to false above. A blank name leaves slot 1 empty.
            if (!GetClip(out ao, out asr, _currentClip.clipName, _currentClip.audioSourceName, _currentClip.networkAudioSourceName))
            {
                // Failure can leave one object already instantiated, so the partial group is
                // destroyed here.
                new AudioEntityData.GameObjectGroup(0, ao, asr).Destroy();
                return;
            }

            if (ao == null || asr == null)
                return;

            // invalid audio source
            if (asr[0] == null)
            {
                return;
            }

            // force the clip to be set as loop ?
            if (_currentClip.forceLoop)
            {
                // Looping is only ever forced on. With forceLoop false, each source keeps its
                // prefab's own loop setting.
                asr[0].loop = true;
                if (asr[1] != null)
                    asr[1].loop = true;
            }

            // Both sources get the same position and debug name. Parenting them to the entity's
            // transform makes them follow it, while position-only sounds stay where they were
            // placed.
            for (int a = 0; a < 2; ++a)
            {
                if (asr[a] != null)
                {
                    asr[a].transform.position = _entity.position;

                    // change name for debug
                    asr[a].name = _currentClip.clipName + "_" + _networkPlayID.ToString();

                    // link AL entity with audio source
                    if (_entity.entity != null)
                        asr[a].transform.parent = _entity.entity.transform;
                }
            }

            // fake trigger? play now :/
            if (PlayLoopImmediatelyOnRequest)
            {
                // Any queue target is dropped, so the request reaches AudioEntityData.Play as an
                // unqueued one.
                _queueAfter = -1;
            }

                    // if "local and net", first is standard, second is stream
            int a_playID = playingEntities[_entity.entityId].Play(ao, asr, _queueAfter, _networkPlayID, _delay, _network);
            // A refused play is not tracked, so its objects go here.
            if (a_playID < 0)
                new AudioEntityData.GameObjectGroup(0, ao, asr).Destroy();
        }
        #endregion
        #region Stop

        /// <summary>
        /// Unknown entity ids are ignored silently, as in Stop.
        /// </summary>
        public void StopAll(int _entityId)
        {
            AudioEntityData _details = null;

            if (!playingEntities.TryGetValue(_entityId, out _details))
                return;

            _details.StopAll();
        }

        public void Stop(int _playID, int _entityId)
        {
            AudioEntityData _details = null;

            if (!playingEntities.TryGetValue(_entityId, out _details))
                return;

            _details.Stop(_playID);
        }

        #endregion
    }
    #endregion

    #region StopAudioPair
    /// <summary>
    /// Pairs an entity's playback data with one of its play ids, so a stop can target a single
    /// play.
    /// </summary>
    public struct StopAudioPair
    {
        public AudioEntityData data;
        public int playID;

        public StopAudioPair(AudioEntityData _data, int _playID)
        {
            data = _data;
            playID = _playID;
        }
    }
    #endregion
}
