/*
 * Holds an integer id as a field on a Unity component.
 */
using UnityEngine;

class DungeonNPC : MonoBehaviour
{
    public int id;
}
