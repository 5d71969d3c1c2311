// Stand-in for Unity's standard-asset image effects (plug-in): PostEffectsBase, ColorCorrectionCurves, Vignetting, FastBloom; FastMobilePostProcessing.FastMobileBloomDOF. Plain holders, nothing is drawn.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
    // The real one checks here that the effect's shaders are supported; with no renderer there is
    // nothing to check.
    public virtual void Start()
    {
    }
}

public class ColorCorrectionCurves : PostEffectsBase
{
}

public class Vignetting : PostEffectsBase
{
    public float intensity;
}

public class FastBloom : PostEffectsBase
{
}

namespace FastMobilePostProcessing
{
    public class FastMobileBloomDOF : MonoBehaviour
    {
        public bool EnableDOF;
        public float DOFAperture;
        public float DOFFocalSize;
        public float DOFFocalLength;
        public float RadialBlurCenterX = 0.5f;
        public float RadialBlurCenterY = 0.5f;
    }
}
