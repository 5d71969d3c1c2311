/*
 * One scene piece that CP_DynamicLoader loads at start: the resource path and where it goes in the world.
 */
using UnityEngine;

[System.Serializable]
public class DynamicResouce
{
    public string sourcePath;
    public Vector3 worldPosition;
    public Vector3 worldRotation;
    public Vector3 scale = Vector3.one;
}
