/*
 * LODCtrl for a marching character, with its own switch: also hidden while it stands at its birth
 * point when hideInBornPos is set.
 */
using UnityEngine;

public class CharacterLODCtrl : LODCtrl
{
    private static bool s_enabled = true;

    public Vector3 bornPos;
    public bool hideInBornPos;

    public static new void EnableLOD()
    {
        s_enabled = true;
    }

    public static new void DisableLOD()
    {
        s_enabled = false;
    }

    protected override bool IsLODEnabled()
    {
        return s_enabled;
    }

    protected override bool ShouldShow(Vector3 focal)
    {
        Vector3 fromBorn = transform.position - bornPos;
        fromBorn.y = 0f;
        if (hideInBornPos && fromBorn.sqrMagnitude < 0.01f)
        {
            return false;
        }
        return base.ShouldShow(focal);
    }
}
