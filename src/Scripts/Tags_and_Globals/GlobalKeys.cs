/*
 * Holds the string constants used as keys across the game: scene names, animation keys, music and
 * sound clip names, PlayerPrefs keys and achievement identifiers, grouped under the region labels
 * Generic, Animation Keys, BGM, SFX, PlayerPrefs, Achievements and Unlocks. It also holds the
 * UNLOCKABLES enum, which numbers unlockable items from 0 to 63. Every string is a compile-time
 * const, so its text is copied into each referencing assembly at build time, and a changed value
 * only takes effect where dependents are recompiled. The class holds no state, so no call order
 * applies.
 */
using UnityEngine.SceneManagement;


namespace CalveDex.Utilities
{
    /// <summary>
    /// Declared static, so it can be neither instantiated nor inherited; members are reached as
    /// GlobalKeys.NAME, and the nested enum as GlobalKeys.UNLOCKABLES.
    /// </summary>
    public static class GlobalKeys 
    {
        #region Generic
        public const string SAMPLEKEY = "SampleKey";
        public const string PLAYER = "Player";
        public const string TOP = "Top";
        public const string BOTTOM = "Bottom";
        public const string LEFT = "Left";
        public const string RIGHT = "Right";
        public const string CAMERABOUNDS = "CameraBounds";
        /// <summary>
        /// Sits in the Generic region although its name marks it as a PlayerPrefs key, and its
        /// value lacks the shared prefix used by the keys in the PlayerPrefs region below.
        /// </summary>
        public const string PLAYERPREFS_LANGUAGE = "SystemLanguage";
        public const string SCENE_TITLESCREEN = "TitleScreen";
        /// <summary>
        /// Constant name and text differ here: SCENE_GAME holds Prototype, so anything compared
        /// against it must use that text.
        /// </summary>
        public const string SCENE_GAME = "Prototype";
        #endregion

        #region Animation Keys
        /// <summary>
        /// Values in this region mix casing styles (isGoingUp, takeDamage, attack_stop, Outro), and
        /// C# string equality is case-sensitive by default, so any match against them must follow
        /// the exact spelling.
        /// </summary>
        public const string GOINGUP = "isGoingUp";
        public const string GOINGDOWN = "isGoingDown";
        public const string RUNNING = "isRunning";
        public const string TAKEDAMAGE = "takeDamage";
        public const string ATTACK = "attack";
        public const string ATTACK_STOP = "attack_stop";
        public const string DEATH = "dead";
        public const string MELEEATTACK = "melee";
        public const string FIRINGATTACK = "firing";
        public const string OUTRO = "Outro";
        public const string INTRO = "Intro";
        /// <summary>
        /// Holds the same text as SCENE_TITLESCREEN, but the two constants are separate, so editing
        /// one leaves the other unchanged.
        /// </summary>
        public const string TITLESCREEN = "TitleScreen";
        #endregion

        #region //BGM
        public const string VICTORY = "Renfield - Victory";
        /// <summary>
        /// Sits in the BGM region although its name ends in _SFX; region labels are only editor
        /// folding markers and have no effect on the constants.
        /// </summary>
        public const string GAMEOVER_SFX = "GameOver";
        public const string GAMEOVER_MUSIC = "Renfield - Game Over";
        public const string LEVELUP_MUSIC = "Renfield - Level Up BGM";
        public const string LOCATIONTHEME1 = "LocationTheme1";
        public const string LOCATIONTHEME2 = "LocationTheme2";
        public const string LOCATIONTHEME3 = "LocationTheme3";
        public const string LOCATIONTHEME4 = "LocationTheme4";
        public const string LOCATIONTHEME5 = "LocationTheme5";
        #endregion

        #region //SFX
        public const string NEWGAME = "NewGame";
        public const string NAVIGATION = "Navigation";
        public const string CONFIRM = "Confirm";
        public const string BACK = "Back";
        public const string PAUSE = "Pause";
        public const string HOVER = "OnHover";
        public const string UIPOPUP = "UIPopUp";
        public const string ACHIEVEMENT = "Achievement";
        public const string SHOPBUY = "ShopBuy";
        public const string SHOPUNLOCK = "ShopUnlock";
        public const string SHOPUPGRADE = "ShopUpgrade";

