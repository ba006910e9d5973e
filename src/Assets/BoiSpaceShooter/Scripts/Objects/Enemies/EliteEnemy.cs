/*
 * Turns an Enemy on the same GameObject into a stronger elite variant and handles its reward on
 * death. Start runs as a coroutine: it scales health and possibly damage from the level state,
 * attaches a drop configuration whose table is loaded synchronously from Addressables, spawns a
 * visual effect, and one frame later swaps in an outline material. While enabled, it listens for
 * the Enemy's death event to roll a bonus drop. On disable it restores the dissolve effect, counts
 * a defeated elite and destroys itself along with the component and effect it added.
 */
using CalveDex.Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using System.Linq;
using CalveDex.Weapons;

public class EliteEnemy : MonoBehaviour {

    #region Constants
    private float hpMultiplier = 3.5f;
    private float lateRoomHpMultiplier = 6.25f;
    private float lateRoomSaveRouteHpMultiplier = 9.25f;
    #endregion

    #region Private Data
    private BossConfiguration artifactDropConfig;
    private GameObject vfxSpawned;
    private Enemy _enemy;
    #endregion

    #region Unity Lifecycle
    private void Awake() {
        // Fetched in Awake so that OnEnable, which runs right after it, can subscribe.
        _enemy = GetComponent<Enemy>();
    }

    private void OnEnable() {
        _enemy.OnDead.AddListener(OnDeath);
    }

    public IEnumerator Start() {
        #region HP
        LevelManager levelManager = LevelManager.Services;
        // Scaling starts from the enemy's data HP, not its current HP. With a base of 100, HP
        // becomes 350 while RoomCount is below 4, 925 in later rooms on the save route, and 625 in
        // later rooms otherwise.
        float initialHp = _enemy.Data.HP;
        if (levelManager.RoomCount < 4)
            _enemy.HP = initialHp * hpMultiplier;
        else if (levelManager.ExtractionPhaseSelection == LevelManager.ExtractionPhase.Save)
        {
            _enemy.HP = initialHp * lateRoomSaveRouteHpMultiplier;
        }
        else
        {
            _enemy.HP = initialHp * lateRoomHpMultiplier;
        }

        if (levelManager.ScaleRegularEnemyStats == true)
        {
            // When regular stats are scaled, elite HP is capped at the enemy's InitialHP and its
            // damage is multiplied instead.
            _enemy.HP = Mathf.Min(_enemy.HP, _enemy.InitialHP);
            _enemy.Damage *= levelManager.CalculatedEliteEnemyDamageScaleValue;
        }
        #endregion

        #region Drops
        AsyncOperationHandle<ArtifactDropTable> artifactDropTableLoadHandle = Addressables.LoadAssetAsync<ArtifactDropTable>("EliteEnemyArtifactDropTable");
        artifactDropConfig = gameObject.AddComponent<BossConfiguration>();
        // WaitForCompletion blocks until the drop table has loaded.
        artifactDropConfig.artifactDropTable = artifactDropTableLoadHandle.WaitForCompletion();
        artifactDropConfig.totalArtifactMinimumValue = 1000;
        artifactDropConfig.totalArtifactMaximumValue = 3000;
        artifactDropConfig.onlyDropOnSaveRoute = false;
        #endregion

        #region VFX
        AsyncOperationHandle<GameObject> prefabLoadHandle = Addressables.LoadAssetAsync<GameObject>("EliteEnemyVfx");
        // Parented to the enemy, then centred on it.
        vfxSpawned = Object.Instantiate(prefabLoadHandle.WaitForCompletion(), transform, true);
        vfxSpawned.transform.localPosition = Vector3.zero;
        SpritesDissolve spritesDissolveComponent = GetComponentInChildren(typeof(SpritesDissolve)) as SpritesDissolve;
        if (spritesDissolveComponent)
        {
            // Skips the dissolve fade-in; OnDisable turns the effect back on.
            spritesDissolveComponent.enabled = false;
            spritesDissolveComponent.doneFadingIn = true;
            spritesDissolveComponent.StopAllCoroutines();
        }
        #endregion

        #region Outline
        // Waits one frame before the outline material is loaded and applied.
        yield return null;
        AsyncOperationHandle<Material> materialLoadHandle = Addressables.LoadAssetAsync<Material>("EliteEnemyOutline");
        SpriteRenderer spriteRenderer = GetComponentInChildren(typeof(SpriteRenderer)) as SpriteRenderer;
        if (spriteRenderer)
        {
            spriteRenderer.material = materialLoadHandle.WaitForCompletion();
        }
        #endregion
    }

    private void OnDeath() {
        // A roll below 25 (25%) tries a talent unlock item, a roll from 25 to just under 60 (35%)
        // tries a crown, and the remaining 40% drops nothing.
        float random = Random.Range(0.0f, 100.0f);
        if (random < 25.0f) {
            CollectiblesManager.Services.TrySpawnTalentUnlockItem(transform.position, UnlockItemDropSource.EliteEnemy);
        } else if (random < 60.0f) {
            CollectiblesManager.Services.TrySpawnCrown(transform.position);
        }
        _enemy.OnDead.RemoveListener(OnDeath);
    }

    private void OnDisable() {
        _enemy.OnDead.RemoveListener(OnDeath);

        #region VFX
        SpritesDissolve spritesDissolveComponent = GetComponentInChildren(typeof(SpritesDissolve)) as SpritesDissolve;
        if (spritesDissolveComponent)
        {
            spritesDissolveComponent.enabled = true;
            spritesDissolveComponent.ReturnToDefaultMaterial();
        }

        #endregion

        #region Misc
        // Incremented on every disable of this component.
        CurrentRunTransientData.Get().eliteEnemiesDefeated += 1;
        // Removes this component, the drop configuration and the effect created in Start.
        Destroy(this);
        Destroy(artifactDropConfig);
        Destroy(vfxSpawned);
        #endregion
    }
    #endregion
}
