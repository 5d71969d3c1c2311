/*
 * Shows cumulative quality roots for a scene. The low root is always on, the mid root is added at
 * Medium, and the high root is added at High.
 */
using UnityEngine;

public class SceneQuality : QualitySetterBehavior
{
    public GameObject _lowQualityRoot;
    public GameObject _midQualityRoot;
    public GameObject _highQualityRoot;

    /// <summary>
    /// Roots left unassigned in the inspector are skipped instead of throwing.
    /// </summary>
    void _SetQualityRootActive(GameObject go, bool value)
    {
        if (go != null)
        {
            go.SetActive(value);
        }
    }

    public override void UseQualityLevel(QualityLevel qualityLevel)
    {
        switch (qualityLevel)
        {
            case QualityLevel.Medium:
                {
                    _SetQualityRootActive(_lowQualityRoot, true);
                    _SetQualityRootActive(_midQualityRoot, true);
                    _SetQualityRootActive(_highQualityRoot, false);
                    break;
                }
            case QualityLevel.High:
                {
                    _SetQualityRootActive(_lowQualityRoot, true);
                    _SetQualityRootActive(_midQualityRoot, true);
                    _SetQualityRootActive(_highQualityRoot, true);
                    break;
                }
            // Every level other than Medium and High, including Low and anything lower, keeps only
            // the low root active.
            default:
                {
                    _SetQualityRootActive(_lowQualityRoot, true);
                    _SetQualityRootActive(_midQualityRoot, false);
                    _SetQualityRootActive(_highQualityRoot, false);
                    break;
                }
        }
    }
}
