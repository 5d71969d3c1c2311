/*
 * Holds skill camera settings on an object, plus one default set built from the SkillParams
 * constructor values.
 */
using UnityEngine;

//技能摄像机参数结构
[System.Serializable]
public class SkillParams
{
	public SkillParams()
	{
		m_kCamPos = new Vector3(-78.54129f, 43.2f, -56.07903f);
		m_kCamRot = new Vector3(32.2f, 58.7f, 359.8421f);
		m_fCamFov = 60;
		m_fCamSpeed = 1;
		m_fSkillDescTimeLength = 1.5f;
	}
	public Vector3 m_kCamPos;
	public Vector3 m_kCamRot ;
	public float m_fCamSpeed;
	public float m_fCamFov;
	public float m_fSkillDescTimeLength;
}

//技能摄像机参数
public class SkillParamsConfig : MonoBehaviour 
{
	public SkillParams m_kSkillParam;
	/// <summary>
	/// Every caller gets this same instance, so editing its fields changes the default for all of
	/// them.
	/// </summary>
	private static SkillParams S_DEFAULT_PARAM = new SkillParams();
	public static SkillParams GetDefaultSkillParam()
	{
		return S_DEFAULT_PARAM;
	}
}
