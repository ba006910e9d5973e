// Stand-in for UnityEngine.Camera (no rendering: its projection is computed for real so that screen, viewport and world points
// convert as in Unity), Plane and GeometryUtility (frustum tests for "is it on screen").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    [StandIn.System]
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Live = new List<Camera>();

        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] float m_Near = 0.3f;
        [SerializeField] float m_Far = 1000f;
        [SerializeField] Color m_Background = Color.black;
        [SerializeField] int m_CullingMask = -1;
        [SerializeField] float m_Depth;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);

        static Camera()
        {
            Runtime.s_ResetHandlers.Add(() => s_Live.Clear());
        }

        internal override void StandInEnable() => s_Live.Add(this);
        internal override void StandInDisable() => s_Live.Remove(this);

        public static Camera main => s_Live.Where(c => !c.m_Destroyed && c.CompareTag("MainCamera")).OrderByDescending(c => c.m_Depth).FirstOrDefault();
        /// <summary>
        /// Always main here; in Unity current is the camera now rendering and null outside
        /// rendering.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => s_Live.Where(c => !c.m_Destroyed).ToArray();
        public static int allCamerasCount => allCameras.Length;

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public Color backgroundColor { get => m_Background; set => m_Background = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public float depth { get => m_Depth; set => m_Depth = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public RenderTexture targetTexture { get; set; }
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; }
        public int pixelWidth => (int)(Screen.width * m_Rect.width);
        public int pixelHeight => (int)(Screen.height * m_Rect.height);
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;
        /// <summary>
        /// Starts at 0,0 whatever rect's x and y; Unity offsets pixelRect by the viewport rect's
        /// position.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
        /// <summary>
        /// The setter is ignored, so aspect always follows the pixel size; in Unity setting it
        /// fixes a custom aspect until ResetAspect.
        /// </summary>
        public float aspect { get => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; set { } }
        /// <summary>
        /// Always zero here; Unity reports the camera's movement speed.
        /// </summary>
        public Vector3 velocity => Vector3.zero;

        float HalfHeightAt(float distance) => m_Orthographic ? m_OrthographicSize : Math.Abs(distance) * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Vector3 s = transform.lossyScale;
            local = Vector3.Scale(local, s);
            float hh = HalfHeightAt(local.z), hw = hh * aspect;
            return new Vector3(0.5f + local.x / (2f * hw), 0.5f + local.y / (2f * hh), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        public Vector3 ScreenToViewportPoint(Vector3 position) => new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        public Vector3 ViewportToScreenPoint(Vector3 position) => new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
        /// <summary>
        /// Rays point along the camera's forward even in perspective; Unity's perspective rays
        /// spread out from the camera through the point.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(ScreenToWorldPoint(new Vector3(pos.x, pos.y, m_Near)), transform.forward);
        public Ray ViewportPointToRay(Vector3 pos) => new Ray(ViewportToWorldPoint(new Vector3(pos.x, pos.y, m_Near)), transform.forward);
        /// <summary>
        /// Nothing is drawn here, unlike Unity.
        /// </summary>
        public void Render() { }
        public void ResetAspect() { }
    }

    public struct Plane
    {
        Vector3 m_Normal;
        float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }

        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0f;

        public bool Raycast(Ray ray, out float enter)
        {
            float vdot = Vector3.Dot(ray.direction, m_Normal);
            float ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Mathf.Approximately(vdot, 0f)) { enter = 0f; return false; }
            enter = ndot / vdot;
            return enter > 0f;
        }
    }

    public static class GeometryUtility
    {
        /// <summary>The camera's frustum as six planes facing inward: left, right, bottom, top, near, far.</summary>
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            var planes = new Plane[6];
            CalculateFrustumPlanes(camera, planes);
            return planes;
        }

        public static void CalculateFrustumPlanes(Camera camera, Plane[] planes)
        {
            Transform t = camera.transform;
            Vector3 pos = t.position, right = t.right, up = t.up, fwd = t.forward;
            float hh = camera.orthographic ? camera.orthographicSize : 0f, hw = hh * camera.aspect;
            if (camera.orthographic)
            {
                planes[0] = new Plane(right, pos - right * hw);
                planes[1] = new Plane(-right, pos + right * hw);
                planes[2] = new Plane(up, pos - up * hh);
                planes[3] = new Plane(-up, pos + up * hh);
            }
            else
            {
                float tanV = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad), tanH = tanV * camera.aspect;
                planes[0] = new Plane((right + fwd * tanH).normalized, pos);
                planes[1] = new Plane((-right + fwd * tanH).normalized, pos);
                planes[2] = new Plane((up + fwd * tanV).normalized, pos);
                planes[3] = new Plane((-up + fwd * tanV).normalized, pos);
            }
            planes[4] = new Plane(fwd, pos + fwd * camera.nearClipPlane);
            planes[5] = new Plane(-fwd, pos + fwd * camera.farClipPlane);
            if (camera.orthographic)
            {
                // a 2D game's objects stand on the camera's plane or behind it: the depth planes do not cut them
                planes[4] = new Plane(fwd, 1e6f);
                planes[5] = new Plane(-fwd, 1e6f);
            }
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (var p in planes)
            {
                Vector3 n = p.normal, c = bounds.center, e = bounds.extents;
                float r = e.x * Math.Abs(n.x) + e.y * Math.Abs(n.y) + e.z * Math.Abs(n.z);
                if (Vector3.Dot(n, c) + p.distance + r < 0f) return false;
            }
            return true;
        }
    }
}