        // - Boss -
        public const string BOSS1 = "Boss1";

        // - Boss Mobs -
        public const string BATONTHUG = "BatonThug";

        // - Players Voice -
        public const string RENFIELD_GRUNT = "RenfieldGrunt";
        public const string RENFIELD_CHEERS = "RenfieldCheers";
        public const string REBECCA_GRUNT = "RebeccaGrunt";
        public const string REBECCA_CHEERS = "RebeccaCheers";
        public const string TEDDYLOBO_GRUNT = "TeddyLoboGrunt";
        public const string TEDDYLOBO_CHEERS = "TeddyLoboCheers";
        public const string DRACULA_GRUNT = "DraculaGrunt";
        public const string DRACULA_CHEERS = "DraculaCheers";
        public const string MARK_GRUNT = "MarkGrunt";
        public const string MARK_CHEERS = "MarkCheers";

        // - Playable Characters -
        public const string SUNKISSEDDRACULA_GRUNT = "SunkissedDraculaGrunt";
        public const string SUNKISSEDDRACULA_CHEERS = "SunkissedDraculaCheers";
        /// <summary>
        /// From here on several _CHEERS values end in Cheer rather than Cheers, and some prefixes
        /// differ from the constant name (REMYBROUSSARD_ uses Remy), so no key can be built by
        /// joining a name and a suffix; reference the constants.
        /// </summary>
        public const string CHEERLEADER_GRUNT = "CheerleaderGrunt";
        public const string CHEERLEADER_CHEERS = "CheerleaderCheer";
        public const string SISTERCHARLOTTE_GRUNT = "SisterCharlotteGrunt";
        public const string SISTERCHARLOTTE_CHEERS = "SisterCharlotteCheers";
        /// <summary>
        /// Constant name and value differ: the value spells Werelobo, not Werewolf, and the value
        /// is the text that reaches any lookup.
        /// </summary>
        public const string RICHARDTHEWEREWOLF_GRUNT = "RichardTheWereloboGrunt";
        public const string RICHARDTHEWEREWOLF_CHEERS = "RichardTheWereloboCheers";
        public const string REMYBROUSSARD_GRUNT = "RemyGrunt";
        public const string REMYBROUSSARD_CHEERS = "RemyCheer";
        public const string MINA_GRUNT = "MinaGrunt";
        public const string MINA_CHEERS = "MinaCheer";
        public const string MAESTRO_GRUNT = "MaestroGrunt";
        public const string MAESTRO_CHEERS = "MaestroCheer";
        public const string BATHEAD_GRUNT = "BatHeadGrunt";
        public const string BATHEAD_CHEERS = "BatHeadCheer";
        public const string GOREGOLEM_GRUNT = "GoreGolemGrunt";
        public const string GOREGOLEM_CHEERS = "GoreGolemCheer";
        public const string REDDEATH_GRUNT = "RedDeathGrunt";
        public const string REDDEATH_CHEERS = "RedDeathCheer";

        // - Ella Lobo -
        public const string ELLALOBO_ANGRY = "EllaLoboAngry";

        // - Dracula -
        public const string DRACULA_MISTTRANSFORM = "DraculaMistTransform";
        public const string DRACULA_UNTRANSFORMATTACK = "DraculaUntransformAttack";
        public const string DRACULA_FEEDBITE = "DraculaFeedBite";
        public const string DRACULA_BATTRANSFORM = "DraculaBatTransform";
        public const string DRACULA_SUMMONFIRE = "DraculaSummonFire";
        public const string DRACULA_BATSWARM = "DraculaBatSwarm";
        public const string DRACULA_ISCLONE = "DraculaClone";
        public const string DRACULA_ENERGYBEAM = "DraculaEnergyBeam";

