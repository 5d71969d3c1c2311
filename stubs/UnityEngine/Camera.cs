// Stand-in for the Unity engine (UnityEngine): Camera (projection arithmetic, no rendering) and GeometryUtility.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The camera looks down its transform's forward axis; the viewport runs from (0, 0) at the lower
    // left to (1, 1) at the upper right and its z is the distance in front of the camera.
    public class Camera : Behaviour
    {
        public delegate void CameraCallback(Camera cam);

        // Called by Render() before the (absent) drawing, with the camera about to render.
        public static CameraCallback onPreRender;

        private float m_aspect = -1f;

        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public RenderTexture targetTexture;

        // Width over height of the target texture or the screen, unless set.
        public float aspect
        {
            get
            {
                if (m_aspect > 0f)
                {
                    return m_aspect;
                }
                float w = (object)targetTexture != null ? targetTexture.width : Screen.width;
                float h = (object)targetTexture != null ? targetTexture.height : Screen.height;
                return h > 0f ? w / h : 1f;
            }
            set { m_aspect = value; }
        }

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.gameObject.tag == "MainCamera")
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // The enabled cameras on active objects.
        public static Camera[] allCameras
        {
            get
            {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled)
                    {
                        list.Add(c);
                    }
                }
                return list.ToArray();
            }
        }

        // Nothing is drawn: the callbacks run and the target texture counts as created.
        public void Render()
        {
            if (onPreRender != null)
            {
                onPreRender(this);
            }
            if ((object)targetTexture != null)
            {
                targetTexture.m_created = true;
            }
        }

        private float PixelWidth
        {
            get { return (object)targetTexture != null ? targetTexture.width : Screen.width; }
        }

        private float PixelHeight
        {
            get { return (object)targetTexture != null ? targetTexture.height : Screen.height; }
        }

        // Half the height of the view at distance 1 (perspective) or in world units (orthographic).
        private float HalfHeight
        {
            get { return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return Project(position, 1f, 1f);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return Project(position, PixelWidth, PixelHeight);
        }

        // The viewport point times the given size, worked in double so that a point a whole number of
        // pixels from the centre lands on that pixel exactly.
        private Vector3 Project(Vector3 position, float width, float height)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            double hh = HalfHeight;
            double scale = orthographic ? 1.0 : local.z;
            double x = 0.5 + 0.5 * local.x / (scale * hh * aspect);
            double y = 0.5 + 0.5 * local.y / (scale * hh);
            return new Vector3((float)(x * width), (float)(y * height), local.z);
        }

        private Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Transform t = transform;
            float hh = HalfHeight;
            float scale = orthographic ? 1f : position.z;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * hh * aspect * scale, (position.y - 0.5f) * 2f * hh * scale, position.z);
            return t.position + t.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        private Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / PixelWidth, position.y / PixelHeight, position.z);
        }

        // The ray starts on the near plane and runs away from the camera.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        // The six planes of the view volume, normals inward: left, right, bottom, top, near, far.
        internal Plane[] FrustumPlanes()
        {
            Transform t = transform;
            Quaternion r = t.rotation;
            Vector3 p = t.position;
            Vector3 forward = r * Vector3.forward;
            float hh = HalfHeight;
            float hw = hh * aspect;
            Plane[] planes = new Plane[6];
            if (orthographic)
            {
                planes[0] = new Plane(r * Vector3.right, p + r * new Vector3(-hw, 0f, 0f));
                planes[1] = new Plane(r * Vector3.left, p + r * new Vector3(hw, 0f, 0f));
                planes[2] = new Plane(r * Vector3.up, p + r * new Vector3(0f, -hh, 0f));
                planes[3] = new Plane(r * Vector3.down, p + r * new Vector3(0f, hh, 0f));
            }
            else
            {
                planes[0] = new Plane(r * new Vector3(1f, 0f, hw).normalized, p);
                planes[1] = new Plane(r * new Vector3(-1f, 0f, hw).normalized, p);
                planes[2] = new Plane(r * new Vector3(0f, 1f, hh).normalized, p);
                planes[3] = new Plane(r * new Vector3(0f, -1f, hh).normalized, p);
            }
            planes[4] = new Plane(forward, p + forward * nearClipPlane);
            planes[5] = new Plane(-forward, p + forward * farClipPlane);
            return planes;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return camera.FrustumPlanes();
        }

        // False only when the box lies wholly behind one of the planes.
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center;
            Vector3 e = bounds.extents;
            foreach (Plane plane in planes)
            {
                Vector3 n = plane.normal;
                float reach = Math.Abs(n.x) * e.x + Math.Abs(n.y) * e.y + Math.Abs(n.z) * e.z;
                if (plane.GetDistanceToPoint(c) + reach < 0f)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
