/*
 * When _playLogoAudio is set, plays the logo clip on the scene BGM audio type at Start and calls
 * Release(0) on the audio player when destroyed.
 */
using UnityEngine;

public class CP_LogoCtrl : MonoBehaviour {
    public float _logoShowDuration;
    public bool _playLogoAudio = true;
	// Use this for initialization
	void Start ()
    {
        if (_playLogoAudio) AudioPlayer.Instance().Play(AUDIO_TYPE.AT_SCENE_BGM, "ForceBuildIn/audio_logo", false);
	}

    void OnDestroy()
    {
        if (_playLogoAudio) AudioPlayer.Instance().Release(0);
    }
}
