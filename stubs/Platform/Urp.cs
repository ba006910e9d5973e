// Stand-in for URP / SRP Core (UnityEngine.Rendering, UnityEngine.Rendering.Universal) and Cyan's Blit renderer feature: pipeline assets, renderers and their features, volumes; they keep what they are given and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.Universal;

namespace UnityEngine.Rendering
{
    public abstract class RenderPipelineAsset : ScriptableObject { }

    /// <summary>The project's Graphics settings. The host sets defaultRenderPipeline (a UniversalRenderPipelineAsset) as the project would.</summary>
    public static class GraphicsSettings
    {
        static GraphicsSettings()
        {
            Runtime.s_ResetHandlers.Add(() => defaultRenderPipeline = null);
        }

        public static RenderPipelineAsset defaultRenderPipeline { get; set; }
        public static RenderPipelineAsset renderPipelineAsset { get => defaultRenderPipeline; set => defaultRenderPipeline = value; }
        /// <summary>
        /// Always the default asset. In Unity, a render pipeline set on the current quality level
        /// takes precedence over the default when one is set.
        /// </summary>
        public static RenderPipelineAsset currentRenderPipeline => defaultRenderPipeline;
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active = true;
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>
        /// The overrides argument is ignored here. In URP it sets the overrideState of every
        /// parameter of the new component.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (components.Any(c => c is T)) throw new InvalidOperationException("Component already exists in the volume");
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    /// <summary>
    /// Unlike Unity's Volume, this one never registers with a volume manager in OnEnable, so its
    /// profile is never blended into the camera's settings.
    /// </summary>
    public class Volume : MonoBehaviour
    {
        [SerializeField] bool m_IsGlobal = true;
        [SerializeField] float m_Weight = 1f;
        [SerializeField] float m_Priority;
        [SerializeField] VolumeProfile m_SharedProfile;
        VolumeProfile m_InternalProfile;

        public bool isGlobal { get => m_IsGlobal; set => m_IsGlobal = value; }
        public float weight { get => m_Weight; set => m_Weight = value; }
        public float priority { get => m_Priority; set => m_Priority = value; }
        public VolumeProfile sharedProfile { get => m_SharedProfile; set { m_SharedProfile = value; m_InternalProfile = null; } }

        /// <summary>As in Unity, reading it gives this volume its own copy of the shared profile.</summary>
        public VolumeProfile profile
        {
            get
            {
                if (m_InternalProfile == null)
                {
                    m_InternalProfile = m_SharedProfile != null ? Instantiate(m_SharedProfile) : ScriptableObject.CreateInstance<VolumeProfile>();
                }
                return m_InternalProfile;
            }
            set => m_InternalProfile = value;
        }

        public bool HasInstantiatedProfile() => m_InternalProfile != null;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum RenderPassEvent
    {
        BeforeRendering = 0,
        BeforeRenderingOpaques = 250,
        AfterRenderingOpaques = 300,
        BeforeRenderingTransparents = 450,
        AfterRenderingTransparents = 500,
        BeforeRenderingPostProcessing = 550,
        AfterRenderingPostProcessing = 600,
        AfterRendering = 1000,
    }

    public struct RenderingData { }

    public abstract class ScriptableRendererFeature : ScriptableObject, IDisposable
    {
        [SerializeField] bool m_Active = true;

        public bool isActive => m_Active;
        public void SetActive(bool active) => m_Active = active;
        public abstract void Create();
        public abstract void AddRenderPasses(ScriptableRenderer renderer, ref RenderingData renderingData);
        public void Dispose() { }
    }

    /// <summary>The renderer a pipeline asset makes from one ScriptableRendererData: it holds that data's features.</summary>
    public abstract class ScriptableRenderer
    {
        readonly List<ScriptableRendererFeature> m_RendererFeatures = new List<ScriptableRendererFeature>();

        protected ScriptableRenderer(ScriptableRendererData data)
        {
            if (data == null) return;
            foreach (var feature in data.rendererFeatures)
            {
                if (feature == null) continue;
                feature.Create();
                m_RendererFeatures.Add(feature);
            }
        }

        // Not public in URP either; the game reaches it through reflection.
        protected List<ScriptableRendererFeature> rendererFeatures => m_RendererFeatures;
    }

    public sealed class UniversalRenderer : ScriptableRenderer
    {
        public UniversalRenderer(UniversalRendererData data) : base(data) { }
    }

    public abstract class ScriptableRendererData : ScriptableObject
    {
        [SerializeField] List<ScriptableRendererFeature> m_RendererFeatures = new List<ScriptableRendererFeature>();

        public List<ScriptableRendererFeature> rendererFeatures => m_RendererFeatures;

        protected abstract ScriptableRenderer Create();
        internal ScriptableRenderer InternalCreateRenderer() => Create();
    }

    public class UniversalRendererData : ScriptableRendererData
    {
        protected override ScriptableRenderer Create() => new UniversalRenderer(this);
    }

    public class UniversalRenderPipelineAsset : RenderPipelineAsset
    {
        [SerializeField] ScriptableRendererData[] m_RendererDataList = new ScriptableRendererData[1];
        [SerializeField] int m_DefaultRendererIndex;
        ScriptableRenderer[] m_Renderers;

        /// <summary>An asset whose only renderer is made from rendererData.</summary>
        public static UniversalRenderPipelineAsset Create(ScriptableRendererData rendererData = null)
        {
            var asset = CreateInstance<UniversalRenderPipelineAsset>();
            asset.m_RendererDataList = new[] { rendererData ?? CreateInstance<UniversalRendererData>() };
            return asset;
        }

        /// <summary>The renderer of rendererDataList[index] (the default one for -1), made once.</summary>
        public ScriptableRenderer GetRenderer(int index)
        {
            if (index == -1) index = m_DefaultRendererIndex;
            if (index < 0 || index >= m_RendererDataList.Length || m_RendererDataList[index] == null)
            {
                Debug.LogWarning($"Renderer at index {index} is missing, falling back to Default Renderer");
                index = m_DefaultRendererIndex;
                if (index >= m_RendererDataList.Length || m_RendererDataList[index] == null) return null;
            }
            if (m_Renderers == null || m_Renderers.Length != m_RendererDataList.Length) m_Renderers = new ScriptableRenderer[m_RendererDataList.Length];
            return m_Renderers[index] ??= m_RendererDataList[index].InternalCreateRenderer();
        }
    }
}

namespace Cyan
{
    /// <summary>Cyan's Blit renderer feature: blits with a material at a point of the frame. Here it keeps its settings.</summary>
    public class Blit : ScriptableRendererFeature
    {
        [Serializable]
        public class BlitSettings
        {
            public RenderPassEvent Event = RenderPassEvent.AfterRenderingOpaques;
            public Material blitMaterial;
            public int blitMaterialPassIndex;
        }

        public BlitSettings settings = new BlitSettings();

        /// <summary>
        /// Both overrides are empty. Cyan's Blit builds its blit pass in Create and enqueues it in
        /// AddRenderPasses; here the settings are only kept, and no material is ever drawn.
        /// </summary>
        public override void Create() { }

        public override void AddRenderPasses(ScriptableRenderer renderer, ref RenderingData renderingData) { }
    }
}