        // - Vampire Hunter D -
        public const string VAMPIREHUNTER_ATTACK = "VampireHunterAttack";
        public const string VAMPIREHUNTER_THROWHOLYWATER = "VampireHunterThrowHolyWater";
        public const string VAMPIREHUNTER_THROWAXE = "VampireHunterThrowAxe";
        public const string VAMPIREHUNTER_JUMPBACK = "VampireHunterJumpBack";
        public const string VAMPIREHUNTER_AXEBOOMERANG = "VampireHunterAxeBoomerang";
        public const string VAMPIREHUNTER_FLYINGKICKSTART = "VampireHunterFlyingKickStart";
        public const string VAMPIREHUNTER_FLYINGKICKEND = "VampireHunterFlyingKickEnd";
        public const string VAMPIREHUNTER_DRINKPOTION = "VampireHunterDrinkPotion";
        public const string VAMPIREHUNTER_SPREADINGSALT = "VampireHunterSpreadingSalt";
        public const string VAMPIREHUNTER_PRAYEND = "VampireHunterPrayEnd";

        // - Van Helsing -
        public const string VANHELSING_SHOOT = "VanHelsingShoot";
        public const string VANHELSING_DASHSTART = "VanHelsingDashStart";
        public const string VANHELSING_DASHEND = "VanHelsingDashEnd";
        public const string VANHELSING_FULLDASH = "VanHelsingFullDash";
        public const string VANHELSING_BOTTLETHROW = "VanHelsingBottleThrow";
        public const string VANHELSING_BOTTLETHROWDOWN = "VanHelsingBottleThrowDown";   

        // - Player Weapons -
        public const string SHADOWCLAW = "ShadowClaw";
        public const string DECORATIVEPLATTER = "DecorativePlatter";
        /// <summary>
        /// FORK, REDBAT and COFFIN also appear as UNLOCKABLES members. They do not clash because
        /// enum members are scoped by their enum: GlobalKeys.FORK is this string, and
        /// GlobalKeys.UNLOCKABLES.FORK is the enum value 3.
        /// </summary>
        public const string FORK = "Fork";

        // - Player SFX -
        public const string BLACKBAT = "BlackBat";
        public const string REDBAT = "RedBat";
        public const string ENEMYHIT =  "EnemyHit";
        public const string ENEMYDEATH = "EnemyDeath";
        public const string LEVELUP = "LevelUp";
        public const string LEVELUPPROMPT = "LevelUpPrompt";
        public const string COFFIN = "Coffin";
        /// <summary>
        /// Unlike its neighbours, this value is all lower case.
        /// </summary>
        public const string LAUGH = "laugh";

        // - Power SFX -
        public const string EVOACTIVE = "EvoActive";
        #endregion

        #region //PlayerPrefs
        /// <summary>
        /// Every key in this region starts with the same lowercase prefix; PLAYERPREFS_LANGUAGE
        /// above is the one PlayerPrefs-named constant without it.
        /// </summary>
        public const string PLAYERPREFS_MASTERAUDIO = "renfieldMasterAudioVolume";
        public const string PLAYERPREFS_BGMAUDIO = "renfieldBGMAudioVolume";
        public const string PLAYERPREFS_SFXAUDIO = "renfieldSFXAudioVolume";
        public const string PLAYERPREFS_COLORBLINDMODE = "renfieldColorblind";
        public const string PLAYERPREFS_HAPTICSFEEDBACK = "renfieldHapticsFeedback";
        public const string PLAYERPREFS_SCREEN_WIDTH = "renfieldWidth";
        public const string PLAYERPREFS_SCREEN_HEIGHT = "renfieldHeight";
        public const string PLAYERPREFS_SCREEN_REFRESHRATE = "renfieldRefresh";
        #endregion

