// Stand-in for what only draws: Renderer, SpriteRenderer, LineRenderer, TrailRenderer, ParticleSystem, Canvas, CanvasGroup,
// Gizmos, Light… They keep the values they are given and draw nothing. A ParticleSystem counts as playing for its duration.
// A renderer is visible while its bounds are in a camera's view.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_RendererEnabled = true;
        [SerializeField] Material[] m_Materials = Array.Empty<Material>();
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        bool m_MaterialsInstanced;

        public bool enabled { get => m_RendererEnabled; set => m_RendererEnabled = value; }
        public bool isVisible => m_RendererEnabled && gameObject.activeInHierarchy
            && Camera.allCameras.Any(c => c.isActiveAndEnabled && GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(c), bounds));
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingLayerID { get => SortingLayer.NameToID(m_SortingLayerName); set => m_SortingLayerName = SortingLayer.IDToName(value); }
        public int rendererPriority { get; set; }
        public uint renderingLayerMask { get; set; } = 1;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        public bool allowOcclusionWhenDynamic { get; set; } = true;
        /// <summary>
        /// These bounds are a unit box scaled by lossyScale and centred on the transform position,
        /// while Unity uses the drawn geometry.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.Scale(Vector3.one, transform.lossyScale));
        /// <summary>
        /// The stub always gives a unit box at the origin, whereas Unity reports the local bounds
        /// of the actual mesh or sprite.
        /// </summary>
        public Bounds localBounds => new Bounds(Vector3.zero, Vector3.one);

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set { if (m_Materials.Length == 0) m_Materials = new[] { value }; else m_Materials[0] = value; }
        }

        public Material[] sharedMaterials { get => m_Materials; set => m_Materials = value ?? Array.Empty<Material>(); }

        /// <summary>As in Unity, reading material makes the renderer's own copy of it.</summary>
        public Material material
        {
            get { InstanceMaterials(); return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get { InstanceMaterials(); return m_Materials; }
            set => m_Materials = value ?? Array.Empty<Material>();
        }

        void InstanceMaterials()
        {
            if (m_MaterialsInstanced) return;
            m_MaterialsInstanced = true;
            if (m_Materials.Length == 0) m_Materials = new[] { new Material((Shader)null) { name = "Default" } };
            else m_Materials = m_Materials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
        }

        MaterialPropertyBlock m_Block;
        /// <summary>
        /// This stub leaves the given block unchanged, whereas Unity fills it with the properties
        /// last set on this renderer.
        /// </summary>
        public void GetPropertyBlock(MaterialPropertyBlock properties) { }
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_Block = properties; }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_Materials); }
    }

    public enum SpriteDrawMode { Simple, Sliced, Tiled }

    public enum SpriteMaskInteraction { None, VisibleInsideMask, VisibleOutsideMask }

    public enum SpriteSortPoint { Center, Pivot }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX;
        [SerializeField] bool m_FlipY;
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] SpriteDrawMode m_DrawMode;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public bool flipX { get => m_FlipX; set => m_FlipX = value; }
        public bool flipY { get => m_FlipY; set => m_FlipY = value; }
        public Vector2 size { get => m_Size; set => m_Size = value; }
        public SpriteDrawMode drawMode { get => m_DrawMode; set => m_DrawMode = value; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public SpriteSortPoint spriteSortPoint { get; set; }
        public float adaptiveModeThreshold { get; set; }
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(new Vector3(m_Size.x, m_Size.y, 0f), transform.lossyScale));
    }

    public class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }
        public float alphaCutoff { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get; set; }
    }

    public enum LineAlignment { View, TransformZ }

    public enum LineTextureMode { Stretch, Tile, DistributePerSegment, RepeatPerSegment }

    public class LineRenderer : Renderer
    {
        [SerializeField] List<Vector3> m_Positions = new List<Vector3>();
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] Color m_StartColor = Color.white;
        [SerializeField] Color m_EndColor = Color.white;
        [SerializeField] bool m_UseWorldSpace = true;
        [SerializeField] bool m_Loop;

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        public float startWidth { get => m_StartWidth; set => m_StartWidth = value; }
        public float endWidth { get => m_EndWidth; set => m_EndWidth = value; }
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = new AnimationCurve();
        public Color startColor { get => m_StartColor; set => m_StartColor = value; }
        public Color endColor { get => m_EndColor; set => m_EndColor = value; }
        public Gradient colorGradient { get; set; } = new Gradient();
        public bool useWorldSpace { get => m_UseWorldSpace; set => m_UseWorldSpace = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public int numCapVertices { get; set; }
        public int numCornerVertices { get; set; }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { m_Positions = new List<Vector3>(positions); }
        public int GetPositions(Vector3[] positions) { int n = Math.Min(positions.Length, m_Positions.Count); for (int i = 0; i < n; i++) positions[i] = m_Positions[i]; return n; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public bool emitting { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public float minVertexDistance { get; set; } = 0.1f;
        public bool autodestruct { get; set; }
        /// <summary>
        /// The stub always reports zero points and its Clear does nothing, whereas Unity keeps and
        /// clears the trail's recorded positions.
        /// </summary>
        public int positionCount => 0;
        public void Clear() { }
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public enum ParticleSystemTriggerEventType { Inside, Outside, Enter, Exit }

    public enum ParticleSystemSimulationSpace { Local, World, Custom }

    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients, RandomColor }

    public enum ParticleSystemScalingMode { Hierarchy, Local, Shape }

    public enum ParticleSystemStopAction { None, Disable, Destroy, Callback }

    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }

    public enum ParticleSystemShapeType { Sphere, Hemisphere = 2, Cone = 4, Box, Mesh, Circle = 10, Edge = 12, Rectangle = 18 }

    /// <summary>A ParticleSystem keeps its settings and counts as playing from Play until its duration (and lifetime) has passed, or Stop.</summary>
    [StandIn.System]
    public class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin;
            [SerializeField] float m_ConstantMax;
            [SerializeField] float m_CurveMultiplier;
            AnimationCurve m_CurveMin, m_CurveMax;

            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = m_ConstantMax = constant; m_CurveMultiplier = 1f; m_CurveMin = m_CurveMax = null; }
            public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_CurveMultiplier = 1f; m_CurveMin = m_CurveMax = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { m_Mode = ParticleSystemCurveMode.Curve; m_CurveMultiplier = multiplier; m_CurveMax = curve; m_CurveMin = null; m_ConstantMin = m_ConstantMax = 0; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float constantMin { get => m_ConstantMin; set => m_ConstantMin = value; }
            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
            public float curveMultiplier { get => m_CurveMultiplier; set => m_CurveMultiplier = value; }
            public AnimationCurve curve { get => m_CurveMax; set => m_CurveMax = value; }
            public AnimationCurve curveMin { get => m_CurveMin; set => m_CurveMin = value; }
            public AnimationCurve curveMax { get => m_CurveMax; set => m_CurveMax = value; }
            public float Evaluate(float time) => m_Mode == ParticleSystemCurveMode.Curve && m_CurveMax != null ? m_CurveMax.Evaluate(time) * m_CurveMultiplier : m_ConstantMax;
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] Color m_ColorMin;
            [SerializeField] Color m_ColorMax;
            [SerializeField] ParticleSystemGradientMode m_Mode;
            public MinMaxGradient(Color color) { m_ColorMin = m_ColorMax = color; m_Mode = ParticleSystemGradientMode.Color; gradient = null; }
            public MinMaxGradient(Color min, Color max) { m_ColorMin = min; m_ColorMax = max; m_Mode = ParticleSystemGradientMode.TwoColors; gradient = null; }
            public MinMaxGradient(Gradient gradient) { m_ColorMin = m_ColorMax = Color.white; m_Mode = ParticleSystemGradientMode.Gradient; this.gradient = gradient; }
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }
            public Color colorMin { get => m_ColorMin; set => m_ColorMin = value; }
            public Color colorMax { get => m_ColorMax; set => m_ColorMax = value; }
            public Gradient gradient { get; set; }
            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
            public float startSize { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        [SerializeField] internal float m_Duration = 1f;
        [SerializeField] internal bool m_Loop = true;
        [SerializeField] internal bool m_PlayOnAwake = true;
        [SerializeField] internal MinMaxCurve m_StartLifetime = new MinMaxCurve(1f);
        [SerializeField] internal MinMaxCurve m_StartSpeed = new MinMaxCurve(1f);
        [SerializeField] internal MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        [SerializeField] internal MinMaxCurve m_StartRotation = new MinMaxCurve(0f);
        [SerializeField] internal MinMaxCurve m_StartDelay = new MinMaxCurve(0f);
        [SerializeField] internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] internal float m_SimulationSpeed = 1f;
        [SerializeField] internal ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] internal ParticleSystemStopAction m_StopAction;
        [SerializeField] internal int m_MaxParticles = 1000;
        [SerializeField] internal bool m_UseUnscaledTime;
        [SerializeField] internal bool m_EmissionEnabled = true;
        [SerializeField] internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        [SerializeField] internal bool m_ShapeEnabled = true;
        [SerializeField] internal float m_ShapeRadius = 1f;
        [SerializeField] internal Vector3 m_ShapeScale = Vector3.one;
        [SerializeField] internal ParticleSystemShapeType m_ShapeType;

        bool m_Playing;
        bool m_Paused;
        double m_PlayStart;
        float m_Time;

        static readonly List<ParticleSystem> s_Playing = new List<ParticleSystem>();

        static ParticleSystem()
        {
            Runtime.s_UpdateSystems.Add(UpdateAll);
            Runtime.s_ResetHandlers.Add(() => s_Playing.Clear());
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }
            public float duration { get => m_PS.m_Duration; set => m_PS.m_Duration = value; }
            public bool loop { get => m_PS.m_Loop; set => m_PS.m_Loop = value; }
            public bool playOnAwake { get => m_PS.m_PlayOnAwake; set => m_PS.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => m_PS.m_StartLifetime; set => m_PS.m_StartLifetime = value; }
            public float startLifetimeMultiplier { get => m_PS.m_StartLifetime.constant; set => m_PS.m_StartLifetime.constant = value; }
            public MinMaxCurve startSpeed { get => m_PS.m_StartSpeed; set => m_PS.m_StartSpeed = value; }
            public float startSpeedMultiplier { get => m_PS.m_StartSpeed.constant; set => m_PS.m_StartSpeed.constant = value; }
            public MinMaxCurve startSize { get => m_PS.m_StartSize; set => m_PS.m_StartSize = value; }
            public float startSizeMultiplier { get => m_PS.m_StartSize.constant; set => m_PS.m_StartSize.constant = value; }
            public MinMaxCurve startRotation { get => m_PS.m_StartRotation; set => m_PS.m_StartRotation = value; }
            public MinMaxCurve startDelay { get => m_PS.m_StartDelay; set => m_PS.m_StartDelay = value; }
            public MinMaxGradient startColor { get => m_PS.m_StartColor; set => m_PS.m_StartColor = value; }
            public float simulationSpeed { get => m_PS.m_SimulationSpeed; set => m_PS.m_SimulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => m_PS.m_SimulationSpace; set => m_PS.m_SimulationSpace = value; }
            public ParticleSystemStopAction stopAction { get => m_PS.m_StopAction; set => m_PS.m_StopAction = value; }
            public int maxParticles { get => m_PS.m_MaxParticles; set => m_PS.m_MaxParticles = value; }
            public bool useUnscaledTime { get => m_PS.m_UseUnscaledTime; set => m_PS.m_UseUnscaledTime = value; }
            public ParticleSystemScalingMode scalingMode { get; set; }
            public float gravityModifierMultiplier { get; set; }
            public MinMaxCurve gravityModifier { get; set; }
            public bool prewarm { get; set; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_EmissionEnabled; set => m_PS.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => m_PS.m_RateOverTime; set => m_PS.m_RateOverTime = value; }
            public float rateOverTimeMultiplier { get => m_PS.m_RateOverTime.constant; set => m_PS.m_RateOverTime.constant = value; }
            public MinMaxCurve rateOverDistance { get; set; }
            /// <summary>
            /// The stub always reports no bursts, unlike Unity, which counts the bursts set on the
            /// module.
            /// </summary>
            public int burstCount => 0;
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_PS;
            internal ShapeModule(ParticleSystem ps) { m_PS = ps; }
            public bool enabled { get => m_PS.m_ShapeEnabled; set => m_PS.m_ShapeEnabled = value; }
            public float radius { get => m_PS.m_ShapeRadius; set => m_PS.m_ShapeRadius = value; }
            public Vector3 scale { get => m_PS.m_ShapeScale; set => m_PS.m_ShapeScale = value; }
            public ParticleSystemShapeType shapeType { get => m_PS.m_ShapeType; set => m_PS.m_ShapeType = value; }
            public float arc { get; set; }
            public float angle { get; set; }
            public Vector3 position { get; set; }
            public Vector3 rotation { get; set; }
        }

        public struct TriggerModule
        {
            public bool enabled { get; set; }
            public void AddCollider(Component collider) { }
            public void SetCollider(int index, Component collider) { }
        }

        public struct ColorOverLifetimeModule { public bool enabled { get; set; } public MinMaxGradient color { get; set; } }
        public struct SizeOverLifetimeModule { public bool enabled { get; set; } public MinMaxCurve size { get; set; } public float sizeMultiplier { get; set; } }
        public struct VelocityOverLifetimeModule { public bool enabled { get; set; } public MinMaxCurve x { get; set; } public MinMaxCurve y { get; set; } public MinMaxCurve z { get; set; } }
        public struct TextureSheetAnimationModule { public bool enabled { get; set; } public void SetSprite(int index, Sprite sprite) { } public void AddSprite(Sprite sprite) { } }
        public struct NoiseModule { public bool enabled { get; set; } public MinMaxCurve strength { get; set; } }
        public struct CollisionModule { public bool enabled { get; set; } }
        public struct RotationOverLifetimeModule { public bool enabled { get; set; } public MinMaxCurve z { get; set; } }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        /// <summary>
        /// Unlike Unity, these modules are default structs that are not tied to this system, so a
        /// value set on them, such as enabled, is lost at once.
        /// </summary>
        public TriggerModule trigger => default;
        public ColorOverLifetimeModule colorOverLifetime => default;
        public SizeOverLifetimeModule sizeOverLifetime => default;
        public VelocityOverLifetimeModule velocityOverLifetime => default;
        public TextureSheetAnimationModule textureSheetAnimation => default;
        public NoiseModule noise => default;
        public CollisionModule collision => default;
        public RotationOverLifetimeModule rotationOverLifetime => default;

        [Obsolete("Use main.loop")] public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool isPlaying => m_Playing && !m_Paused;
        public bool isPaused => m_Paused;
        public bool isStopped => !m_Playing;
        public bool isEmitting => m_Playing && !m_Paused && m_EmissionEnabled;
        /// <summary>
        /// The stub checks only this system here, whereas Unity's call without an argument also
        /// counts children as alive.
        /// </summary>
        public bool IsAlive() => m_Playing;
        public bool IsAlive(bool withChildren) => m_Playing || (withChildren && GetComponentsInChildren<ParticleSystem>().Any(p => p != this && p.m_Playing));
        /// <summary>
        /// The stub reports 1 while playing and 0 otherwise, unlike Unity, which counts the live
        /// particles.
        /// </summary>
        public int particleCount => m_Playing ? 1 : 0;
        public float time { get => m_Time; set => m_Time = value; }
        public float totalTime => m_Duration + m_StartLifetime.constantMax;
        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }

        internal override void StandInEnable()
        {
            if (m_PlayOnAwake && !m_Playing) Play(false);
        }

        internal override void StandInDisable()
        {
            m_Playing = false;
            s_Playing.Remove(this);
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play() => Play(true);
        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.m_Paused = false;
                if (ps.m_Playing) continue;
                ps.m_Playing = true;
                ps.m_Time = 0f;
                ps.m_PlayStart = ps.m_UseUnscaledTime ? Time.unscaledTimeAsDouble : Time.timeAsDouble;
                if (!s_Playing.Contains(ps)) s_Playing.Add(ps);
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            // The stub ignores stopBehavior, so StopEmitting ends playback at once and runs the
            // stop action. In Unity, StopEmitting lets the live particles finish first.
            foreach (var ps in Systems(withChildren)) ps.Finish();
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { foreach (var ps in Systems(withChildren)) ps.m_Paused = true; }
        public void Clear() => Clear(true);
        /// <summary>
        /// The stub does nothing here, whereas Unity removes every live particle.
        /// </summary>
        public void Clear(bool withChildren) { }
        /// <summary>
        /// The stub ignores count and only starts playback if the system was stopped, whereas Unity
        /// emits that many particles.
        /// </summary>
        public void Emit(int count) { if (!m_Playing) Play(false); }
        public void Emit(EmitParams emitParams, int count) => Emit(count);
        public void Simulate(float t) { m_Time += t; }
        /// <summary>
        /// The stub ignores withChildren and fixedTimeStep and only sets or advances the time
        /// field.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart = true, bool fixedTimeStep = true) { m_Time = restart ? t : m_Time + t; }
        /// <summary>
        /// The stub never writes into the array and always returns 0, whereas Unity copies the live
        /// particles and returns their number.
        /// </summary>
        public int GetParticles(Particle[] particles) => 0;
        public void SetParticles(Particle[] particles, int size) { }
        public void SetParticles(Particle[] particles) { }

        void Finish()
        {
            bool was = m_Playing;
            m_Playing = false;
            m_Paused = false;
            s_Playing.Remove(this);
            if (!was || m_Destroyed) return;
            switch (m_StopAction)
            {
                case ParticleSystemStopAction.Destroy: Destroy(gameObject); break;
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Callback: Messages.Call(gameObject.GetComponent<MonoBehaviour>() ?? (Object)this, "OnParticleSystemStopped"); break;
            }
        }

        static void UpdateAll()
        {
            foreach (var ps in s_Playing.ToArray())
            {
                if (ps.m_Destroyed) { s_Playing.Remove(ps); continue; }
                if (ps.m_Paused) continue;
                double now = ps.m_UseUnscaledTime ? Time.unscaledTimeAsDouble : Time.timeAsDouble;
                ps.m_Time = (float)(now - ps.m_PlayStart) * ps.m_SimulationSpeed;
                if (!ps.m_Loop && ps.m_Time >= ps.m_Duration + ps.m_StartLifetime.constantMax) ps.Finish();
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float lengthScale { get; set; }
        public float velocityScale { get; set; }
        public Vector3 flip { get; set; }
        public Material trailMaterial { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
    }

    public static class ParticlePhysicsExtensions
    {
        public static int GetTriggerParticles(this ParticleSystem ps, ParticleSystemTriggerEventType type, List<ParticleSystem.Particle> particles)
        {
            particles.Clear();
            return 0;
        }
    }

    public static class SortingLayer
    {
        public static readonly List<string> Names = new List<string> { "Default" };
        /// <summary>
        /// The stub's ID is the name's position in Names, and an unknown name gives 0. Unity
        /// instead uses a unique id that need not match the layer order.
        /// </summary>
        public static int NameToID(string name) => Names.IndexOf(name) is int i && i >= 0 ? i : 0;
        public static string IDToName(int id) => id >= 0 && id < Names.Count ? Names[id] : "Default";
        public static int GetLayerValueFromName(string name) => NameToID(name);
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode;
        [SerializeField] int m_SortingOrder;
        [SerializeField] bool m_OverrideSorting;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] Camera m_Camera;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingLayerID { get => SortingLayer.NameToID(m_SortingLayerName); set => m_SortingLayerName = SortingLayer.IDToName(value); }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool pixelPerfect { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { Canvas c = this; for (Transform t = transform.parent; t != null; t = t.parent) if (t.GetComponent<Canvas>() is Canvas p) c = p; return c; } }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        /// <summary>
        /// The stub always gives the full screen, whereas Unity gives the area for the canvas's
        /// render mode and camera.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        /// <summary>
        /// The stub does nothing here, whereas Unity rebuilds the layout and graphics of every
        /// canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
    }

    public sealed class CanvasRenderer : Component
    {
        float m_Alpha = 1f;
        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public void SetAlpha(float alpha) => m_Alpha = alpha;
        public float GetAlpha() => m_Alpha;
        public void SetColor(Color color) { }
        /// <summary>
        /// The stub ignores SetColor and always returns white here, unlike Unity, which keeps the
        /// color it was given.
        /// </summary>
        public Color GetColor() => Color.white;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawRay(Ray r) { }
        public static void DrawIcon(Vector3 center, string name) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawLineStrip(ReadOnlySpan<Vector3> points, bool looped) { }
    }

    public enum LightType { Spot, Directional, Point }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public LightType type { get; set; }
    }

    public sealed class Skybox : Behaviour { public Material material { get; set; } }

    public sealed class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        /// <summary>
        /// The stub's Blit copies nothing and ignores the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }

    public sealed class SortingGroup : Behaviour
    {
        [SerializeField] int m_SortingOrder;
        [SerializeField] string m_SortingLayerName = "Default";
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public int sortingLayerID { get => SortingLayer.NameToID(m_SortingLayerName); set => m_SortingLayerName = SortingLayer.IDToName(value); }
        public bool sortAtRoot { get; set; }
    }
}
