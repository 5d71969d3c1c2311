/*
 * Plays timed colour flashes on a set of registered materials by writing a keyframed colour into
 * their _FadeColor shader property every frame. An op arrives through SetFadeOp directly, or
 * through the object fade-black message when receiving is on. SetFadeOp resets the tick and builds
 * a fresh keyframe track for that op. Update samples the track until the tick passes the op's
 * duration in m_fFadeTime, then falls back to FS_NONE and stops writing, leaving the last colour
 * on the materials. Only materials passed to AddFadeMaterial are affected.
 */
using System.Collections.Generic;
using UnityEngine;

// 需求：游戏运行期，人物可以变黑变白! alpha代表亮度
public class FadeBlackCtrl : MonoBehaviour
{
    public enum FadeOP
    {
        FS_NORMAL_TO_DARK,
        FS_DARK_TO_NORMAL,
        FS_LIGHTNING,       //闪电
        FS_FIRE,            //火焰
        FS_STRENGTHEN,      //强化
        FS_WEAKEN,          //弱化
        FS_CURE,            //治疗
        FS_BRIGHT,          //变白
        FS_HAOLING,         //霍乱
        FS_NONE,            //不是技能
    }

    /// <summary>
    /// Track for the current op; FS_NONE builds none, so the previous track stays but is no longer
    /// sampled.
    /// </summary>
    private Fade                        m_kFade;
    /// <summary>
    /// Duplicates are not filtered, so a material added twice is written twice per frame.
    /// </summary>
    private List<Material>              m_kMats = new List<Material>();
    /// <summary>
    /// Seconds since the last SetFadeOp; drives both sampling and the end check.
    /// </summary>
    private float                       m_fFadeTick = 0.0f;
    // 渐变时间，状态的时间
    private float[]                     m_fFadeTime = new float[]{                                    
                             /*FS_NORMAL_TO_DARK*/ 0.25f,
                             /*FS_DARK_TO_NORMAL*/0.25f,
                                   /*FS_LIGHTNING*/5.0f, 
                                        /*FS_FIRE*/5.0f, 
                                    /*FS_STRENGTH*/5.0f, 
                                    /*FS_WEAKEN  */5.0f, 
                                        /*FS_CURE*/5.0f, 
                                      /*FS_BRIGHT*/5.0f, 
                                     /*FS_HAOLING*/5.0f, 
                                                    };

    /// <summary>
    /// Indexes m_fFadeTime by enum value, so that table must list durations in enum order; FS_NONE
    /// has no entry and is never looked up because Update skips it.
    /// </summary>
    private FadeOP                      m_eState = FadeOP.FS_NONE;
    private Color                       m_kDarkColor = new Color(0.35f, 0.35f, 0.35f, 1);

    //是否接受消息
    bool                                m_bRecvMSG           = true;

    /// <summary>
    /// Only gates message-driven ops; SetFadeOp called directly still runs when this is false.
    /// </summary>
    public void SetRecieveMSG(bool bNotFade)
    {
        m_bRecvMSG = bNotFade;
    }

	void Awake() 
	{
        MessageHelper.AddListener<FadeOP>(MessageName.MN_ObjectFadeBlack, OnMSGObjectFadeBlack);
	}

    public void AddFadeMaterial(Material mtl)
    {
        m_kMats.Add(mtl);
    }

	void OnDestroy()
	{
		MessageHelper.RemoveListener<FadeOP>(MessageName.MN_ObjectFadeBlack, OnMSGObjectFadeBlack);
	}

    // 渐变时间有限，所以需要状态机来完成
    // 闪电 0.05/明 0.03/暗 0.03/明 0.3/暗
    // 强化 0.1/明 0.1/暗
    // 治愈 0.1/明 0.1/暗
    // 变白 变黑: 经过时间，固定点为100%亮度
    // 变白、变黑会马上消失
    // 变白与变黑: 亮度变化的范围不能超过 0.5～2.0
    // 技能范围内人物的效果必须是持续变白变黑的。
    void Update()
    {
        if (m_eState != FadeOP.FS_NONE)
        {
            // 渐变，压/技能/
            // 更新状态
            updateShaderColor();
        }
    }

