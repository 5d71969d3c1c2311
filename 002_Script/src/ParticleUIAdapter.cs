/*
 * Keeps particle effects under this object in proportion to its world scale, measured by the x
 * component of its lossy scale. Start and Update both run the same check, and a change applies the
 * ratio of new to old scale. The first change walks the hierarchy, collects every ParticleSystem
 * and scales it; later changes only rescale that collected list. Because each pass multiplies the
 * current values by the ratio, the effects track the absolute scale.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用于粒子缩放的兼容处理：在叠加界面缩放时，自动缩放粒子
/// </summary>
public class ParticleUIAdapter : MonoBehaviour {

    /// <summary>
    /// lastScale 上一次记录的缩放大小
    /// scale 动态的缩放比值
    /// </summary>
    private float _lastScale = 1f, _scale = 1f;
    private bool _inited;
    private Transform _cachedTransform;

    /// <summary>
    /// 我们目前还无法判断粒子效果的状态
    /// 所以不知道什么时候缩小最好，因此
    /// 我们只能缩小原始信息
    /// </summary>
    private List<ParticleSystem> _particleSystemsOriginalInfo = new List<ParticleSystem>();

    private void Start() {
        _cachedTransform = transform;
        _AutoAdjustScale();
    }

    // Update is called once per frame
    void Update () {
        _AutoAdjustScale();
    }

    /// <summary>
    /// 自动化缩放调整
    /// </summary>
    private void _AutoAdjustScale() {        
        float scale = _cachedTransform.lossyScale.x;
        // The baseline starts at 1, so an object whose lossy scale is exactly 1 at start collects
        // nothing until its scale first changes.
        if(_lastScale != scale) {
            Debug.Log(scale);
            // This is the ratio against the last applied scale. For example, going from 1 to 0.5
            // gives 0.5, and later going from 0.5 to 0.25 gives 0.5 again, so the systems end at a
            // quarter of their first values.
            _scale = scale / _lastScale;
            if(!_inited) {
                _SetParticleEmittersScaleRecursively(gameObject.transform);
                _inited = true;
            } else {
                
                foreach(ParticleSystem p in _particleSystemsOriginalInfo)
                {
                    _ScaleParticleSystem(p,_scale);
                }
            }
            // _scale is only read during this pass by the first collection, and scale becomes the
            // baseline for the next ratio.
            _scale = 1f;
            _lastScale = scale;

        }      
    }
    
    private void _SetParticleEmittersScaleRecursively(Transform gameObjectTransform) {
        ParticleSystem particleSystem = gameObjectTransform.gameObject.GetComponent<ParticleSystem>();
        if(particleSystem != null) {
            _particleSystemsOriginalInfo.Add(particleSystem);
            _ScaleParticleSystem(particleSystem, _scale);
        }        
        for(int i = 0, count = gameObjectTransform.childCount; i < count; i++) {
            Transform child = gameObjectTransform.GetChild(i);
            _SetParticleEmittersScaleRecursively(child);
        }

    }

    /// <summary>
    /// 根据缩放处理粒子的尺寸
    /// </summary>
    /// <param name="particleSystem"></param>
    /// <param name="scale"></param>
    private void _ScaleParticleSystem(ParticleSystem particleSystem, float scale) {
        var main = particleSystem.main;


        if (main.startSize3D) {
            main.startSizeXMultiplier *= scale;
            main.startSizeYMultiplier *= scale;
            main.startSizeZMultiplier *= scale;
        } else {
            // MinMaxCurve is a struct copy, so it is changed locally and assigned back below. Only
            // its constant bounds are multiplied.
            ParticleSystem.MinMaxCurve minMaxCurveTemp = main.startSizeX;
            minMaxCurveTemp.constantMin *= scale;
            minMaxCurveTemp.constantMax *= scale;
            
            ParticleSystem.MinMaxCurve minMaxCurveTemp1 = main.startSizeY;
            minMaxCurveTemp1.constantMin *= scale;
            minMaxCurveTemp1.constantMax *= scale;
            main.startSizeX = minMaxCurveTemp;
            main.startSizeY = minMaxCurveTemp1;
        }

        ParticleSystem.MinMaxCurve startSpeedTemp = main.startSpeed;
        startSpeedTemp.constantMin *= scale;
        startSpeedTemp.constantMax *= scale;
        main.startSpeed = startSpeedTemp;

        ParticleSystem.MinMaxCurve gravityModifierTemp = main.gravityModifier;
        gravityModifierTemp.constantMax *= scale;
        gravityModifierTemp.constantMin *= scale;
        main.gravityModifier = gravityModifierTemp;

        // Module accessors return handles that write through to the particle system, so these
        // modules need no assignment back, unlike the curves above.
        var sizeBySpeedModule = particleSystem.sizeBySpeed;
        sizeBySpeedModule.range *= scale;

        var colorBySpeedModule = particleSystem.colorBySpeed;
        colorBySpeedModule.range *= scale;

        var rotationBySpeedModule = particleSystem.rotationBySpeed;
        rotationBySpeedModule.range *= scale;

        var forceOverLifetimeModule = particleSystem.forceOverLifetime;
        forceOverLifetimeModule.xMultiplier *= scale;
        forceOverLifetimeModule.yMultiplier *= scale;
        forceOverLifetimeModule.zMultiplier *= scale;        

        var velocityOverLifetimeModule = particleSystem.velocityOverLifetime;
        velocityOverLifetimeModule.xMultiplier *= scale;
        velocityOverLifetimeModule.yMultiplier *= scale;
        velocityOverLifetimeModule.zMultiplier *= scale;
    }

}
