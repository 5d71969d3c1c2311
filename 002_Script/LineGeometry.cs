/*
 * A flat textured strip from one point to another (march lines of the world map, level lines from
 * GeometryExport2Lua): one quad of the given width lying across the up axis, its texture repeated
 * uvScale times per unit of length and scrolled along the line at speed units per second, so a
 * dashed or arrowed material seems to move from start to end. DestroyLine removes it.
 */
using UnityEngine;

public class LineGeometry
{
    GameObject m_line;

    public LineGeometry(Vector3 start, Vector3 end, float width, float speed, float uvScale, Material material, GameObject parent)
    {
        m_line = new GameObject("LineGeometry");
        if (parent != null)
        {
            m_line.transform.parent = parent.transform;
        }

        Vector3 dir = end - start;
        dir.y = 0f;
        Vector3 side = Vector3.Cross(Vector3.up, dir.normalized) * (width * 0.5f);
        float length = (end - start).magnitude * uvScale;

        Mesh mesh = new Mesh();
        mesh.vertices = new Vector3[] { start - side, start + side, end - side, end + side };
        mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, length), new Vector2(1f, length) };
        mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3 };
        mesh.RecalculateBounds();
        m_line.AddComponent<MeshFilter>().mesh = mesh;
        m_line.AddComponent<MeshRenderer>().sharedMaterial = material;

        if (speed != 0f)
        {
            Scroller scroller = m_line.AddComponent<Scroller>();
            scroller.speed = speed * uvScale;
            scroller.length = length;
        }
    }

    public void DestroyLine()
    {
        if (m_line != null)
        {
            Object.Destroy(m_line);
            m_line = null;
        }
    }

    // Moves the texture along the line each frame by rewriting the v coordinates.
    class Scroller : MonoBehaviour
    {
        public float speed;
        public float length;
        float m_offset;

        void Update()
        {
            m_offset = Mathf.Repeat(m_offset - speed * Time.deltaTime, 1f);
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            mesh.uv = new Vector2[] { new Vector2(0f, m_offset), new Vector2(1f, m_offset), new Vector2(0f, m_offset + length), new Vector2(1f, m_offset + length) };
        }
    }
}
