/*
 * On Start, synchronously loads each m_resources entry by its sourcePath and parents the instance
 * under this object. It then places the instance using the entry's world position, its Euler world
 * rotation and its scale, which is applied as local scale.
 */
using UnityEngine;

public class CP_DynamicLoader : MonoBehaviour
{
////#################################################
void Start ()
{
    for( int i = 0, count = m_resources.Length; i < count; ++i)
    {
        GameObject obj = VALSANEX.ResourceMgr.SyncLoadResource( m_resources[i].sourcePath, true, false );

        // Parenting comes first, so the position and rotation set next are world values, while the
        // scale is local to this object.
        obj.transform.parent          = this.transform;
        obj.transform.position        = m_resources[i].worldPosition;
        obj.transform.rotation        = Quaternion.Euler( m_resources[i].worldRotation );
        obj.transform.localScale      = m_resources[i].scale;
    }
}


//#################################################

public DynamicResouce[]     m_resources     = new DynamicResouce[0] ;
//#################################################
};
