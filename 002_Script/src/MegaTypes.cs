/*
 * Declares options shared by mesh modifiers: axes, blend, interpolation, job kinds, channel flags,
 * normal methods, repeat modes, weights and a context struct.
 */
using UnityEngine;

public enum MegaAxis
{
    X = 0,
    Y = 1,
    Z = 2,
}

public enum MegaBlendAnimMode
{
    Replace = 0,
    Additive = 1,
}

public enum MegaInterpMethod
{
    None = 0,
    Linear = 1,
    Bez = 2,
}

public enum MegaJobType
{
    Modifier = 0,
    FaceNormalCalc = 1,
    VertexNormalCalc = 2,
    FaceTangentCalc = 3,
    VertexTangentCalc = 4,
}

public enum MegaModChannel
{
    /// <summary>
    /// Each channel is one bit, so Verts | UV = 3. All is 32767, the low 15 bits, and so covers
    /// every named channel.
    /// </summary>
    None = 0,
    Verts = 1,
    UV = 2,
    UV1 = 4,
    UV2 = 8,
    Normals = 16,
    Tris = 32,
    Col = 64,
    Selection = 128,
    All = 32767,
}

public struct MegaModContext
{
    public MegaBox3 bbox;
    public Vector3 Offset;
    /// <summary>
    /// Being a struct, a copy of the context still shares the mod and go references.
    /// </summary>
    public MegaModifiers mod;
    public GameObject go;
}

public enum MegaNormalMethod
{
    Unity = 0,
    Mega = 1,
}

public enum MegaRepeatMode
{
    Loop = 0,
    Clamp = 1,
    PingPong = 2,
    None = 3,
}

public enum MegaWeightChannel
{
    Red = 0,
    Green = 1,
    Blue = 2,
    Alpha = 3,
    None = 4,
}
