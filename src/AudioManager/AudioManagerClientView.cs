/*
 * Abstract base for one client's audio view, bound to an entity and a world, that forwards play
 * and stop requests to the static AudioManager methods with true as their boolean argument. It
 * keeps playing Sound states keyed by request ID, each a linked-list node, and Dispose disposes
 * every one of them and drops the table.
 */
using System;
using System.Collections.Generic;
using global::AudioManager.Details;
using UnityEngine;
using LogLibrary;

namespace AudioManager
{
    public abstract class AudioManagerClientView : IDisposable
    {
        //the world that this view is in
        private World m_world;
        //the entity that provides the FOV for this view
        private Entity m_client;

        protected World World => m_world;

        /// <summary>
        /// A SoundState built from a bundle with true as its second argument, carrying previous and
        /// next links so it can sit in an intrusive linked list.
        /// </summary>
        protected class Sound : SoundState, ILinkedListNode
        {
            public Sound( SoundBundle soundBundle )
                : base( soundBundle, true )
            {
            }
            public ILinkedListNode LLPrev { get { return m_llPrev; } set { m_llPrev = value; } }
            ILinkedListNode m_llPrev;
            public ILinkedListNode LLNext { get { return m_llNext; } set { m_llNext = value; } }
            ILinkedListNode m_llNext;
        }

        //all playing sounds in dictionary with keys being request IDs
        Dictionary<int, Sound> m_sounds = new Dictionary<int, Sound>();

        Dictionary<string, SoundMaster> m_soundMasters = new Dictionary<string, SoundMaster>();

        double m_mostRecentUpdateTime;

        #region Public methods
        public AudioManagerClientView( Entity client, World world )
        {
            m_client = client;
            m_world = world;
        }
        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Sounds are disposed only when disposing is true, and with false nothing is released. The
        /// table is set to null afterwards, so no later code in this object may rely on m_sounds.
        /// </summary>
        public virtual void Dispose( bool disposing )
        {
            // free managed resources
            if (disposing)
            {
                // destroy things on heap
                foreach( SoundState sound in m_sounds.Values )
                    sound.Dispose();
                m_sounds = null;
            }
            // since there's no more disposables it is safe to ignore this flag
        }

        public virtual void StopSound(string _soundName, int _playID, int _entityId)
        {
            AudioManager.Stop(_soundName, _playID, _entityId, true);
        }

        public virtual int PlaySound(Entity sourceEntity, string clipName, int playID = -1, int soundIndex = 0, int _queueAfter = -1)
        {
            // The last two arguments to AudioManager.Play are fixed at -1 and 0f, and soundIndex
            // defaults to the first clip entry.
            return AudioManager.Play(sourceEntity, clipName, soundIndex, true, _queueAfter, -1, 0f);
        }

        public virtual int PlaySound( Vector3 _position, string clipName, int playID = -1, int soundIndex = 0, int _queueAfter = -1)
        {
            return AudioManager.Play(_position, clipName, soundIndex, true, _queueAfter, -1, 0f);
        }

        public Entity ViewEntity => m_client;

        #endregion


    }
}
