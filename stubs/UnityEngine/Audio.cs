// Stand-in for the Unity engine (UnityEngine): AudioClip, kept as plain state (there is no sound).
namespace UnityEngine
{
    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loading = 1,
        Loaded = 2,
        Failed = 3
    }

    public class AudioClip : Object
    {
        private AudioDataLoadState m_loadState = AudioDataLoadState.Unloaded;

        private AudioClip()
        {
        }

        public AudioDataLoadState loadState
        {
            get { return m_loadState; }
        }

        // There is no sample data to read; the clip counts as loaded.
        public bool LoadAudioData()
        {
            m_loadState = AudioDataLoadState.Loaded;
            return true;
        }
    }
}