    private void updateShaderColor()
    {
        // 更新
        m_fFadeTick += Time.deltaTime;

        // The colour is written before the end check, so the frame that passes the limit still
        // gets one last sample. For the 0.25-second non-looping ops that sample is the final key,
        // for example exactly the dark grey after FS_NORMAL_TO_DARK.
        Color kClr = m_kFade.GetColor(m_fFadeTick);
        for (int i = 0, iend = m_kMats.Count; i < iend; ++i)
        {
            m_kMats[i].SetColor("_FadeColor", kClr);
        }

        // 超过时间=====改状态
        if (m_fFadeTick > m_fFadeTime[((int)m_eState)])
        {
            // Looping ops stop after 5 seconds at whatever colour that frame produced; nothing
            // resets the materials afterwards.
            m_eState = FadeOP.FS_NONE;
        }
    }

    /// <summary>
    /// Re-sending the op that is already playing restarts it from the beginning instead of
    /// continuing it.
    /// </summary>
    public void SetFadeOp(FadeOP eFadeOp)
    {
        // 每次设置都会从头到尾播放一遍
        m_fFadeTick		= 0.0f;
        m_eState		= eFadeOp;
        // FS_NONE has no case: the state becomes FS_NONE, Update stops writing and the current
        // colour stays on the materials.
        switch (eFadeOp)
        {
            case FadeOP.FS_NORMAL_TO_DARK:
                m_kFade = CreateNormalToDark();
		        break;
            case FadeOP.FS_DARK_TO_NORMAL:
                m_kFade = CreateDarkToNormal();
                break;
            case FadeOP.FS_LIGHTNING:
                m_kFade = CreateLightning();
                break;
            case FadeOP.FS_FIRE:
                m_kFade = CreateFire();
                break;
            case FadeOP.FS_BRIGHT:
                m_kFade = CreateBright();
                break;
            case FadeOP.FS_CURE:
                m_kFade = CreateCure();
                break;
            case FadeOP.FS_HAOLING:
                m_kFade = CreateHaoling();
                break;
            case FadeOP.FS_STRENGTHEN:
                m_kFade = CreateStrengthen();
                break;
             case FadeOP.FS_WEAKEN:
                m_kFade = CreateWeaken();
                break;
        }
    }

    void OnMSGObjectFadeBlack(FadeOP eFadeOp)
    {
        if (m_bRecvMSG)
        {
            SetFadeOp(eFadeOp);
        }
    }

