using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace AudioManager
{
    public class AudioEntity
    {
        public AudioEntity(Entity _entity)
        {
            // With a null entity the id is -1 and position keeps its default of zero.
            this.entity = _entity;
            if (this.entity == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(20880));
                this.entityId = -1;
                return;
            }
            this.entityId = this.entity.entityId;
            // Position is captured once here and is not updated later.
            this.position = this.entity.transform.position;
        }

        public AudioEntity(Vector3 _position)
        {
            this.position = _position;
            this.entity = null;
            // Positions with the same text form share an id, and the hash can collide with a real
            // entity id.
            this.entityId = _position.ToString().GetHashCode();
        }

        public Entity entity;

        public Vector3 position;

        public int entityId = -1;
    }
    public class AudioEntityData
    {
        public AudioEntityData(AudioData _audioData, AudioEntity _sourceEntity)
        {
            this.srcEntity = _sourceEntity;
            if (_sourceEntity != null)
            {
                // With a null source the id stays 0 and CanPlay always refuses.
                this.audioEntityId = _sourceEntity.entityId;
            }
            // This backdates the last play so the first CanPlay passes. At time 10 with a rate of
            // 0.5 it gives 9.499, which is already past.
            this.lastPlayTime = Time.time - _audioData.MaxRepeatRate - 0.001f;
            this.audioData = _audioData;
            this.playingSources = new Dictionary<int, AudioEntityData.GameObjectGroup>();
            this.queuedSources = new Dictionary<int, AudioEntityData.GameObjectGroup>();
            this.playIDCounter = 0;
        }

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
            // The voice cap counts every tracked play, including stopped entries not yet removed.
            if (this.playingSources.Count >= this.audioData.MaxVoices)
            {
                return false;
            }
            return true;
        }

        private float m_CalculateSurfaceLightness(Vector3 worldPos)
        {
            float num = 1f;
            Vector3i vector3i = World.worldToBlockPos(worldPos);
            IChunk chunkFromWorldPos = GameManager.Instance.World.GetChunkFromWorldPos(vector3i);
            // Outside a loaded chunk, or off the column's height range, lightness stays 1. The y <
            // 255 bound keeps y + 1 inside the column.
            if (chunkFromWorldPos != null && vector3i.y >= 0 && vector3i.y < 255)
            {
                num = (float)Mathf.Max((int)chunkFromWorldPos.GetLight(vector3i.x, vector3i.y, vector3i.z, Chunk.LIGHT_TYPE.SUN), (int)chunkFromWorldPos.GetLight(vector3i.x, vector3i.y + 1, vector3i.z, Chunk.LIGHT_TYPE.SUN));
                // Takes the brighter of the block and the one above. A level of 12 gives 0.8.
                num /= 15f;
            }
            return num;
        }

        private bool m_UpdatePlayingIndoorState()
        {
            if (Camera.main == null)
            {
                return false;
            }
            bool result = false;
            Vector3 vector = this.srcEntity.position - Camera.main.transform.position;
            Ray ray = new Ray(Camera.main.transform.position, vector.normalized);
            RaycastHit raycastHit;
            // Counts as indoor when something is hit more than 1.5 units short of the source along
            // the camera-to-source line.
            if (Physics.SphereCast(ray, 0.05f, out raycastHit, float.PositiveInfinity, 98305) && vector.magnitude > raycastHit.distance + 1.5f && raycastHit.distance < float.PositiveInfinity)
            {
                result = true;
            }
            return result;
        }

        public int GetPlayID(int _networkPlayID = -1)
        {
            if (!this.CanPlay())
            {
                return -1;
            }
            // A network id is used as given; otherwise the local counter is consumed.
            int result = (_networkPlayID < 0) ? 0 : _networkPlayID;
            if (_networkPlayID < 0)
            {
                int num = this.playIDCounter;
                this.playIDCounter = num + 1;
                result = num;
            }
            return result;
        }

        public int Play(GameObject[] _obj, AudioSource[] _newSource, int _queueAfter = -1, int _networkPlayID = -1, float _delay = 0f, bool _network = false)
        {
            // Network plays use index 1 of both arrays and local plays index 0, so the arrays must
            // reach that index.
            int num = _network ? 1 : 0;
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
            if (_obj.Length < num + 1)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21151));
                return -1;
            }
            if (_newSource.Length < num + 1)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21246));
                return -1;
            }
            if (_obj[num] == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21353) + num + A.CX.I(21426));
                return -1;
            }
            if (_newSource[num] == null)
            {
                DebugLog.To(A.CX.I(20855), A.CX.I(21431) + num + A.CX.I(21426));
                return -1;
            }
            if (!this.CanPlay())
            {
                return -1;
            }
            double num2 = _delay;
            if (_queueAfter >= 0)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (this.playingSources.TryGetValue(_queueAfter, out gameObjectGroup))
                {
                    int clipSamples = gameObjectGroup.GetClipSamples();
                    // A queued play starts halfway through the earlier clip: 88200 samples at
                    // 44100 Hz schedules it 1 second after the current DSP time.
                    int num3 = clipSamples / 2;
                    double num4 = (double)num3;
                    num4 /= (double)gameObjectGroup.GetClipFrequency();
                    num2 += num4;
                }
            }
            int num5 = (_networkPlayID < 0) ? this.playIDCounter : _networkPlayID;
            if (_networkPlayID < 0)
            {
                int counter = this.playIDCounter;
                this.playIDCounter = counter + 1;
            }
            this.lastPlayTime = Time.time;
            // Volume is reset before the crouch scale is applied, so the scale never compounds
            // across plays.
            _newSource[num].volume = 1f;
            if (this.srcEntity.entity != null && this.srcEntity.entity is EntityAlive && (this.srcEntity.entity as EntityAlive).IsCrouching)
            {
                _newSource[num].volume *= this.audioData.LocalCrouchVolumeScale;
            }
            if (num2 > 0.0)
            {
                _newSource[num].PlayScheduled(AudioSettings.dspTime + num2);

            }
            else
            {
                _newSource[num].Play();
            }
            Dictionary<int, AudioEntityData.GameObjectGroup> obj = this.playingSources;
            lock (obj)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup2;
                if (this.playingSources.TryGetValue(num5, out gameObjectGroup2))
                {
                    _newSource[num].Stop();
                    DebugLog.To(A.CX.I(20855), A.CX.I(21516) + _newSource[num].name + A.CX.I(21635) + _newSource[num].clip.name + A.CX.I(21660) + num5 + A.CX.I(21679) + ((_networkPlayID >= 0) ? A.CX.I(21727) : A.CX.I(21704)));
                    return -1;
                }
                // Entries stay here after playback ends until Remove or StopAll drops them.
                this.playingSources.Add(num5, new AudioEntityData.GameObjectGroup(num, _obj, _newSource));
            }
            List<StopAudioPair> list = AudioManager.stoppingAudioSources;
            lock (list)
            {
                // Every play is registered in the shared list under that list's lock.
                AudioManager.stoppingAudioSources.Add(new StopAudioPair(this, num5));
            }
            return num5;
        }

        public void StopAll()
        {
            Dictionary<int, AudioEntityData.GameObjectGroup> obj = this.playingSources;
            lock (obj)
            {
                foreach (KeyValuePair<int, AudioEntityData.GameObjectGroup> pair in this.playingSources)
                {
                    AudioEntityData.GameObjectGroup value = pair.Value;
                    // Each group is stopped and its objects destroyed before the map is cleared,
                    // and the entity is unregistered.
                    value.Stop();
                    pair.Value.Destroy();
                }
                this.audioData.playingEntities.Remove(this.audioEntityId);
                this.playingSources.Clear();
            }
        }

        public void Stop(int _playID)
        {
            Dictionary<int, AudioEntityData.GameObjectGroup> obj = this.playingSources;
            lock (obj)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (!this.playingSources.TryGetValue(_playID, out gameObjectGroup))
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(21742) + _playID + A.CX.I(21869));
                    return;
                }
                // Only stops playback. The entry and its objects remain until Remove.
                gameObjectGroup.Stop();
            }
        }

        public int IsPlaying(int _playID)
        {
            bool flag = false;
            Dictionary<int, AudioEntityData.GameObjectGroup> obj = this.playingSources;
            lock (obj)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (!this.playingSources.TryGetValue(_playID, out gameObjectGroup))
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(21914) + _playID + A.CX.I(22011));
                    return -1;
                }
                // -1 for an unknown id or a missing source array; otherwise 1 or 0.
                if (gameObjectGroup.src == null)
                {
                    return -1;
                }
                flag = gameObjectGroup.IsPlaying();
                // A looping sound on a dead entity reports as finished so its owner can end it.
                if (flag && gameObjectGroup.Looping() && this.srcEntity != null && this.srcEntity.entity is EntityAlive && (this.srcEntity.entity as EntityAlive).IsDead())
                {
                    flag = false;
                }
            }
            return (!flag) ? 0 : 1;
        }

        public void Remove(int _playID)
        {
            Dictionary<int, AudioEntityData.GameObjectGroup> obj = this.playingSources;
            lock (obj)
            {
                AudioEntityData.GameObjectGroup gameObjectGroup;
                if (!this.playingSources.TryGetValue(_playID, out gameObjectGroup))
                {
                    DebugLog.To(A.CX.I(20855), A.CX.I(22044) + _playID + A.CX.I(21869));
                    return;
                }
                gameObjectGroup.Destroy();
                this.playingSources.Remove(_playID);
                // Removing the last play unregisters the entity from the audio data.
                if (this.playingSources.Count < 1)
                {
                    this.audioData.playingEntities.Remove(this.audioEntityId);
                }
            }
        }
        private const int m_RaycastMask = 98305;
        public AudioEntity srcEntity;
        private int audioEntityId;
        public float lastPlayTime;
        public Dictionary<int, AudioEntityData.GameObjectGroup> playingSources;
        public Dictionary<int, AudioEntityData.GameObjectGroup> queuedSources;
        private AudioData audioData;
        private int playIDCounter;

        public struct GameObjectGroup
        {
            public GameObjectGroup(int _playIndex, GameObject[] _obj, AudioSource[] _src)
            {
                this.playIndex = _playIndex;
                this.obj = _obj;
                this.src = _src;
                // Validity is checked only against the object array length, not the source array.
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

            public void Destroy()
            {
                // Destroys every object in the group, whatever the play index or validity.
                for (int i = 0; i < this.obj.Length; i++)
                {
                    if (this.obj[i] != null)
                    {
                        GameObject.Destroy(this.obj[i]);
                    }
                }
            }

            /// <summary>
            /// Returns 0 when invalid or when no clip is set.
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
