/*
 * Represents a sound source and tracks the sounds it plays for one AudioData. AudioEntity gives an
 * id and position to either a game entity or a fixed world point. AudioEntityData limits playback
 * by repeat rate and voice count, starts AudioSources, and keys them by play id in playingSources.
 * It also registers each play in AudioManager.stoppingAudioSources. Removing the last play also
 * removes the entity from audioData.playingEntities. GameObjectGroup plays only the source at
 * playIndex (0 local, 1 network) but destroys all of its objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace AudioManager
{
    public class AudioEntity
    {
        /// <summary>
        /// A null entity is logged and gets id -1 and a zero position. Otherwise the position is
        /// copied once here and does not follow the entity afterwards.
        /// </summary>
        public AudioEntity(Entity _entity)
        {
            this.entity = _entity;
            if (this.entity == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(20880));
                this.entityId = -1;
                return;
            }
            this.entityId = this.entity.entityId;
            this.position = this.entity.transform.position;
        }

        /// <summary>
        /// The id is the hash of the position's text form, so positions that format to the same
        /// text share an id.
        /// </summary>
        public AudioEntity(Vector3 _position)
        {
            this.position = _position;
            this.entity = null;
            this.entityId = _position.ToString().GetHashCode();
        }

        public Entity entity;

        public Vector3 position;

        public int entityId = -1;
    }
    public class AudioEntityData
    {
        /// <summary>
        /// Backdates lastPlayTime by the repeat rate plus 1 ms, so the first CanPlay passes. With
        /// Time.time 10 and a rate of 0.5, lastPlayTime is 9.499, and 9.999 &lt; 10. audioEntityId
        /// stays 0 when the source is null.
        /// </summary>
        public AudioEntityData(AudioData _audioData, AudioEntity _sourceEntity)
        {
            this.srcEntity = _sourceEntity;
            if (_sourceEntity != null)
            {
                this.audioEntityId = _sourceEntity.entityId;
            }
            this.lastPlayTime = Time.time - _audioData.MaxRepeatRate - 0.001f;
            this.audioData = _audioData;
            this.playingSources = new Dictionary<int, AudioEntityData.GameObjectGroup>();
            this.queuedSources = new Dictionary<int, AudioEntityData.GameObjectGroup>();
            this.playIDCounter = 0;
        }

        /// <summary>
        /// All three checks must pass: the source is set, the repeat rate has elapsed since the
        /// last play, and fewer voices are playing than MaxVoices.
        /// </summary>
        public bool CanPlay()
        {
            if (this.srcEntity == null)
            {
                return false;
            }
            if (Time.time < this.lastPlayTime + this.audioData.MaxRepeatRate)
            {
                return false;
            }
            if (this.playingSources.Count >= this.audioData.MaxVoices)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the brighter sun light of the block and the block above, then divides by 15, so
        /// level 15 gives 1. A missing chunk or a y outside 0 to 254 returns 1.
        /// </summary>
        private float m_CalculateSurfaceLightness(Vector3 worldPos)
        {
            float lightness = 1f;
            Vector3i vector3i = World.worldToBlockPos(worldPos);
            IChunk chunkFromWorldPos = GameManager.Instance.World.GetChunkFromWorldPos(vector3i);
            if (chunkFromWorldPos != null && vector3i.y >= 0 && vector3i.y < 255)
            {
                lightness = Mathf.Max(chunkFromWorldPos.GetLight(vector3i.x, vector3i.y, vector3i.z, Chunk.LIGHT_TYPE.SUN), chunkFromWorldPos.GetLight(vector3i.x, vector3i.y + 1, vector3i.z, Chunk.LIGHT_TYPE.SUN));
                lightness /= 15f;
            }
            return lightness;
        }

        /// <summary>
        /// Sphere-casts from the camera toward the source and counts a hit more than 1.5 units
        /// short of it as blocked. With a source 10 away, a hit at 8 counts (10 &gt; 9.5), but a
        /// hit at 9 does not. Returns false with no main camera.
        /// </summary>
        private bool m_UpdatePlayingIndoorState()
        {
            if (Camera.main == null)
            {
                return false;
            }
            bool result = false;
            Vector3 toSource = this.srcEntity.position - Camera.main.transform.position;
            Ray ray = new Ray(Camera.main.transform.position, toSource.normalized);
            RaycastHit raycastHit;
            if (Physics.SphereCast(ray, 0.05f, out raycastHit, float.PositiveInfinity, m_RaycastMask) && toSource.magnitude > raycastHit.distance + 1.5f && raycastHit.distance < float.PositiveInfinity)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only local ids advance the counter, so each call made without a network id uses up one
        /// id.
        /// </summary>
        public int GetPlayID(int _networkPlayID = -1)
        {
            if (!this.CanPlay())
            {
                return -1;
            }
            int result = (_networkPlayID < 0) ? 0 : _networkPlayID;
            if (_networkPlayID < 0)
            {
                result = this.playIDCounter++;
            }
            return result;
        }

        public int Play(GameObject[] _obj, AudioSource[] _newSource, int _queueAfter = -1, int _networkPlayID = -1, float _delay = 0f, bool _network = false)
        {
            // Network plays use the second slot of each array, so those arrays need at least two
            // entries.
            int playIndex = _network ? 1 : 0;
            if (_obj == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(20997));
                return -1;
            }
            if (_newSource == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21068));
                return -1;
            }
            if (_obj.Length < playIndex + 1)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21151));
                return -1;
            }
            if (_newSource.Length < playIndex + 1)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21246));
                return -1;
            }
            if (_obj[playIndex] == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21353) + playIndex + A.CX.I(21426));
                return -1;
            }
            if (_newSource[playIndex] == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21431) + playIndex + A.CX.I(21426));
                return -1;
            }
            if (!this.CanPlay())
            {
                return -1;
            }
            double delay = _delay;
            // Delays the start by half the queued clip's length. With 44100 samples at 44100 Hz,
            // 22050 / 44100 adds 0.5 s; integer halving drops an odd sample.
            if (_queueAfter >= 0)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (this.playingSources.TryGetValue(_queueAfter, out gameObjectGroup))
                {
                    int clipSamples = gameObjectGroup.GetClipSamples();
                    delay += (double)(clipSamples / 2) / gameObjectGroup.GetClipFrequency();
                }
            }
            // The id is taken, and the counter advanced, before the duplicate check below.
            int playID = (_networkPlayID < 0) ? this.playIDCounter : _networkPlayID;
            if (_networkPlayID < 0)
            {
                this.playIDCounter++;
            }
            // Set before the duplicate check, so a rejected play still starts the repeat-rate
            // wait.
            this.lastPlayTime = Time.time;
            // Reset to full volume because the source may be reused, then scaled down only when
            // the source is a crouching EntityAlive.
            _newSource[playIndex].volume = 1f;
            if (this.srcEntity.entity != null && this.srcEntity.entity is EntityAlive alive && alive.IsCrouching)
            {
                _newSource[playIndex].volume *= this.audioData.LocalCrouchVolumeScale;
            }
            if (delay > 0.0)
            {
                // Scheduling on the DSP clock lets a queued sound start relative to the audio
                // timeline instead of the next frame.
                _newSource[playIndex].PlayScheduled(AudioSettings.dspTime + delay);

            }
            else
            {
                _newSource[playIndex].Play();
            }
            lock (this.playingSources)
            {
                AudioEntityData.GameObjectGroup existing;
                // A play id already in use stops the source that was just started and returns -1
                // without adding it.
                if (this.playingSources.TryGetValue(playID, out existing))
                {
                    _newSource[playIndex].Stop();
                    DebugLog.To(A.CX.I(20855), A.CX.I(21516) + _newSource[playIndex].name + A.CX.I(21635) + _newSource[playIndex].clip.name + A.CX.I(21660) + playID + A.CX.I(21679) + ((_networkPlayID >= 0) ? A.CX.I(21727) : A.CX.I(21704)));
                    return -1;
                }
                this.playingSources.Add(playID, new AudioEntityData.GameObjectGroup(playIndex, _obj, _newSource));
            }
            lock (AudioManager.stoppingAudioSources)
            {
                // Recorded under the shared list's lock, so the manager can later check this
                // entity and play id.
                AudioManager.stoppingAudioSources.Add(new StopAudioPair(this, playID));
            }
            return playID;
        }

        /// <summary>
        /// Stops and destroys every group, then drops this entity from audioData.playingEntities.
        /// </summary>
        public void StopAll()
        {
            lock (this.playingSources)
            {
                foreach (KeyValuePair<int, AudioEntityData.GameObjectGroup> pair in this.playingSources)
                {
                    pair.Value.Stop();
                    pair.Value.Destroy();
                }
                this.audioData.playingEntities.Remove(this.audioEntityId);
                this.playingSources.Clear();
            }
        }

        /// <summary>
        /// Only stops the source; the entry stays in playingSources until Remove is called.
        /// </summary>
        public void Stop(int _playID)
        {
            lock (this.playingSources)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (!this.playingSources.TryGetValue(_playID, out gameObjectGroup))
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(21742) + _playID + A.CX.I(21869));
                    return;
                }
                gameObjectGroup.Stop();
            }
        }

        /// <summary>
        /// Returns -1 for an unknown id or a null source array, 1 when playing and 0 otherwise. A
        /// looping sound on a dead EntityAlive counts as stopped.
        /// </summary>
        public int IsPlaying(int _playID)
        {
            bool isPlaying = false;
            lock (this.playingSources)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (!this.playingSources.TryGetValue(_playID, out gameObjectGroup))
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(21914) + _playID + A.CX.I(22011));
                    return -1;
                }
                if (gameObjectGroup.src == null)
                {
                    return -1;
                }
                isPlaying = gameObjectGroup.IsPlaying();
                if (isPlaying && gameObjectGroup.Looping() && this.srcEntity != null && this.srcEntity.entity is EntityAlive alive && alive.IsDead())
                {
                    isPlaying = false;
                }
            }
            return isPlaying ? 1 : 0;
        }

        /// <summary>
        /// Destroys the group's objects and removes the entry; the last removal also removes this
        /// entity from audioData.playingEntities.
        /// </summary>
        public void Remove(int _playID)
        {
            lock (this.playingSources)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (!this.playingSources.TryGetValue(_playID, out gameObjectGroup))
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(22044) + _playID + A.CX.I(21869));
                    return;
                }
                gameObjectGroup.Destroy();
                this.playingSources.Remove(_playID);
                if (this.playingSources.Count < 1)
                {
                    this.audioData.playingEntities.Remove(this.audioEntityId);
                }
            }
        }
        /// <summary>
        /// Layer mask used by the indoor sphere cast.
        /// </summary>
        private const int m_RaycastMask = 98305;
        public AudioEntity srcEntity;
        private int audioEntityId;
        public float lastPlayTime;
        public Dictionary<int, AudioEntityData.GameObjectGroup> playingSources;
        public Dictionary<int, AudioEntityData.GameObjectGroup> queuedSources;
        private AudioData audioData;
        private int playIDCounter;

        /// <summary>
        /// As a struct, each copy read from the dictionary shares the same arrays.
        /// </summary>
        public struct GameObjectGroup
        {
            public GameObjectGroup(int _playIndex, GameObject[] _obj, AudioSource[] _src)
            {
                this.playIndex = _playIndex;
                this.obj = _obj;
                this.src = _src;
                // valid checks only the object array length; Play has already checked that the
                // source array is long enough.
                this.valid = (this.playIndex < _obj.Length);
                if (!this.valid)
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(22180));
                }
            }

            public bool Looping()
            {
                return this.valid && !(this.src[this.playIndex] == null) && this.src[this.playIndex].loop;
            }

            public bool IsPlaying()
            {
                return this.valid && !(this.src[this.playIndex] == null) && this.src[this.playIndex].isPlaying;
            }

            public void Stop()
            {
                if (!this.valid)
                {
                    return;
                }
                if (this.src[this.playIndex] == null)
                {
                    return;
                }
                this.src[this.playIndex].Stop();
            }

            /// <summary>
            /// Destroys every object in the array, not only the one at playIndex.
            /// </summary>
            public void Destroy()
            {
                for (int i = 0; i < this.obj.Length; i++)
                {
                    if (this.obj[i] != null)
                    {
                        GameObject.Destroy(this.obj[i]);
                    }
                }
            }

            /// <summary>
            /// Returns 0 when the group is invalid or has no clip; Play divides this value by
            /// GetClipFrequency to get a delay.
            /// </summary>
            public int GetClipSamples()
            {
                if (!this.valid)
                {
                    return 0;
                }
                if (this.src != null && this.src[this.playIndex] != null && this.src[this.playIndex].clip != null)
                {
                    return this.src[this.playIndex].clip.samples;
                }
                return 0;
            }

            public int GetClipFrequency()
            {
                if (!this.valid)
                {
                    return 0;
                }
                if (this.src != null && this.src[this.playIndex] != null && this.src[this.playIndex].clip != null)
                {
                    return this.src[this.playIndex].clip.frequency;
                }
                return 0;
            }

            public GameObject[] obj;
            public AudioSource[] src;
            public int playIndex;
            private bool valid;
        }
    }
}
