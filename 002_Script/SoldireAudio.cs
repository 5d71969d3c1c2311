/*
 * The sound of a marching or fighting troop, on the audio prefab each warrior takes from the
 * battle's resource pool. Troops share one AudioPlayer channel per militype (AT_WARRIOR_TEMP..3,
 * which Battlefield releases after the battle): PlaySound loops an action's clip
 * (Audio/Battle/<name>) there; SetVolume and SetActive turn it down or off.
 */
using UnityEngine;

public class SoldireAudio : MonoBehaviour
{
    private AUDIO_TYPE m_eChannel = AUDIO_TYPE.AT_WARRIOR_TEMP3;
    private bool m_bActive = true;

    public void Init(EMILITYPE mili)
    {
        m_eChannel = mili >= EMILITYPE.MT_QIANG && mili <= EMILITYPE.MT_QI
            ? AUDIO_TYPE.AT_WARRIOR_TEMP + (mili - EMILITYPE.MT_QIANG)
            : AUDIO_TYPE.AT_WARRIOR_TEMP3;
        m_bActive = true;
    }

    public void PlaySound(string audioName)
    {
        if (!m_bActive)
        {
            return;
        }
        if (string.IsNullOrEmpty(audioName))
        {
            AudioPlayer.Instance().Release((int)m_eChannel);
            return;
        }
        AudioPlayer.Instance().Play(m_eChannel, "Audio/Battle/" + audioName, true);
    }

    public void SetVolume(float volume)
    {
        AudioPlayer.Instance().ReduceAudioVolume(m_eChannel, volume);
    }

    public void SetActive(bool active)
    {
        m_bActive = active;
        if (!active)
        {
            AudioPlayer.Instance().Release((int)m_eChannel);
        }
    }
}
