/*
 * Applies the colour-blind screen filter and hands out pooled visual effects by key. On Start,
 * Initialize uses reflection to find the Cyan.Blit renderer feature named ColorBlindBlit, keeps
 * its material, and sets the three filter floats from the saved colorblind setting.
 * SpawnVisualEffect takes an instance from a per-key GameObjectPool, building that pool from the
 * prefab table on first use, then places it. OnLevelDestroyed drops every pool, and quitting
 * resets the filter to none.
 */
using System.Collections.Generic;
using CalveDex;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Cyan;
using System.Reflection;
using PoolingTools;

public class VisualEffectsManager : MonoBehaviour
{
    #region Static 

    private static VisualEffectsManager _;
    public static VisualEffectsManager Services
    {
        get
        {
            // Looked up lazily from the game service registry and cached; the lookup repeats
            // whenever the cached reference compares as null, including after the object is
            // destroyed.
            if (_ == null) _ = CalveDex.Services.Game.Services.Get<VisualEffectsManager>();
            return _;
        }
    }

    #endregion

    #region Data
    private readonly Dictionary<string, GameObjectPool> _vfxIdToPool = new Dictionary<string, GameObjectPool>();

    private const string COLOR_BLIND_BLIT_NAME = "ColorBlindBlit";

    private const string DEUTERANOPIA_PROPERTY_NAME = "_Deuteranopia";
    private const string PROTANOPIA_PROPERTY_NAME = "_Protanopia";
    private const string TRITANOPIA_PROPERTY_NAME = "_Tritanopia";
    /// <summary>
    /// Property IDs are computed once and reused by every SetFloat call in ApplyColorBlindMode.
    /// </summary>
    private static readonly int DEUTERANOPIA = Shader.PropertyToID(DEUTERANOPIA_PROPERTY_NAME);
    private static readonly int PROTANOPIA = Shader.PropertyToID(PROTANOPIA_PROPERTY_NAME);
    private static readonly int TRITANOPIA = Shader.PropertyToID(TRITANOPIA_PROPERTY_NAME);

    private Blit _colorBlindBlit;
    private Material _blitMaterial;

    #endregion

    #region Inspector References

    [Header("Asset Dependencies")]
    [SerializeField] private SerializableDictionary<string, GameObject> _vfxPrefabs;

    #endregion

    #region Initializing Functions

    private void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        SetupColorBlindBlitReferences();
        
        PersistentSettingsData persistentSettingsData = PersistentSettingsData.Get();
        ApplyColorBlindMode((ColorBlindType)persistentSettingsData.colorblindMode);
    }

    private void SetupColorBlindBlitReferences()
    {
        //Get universal render pipelines renderer
        UniversalRenderPipelineAsset pipelineAsset = GraphicsSettings.currentRenderPipeline as UniversalRenderPipelineAsset;
        // Only the pipeline's first renderer, index 0, is searched.
        ScriptableRenderer renderer = pipelineAsset.GetRenderer(0);

        //Get every single renderer's blit render feature in the renderer
        List<ScriptableRendererFeature> blitRenderFeatures = typeof(ScriptableRenderer).GetProperty("rendererFeatures" ,BindingFlags.NonPublic | BindingFlags.Instance).GetValue(renderer) as List<ScriptableRendererFeature>;
        
        foreach (ScriptableRendererFeature blitRenderFeature in blitRenderFeatures)
        {
            // An exact type match is required, so a subclass of Blit is skipped; if several
            // features pass both checks, the last one's material is kept.
            if (blitRenderFeature.GetType() != typeof(Cyan.Blit)) { continue; }
            if (!blitRenderFeature.name.Equals(COLOR_BLIND_BLIT_NAME)) { continue; }

            _colorBlindBlit = blitRenderFeature as Cyan.Blit;
            _blitMaterial = _colorBlindBlit.settings.blitMaterial;
            
            //Enables each property in the blit material so they can be referenced using Shader.PropertyToID at runtime
            _blitMaterial.EnableKeyword(DEUTERANOPIA_PROPERTY_NAME);
            _blitMaterial.EnableKeyword(PROTANOPIA_PROPERTY_NAME);
            _blitMaterial.EnableKeyword(TRITANOPIA_PROPERTY_NAME);
        }
    }

    #endregion

    #region Visual Effect Functions
    
    /// <summary>
    /// Needs _blitMaterial from Initialize. Exactly one float becomes 1 when the type matches:
    /// Protanopia gives 0, 1, 0, and None gives 0, 0, 0.
    /// </summary>
    public void ApplyColorBlindMode(ColorBlindType type)
    {
        _blitMaterial.SetFloat(DEUTERANOPIA, (type == ColorBlindType.Deuteranopia) ? 1 : 0);
        _blitMaterial.SetFloat(PROTANOPIA, (type == ColorBlindType.Protanopia) ? 1 : 0);
        _blitMaterial.SetFloat(TRITANOPIA, (type == ColorBlindType.Tritanopia) ? 1 : 0);
    }

    #endregion
    
    #region VFX

    public GameObject SpawnVisualEffect(in string key, in Vector3 worldPosition, in Quaternion worldRotation, in Vector3 localScale)
    {
        GameObject vfxInstance = GetVisualEffect(key);
        // Position, rotation and local scale are set on every fetch, so a reused instance carries
        // no placement over from its last use.
        vfxInstance.transform.SetPositionAndRotation(worldPosition, worldRotation);
        vfxInstance.transform.localScale = localScale;
        
        return vfxInstance;
    }

    private GameObject GetVisualEffect(in string key)
    {
        //If a VFX object hasn't been instantiated, instantiates it and creates a new entry for it in the pool based in its key. If it is, just returns the vfx object from the dictionary.
        if (!_vfxIdToPool.TryGetValue(key, out GameObjectPool vfxPool))
        {
            vfxPool = new GameObjectPool();
            vfxPool.InitializeFromGameObjectPrefab(_vfxPrefabs[key]);
            _vfxIdToPool.Add(key, vfxPool);
        }

        return vfxPool.Get();
    }

    #endregion

    public void OnLevelDestroyed()
    {
        // Only the pools are forgotten; the next request for any key builds a fresh pool from its
        // prefab.
        _vfxIdToPool.Clear();
    }

    void OnApplicationQuit()
    {
        // Sets all three filter floats back to 0 on the material when the application quits.
        ApplyColorBlindMode(ColorBlindType.None);
    }
}