    Fade CreateNormalToDark()
    {
        Fade.Data[] arrData = new Fade.Data[2] 
        {
            new Fade.Data(0.00f, Color.white),
            new Fade.Data(0.25f, m_kDarkColor),
        };
        Fade m_kFade = new Fade(false);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateDarkToNormal()
    {
        Fade.Data[] arrData = new Fade.Data[2] 
        {
            new Fade.Data(0.00f, m_kDarkColor),
            new Fade.Data(0.25f, Color.white),
        };
        Fade m_kFade = new Fade(false);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateLightning()
    {
        Fade.Data[] arrData = new Fade.Data[6] 
        {
            new Fade.Data(0.00f, new Color(2.35f, 2.35f, 0.8f, 1)),
            new Fade.Data(0.05f, new Color(0.335f, 0.35f, 1.8f, 1)),
            new Fade.Data(0.10f, new Color(5.35f, 5.35f, 6.8f, 1)),
            new Fade.Data(0.15f, new Color(0.335f, 0.35f, 4.8f, 1)),
            new Fade.Data(0.7f, new Color(0.335f, 0.35f, 4.8f, 1)),
            new Fade.Data(0.85f, new Color(5.35f, 5.35f, 6.8f, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateFire()
    {
        Fade.Data[] arrData = new Fade.Data[] 
        {
            new Fade.Data(0.0f, new Color(2.35f, 0.35f, 0.8f, 1)),
            new Fade.Data(0.2f, new Color(0.335f, 0.35f, 0.8f, 1)),
            new Fade.Data(0.5f, new Color(5.35f, 0.35f, 0.8f, 1)),
            new Fade.Data(0.9f, new Color(0.335f, 0.35f, 0.8f, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateStrengthen()
    {
        // Flips between two colours every 0.1 seconds; the loop wraps at 0.3, jumping from the
        // last key's colour to the first with no blend. Weaken, Cure and Haoling follow the same
        // pattern.
        Fade.Data[] arrData = new Fade.Data[4] 
        {
            new Fade.Data(0.0f, new Color(2f, 2f, 0, 1)),
                new Fade.Data(0.1f, new Color(1f, 1f, 1.0f, 1)),
            new Fade.Data(0.2f, new Color(2f, 2f, 0.0f, 1)),
                new Fade.Data(0.3f, new Color(1f, 1f, 1.0f, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateWeaken()
    {
        Fade.Data[] arrData = new Fade.Data[4] 
        {
            new Fade.Data(0.0f, new Color(0.165f, 1f, 1f, 1)),
                new Fade.Data(0.1f, new Color(0, 0, 1, 1)),
            new Fade.Data(0.2f, new Color(0.165f, 1f, 1f, 1)),
                new Fade.Data(0.3f, new Color(0, 0, 1, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateCure()
    {
        Fade.Data[] arrData = new Fade.Data[4] 
        {
            new Fade.Data(0.0f, new Color(0.823f, 1f, 0.165f, 1)),
                new Fade.Data(0.1f, new Color(1f, 1f, 1f, 1f)),
            new Fade.Data(0.2f, new Color(0.823f, 1f, 0.165f, 1)),
                new Fade.Data(0.3f, new Color(1f, 1f, 1f, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateHaoling()
    {
        Fade.Data[] arrData = new Fade.Data[4] 
        {
            new Fade.Data(0.0f, new Color(2f, 2f, 0, 1)),
                new Fade.Data(0.1f, new Color(1f, 1f, 0, 1f)),
            new Fade.Data(0.2f, new Color(2f, 2f, 0.0f, 1)),
                new Fade.Data(0.3f, new Color(1f, 1f, 0, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }

    Fade CreateBright()
    {
        // All three keys share one colour, so this holds it steadily for the op's 5 seconds rather
        // than flashing.
        Fade.Data[] arrData = new Fade.Data[3] 
        {
            new Fade.Data(0.0f, new Color(2, 2, 2, 1f)),
            new Fade.Data(1.0f, new Color(2, 2, 2, 1)),
            new Fade.Data(2.0f, new Color(2, 2, 2, 1)),
        };
        Fade m_kFade = new Fade(true);
        m_kFade.Init(arrData);
        return m_kFade;
    }
    ////////////////////////////////////////////////////

    public class Fade
    {
        /// <summary>
        /// When true, GetColor wraps time by the last key's time so the track repeats.
        /// </summary>
        public bool m_bLoop;
        public Fade(bool bLoop)
        {
            m_bLoop = bLoop;
        }

        /// <summary>
        /// One keyframe: the colour reached at fTime seconds; components above 1 are kept as given.
        /// </summary>
        public class Data
        {
            public float fTime;
            public Color kClr;

            public Data(float t, Color c)
            { fTime = t; kClr = c; }
        }

        /// <summary>
        /// Keys must be in ascending time order; an empty list makes GetColor throw, since it reads
        /// the last entry directly.
        /// </summary>
        List<Data> m_lsData = new List<Data>();

        /// <summary>
        /// For example, the looped lightning track ends at 0.85, so a tick of 1.0 wraps to about
        /// 0.15. With looping on, the past-end branch never runs because the remainder is always
        /// below the last time.
        /// </summary>
        public Color GetColor(float fTime)
        {
            Color kClr = Color.white;

            // loop
            if (m_bLoop)
            {
                fTime %= m_lsData[m_lsData.Count-1].fTime;
            }

            if (fTime > m_lsData[m_lsData.Count - 1].fTime)
            {
                // reach end of array. assign last value
                kClr = m_lsData[m_lsData.Count-1].kClr;
            }
            else
            {
                kClr = calcColor(fTime);
            }

            return kClr;
        }

        /// <summary>
        /// Walks every key and overwrites the result with the blend of the segment that starts
        /// there. Color.Lerp clamps its factor, so earlier segments just give their end colour, and
        /// the last segment whose start lies below fTime wins. At 0.15 on the lightning track, the
        /// segments from 0, 0.05 and 0.10 qualify, giving the 0.15 key's colour. A time at or
        /// before the first key matches nothing and returns white, not the first key's colour.
        /// </summary>
        private Color calcColor(float fTime)
        {
            Color kClr = Color.white;

            for (int i = 0; i < m_lsData.Count; i++)
            {
                if (fTime > m_lsData[i].fTime)
                {
                    // run to last member without applying when >= last time
                    if (i == m_lsData.Count - 1)
                    {
                        break;
                    }

                    kClr = Color.Lerp(m_lsData[i].kClr, m_lsData[i + 1].kClr, (fTime - m_lsData[i].fTime) / (m_lsData[i + 1].fTime - m_lsData[i].fTime));
                }
            }

            return kClr;
        }

        /// <summary>
        /// Appends, so a second call adds keys after the existing ones rather than replacing them.
        /// </summary>
        public void Init(Data[] arrData)
        {
            for (int i = 0, iend = arrData.Length; i < iend; ++i)
            {
                m_lsData.Add(arrData[i]);
            }
        }
    }
    ////////////////////////////////////////////////////
}
