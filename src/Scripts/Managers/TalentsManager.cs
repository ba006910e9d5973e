/*
 * Keeps the player's equipped talents and turns each one into stat changes, statuses or event
 * hooks. Every talent is applied and unapplied through ApplyTalent and UnapplyTalent, which
 * dispatch on the talent's exact display name. Both use the talent's IsApplied flag so effects are
 * not added or removed twice. Stat talents add or subtract a value derived from the talent's
 * current level, so an upgrade first unapplies at the old level, raises the level, and then
 * reapplies. Nightmare-mode flags set by InitializeNightmareMode limit which talents
 * FindPossibleLevelUpTalents offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace CalveDex.Managers{
    public partial class TalentsManager : MonoBehaviour {
        static TalentsManager _;
        /// <summary>
        /// Cached lookup of the scene's TalentsManager. Unity's destroyed-object check forces a
        /// fresh lookup after the cached one is destroyed.
        /// </summary>
        public static TalentsManager Services => _ ? _ : _ = CalveDex.Services.Game.Services.Get<TalentsManager>();
        
        /// <summary>
        /// Raised at the end of AddOrUpgradeTalent with the talent that changed. OnTalentsReset is
        /// raised after Reset clears the list.
        /// </summary>
        public event Action<TalentData> OnTalentEquippedOrLeveledUp;
        public event Action OnTalentsReset;

        /// <summary>
        /// Once this many talents are equipped, only already-equipped talents are offered for
        /// level-up. For example, with 5 equipped any unlocked talent can still be offered.
        /// </summary>
        const int MAX_TALENT_EQUIP_LIMIT = 6;
        
        /// <summary>
        /// Equipped talents in the order they were first added. Each appears at most once through
        /// AddOrUpgradeTalent, which only adds missing ones.
        /// </summary>
        [SerializeField] List<TalentData> _currentTalents = new List<TalentData>();
        public IReadOnlyList<TalentData> CurrentTalents => _currentTalents;

        [SerializeField] public SetYourBoundariesKnockback _setYourBoundariesPrefab;

        /// <summary>
        /// Single instance of the knockback prefab. It is created the first time Set Your
        /// Boundaries is applied and afterwards only toggled active and resized.
        /// </summary>
        SetYourBoundariesKnockback _setYourBoundaries;
        
        /// <summary>
        /// Both stay false until InitializeNightmareMode sets them. While _canEquipAny is false, no
        /// level-up choices are offered at all.
        /// </summary>
        bool _canEquipAny;
        bool _canLevelUpAbove1;

        public void InitializeTalents() {
            // Without GameplayManager there is no stat modifier data to change, so nothing is
            // reset or applied.
            if (GameplayManager.Services == null){
                return;
            }

            Reset();

            foreach( TalentData talent in _currentTalents ) {
                ApplyTalent( talent );
            }
        }

        public void InitializeNightmareMode(bool canEquipAny, bool canLevelUpAbove1)
        {
            _canEquipAny = canEquipAny;
            _canLevelUpAbove1 = canLevelUpAbove1;
        }

        /// <summary>
        /// Looks the talent up among equipped ones by name. An unequipped or unknown name yields 0.
        /// </summary>
        public float GetCalculatedStatModifierValue(string talentName) {
            TalentData talent = SearchTalent( talentName );
            
            if ( talent != null ) {
                return GetCalculatedStatModifierValue( talent );
            }
            return 0.0f;
        }

        /// <summary>
        /// The value grows linearly from InitialGrowth by GrowthPerLevel for each level above 1.
        /// With InitialGrowth 5, GrowthPerLevel 2 and Level 3 the result is 5 + 2 * 2 = 9, and
        /// Level 1 gives 5. The result is also written to currentTotalGrowth, so each call
        /// overwrites that field with the value for the current level.
        /// </summary>
        float GetCalculatedStatModifierValue(TalentData talent) {
            int lv = talent.Level;
            float incrementPerLevel = talent.GrowthPerLevel;

            float totalGrowth = talent.InitialGrowth + ((lv - 1) * incrementPerLevel);

            talent.currentTotalGrowth = totalGrowth;
            return totalGrowth;
        }
        
        /// <summary>
        /// Each Unapply method subtracts what its Apply counterpart added, recomputed from the
        /// talent's level. The amounts only balance if the level is unchanged since the talent was
        /// applied, which is why AddOrUpgradeTalent unapplies before raising the level.
        /// </summary>
        void UnapplyNaturalPredator(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Power -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplyUnholyForm(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Armor -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplyWillpower(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).MaxHealth -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplyNimbleLimbs(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).AttackSpeed -= GetCalculatedStatModifierValue(talent);
        }

        /// <summary>
        /// Clears the status and removes the damage hook, so the player no longer regains Mist Form
        /// when hit.
        /// </summary>
        void UnapplyMistForm(TalentData talent) {
            GameplayManager.Services.ResetPlayerStatus(StatusType.MistForm);
            GameplayManager.Services.OnPlayerDamaged.RemoveListener(RegisterMistForm_OnPlayerDamaged);
        }

        void UnapplyVampSpreading(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Radius -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplyProjectedMalice(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).ProjectileSpeed -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplySlayer(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).ProjectileBonusChance -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplyUndying(TalentData talent) {
            GameplayManager.Services.ResetPlayerStatus(StatusType.Undying);
            GameplayManager.Services.OnRoomCleared.RemoveListener(RegisterUndying_OnRoomCleared);
        }

        void UnapplyVampiricEmbrace(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Lifesteal -= GetCalculatedStatModifierValue(talent);
        }

        void UnapplyEntomophilia(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).PowerupBonusDropChance -= GetCalculatedStatModifierValue(talent);
        }

        /// <summary>
        /// Reverses both parts of I Take Full Charge: the level-scaled experience bonus and the
        /// flat GrowthPerLevel2 regeneration per level-up. The second part does not scale with
        /// level.
        /// </summary>
        void UnapplyITakeFullCharge(TalentData talent) {
            var existingTalent = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent);
            existingTalent.ExpGain -= GetCalculatedStatModifierValue(talent);
            
            var bonusPerLevelCleared = talent.GrowthPerLevel2;
            existingTalent.HealthRegenOnLevelUp -= bonusPerLevelCleared;
        }
        
        void UnapplyPlutocrat(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).MoneyGain -= GetCalculatedStatModifierValue(talent);
        }
        
        public void UnApplyKillingSpree(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).CriticalRate -= GetCalculatedStatModifierValue(talent);
        }
        
        public void UnApplyFear(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).EnemyInstantDeathOnSpawn -= GetCalculatedStatModifierValue(talent);
        }
        
        public void UnApplySetYourBoundaries(TalentData talent) {
            GameplayManager.Services.OnPlayerDamaged.RemoveListener(RegisterKnockBack_OnPlayerDamaged);
            // The knockback instance is kept for reuse and only deactivated.
            // ApplySetYourBoundaries reactivates it.
            if (_setYourBoundaries != null) _setYourBoundaries.gameObject.SetActive(false);
        }

        void UnapplyStupefy( TalentData talent ) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).EnemySlowModifiers -= GetCalculatedStatModifierValue( talent );
            // Each living enemy recomputes its speed through RefreshFinalSpeed so the changed slow
            // modifier takes effect at once. ToList iterates over a copy of the collection.
            foreach( Enemy enemy in EnemyManager.Services.EnemiesAlive.ToList() ) {
                enemy.RefreshFinalSpeed();
            }
        }
        
        void UnapplyMoonlightStep(TalentData talent)
        {
            GameplayManager.Services.ResetPlayerStatus(StatusType.MoonlightStep);
        }

        void ApplyUnholyForm(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Armor += GetCalculatedStatModifierValue(talent);
        }
        
        void ApplyNaturalPredator(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Power += GetCalculatedStatModifierValue(talent);
        }

        /// <summary>
        /// Max health rises by the level-scaled bonus, but the immediate heal is InitialGrowth, not
        /// the scaled value. For example, InitialGrowth 10 and GrowthPerLevel 5 at Level 2 add 15
        /// max health and heal 10.
        /// </summary>
        void ApplyWillpower(TalentData talent) {
            float bonus = GetCalculatedStatModifierValue(talent);
            float healthGained = talent.InitialGrowth;

            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).MaxHealth += bonus;
            GameplayManager.Services.AddHp( healthGained );
        }

        void ApplyNimbleLimbs(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).AttackSpeed += GetCalculatedStatModifierValue(talent);
        }

        /// <summary>
        /// The damage hook applies Mist Form each time the player is hurt. At Level 1 or below the
        /// status is applied and then unapplied right away. At higher levels it is upgraded Level -
        /// 1 times, for example three upgrades at Level 4.
        /// </summary>
        void ApplyMistForm(TalentData talent) {
            GameplayManager.Services.OnPlayerDamaged.AddListener(RegisterMistForm_OnPlayerDamaged);
            
            if (talent.Level <= 1)
            {
                GameplayManager.Services.ApplyStatus(StatusType.MistForm);
                GameplayManager.Services.UnapplyPlayerStatus(StatusType.MistForm);
            }
            
            for (var i = 1; i < talent.Level; i++) GameplayManager.Services.UpgradePlayerStatus(StatusType.MistForm);
        }
        
        void ApplyVampSpreading(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Radius += GetCalculatedStatModifierValue(talent);
        }

        void ApplyProjectedMalice(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).ProjectileSpeed += GetCalculatedStatModifierValue(talent);
        }

        void ApplySlayer(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).ProjectileBonusChance += GetCalculatedStatModifierValue(talent);
        }

        /// <summary>
        /// Hooks room clears to reapply Undying, applies it, and upgrades it Level - 1 times. It
        /// then sets HealthRegen to the level-scaled value, replacing the old value rather than
        /// adding to it, and heals the player by that same amount.
        /// </summary>
        void ApplyUndying(TalentData talent) {
            GameplayManager.Services.OnRoomCleared.AddListener(RegisterUndying_OnRoomCleared);
            GameplayManager.Services.ApplyStatus(StatusType.Undying);

            for (var i = 1; i < talent.Level; i++) GameplayManager.Services.UpgradePlayerStatus(StatusType.Undying);

            var talentData = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent);
            talentData.HealthRegen = GetCalculatedStatModifierValue(talent);
            GameplayManager.Services.AddHp(talentData.HealthRegen);
        }

        void ApplyVampiricEmbrace(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).Lifesteal += GetCalculatedStatModifierValue(talent);
        }

        void ApplyEntomophilia(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).PowerupBonusDropChance += GetCalculatedStatModifierValue(talent);
        }

        void ApplyITakeFullCharge(TalentData talent) {
            var existingTalent = GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent);
            existingTalent.ExpGain += GetCalculatedStatModifierValue(talent);
            
            var bonusPerLevelCleared = talent.GrowthPerLevel2;
            existingTalent.HealthRegenOnLevelUp += bonusPerLevelCleared;
        }
        
        void ApplyPlutocrat(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).MoneyGain += GetCalculatedStatModifierValue(talent);
        }

        void ApplyKillingSpree(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).CriticalRate += GetCalculatedStatModifierValue(talent);
        }
        
        void ApplyFear(TalentData talent) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).EnemyInstantDeathOnSpawn += GetCalculatedStatModifierValue(talent);
        }
        
        void ApplySetYourBoundaries(TalentData talent) {
            GameplayManager.Services.OnPlayerDamaged.AddListener(RegisterKnockBack_OnPlayerDamaged);
            Transform playerTransform = CharacterController.Services.transform;
            // The prefab is instantiated under the player only once, and later applications reuse
            // the instance. Its collider radius comes from the level-scaled value, for example 9
            // at Level 3 with InitialGrowth 5 and GrowthPerLevel 2.
            if (_setYourBoundaries == null) { _setYourBoundaries = Instantiate(_setYourBoundariesPrefab, playerTransform); }
            _setYourBoundaries.gameObject.SetActive(true);
            _setYourBoundaries.Collider.radius = GetCalculatedStatModifierValue(talent);
        }

        void ApplyStupefy( TalentData talent ) {
            GameplayManager.Services.GetStatModifierData(CharacterDataType.StatModifierTalent).EnemySlowModifiers += GetCalculatedStatModifierValue( talent );
            foreach( Enemy enemy in EnemyManager.Services.EnemiesAlive.ToList() ) {
                enemy.RefreshFinalSpeed();
            }
        }
        
        void ApplyMoonlightStep(TalentData talent)
        {
            GameplayManager.Services.ApplyStatus(StatusType.MoonlightStep);
            // As with Undying, the base status is applied once and then upgraded Level - 1 times,
            // so Level 1 means no upgrades.
            for (var i = 1; i < talent.Level; i++)
                GameplayManager.Services.UpgradePlayerStatus(StatusType.MoonlightStep);
        }

        /// <summary>
        /// Order matters here. The talent is unapplied at its current level, added if it is new,
        /// raised one level, and then reapplied so the stat change matches the new level. When the
        /// talent is not yet applied, the unapply step does nothing. Afterwards the talent is
        /// marked owned in persistent stats and recorded in the run data as discovered with its new
        /// level. Listeners are then notified and game texts are synced.
        /// </summary>
        public void AddOrUpgradeTalent(TalentData talent) {
            UnapplyTalent( talent );

            if (!_currentTalents.Contains(talent))
                _currentTalents.Add(talent);
            
            talent.IncrementLevel();
            
            ApplyTalent( talent );

            GameplayManager.GetPlayerPersistenceStats().SetTalentAsOwned(talent.talentId);

            CurrentRunTransientData.Get().OnTalentDiscover(talent.talentId);
            CurrentRunTransientData.Get().OnTalentLevelChanged(talent.talentId, talent.Level);
            
            OnTalentEquippedOrLeveledUp?.Invoke(talent);
            
            GatewayManager.Services.SyncGameTexts();
        }

        /// <summary>
        /// Null or not-applied talents are ignored, so calling this twice in a row removes effects
        /// only once.
        /// </summary>
        void UnapplyTalent(TalentData talent) {
            if (talent == null) {
                return;
            }

            if (!talent.IsApplied) {
                return;
            }

            // Names must match the talent's TalentName exactly. A name that matches none of these
            // branches still gets IsApplied cleared, with no effect removed.
            if( talent.TalentName == "I Am Enough" ) {
                UnapplyNaturalPredator( talent );
            }
            else if( talent.TalentName == "Progress Not Perfection" ) {
                UnapplyUnholyForm( talent );
            }
            else if( talent.TalentName == "Love Yourself" ) {
                UnapplyWillpower( talent );
            }
            else if( talent.TalentName == "I Deserve Happiness" ) {
                UnapplyNimbleLimbs( talent );
            }
            else if( talent.TalentName == "Mist Form" ) {
                UnapplyMistForm( talent );
            }
            else if( talent.TalentName == "Vamp-spreading" ) {
                UnapplyVampSpreading( talent );
            }
            else if( talent.TalentName == "I Am Grateful" ) {
                UnapplyProjectedMalice( talent );
            }
            else if( talent.TalentName == "Slayer" ) {
                UnapplySlayer( talent );
            }
            else if( talent.TalentName == "Believe In Yourself!" ) {
                UnapplyUndying( talent );
            }
            else if( talent.TalentName == "Vampiric Embrace" ) {
                UnapplyVampiricEmbrace( talent );
            }
            else if( talent.TalentName == "Entomophilia" ) {
                UnapplyEntomophilia( talent );
            }
            else if( talent.TalentName == "I Take Full Charge" ) {
                UnapplyITakeFullCharge( talent );
            }
            else if (talent.TalentName == "Plutocrat") {
                UnapplyPlutocrat(talent);
            }
            else if( talent.TalentName == "Killing Spree") {
                UnApplyKillingSpree(talent);
            }
            else if( talent.TalentName == "Fear") {
                UnApplyFear(talent);
            }
            else if( talent.TalentName == "Set Your Boundaries") {
                UnApplySetYourBoundaries(talent);
            }
            else if( talent.TalentName == "Stupefy") {
                UnapplyStupefy( talent );
            }
            else if (talent.TalentName == "Moonlight Step")
            {
                UnapplyMoonlightStep(talent);
            }

            talent.IsApplied = false;
        }

        void ApplyTalent(TalentData talent) {
            if (talent == null) {
                return;
            }

            // Already-applied talents return early, which keeps repeated calls from stacking stat
            // bonuses.
            if (talent.IsApplied) {
                return;
            }
            
            // This uses the same name table as UnapplyTalent. A new talent needs a branch in both
            // methods, or its effect is added without ever being removed, or removed without being
            // added.
            if( talent.TalentName == "I Am Enough" ) {
                ApplyNaturalPredator( talent );
            }
            else if( talent.TalentName == "Progress Not Perfection" ) {
                ApplyUnholyForm( talent );
            }
            else if( talent.TalentName == "Love Yourself" ) {
                ApplyWillpower( talent );
            }
            else if( talent.TalentName == "I Deserve Happiness" ) {
                ApplyNimbleLimbs( talent );
            }
            else if( talent.TalentName == "Mist Form" ) {
                ApplyMistForm( talent );
            }
            else if( talent.TalentName == "Vamp-spreading" ) {
                ApplyVampSpreading( talent );
            }
            else if( talent.TalentName == "I Am Grateful" ) {
                ApplyProjectedMalice( talent );
            }
            else if( talent.TalentName == "Slayer" ) {
                ApplySlayer( talent );
            }
            else if( talent.TalentName == "Believe In Yourself!" ) {
                ApplyUndying( talent );
            }
            else if( talent.TalentName == "Vampiric Embrace" ) {
                ApplyVampiricEmbrace( talent );
            }
            else if( talent.TalentName == "Entomophilia" ) {
                ApplyEntomophilia( talent );
            }
            else if( talent.TalentName == "I Take Full Charge" ) {
                ApplyITakeFullCharge( talent );
            }
            else if (talent.TalentName == "Plutocrat") {
                ApplyPlutocrat(talent);
            }
            else if( talent.TalentName == "Killing Spree") {
                ApplyKillingSpree(talent);
            }
            else if( talent.TalentName == "Fear") {
                ApplyFear(talent);
            }
            else if( talent.TalentName == "Set Your Boundaries") {
                ApplySetYourBoundaries(talent);
            }
            else if( talent.TalentName == "Stupefy") {
                ApplyStupefy( talent );
            }
            else if (talent.TalentName == "Moonlight Step")
            {
                ApplyMoonlightStep(talent);
            }

            // Set even when no branch matched, so such a talent counts as applied without any
            // effect.
            talent.IsApplied = true;
        }

        /// <summary>
        /// Refreshes one talent's effects. Unowned talents are ignored, and an owned talent is
        /// unapplied, then reapplied only if it is still equipped. An owned but unequipped talent
        /// therefore ends with no effects.
        /// </summary>
        public void UseTalent(TalentData talentData) {
            if (talentData == null) {
                return;
            }

            if (!GameplayManager.GetPlayerPersistenceStats().GetTalentHasOwned(talentData.talentId)) {
                return;
            }

            UnapplyTalent(talentData);

            if (_currentTalents.Contains(talentData)) {
                ApplyTalent(talentData);
            }
        }

        /// <summary>
        /// Returns the first equipped talent whose name matches exactly, or null when none does.
        /// </summary>
        public TalentData SearchTalent(string talentName) {
            TalentData result = null;
            for (var i = 0; i < _currentTalents.Count; i++) {
                if (talentName == _currentTalents[i].TalentName) {
                    result = _currentTalents[i];
                    break;
                }
            }

            return result;
        }
        
        public bool HasTalent(string talentName) {
            return _currentTalents.Any( t => talentName == t.TalentName );
        }

        /// <summary>
        /// These listener bodies are registered by the Apply methods, and each reapplies a player
        /// status when its event fires. The Unapply methods remove the same method references.
        /// </summary>
        void RegisterMistForm_OnPlayerDamaged() {
            GameplayManager.Services.ApplyStatus(StatusType.MistForm);
        }
        
        void RegisterKnockBack_OnPlayerDamaged() {
            GameplayManager.Services.ApplyStatus(StatusType.Boundaries);
        }

        void RegisterUndying_OnRoomCleared() {
            GameplayManager.Services.ApplyStatus(StatusType.Undying);
        }

        /// <summary>
        /// Yields nothing unless _canEquipAny was set. Below the six-talent cap, every talent in
        /// TalentDataContainer that passes IsTalentUnlocked is a candidate. At the cap, only
        /// equipped talents that may still level up are candidates. Where is lazy, so the result
        /// reflects the state at the time it is enumerated.
        /// </summary>
        public IEnumerable<TalentData> FindPossibleLevelUpTalents() {
            if (!_canEquipAny)
                return Enumerable.Empty<TalentData>();

            if ( _currentTalents.Count < MAX_TALENT_EQUIP_LIMIT ) {
                return TalentDataContainer.AllData.Where( IsTalentUnlocked );
            }
            
            return _currentTalents.Select( t => t ).Where( IsTalentApplicableForLevelUp );
        }
        
        /// <summary>
        /// A talent must first be allowed to level up, and then be equipped, unlocked by default,
        /// or marked unlocked in the player's stats.
        /// </summary>
        bool IsTalentUnlocked(TalentData td) {
            if (!IsTalentApplicableForLevelUp(td))
                return false;
            
            return _currentTalents.Any(t => t.talentId == td.talentId) 
                   || td.UnlockedByDefault 
                   || GameplayManager.playerStats.GetTalentUnlockState(td.talentId);
        }

        bool IsTalentApplicableForLevelUp(TalentData talentData)
        {
            // Without the level-above-1 flag, only talents at level 0 qualify. With it, any talent
            // below level 5 qualifies, so level 4 does and level 5 does not.
            if (!_canLevelUpAbove1)
                return talentData.Level == 0;

            return talentData.Level < 5;
        }

        /// <summary>
        /// Use this to reset all temporary changes.
        /// </summary>
        public void Reset() {
            // Effects are removed before the talents are re-initialized, so each removal uses the
            // talent's current level.
            foreach( TalentData talent in _currentTalents ) {
                UnapplyTalent( talent );
            }

            // Every talent asset in the container is re-initialized, not just equipped ones, and
            // the equipped list is then emptied.
            foreach (var talent in TalentDataContainer.AllData)
            {
                talent.Initialize();
            }
            
            _currentTalents.Clear();
            OnTalentsReset?.Invoke();
        }
    }
}
