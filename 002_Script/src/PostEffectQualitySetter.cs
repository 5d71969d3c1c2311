/*
 * Applies the current QualityManager level to the subclass, then runs the base Start.
 */
using UnityEngine;

public abstract class PostEffectQualitySetter : PostEffectsBase
{
    public abstract void UseQualityLevel(QualityLevel currentQuality);

    public override void Start()
    {
        UseQualityLevel(VALSANEX.Singleton<QualityManager>.Instance().CurrentQualityLevel);

        base.Start();
    }
}
