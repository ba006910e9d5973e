// Stand-in for Cinemachine 2.x (namespace Cinemachine): each LateUpdate a live CinemachineBrain puts its camera where the
// highest-priority live virtual camera looks (its Follow target's x/y, else its own position), confined by a CinemachineConfiner,
// gives it that camera's lens, and blends over the brain's default blend when the active virtual camera changes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
        Transform LookAt { get; set; }
        Transform Follow { get; set; }
        GameObject VirtualCameraGameObject { get; }
        bool IsValid { get; }
    }

    [Serializable]
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
        public float Dutch;

        public LensSettings(float verticalFOV, float orthographicSize, float nearClip, float farClip, float dutch)
        {
            FieldOfView = verticalFOV;
            OrthographicSize = orthographicSize;
            NearClipPlane = nearClip;
            FarClipPlane = farClip;
            Dutch = dutch;
        }

        public static LensSettings Default => new LensSettings(40f, 10f, 0.1f, 5000f, 0f);
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear, Custom }

        public Style m_Style;
        public float m_Time;
        public AnimationCurve m_CustomCurve;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
            m_CustomCurve = null;
        }

        public float BlendTime => m_Style == Style.Cut ? 0f : m_Time;

        /// <summary>The blend's weight of the incoming camera at t (0..1) of its time.</summary>
        internal float Weight(float t)
        {
            t = Mathf.Clamp01(t);
            switch (m_Style)
            {
                case Style.Cut: return 1f;
                case Style.EaseInOut: return t * t * (3f - 2f * t);
                case Style.EaseIn: return 1f - (1f - t) * (1f - t);
                case Style.EaseOut: return t * t;
                case Style.HardIn: return t * t * t;
                case Style.HardOut: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Style.Custom: return m_CustomCurve != null ? m_CustomCurve.Evaluate(t) : t;
                default: return t;
            }
        }
    }

    public sealed class CinemachineCore
    {
        static CinemachineCore s_Instance;
        internal readonly List<CinemachineBrain> m_Brains = new List<CinemachineBrain>();
        internal readonly List<CinemachineVirtualCameraBase> m_Cameras = new List<CinemachineVirtualCameraBase>();
        internal long m_Activations;

        public static CinemachineCore Instance => s_Instance ??= new CinemachineCore();

        internal static void Reset() => s_Instance = null;

        public int BrainCount => m_Brains.Count;

        /// <summary>The live brains in the order they became live.</summary>
        public CinemachineBrain GetActiveBrain(int index) => index >= 0 && index < m_Brains.Count ? m_Brains[index] : null;

        public int VirtualCameraCount => m_Cameras.Count;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        public int m_Priority = 10;

        internal long m_Activation;

        public string Name => name;
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public abstract Transform LookAt { get; set; }
        public abstract Transform Follow { get; set; }
        public GameObject VirtualCameraGameObject => IsValid ? gameObject : null;
        public bool IsValid => this != null;

        internal override void StandInEnable()
        {
            var core = CinemachineCore.Instance;
            m_Activation = ++core.m_Activations;
            if (!core.m_Cameras.Contains(this)) core.m_Cameras.Add(this);
        }

        internal override void StandInDisable() => CinemachineCore.Instance.m_Cameras.Remove(this);

        internal abstract LensSettings Lens { get; }

        /// <summary>Where the camera should be this frame (z is the output camera's), before extensions.</summary>
        internal virtual Vector3 RawPosition(float cameraZ)
        {
            // Whenever Follow is set, the stub hard-locks to the target's x and y with no offset
            // or damping, and it never uses LookAt for aiming. In Cinemachine, following and
            // aiming depend on the virtual camera's Body and Aim components.
            if (Follow != null)
            {
                Vector3 f = Follow.position;
                Vector3 own = transform.position;
                transform.position = new Vector3(f.x, f.y, own.z);
                return new Vector3(f.x, f.y, cameraZ);
            }
            Vector3 p = transform.position;
            return new Vector3(p.x, p.y, cameraZ);
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public Transform m_LookAt;
        public Transform m_Follow;
        public LensSettings m_Lens = LensSettings.Default;

        public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
        public override Transform Follow { get => m_Follow; set => m_Follow = value; }
        internal override LensSettings Lens => m_Lens;
    }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        public CinemachineVirtualCameraBase VirtualCamera => GetComponent<CinemachineVirtualCameraBase>();

        /// <summary>Corrects the camera position the virtual camera computed.</summary>
        internal abstract Vector3 PostProcess(Vector3 position, LensSettings lens, Camera output);
    }

    /// <summary>Keeps the camera inside a 2D shape's bounds; with m_ConfineScreenEdges, the whole view stays inside them.</summary>
    public class CinemachineConfiner : CinemachineExtension
    {
        public enum Mode { Confine2D, Confine3D }

        public Mode m_ConfineMode = Mode.Confine2D;
        public Collider2D m_BoundingShape2D;
        public bool m_ConfineScreenEdges = true;
        public float m_Damping;

        /// <summary>The shape is read afresh each frame, so there is no cached path to drop.</summary>
        public void InvalidatePathCache() { }

        internal override Vector3 PostProcess(Vector3 position, LensSettings lens, Camera output)
        {
            // Only Confine2D is handled, and only the shape's axis-aligned bounds are used. A
            // polygon is therefore treated as its bounding rectangle, Confine3D returns the
            // position unchanged, and m_Damping is ignored. Cinemachine instead confines to the
            // polygon path or the bounding volume, with damping.
            if (m_ConfineMode != Mode.Confine2D || m_BoundingShape2D == null) return position;
            Bounds b = m_BoundingShape2D.bounds;
            float halfH = 0f, halfW = 0f;
            if (m_ConfineScreenEdges && output != null && output.orthographic)
            {
                halfH = lens.OrthographicSize;
                halfW = halfH * output.aspect;
            }
            position.x = Clamp(position.x, b.min.x + halfW, b.max.x - halfW);
            position.y = Clamp(position.y, b.min.y + halfH, b.max.y - halfH);
            return position;
        }

        static float Clamp(float v, float min, float max) => min > max ? (min + max) * 0.5f : Mathf.Clamp(v, min, max);
    }

    [StandIn.System]
    public class CinemachineBrain : MonoBehaviour
    {
        public bool m_IgnoreTimeScale;
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        CinemachineVirtualCameraBase m_Active;
        bool m_Blending;
        float m_BlendElapsed;
        CinemachineBlendDefinition m_Blend;
        Vector3 m_FromPosition;
        float m_FromSize;

        static CinemachineBrain()
        {
            Runtime.s_LateSystems.Add(UpdateBrains);
            Runtime.s_ResetHandlers.Add(CinemachineCore.Reset);
        }

        public Camera OutputCamera => GetComponent<Camera>();
        public ICinemachineCamera ActiveVirtualCamera => TopCamera();
        public bool IsBlending => m_Blending;

        internal override void StandInEnable()
        {
            var brains = CinemachineCore.Instance.m_Brains;
            if (!brains.Contains(this)) brains.Add(this);
        }

        internal override void StandInDisable() => CinemachineCore.Instance.m_Brains.Remove(this);

        static void UpdateBrains()
        {
            foreach (var brain in CinemachineCore.Instance.m_Brains.ToList())
                if (!brain.m_Destroyed) brain.ManualUpdate();
        }

        /// <summary>The highest-priority live virtual camera that the output camera sees (the most recently enabled of equals).</summary>
        CinemachineVirtualCameraBase TopCamera()
        {
            Camera cam = OutputCamera;
            int mask = cam != null ? cam.cullingMask : -1;
            return CinemachineCore.Instance.m_Cameras
                .Where(v => !v.m_Destroyed && v.isActiveAndEnabled && (mask & (1 << v.gameObject.layer)) != 0)
                .OrderByDescending(v => v.m_Priority).ThenByDescending(v => v.m_Activation)
                .FirstOrDefault();
        }

        public void ManualUpdate()
        {
            Camera cam = OutputCamera;
            if (cam == null) return;
            var top = TopCamera();
            if (top == null)
            {
                m_Active = null;
                m_Blending = false;
                return;
            }
            if (!ReferenceEquals(top, m_Active))
            {
                m_Blending = !ReferenceEquals(m_Active, null) && m_DefaultBlend.BlendTime > 0f;
                if (m_Blending)
                {
                    m_Blend = m_DefaultBlend;
                    m_BlendElapsed = 0f;
                    m_FromPosition = cam.transform.position;
                    m_FromSize = cam.orthographicSize;
                }
                m_Active = top;
            }
            LensSettings lens = top.Lens;
            Vector3 pos = top.RawPosition(cam.transform.position.z);
            foreach (var ext in top.GetComponents<CinemachineExtension>())
                if (ext.isActiveAndEnabled) pos = ext.PostProcess(pos, lens, cam);
            // Only position and orthographic size are blended, while field of view and clip planes
            // switch at once. Camera rotation and Dutch are never set. Cinemachine blends the
            // whole lens and sets rotation with the Dutch roll.
            float size = lens.OrthographicSize;
            if (m_Blending)
            {
                m_BlendElapsed += m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                float w = m_Blend.Weight(m_BlendElapsed / m_Blend.m_Time);
                pos = Vector3.LerpUnclamped(m_FromPosition, pos, w);
                size = Mathf.LerpUnclamped(m_FromSize, size, w);
                if (m_BlendElapsed >= m_Blend.m_Time) m_Blending = false;
            }
            cam.transform.position = pos;
            cam.orthographicSize = size;
            cam.fieldOfView = lens.FieldOfView;
            cam.nearClipPlane = lens.NearClipPlane;
            cam.farClipPlane = lens.FarClipPlane;
        }
    }
}