        #region //Achievements
        /// <summary>
        /// Each achievement value is exactly its constant name in upper case, so the name can be
        /// read straight from the value.
        /// </summary>
        public const string THEIMMORTALVAMPIRE = "THEIMMORTALVAMPIRE";
        public const string BRINGINGMONSTERS = "BRINGINGMONSTERS";
        public const string WEAPONMANIAC = "WEAPONMANIAC";
        public const string EXCEPTIONALSLAVE = "EXCEPTIONALSLAVE";
        public const string BUGCOLLECTOR = "BUGCOLLECTOR";
        public const string MONEYMAGNET = "MONEYMAGNET";
        public const string POWERJUNKIE = "POWERJUNKIE";
        public const string IDESERVEHAPPINESS = "IDESERVEHAPPINESS";
        public const string ICECOLDKILLA = "ICECOLDKILLA";
        public const string SWEETTALKER = "SWEETTALKER";
        public const string EXPERIMENTALHUNTER = "EXPERIMENTALHUNTER";
        public const string IHAVEENOUGH = "IHAVEENOUGH";
        public const string ANTIQUARIAN = "ANTIQUARIAN";
        public const string TORMENTEDGENIUS = "TORMENTEDGENIUS";
        public const string DEFENDYOURSELFAGAINSTANARCISSIST = "DEFENDYOURSELFAGAINSTANARCISSIST";
        #endregion

        #region //Unlocks
        /// <summary>
        /// Nested in GlobalKeys, with int as the underlying type. Members run from 0 to 63 with no
        /// gaps and no repeats, because each explicit assignment equals the count the implicit
        /// members before it have reached (GREENBAT is 5, so DARKAURA = 6 matches).
        /// </summary>
        public enum UNLOCKABLES 
        {
            // -|Characters|-
            REBECCA=0,
            /// <summary>
            /// Inserting a member inside a group shifts the implicit values after it: a new entry
            /// after MAKEOVERRENFIELD would make GREENBAT 6, the same value as DARKAURA, which C#
            /// accepts without error.
            /// </summary>
            MAKEOVERRENFIELD,
            DRACULA,
            FORK,
            REDBAT,
            GREENBAT,

            // -|Auras|-
            DARKAURA = 6,
            WOLFBITE,
            SYMBOLOFEVIL,
            DEVILBREATH,
            MALICIOUSAURA,

            // -|Weapons|-
            LIMBSPEARS = 11,
            ARMCHAKU,
            STAKECROSSBOW,
            HOLYSHOTGUN,
            MARBLE,
            /// <summary>
            /// SEVEREDHEAD = 16 and SUNLIGHT = 20 restate values the implicit count already gives
            /// (MARBLE is 15, PISTOL is 19); changing an explicit number moves every implicit
            /// member after it.
            /// </summary>
            SEVEREDHEAD=16,
            TABLE,
            NOSECANDY,
            PISTOL,
            SUNLIGHT=20,

            // -|Map|-
            PARADEWHEREHOUSE = 21,
            FRENCHQUARTER,
            APARTMENTCOMPLEX,
            DRACULACASTLE,
            LOBOSTRONGHOLD,

            // -|Enemies|-
            THUG = 26,
            REDCAP,
            CRIMSONEDGE,
            GREYFROGGY,
            NEONRAVEN,
            SYMEON,
            TRAVIS,
            CORRUPTDETECTIVE,

            // -|Power|-
            POWERRAVEN = 34,
            POWERWOLF,
            POWERSNAKE,
            POWERALLIGATOR,

            // -|Evo Power|-
            SUPERGATLINGGUNNER = 38,
            SUPERSABOTEUR,
            SUPERMACHINEGUNNER,
            SUPERCANNONEER,

            // -|Mind Power|-
            BELIEVEINYOURSELF = 42,
            MISTFORM,
            SLAYER,
            ITAKEFULLCHARGE,
            FEAR,
            STUPEFY,

            // -|Lore|-
            COMPENDIUM = 48,
            UNCAGEDVOICE,
            RENFIELDVOICE,
            DRACULAVOICE,
            FINEWATERVOICE,
            REFLECTINGONNEGATIVITY,
            TOPSECRETFILE,
            ENTOMOLOGYMANUAL,
            SHOPPINGLIST,
            COFFIN,
            ABANDONEDHOSPITAL,

            /// <summary>
            /// RENFIELDM = 59 follows ABANDONEDHOSPITAL at 58 and starts an unlabeled group;
            /// REMYBROUSSARD is last at 63, so a member appended at the end would take 64.
            /// </summary>
            RENFIELDM=59,
            CROSSBOW,
            SHOTGUN,
            TEDDYLOBOCHC,
            REMYBROUSSARD

        }
        
        #endregion
    }
}
