/*
 * On a wild-city building of the tiled world map (TiledPool sets it up each time the building is
 * shown): the flag of the kingdom that holds it, the fire effect while it burns, and the damaged look.
 */
using UnityEngine;

public class UIWildCityKingdomController : MonoBehaviour
{
    /// <summary>One flag per kingdom; kingdom index i shows flag i - 1, 0 shows none.</summary>
    public GameObject[] kingdomFlags = new GameObject[0];
    public GameObject damagedObject;

    private GameObject m_fire;
    private string m_firePath;

    public int KingdomIndex { get; private set; }
    public bool IsFiring { get; private set; }
    public bool IsDamaged { get; private set; }

    public void OnKingdomUILoad(int kingdomIndex)
    {
        KingdomIndex = kingdomIndex;
        for (int i = 0; i < kingdomFlags.Length; ++i)
        {
            if (kingdomFlags[i] != null)
            {
                kingdomFlags[i].SetActive(i == kingdomIndex - 1);
            }
        }
    }

    public void FireBuilding(bool fire, string fxPath)
    {
        IsFiring = fire;
        if (fire && !string.IsNullOrEmpty(fxPath) && (m_fire == null || m_firePath != fxPath))
        {
            if (m_fire != null)
            {
                Destroy(m_fire);
            }
            m_fire = VALSANEX.ResourceMgr.SyncLoadResource(fxPath, true, true);
            m_firePath = fxPath;
            if (m_fire != null)
            {
                m_fire.transform.parent = transform;
                m_fire.transform.localPosition = Vector3.zero;
            }
        }
        if (m_fire != null)
        {
            m_fire.SetActive(fire);
        }
    }

    public void SetDamage(bool damaged)
    {
        IsDamaged = damaged;
        if (damagedObject != null)
        {
            damagedObject.SetActive(damaged);
        }
    }
}
