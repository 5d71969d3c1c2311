/*
 * A flat unit quad on the XZ plane, centred on its object, facing up (the placement grid's cells).
 */
using UnityEngine;

namespace VALSANEX.Geometries
{
    public static class Quad
    {
        public static GameObject CreateQuadObject(Material material)
        {
            Mesh mesh = new Mesh();
            mesh.vertices = new Vector3[]
            {
                new Vector3(-0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f),
                new Vector3(0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, -0.5f)
            };
            mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
            mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

            GameObject go = new GameObject("Quad");
            go.AddComponent<MeshFilter>().mesh = mesh;
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            return go;
        }
    }
}
