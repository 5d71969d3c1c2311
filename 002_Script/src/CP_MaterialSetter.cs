/*
 * Swaps the shared material on every Renderer under this object to lowMat, midMat or highMat for
 * the current quality level.
 */
using UnityEngine;

class CP_MaterialSetter : QualitySetterBehavior
{
    public Material       lowMat;
    public Material       midMat;
    public Material       highMat;

    public override void UseQualityLevel(QualityLevel currentQuality)
    {
        // The level comes from QualityManager's current level, not from the currentQuality
        // argument. Levels other than Medium and High fall back to lowMat.
        QualityLevel qualityLevel = VALSANEX.Singleton<QualityManager>.Instance().CurrentQualityLevel;
        Renderer[] rendererArr = GetComponentsInChildren<Renderer>();
        for (int j = 0, jmax = rendererArr.Length; j < jmax; j++)
        {
            Material mat = lowMat;
            if (qualityLevel == QualityLevel.Medium)
            {
                mat = midMat;
            }
            else if (qualityLevel == QualityLevel.High)
            {
                mat = highMat;
            }

            // A null material for the chosen level leaves that renderer's material unchanged.
            if (mat != null)
            {
                rendererArr[j].sharedMaterial = mat;
            }
        }
    }

}
