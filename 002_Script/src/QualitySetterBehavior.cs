/*
 * Subclasses apply QualityManager's current quality level once, when Unity calls Start.
 */
using UnityEngine;

public abstract class QualitySetterBehavior : MonoBehaviour
{
    public abstract void UseQualityLevel(QualityLevel currentQuality);

    public virtual void Start()
    {
        UseQualityLevel(VALSANEX.Singleton<QualityManager>.Instance().CurrentQualityLevel);
    }
}
