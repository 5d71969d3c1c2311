/*
 * Base state for fixed arrow towers that shows damage from the group's HP ratio. The three stages
 * start below 0.7, 0.35 and 0.02 of HP and only ever rise, and each plays its animation once. The
 * first stage also loads a broken-scene effect, unless the tower has no model. Enter resets the
 * stage to 0.
 */
using UnityEngine;

//! 固定箭塔状态基类
public class StaticArrowFSMBase : FSMState
{
    // 损坏等级
    private int m_nDamageLevel = 0;
    // 损坏特效
    private GameObject m_kEffect = null; 

    // 是否为空模型
    private bool m_isNULLModel = false;

    // 构造函数
    public StaticArrowFSMBase(StateID eID, FSMControl kControl, bool isNullModel)
        : base(eID, kControl)
    {
        m_isNULLModel = isNullModel;
    }

    //! 进入时
    public override void Enter()
    {
		// 损坏等级设为0：正常状态
		m_nDamageLevel = 0;
    }

	//! 更新
    public override void Update(float fDelta)
    {
        Unit kUnit = (Unit)m_kControl;
		
        // 获取当前生命条剩余比例
        float fHpRatio = kUnit.GetWarrior().GetCurHPRatio();

        // 最高损坏等级设为3：毁灭状态
        if (fHpRatio < 0.02f && m_nDamageLevel < 3)
        {
            kUnit.PlayAnim("die03", false, true, false, false);
            m_nDamageLevel = 3;
        }
        else if (fHpRatio < 0.35f && m_nDamageLevel < 2)
        {
            kUnit.PlayAnim("die02", false, true, false, false);
            m_nDamageLevel = 2;
        }
        else if (fHpRatio < 0.7f && m_nDamageLevel == 0)
        {
            kUnit.PlayAnim("die01", false, true, false, false);
            m_nDamageLevel = 1;
        
            // 创建摔碎特效，置于箭塔地表	
            if (!m_isNULLModel)
            {
                // The loaded object is kept in m_kEffect, and the null check keeps a failed load
                // from being positioned.
                m_kEffect = VALSANEX.ResourceMgr.SyncLoadResource("Fx/Battle/Fx_Scene_broken_T", true, true);
                if (null != m_kEffect)
                {
                    Vector3 pos = kUnit.GetPos();                    
                    // The effect is placed at the tower's x and z but at a fixed height of 20.
                    m_kEffect.transform.position = new Vector3(pos.x, 20.0f, pos.z);
                }
            }
        }
    }
}
