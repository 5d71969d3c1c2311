/*
 * The game's sounds: one channel per AUDIO_TYPE, holding the clip it plays, whether it loops, its
 * volume and the factor the volume is reduced by; area sounds are channels tied to a GameObject and an
 * id. Banks are clips loaded ahead by name. Music (the BGM types) and the other sounds can each be
 * switched off. There is no sound output: the channels keep state.
 */
using System.Collections.Generic;
using UnityEngine;
using VALSANEX;

public class AudioPlayer : Singleton<AudioPlayer>
{
    private class Channel
    {
        public AudioClip clip;
        public bool loop;
        public bool playing;
        public bool paused;
        public float volume = 1f;
        public float factor = 1f;
    }

    private readonly Dictionary<AUDIO_TYPE, Channel> m_channels = new Dictionary<AUDIO_TYPE, Channel>();
    private readonly Dictionary<KeyValuePair<GameObject, int>, Channel> m_areaChannels = new Dictionary<KeyValuePair<GameObject, int>, Channel>();
    private readonly Dictionary<string, AudioClip> m_banks = new Dictionary<string, AudioClip>();
    private bool m_soundEnabled = true;
    private bool m_musicEnabled = true;

    // Starts the clip at path on its type's channel, in place of what the channel played; a channel whose
    // kind is switched off keeps the clip without playing it.
    public void Play(AUDIO_TYPE type, string path, bool loop = false, float volume = 1f)
    {
        Channel channel = GetChannel(type);
        Begin(channel, path, loop, IsMusic(type) ? m_musicEnabled : m_soundEnabled);
        channel.volume = volume;
    }

    public void Stop(AUDIO_TYPE type)
    {
        GetChannel(type).playing = false;
    }

    // Plays the channel's clip again after Stop.
    public void Resume(AUDIO_TYPE type)
    {
        Channel channel = GetChannel(type);
        channel.playing = channel.clip != null && (IsMusic(type) ? m_musicEnabled : m_soundEnabled);
        channel.paused = false;
    }

    // Pause holds the channel where it is; UnPause goes on from there.
    public void Pause(AUDIO_TYPE type)
    {
        GetChannel(type).paused = true;
    }

    public void UnPause(AUDIO_TYPE type)
    {
        GetChannel(type).paused = false;
    }

    // Stops the channel of the AUDIO_TYPE with that number and lets its clip go.
    public void Release(int type)
    {
        m_channels.Remove((AUDIO_TYPE)type);
    }

    // Loads the bank's clip ahead, so that playing it needs no load.
    public void Load(string bankName)
    {
        if (bankName != null && !m_banks.ContainsKey(bankName))
        {
            AudioClip clip = ResourceMgr.SyncLoadAudioClip(bankName);
            if (clip != null)
            {
                m_banks[bankName] = clip;
            }
        }
    }

    public void Release(string bankName)
    {
        if (bankName != null)
        {
            m_banks.Remove(bankName);
        }
    }

    // Plays the channel at factor × its volume (1 restores it).
    public void ReduceAudioVolume(AUDIO_TYPE type, float factor)
    {
        GetChannel(type).factor = factor;
    }

    // Every channel back to its own volume.
    public void RevertAudioVolume()
    {
        foreach (Channel channel in m_channels.Values)
        {
            channel.factor = 1f;
        }
    }

    // Forgets the area sounds of the scene before.
    public void InitAreaAudio()
    {
        m_areaChannels.Clear();
    }

    // A sound that belongs to go (a place on the map), one per id.
    public void PlayAreaAudio(GameObject go, int id, string path, bool loop)
    {
        KeyValuePair<GameObject, int> key = new KeyValuePair<GameObject, int>(go, id);
        Channel channel;
        if (!m_areaChannels.TryGetValue(key, out channel))
        {
            channel = new Channel();
            m_areaChannels[key] = channel;
        }
        Begin(channel, path, loop, m_soundEnabled);
    }

    public void StopAreaAudio(GameObject go, int id)
    {
        m_areaChannels.Remove(new KeyValuePair<GameObject, int>(go, id));
    }

    // Switching a kind off stops its channels; switched on, only the sounds played afterwards play.
    public void EnableSound(bool enable)
    {
        m_soundEnabled = enable;
        if (!enable)
        {
            foreach (KeyValuePair<AUDIO_TYPE, Channel> pair in m_channels)
            {
                pair.Value.playing &= IsMusic(pair.Key);
            }
            m_areaChannels.Clear();
        }
    }

    // Music switched back on goes on with the looping tunes it stopped.
    public void EnableMusic(bool enable)
    {
        m_musicEnabled = enable;
        foreach (KeyValuePair<AUDIO_TYPE, Channel> pair in m_channels)
        {
            if (IsMusic(pair.Key))
            {
                pair.Value.playing = enable && pair.Value.clip != null && (pair.Value.loop || pair.Value.playing);
            }
        }
    }

    private void Begin(Channel channel, string path, bool loop, bool enabled)
    {
        AudioClip clip = null;
        channel.clip = path == null || m_banks.TryGetValue(path, out clip) ? clip : ResourceMgr.SyncLoadAudioClip(path);
        channel.loop = loop;
        channel.paused = false;
        channel.playing = enabled && channel.clip != null;
    }

    private static bool IsMusic(AUDIO_TYPE type)
    {
        return type == AUDIO_TYPE.AT_SCENE_BGM || type == AUDIO_TYPE.AT_UI_BGM || type == AUDIO_TYPE.AT_LOGIN_BGM;
    }

    private Channel GetChannel(AUDIO_TYPE type)
    {
        Channel channel;
        if (!m_channels.TryGetValue(type, out channel))
        {
            channel = new Channel();
            m_channels[type] = channel;
        }
        return channel;
    }
}
