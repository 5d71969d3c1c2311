/*
 * Empty MonoBehaviour in the TiledMap namespace, with no fields or methods.
 */
using UnityEngine;

namespace TiledMap
{
    public class TiledDebugDrawer : MonoBehaviour
    {
    }
}
