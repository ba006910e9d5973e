/*
 * Runs a timed card barrage. Release spawns five card projectiles under this object and buffs
 * armor and movement speed in the shared weapon stat-modifier data. After the duration the cards
 * are destroyed and the buff is removed. While the attack is active, Update gives each card a
 * target angle and calls its OnUpdate, so the cards circle this object in alternating directions.
 */
using Cinemachine;
using CalveDex.Managers;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class Cardaclysm : SpecialAttack
{
    private const float TAU = 2 * Mathf.PI;

    public CardaclysmProjectile cardsPrefab;

    private float duration;
    private float armorEffect;
    private float speedEffect;
    private float _projectileSpeedTimer;

    private readonly List<CardaclysmProjectile> _activeCards = new List<CardaclysmProjectile>();

    [SerializeField][Header("Events")] UnityEvent _onStart;
    [SerializeField] UnityEvent _onEnd;

    void Awake()
    {
        armorEffect = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.Effect;
        speedEffect = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.BonusEffect;
        duration = GameplayManager.CurrentCharacterData.CharacterSpecialAttack.EffectValueCondition;
    }

    void Start()
    {
        // The timer is not reset between releases, so each barrage's sweep starts from wherever
        // the last one stopped.
        _projectileSpeedTimer = 0f;
    }

    public override void ReleaseSpecialAttack()
    {
        base.ReleaseSpecialAttack();
        SpawnCard();
        StartCoroutine(Co_Buff());
        StartCoroutine(BarrageCooldown());
    }

    void Update()
    {
        if (IsActive)
        {
            float rate = Time.deltaTime;

            // The sweep angle grows by 5π radians per second and wraps at each full turn, which
            // happens every 0.4 seconds.
            _projectileSpeedTimer += rate * 5f;
            float sweep = ((Mathf.PI * _projectileSpeedTimer) % TAU);

            for (int i = 0; i < _activeCards.Count; i++)
            {
                CardaclysmProjectile currentProjectile = _activeCards[i];
                // Example with five cards: card 2 gets an offset of 2π·0.4 ≈ 2.51 rad. Even cards
                // add the sweep and odd cards subtract it, so neighbouring cards turn in opposite
                // directions.
                float ratio = (float)i / _activeCards.Count;
                float offset = TAU * ratio;
                float theta = offset + (i % 2 == 0 ? sweep : -sweep);
                currentProjectile.SetTargetTheta(theta);
                currentProjectile.OnUpdate();
            }
        }
    }

    public IEnumerator BarrageCooldown()
    {
        yield return new WaitForSeconds(duration);
        DestroyActiveCards();
        IsActive = false;
    }

    public IEnumerator Co_Buff()
    {
        _onStart?.Invoke();
        CharacterData additionalStatsData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierWeapon);
        additionalStatsData.Armor += armorEffect;
        additionalStatsData.MovementSpeed += speedEffect;

        yield return new WaitForSeconds(duration);
        _onEnd?.Invoke();
        additionalStatsData.Armor -= armorEffect;
        additionalStatsData.MovementSpeed -= speedEffect;
    }

    private void DestroyActiveCards()
    {
        // SpawnCard flags every card active, so each spawned card is destroyed here before the
        // list is cleared.
        List<CardaclysmProjectile> cards = _activeCards.FindAll(blackBatObject => blackBatObject.IsActive).ToList();

        foreach (CardaclysmProjectile projectile in cards)
        {
            Destroy(projectile.gameObject);
        }

        _activeCards.Clear();
    }

    private void SpawnCard()
    {
        int poolSize = 5;

        for (int i = 0; i < poolSize; i++)
        {
            var newProjectile = Instantiate(cardsPrefab);
            newProjectile.transform.SetParent(transform);
            newProjectile.SetActive(true);
            _activeCards.Add(newProjectile);
        }
    }
}
