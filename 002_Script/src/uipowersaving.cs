/*
 * While this object exists, the frame-rate target drops to 15, 20 or 10 by quality level and scene
 * music is reduced to 0.3; OnDestroy restores the saved rate and calls again with 1.0.
 */
using UnityEngine;

public class UIPowerSaving : MonoBehaviour {	
	private int framerate = 30;
	// Use this for initialization
	void Start () {
		framerate = Application.targetFrameRate;
		switch (QualityManager.Instance().CurrentQualityLevel)
		{
			case QualityLevel.Medium:
				Application.targetFrameRate = 15;
				break;
			case QualityLevel.High:
				Application.targetFrameRate = 20;
				break;
			default:
				 Application.targetFrameRate = 10;
				break;
		}
        AudioPlayer.Instance().ReduceAudioVolume(AUDIO_TYPE.AT_SCENE_BGM, 0.3f);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnDestroy()
	{
		Application.targetFrameRate = framerate;
        AudioPlayer.Instance().ReduceAudioVolume(AUDIO_TYPE.AT_SCENE_BGM, 1.0f);
	}
}
