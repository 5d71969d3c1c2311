/*
 * Plays the UI open sound when started and the UI close sound when destroyed, both on the UI
 * open/close audio type.
 */
using UnityEngine;

public class CP_FullScreenAudio : MonoBehaviour {
    void Start()
    {
        AudioPlayer.Instance().Play(AUDIO_TYPE.AT_UI_OPEN_CLOSE, "Audio/UI/UIOpen");
    }

    void OnDestroy()
    {
        AudioPlayer.Instance().Play( AUDIO_TYPE.AT_UI_OPEN_CLOSE , "Audio/UI/UIClose");
    }
}
