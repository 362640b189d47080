// Stand-in for the Unity engine's AudioClip: the samples and frequency of a sound, read from a WAV
// file's header; the sound itself is never played.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }

        public int frequency { get; private set; }

        public float length
        {
            get { return this.frequency > 0 ? (float)this.samples / this.frequency : 0f; }
        }

        /// <summary>
        /// Only the frequency and the per-channel sample count are read from the WAV header, and
        /// the audio data is not kept, while a Unity AudioClip holds the samples.
        /// </summary>
        internal static AudioClip FromWav(string name, byte[] wav)
        {
            AudioClip clip = new AudioClip { name = name };
            using (BinaryReader reader = new BinaryReader(new MemoryStream(wav)))
            {
                reader.BaseStream.Position = 12;
                int channels = 1, bitsPerSample = 16;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string chunk = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    long next = reader.BaseStream.Position + size;
                    if (chunk == "fmt ")
                    {
                        reader.ReadInt16();
                        channels = reader.ReadInt16();
                        clip.frequency = reader.ReadInt32();
                        reader.ReadInt32();
                        reader.ReadInt16();
                        bitsPerSample = reader.ReadInt16();
                    }
                    else if (chunk == "data")
                    {
                        clip.samples = size / Math.Max(1, channels * bitsPerSample / 8);
                        break;
                    }
                    reader.BaseStream.Position = next;
                }
            }
            return clip;
        }
    }
}
