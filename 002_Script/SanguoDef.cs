/*
 * Game-wide battle and input constants.
 */
public static class SanguoDef
{
    /// <summary>Melee reach of a soldier in tenths of a world unit (soldiers strike within ×10).</summary>
    public static float ms_fMinAttackDist = 0.3f;

    /// <summary>Whether touches may drive the world cameras (cleared while a modal view owns input).</summary>
    public static bool ms_bTouchEnabled = true;

    public static bool canTouch()
    {
        return ms_bTouchEnabled;
    }
}
