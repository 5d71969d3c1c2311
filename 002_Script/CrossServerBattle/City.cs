/*
 * A city of the cross-server battle map (placed in the scene): its id, the cities a road leads to,
 * and whether it is shown.
 */
using UnityEngine;

namespace CrossServerBattle
{
    public class City : MonoBehaviour
    {
        public int cityId;
        public int[] linkedCities = new int[0];

        public bool IsVisible { get; private set; } = true;

        public void SetVisible(bool visible)
        {
            IsVisible = visible;
            foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
            {
                r.enabled = visible;
            }
        }
    }
}
