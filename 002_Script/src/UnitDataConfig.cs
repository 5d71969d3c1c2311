/*
 * Per-model number arrays; Unit reads a lone float as its ranged-attack firing time.
 */
using UnityEngine;

class UnitDataConfig : MonoBehaviour
{
	public UnitDataConfig()
	{}
	public float[] m_kFloatData;
	public int[] m_kIntData;
};
