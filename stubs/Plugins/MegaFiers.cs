// Stand-in for MegaFiers (plug-in): MegaBox3 and MegaModifiers, named by the game's MegaModContext only.
using UnityEngine;

public class MegaBox3
{
}

public class MegaModifiers : MonoBehaviour
{
}
