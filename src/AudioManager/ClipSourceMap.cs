namespace AudioManager
{
    /// <summary>
    /// One clip of a sound: the clip's resource path, the audio source prefab it plays on, an
    /// optional second prefab for the network, and whether it always loops.
    /// </summary>
    public class ClipSourceMap
    {
        public string clipName;
        public string audioSourceName;
        public string networkAudioSourceName;
        public bool forceLoop;
    }
}
