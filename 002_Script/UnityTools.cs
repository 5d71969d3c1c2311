/*
 * Scene helpers of the game: hierarchy search, layers and materials, animation replay, the camera's
 * focal point on a horizontal plane and the ground it sees, random spots and facing, picking under
 * the pointer, and type lookup by name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class UnityTools
{
    /// <summary>Where objects go that have no place; compared against to tell "no position".</summary>
    public static readonly Vector3 S_INVALID_POS = new Vector3(-10000f, -10000f, -10000f);

    private const float PICK_DISTANCE = 100000f;

    private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

    //---------------------------------------------------------------- hierarchy

    /// <summary>A new empty object under the parent, at its origin, on its layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>The child at that name or path ("a/b") below the object, or null.</summary>
    public static GameObject FindChild(GameObject parent, string name)
    {
        Transform t = parent.transform.Find(name);
        return t == null ? null : t.gameObject;
    }

    /// <summary>The first descendant of that name, depth first, or null.</summary>
    public static GameObject FindRecursive(GameObject parent, string name)
    {
        Transform root = parent.transform;
        for (int i = 0; i < root.childCount; i++)
        {
            Transform child = root.GetChild(i);
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = FindRecursive(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void SetLayerRecursively(GameObject go, int layer)
    {
        go.layer = layer;
        Transform t = go.transform;
        for (int i = 0; i < t.childCount; i++)
        {
            SetLayerRecursively(t.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>Every distinct shared material of the renderers, in the order met.</summary>
    public static Material[] FindAllSharedMaterials(SkinnedMeshRenderer[] renderers)
    {
        List<Material> materials = new List<Material>();
        foreach (SkinnedMeshRenderer renderer in renderers)
        {
            foreach (Material material in renderer.sharedMaterials)
            {
                if (material != null && !materials.Contains(material))
                {
                    materials.Add(material);
                }
            }
        }
        return materials.ToArray();
    }

    //---------------------------------------------------------------- animation

    /// <summary>Plays the object's first animation state again from its start at that speed.</summary>
    public static void ReplayAnimatioinForwards(GameObject go, float speed)
    {
        Replay(go, speed, false);
    }

    /// <summary>Plays the object's first animation state from its end back to its start.</summary>
    public static void ReplayAnimatioinBackwards(GameObject go, float speed)
    {
        Replay(go, speed, true);
    }

    private static void Replay(GameObject go, float speed, bool backwards)
    {
        Animation anim = go.GetComponent<Animation>();
        if (anim == null)
        {
            return;
        }
        foreach (AnimationState state in anim)
        {
            anim.Play(state.name);
            state.speed = backwards ? -speed : speed;
            state.time = backwards ? state.length : 0f;
            return;
        }
    }

    //---------------------------------------------------------------- camera and ground

    /// <summary>Where the camera's view axis meets the horizontal plane at height y.</summary>
    public static Vector3 CalFocalPos(Camera camera, float y = 0f)
    {
        Transform t = camera.transform;
        return PointAtHeight(t.position, t.forward, y);
    }

    /// <summary>Where the view axis of a camera at pos with rotation euler meets the plane at height y.</summary>
    public static Vector3 CalFocalPos(Vector3 pos, Vector3 euler, float y)
    {
        return PointAtHeight(pos, Quaternion.Euler(euler) * Vector3.forward, y);
    }

    /// <summary>Where a camera with rotation euler stands, height above the focal point it looks at.</summary>
    public static Vector3 CalPosByFocalPos(Vector3 euler, Vector3 focal, float height)
    {
        return FromFocal(Quaternion.Euler(euler) * Vector3.forward, focal, height);
    }

    /// <summary>As above with the rotation of the transform.</summary>
    public static Vector3 CalPosByFocalPos(Transform transform, Vector3 focal, float height)
    {
        return FromFocal(transform.forward, focal, height);
    }

    /// <summary>The world point in the main camera's viewport (0..1 across the view, z the depth).</summary>
    public static Vector3 GetViewportPosition(Vector3 position)
    {
        return Camera.main.WorldToViewportPoint(position);
    }

    /// <summary>The box on the plane at height y around what the camera's four view corners see;
    /// corners that look above the horizon are left out.</summary>
    public static Bounds CalFrustumIntersectPlaneBox(Camera camera, float y)
    {
        Vector3 min = new Vector3(float.MaxValue, y, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, y, float.MinValue);
        bool any = false;
        for (int i = 0; i < 4; i++)
        {
            Ray ray = camera.ViewportPointToRay(new Vector3(i % 2, i / 2, 0f));
            Vector3 p;
            if (RayToHeight(ray, y, out p))
            {
                min = new Vector3(Mathf.Min(min.x, p.x), y, Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), y, Mathf.Max(max.z, p.z));
                any = true;
            }
        }
        if (!any)
        {
            return new Bounds(CalFocalPos(camera, y), Vector3.zero);
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Width (x) and depth (z) of CalFrustumIntersectPlaneBox.</summary>
    public static Vector2 CalFrustumIntersectSize(Camera camera, float y)
    {
        Vector3 size = CalFrustumIntersectPlaneBox(camera, y).size;
        return new Vector2(size.x, size.z);
    }

    private static Vector3 PointAtHeight(Vector3 origin, Vector3 dir, float y)
    {
        // A level axis never meets the plane: the division gives infinities or NaN, which callers test.
        return origin + dir * ((y - origin.y) / dir.y);
    }

    private static Vector3 FromFocal(Vector3 dir, Vector3 focal, float height)
    {
        return focal + dir * (height / dir.y);
    }

    private static bool RayToHeight(Ray ray, float y, out Vector3 point)
    {
        float distance = (y - ray.origin.y) / ray.direction.y;
        point = ray.origin + ray.direction * distance;
        return distance >= 0f && !float.IsInfinity(distance) && !float.IsNaN(distance);
    }

    //---------------------------------------------------------------- placement

    /// <summary>A random point on the ground around the target, at most radius away.</summary>
    public static Vector3 GetRandomPositionAroundTarget(Transform target, float radius)
    {
        Vector2 offset = UnityEngine.Random.insideUnitCircle * radius;
        return target.position + new Vector3(offset.x, 0f, offset.y);
    }

    /// <summary>Turns src about the vertical axis to face target.</summary>
    public static void AdjustSrcOrientationToTargart(Transform src, Transform target)
    {
        Vector3 dir = target.position - src.position;
        dir.y = 0f;
        if (dir.sqrMagnitude > 1e-6f)
        {
            src.rotation = Quaternion.LookRotation(dir);
        }
    }

    //---------------------------------------------------------------- picking under the pointer

    /// <summary>An NPC (layer NPC) under the pointer: its hit point and object.</summary>
    public static bool GetPickByNpc(out Vector3 point, out GameObject go)
    {
        return PickOnLayer((int)EnumDefines.ELayer.NPC, out point, out go);
    }

    /// <summary>Walkable ground (the colliders on that layer) under the pointer.</summary>
    internal static bool GetPickByNavMesh(out Vector3 point, EnumDefines.ELayer layer)
    {
        GameObject go;
        return PickOnLayer((int)layer, out point, out go);
    }

    /// <summary>Where the pointer's ray meets the horizontal plane at that height.</summary>
    public static bool GetPickByPlane(out Vector3 point, float height)
    {
        point = Vector3.zero;
        Camera camera = Camera.main;
        return camera != null && RayToHeight(camera.ScreenPointToRay(Input.mousePosition), height, out point);
    }

    /// <summary>The object on that layer (an index, not a mask) under the pointer.</summary>
    public static bool GetPickedGameObject(int layer, out GameObject go)
    {
        Vector3 point;
        return PickOnLayer(layer, out point, out go);
    }

    private static bool PickOnLayer(int layer, out Vector3 point, out GameObject go)
    {
        point = Vector3.zero;
        go = null;
        Camera camera = Camera.main;
        if (camera == null)
        {
            return false;
        }
        RaycastHit hit;
        if (!Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out hit, PICK_DISTANCE, 1 << layer))
        {
            return false;
        }
        point = hit.point;
        go = hit.transform.gameObject;
        return true;
    }

    //---------------------------------------------------------------- types

    /// <summary>The type of that full name ("Namespace.Name", nested types also "Outer.Inner") in any
    /// loaded assembly, or null.</summary>
    public static Type GetType(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        Type type;
        if (s_types.TryGetValue(name, out type))
        {
            return type;
        }
        string nested = name.Replace('.', '+');
        foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
        {
            type = assembly.GetType(name);
            if (type == null)
            {
                for (int dot = name.LastIndexOf('.'); type == null && dot > 0; dot = name.LastIndexOf('.', dot - 1))
                {
                    type = assembly.GetType(name.Substring(0, dot) + nested.Substring(dot));
                }
            }
            if (type != null)
            {
                s_types[name] = type;
                return type;
            }
        }
        return null;
    }

    /// <summary>As GetType, also taking engine type names without "UnityEngine." (e.g. "BoxCollider").</summary>
    public static Type GetTypeByName(string name)
    {
        return GetType(name) ?? GetType("UnityEngine." + name);
    }

    //---------------------------------------------------------------- bounds

    /// <summary>The world box around the meshes of the object and its children (its position alone when
    /// it has none).</summary>
    public static Bounds CalcWorldBound(GameObject go)
    {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        foreach (MeshFilter filter in go.GetComponentsInChildren<MeshFilter>())
        {
            foreach (Vector3 v in filter.mesh.vertices)
            {
                Vector3 p = filter.transform.TransformPoint(v);
                min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
                max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
                any = true;
            }
        }
        if (!any)
        {
            return new Bounds(go.transform.position, Vector3.zero);
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    /// <summary>Where a world point shows on the UI: its screen point under the main camera, taken
    /// into the UI camera's world at depth 0.</summary>
    public static Vector3 GetUIPosition(Vector3 position)
    {
        Vector3 screen = Camera.main.WorldToScreenPoint(position);
        screen.z = 0f;
        return UICamera.currentCamera.ScreenToWorldPoint(screen);
    }
}
