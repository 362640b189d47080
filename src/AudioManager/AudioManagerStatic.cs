using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

namespace AudioManager
{
    /// <summary>
    /// The game's sounds by name, read at start from the sound config (Data/Config/sounds.xml), and
    /// the plays of entities and positions.
    /// </summary>
    public static class AudioManager
    {
        public static Dictionary<string, AudioClip> audioClipCache = new Dictionary<string, AudioClip>();
        public static Dictionary<string, GameObject> audioObjectCache = new Dictionary<string, GameObject>();

        /// <summary>
        /// Every play, until the frame after it has ended.
        /// </summary>
        public static List<StopAudioPair> stoppingAudioSources = new List<StopAudioPair>();

        private static Dictionary<string, AudioData> s_Sounds = new Dictionary<string, AudioData>();

        /// <summary>
        /// Reads the sounds of the sound config; sounds read before are forgotten.
        /// </summary>
        public static void Init()
        {
            s_Sounds = new Dictionary<string, AudioData>();
            foreach (XElement sound in XDocument.Load(AudioManagerConfig.ConfigPath).Root.Elements("sound"))
            {
                AudioData data = new AudioData((string)sound.Attribute("name"));
                data.MaxVoices = (int?)sound.Attribute("maxVoices") ?? data.MaxVoices;
                data.MaxEntities = (uint?)sound.Attribute("maxEntities") ?? data.MaxEntities;
                data.MaxRepeatRate = (float?)sound.Attribute("maxRepeatRate") ?? data.MaxRepeatRate;
                data.LocalCrouchVolumeScale = (float?)sound.Attribute("localCrouchVolumeScale") ?? data.LocalCrouchVolumeScale;
                data.CrouchNoiseScale = (float?)sound.Attribute("crouchNoiseScale") ?? data.CrouchNoiseScale;
                data.NoiseScale = (float?)sound.Attribute("noiseScale") ?? data.NoiseScale;
                data.PlayLoopImmediatelyOnRequest = (bool?)sound.Attribute("playLoopImmediately") ?? false;
                foreach (XElement clip in sound.Elements("clip"))
                {
                    ClipSourceMap map = new ClipSourceMap();
                    map.clipName = (string)clip.Attribute("clip");
                    map.audioSourceName = (string)clip.Attribute("source");
                    map.networkAudioSourceName = (string)clip.Attribute("networkSource");
                    map.forceLoop = (bool?)clip.Attribute("loop") ?? false;
                    data.audioClipMap.Add(map);
                }
                s_Sounds[data.name] = data;
            }
        }

        /// <summary>
        /// The sound of that name, or null.
        /// </summary>
        public static AudioData GetAudioData(string _name)
        {
            AudioData data;
            s_Sounds.TryGetValue(_name, out data);
            return data;
        }

        public static int Play(Entity _sourceEntity, string _soundName, int _soundIndex, bool _network, int _queueAfter, int _networkPlayID, float _delay)
        {
            return Play(_sourceEntity, _sourceEntity != null ? _sourceEntity.transform.position : Vector3.zero, _soundName, _soundIndex, _network, _queueAfter, _networkPlayID, _delay);
        }

        public static int Play(Vector3 _position, string _soundName, int _soundIndex, bool _network, int _queueAfter, int _networkPlayID, float _delay)
        {
            return Play(null, _position, _soundName, _soundIndex, _network, _queueAfter, _networkPlayID, _delay);
        }

        /// <summary>
        /// The sound's data gives the play id, and the sound plays under that same id. -1 when the
        /// sound is unknown or the play is refused.
        /// </summary>
        private static int Play(Entity _sourceEntity, Vector3 _position, string _soundName, int _soundIndex, bool _network, int _queueAfter, int _networkPlayID, float _delay)
        {
            AudioData data = GetAudioData(_soundName);
            if (data == null)
            {
                DebugLog.To(LogLibraryDefinitions.Debug_Audio, "Unknown sound " + _soundName);
                return -1;
            }
            int playID = data.GetPlayID(_sourceEntity, _position, _soundIndex, _queueAfter, _networkPlayID, _delay);
            if (playID < 0)
            {
                return -1;
            }
            data.RegisterEntity(_sourceEntity, _position);
            data.Play(_sourceEntity, _position, _soundIndex, _queueAfter, playID, _delay, _network);
            return playID;
        }

        /// <summary>
        /// Stops one play of the sound on the entity; an unknown sound or entity is ignored.
        /// </summary>
        public static void Stop(string _soundName, int _playID, int _entityId, bool _network)
        {
            AudioData data = GetAudioData(_soundName);
            if (data != null)
            {
                data.Stop(_playID, _entityId);
            }
        }

        /// <summary>
        /// Once a frame: each play that has ended is removed, so that its entity can play again.
        /// </summary>
        public static void Update()
        {
            lock (stoppingAudioSources)
            {
                for (int i = stoppingAudioSources.Count - 1; i >= 0; i--)
                {
                    StopAudioPair pair = stoppingAudioSources[i];
                    if (!pair.data.playingSources.ContainsKey(pair.playID))
                    {
                        stoppingAudioSources.RemoveAt(i);
                    }
                    else if (pair.data.IsPlaying(pair.playID) == 0)
                    {
                        pair.data.Remove(pair.playID);
                        stoppingAudioSources.RemoveAt(i);
                    }
                }
            }
        }
    }
}
