/*
 * Applies one QualityLevel across rendering: shader keywords, the project's Unity quality preset,
 * every loaded quality-setter component, post-effect setters, shader LOD and, separately, screen
 * resolution. Each static setter works on its own and can be called alone. SetQualityLevel on the
 * singleton stores the level and runs five of them in a fixed order, but only when the level
 * changes. Resolution is not part of that sequence. It changes only through SetResolution, which
 * scales from the screen size read once when the class is first initialized.
 */
using UnityEngine;

public class QualityManager : VALSANEX.Singleton<QualityManager>
{
    /// <summary>
    /// Public field that SetQualityLevel compares against; assigning it directly skips applying the
    /// level, and a later SetQualityLevel with the same value then does nothing.
    /// </summary>
    public QualityLevel CurrentQualityLevel;

    /// <summary>
    /// These static initializers run once, when the type is first used, so later window or
    /// orientation changes are not reflected in them.
    /// </summary>
    private static int screenWidth = Screen.width;
    private static int screenHeight = Screen.height;
    private static int minHeight = 640;
    /// <summary>
    /// Keeps the screen's aspect ratio at the 640-pixel minimum height, e.g. 1920x1080 gives
    /// round(1920 * 640 / 1080) = round(1137.78) = 1138.
    /// </summary>
    private static int minWidth = Mathf.RoundToInt(screenWidth * (float)minHeight / screenHeight);

    public QualityLevel GetQualityLevel()
    {
        return CurrentQualityLevel;
    }

    //--------------------picture setter level-------
    public static void SetPostEffectQualitySetterLevel(QualityLevel qualityLevel)
    {
        // FindObjectsOfType returns only active objects loaded at call time, so setters spawned
        // later do not receive this level.
        PostEffectQualitySetter[] objs = UnityEngine.Object.FindObjectsOfType(typeof(PostEffectQualitySetter)) as PostEffectQualitySetter[];
        int length = objs.Length;
        for (int i = 0; i < length; ++i)
        {
            PostEffectQualitySetter mgr_ = objs[i];
            mgr_.UseQualityLevel(qualityLevel);
        }
    }

    public static void SetQualitySetterLevel(QualityLevel qualityLevel)
    {
        QualitySetterBehavior[] objs = UnityEngine.Object.FindObjectsOfType(typeof(QualitySetterBehavior)) as QualitySetterBehavior[];
        int length = objs.Length;
        for (int i = 0; i < length; ++i)
        {
            QualitySetterBehavior mgr_ = objs[i];
            mgr_.UseQualityLevel(qualityLevel);
        }
    }

    public static void SetProjectQualitySettingLevel(QualityLevel qualityLevel)
    {
        // The project preset index is the enum value minus one, and it is applied only for Low
        // through High when that index exists in QualitySettings.names. Passing true also applies
        // the expensive settings such as anti-aliasing.
        if (qualityLevel >= QualityLevel.Low && qualityLevel <= QualityLevel.High && (int)qualityLevel - 1 < QualitySettings.names.Length)
        {
            QualitySettings.SetQualityLevel((int)qualityLevel - 1, true);
        }
    }

    public static void SetShaderLOD(QualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            // Caps the LOD of every shader globally: 250, 400 or 600 for Low, Medium and High, and
            // any other value, including None, falls back to 250.
            case QualityLevel.Low:
                Shader.globalMaximumLOD = 250;
                break;
            case QualityLevel.Medium:
                Shader.globalMaximumLOD = 400;
                break;
            case QualityLevel.High:
                Shader.globalMaximumLOD = 600;
                break;
            default:
                Shader.globalMaximumLOD = 250;
                break;
        }
    }

    public static void SetResolution(QualityLevel qualityLevel)
    {
        // None leaves the resolution untouched. High, or any unlisted value, falls through the
        // switch and reapplies the full captured size.
        if (qualityLevel == QualityLevel.None) return;
        int w = screenWidth;
        int h = screenHeight;
        switch (qualityLevel)
        {
            case QualityLevel.Low:
                // Above 1280 pixels of height the image is halved, otherwise cut to two thirds,
                // and Max keeps both sides at or above the minimum. For 1920x1080, 1080 is not
                // above 1280, so Low gives max(1280, 1138) x max(720, 640) = 1280x720.
                if (screenHeight > minHeight * 2)
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth / 2f), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight / 2f), minHeight);
                }
                else
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth * 2f / 3), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight * 2f / 3), minHeight);
                }
                break;
            case QualityLevel.Medium:
                if (screenHeight > minHeight * 2)
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth / 2f), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight / 2f), minHeight);
                }
                else
                {
                    w = Mathf.Max(Mathf.RoundToInt(screenWidth * 2f / 3), minWidth);
                    h = Mathf.Max(Mathf.RoundToInt(screenHeight * 2f / 3), minHeight);
                }
                // Medium moves halfway from the Low size back to full size: for 1920x1080,
                // 1280x720 becomes 1600x900.
                w = Mathf.RoundToInt(Mathf.Lerp(w, screenWidth, 0.5f));
                h = Mathf.RoundToInt(Mathf.Lerp(h, screenHeight, 0.5f));
                break;
            case QualityLevel.High:
                break;
        }
        // Always requests fullscreen, whatever the current mode.
        Screen.SetResolution(w, h, true);
        Debug.Log("set resolution: " + w + "x" + h);
    }

    public static void SetShaderKeywordLevel(QualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            case QualityLevel.Low:
                Shader.EnableKeyword("LOW_QUALITY");
                Shader.DisableKeyword("MID_QUALITY");
                Shader.DisableKeyword("HIGH_QUALITY");
                break;
            case QualityLevel.Medium:
                Shader.DisableKeyword("LOW_QUALITY");
                Shader.EnableKeyword("MID_QUALITY");
                Shader.DisableKeyword("HIGH_QUALITY");
                break;
            // High enables MID_QUALITY as well as HIGH_QUALITY, and only LOW_QUALITY is off.
            case QualityLevel.High:
                Shader.DisableKeyword("LOW_QUALITY");
                Shader.EnableKeyword("MID_QUALITY");
                Shader.EnableKeyword("HIGH_QUALITY");
                break;
            // Any other value, including None, gets the same keywords as Low.
            default:
                Shader.EnableKeyword("LOW_QUALITY");
                Shader.DisableKeyword("MID_QUALITY");
                Shader.DisableKeyword("HIGH_QUALITY");
                break;
        }
    }

    public void SetQualityLevel(QualityLevel quality)
    {
        // Repeating the current level returns early, so none of the setters run again.
        if (quality != CurrentQualityLevel)
        {
            CurrentQualityLevel = quality;

            // Global shader keywords and the project preset go first, then per-object setters,
            // then the LOD cap.
            SetShaderKeywordLevel(CurrentQualityLevel);
            SetProjectQualitySettingLevel(CurrentQualityLevel);
            SetQualitySetterLevel(CurrentQualityLevel);
            SetPostEffectQualitySetterLevel(CurrentQualityLevel);
            SetShaderLOD(CurrentQualityLevel);
        }
    }
}
