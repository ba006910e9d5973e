/*
 * Picks and plays voice lines for the selected voice actor from inspector-configured pools, with
 * one pool per actor and one clip list per event category. Public calls find the actor's pool,
 * choose a random clip from the category list and pass it to PlayVoice. PlayVoice drops the
 * request when the single voice source is busy; otherwise it starts the clip after the clip's
 * StartDelay. Game-over lines play after a two-second coroutine delay, and room-clear lines can be
 * limited to indices from a given start.
 */
using DG.Tweening;
using CalveDex.Services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace CalveDex.Managers
{
    public class VoiceOverManager : MonoBehaviour
    {
        public enum CATEGORY { UNLOCK = 0, GAMEOVER = 1, NEARDEATH = 2, ROOMCLEAR = 3, LEVELUP = 4, CHARSELECT = 5 }

        public enum VOICEACTOR { GTL, UNCAGED, RENFIELD, DRACULA, FINEWATER}

        static VoiceOverManager _;
        /// <summary>
        /// Fetches the instance from the service registry on first use, and fetches it again after
        /// the cached instance is destroyed.
        /// </summary>
        public static VoiceOverManager Services => _ ? _ : _ = Game.Services.Get<VoiceOverManager>();

        /// <summary>
        /// Actor used by the overloads that take no actor argument.
        /// </summary>
        public VOICEACTOR currentVoiceActor;

        [SerializeField] List<VoicePool> voicePools;
        [SerializeField] AudioSource voiceSource;

        public void ChangeVoiceActor(VOICEACTOR newActor)
        {
            currentVoiceActor = newActor;

            // Also writes the choice to the player's persistent stats.
            GameplayManager.GetPlayerPersistenceStats().ChangeVoiceActor(newActor);
        }

        //No range to pull from (Ex. not to play the same clips repeatedly(LEVELUP))
        public void PlayRandomVoiceFromCategory(CATEGORY category, out VoiceClip voiceClip)
        {
            voiceClip = PlayRandomVoiceInternal(currentVoiceActor, category);
        }

        public void PlayRandomVoiceFromCategory(VOICEACTOR voiceActor, CATEGORY category, out VoiceClip vClip)
        {
            vClip = PlayRandomVoiceInternal(voiceActor, category);
        }

        //Pull from Index up to max(Ex. ROOMCLEAR)
        public void PlayRandomVoiceFromSpecifiedIndex(CATEGORY category, int index, out VoiceClip vClip)
        {
            vClip = PlayRandomVoiceInternalWithRanges(currentVoiceActor, category, index);
        }

        /// <summary>
        /// Uses the first pool whose actor matches. With no matching pool, the method returns null.
        /// </summary>
        VoiceClip PlayRandomVoiceInternal(VOICEACTOR voiceActor, CATEGORY category)
        {
            foreach (var vp in voicePools)
            {
                if (vp.voiceActor == voiceActor)
                {
                    switch (category)
                    {
                        case CATEGORY.UNLOCK:
                            return TryProcessPlayVoice(vp.unlockClips);

                        case CATEGORY.GAMEOVER:
                            // The game-over clip plays two seconds later from a coroutine. Passing
                            // an empty list makes this case return null, so the caller never
                            // receives the game-over clip.
                            StartCoroutine(CorProcessVoiceWithDelay(vp.gameOverClips, 2f));
                            return TryProcessPlayVoice(new List<VoiceClip>());

                        case CATEGORY.NEARDEATH:
                            return TryProcessPlayVoice(vp.nearDeathClips);

                        case CATEGORY.ROOMCLEAR:
                            return TryProcessPlayVoice(vp.roomClearClips);

                        case CATEGORY.LEVELUP:
                            return TryProcessPlayVoice(vp.levelUpClips);
                        case CATEGORY.CHARSELECT:
                            return TryProcessPlayVoice(vp.CharSelectClips);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same as PlayRandomVoiceInternal except for ROOMCLEAR, which picks only from the given
        /// start index onward.
        /// </summary>
        VoiceClip PlayRandomVoiceInternalWithRanges(VOICEACTOR voiceActor, CATEGORY category, int index)
        {
            foreach (var vp in voicePools)
            {
                if (vp.voiceActor == voiceActor)
                {
                    switch (category)
                    {
                        case CATEGORY.UNLOCK:
                            return TryProcessPlayVoice(vp.unlockClips);

                        case CATEGORY.GAMEOVER:
                            StartCoroutine(CorProcessVoiceWithDelay(vp.gameOverClips, 2f));
                            return TryProcessPlayVoice(new List<VoiceClip>());

                        case CATEGORY.NEARDEATH:
                            return TryProcessPlayVoice(vp.nearDeathClips);

                        case CATEGORY.ROOMCLEAR:
                            return TryProcessPlayVoiceWithRanges(vp.roomClearClips, index);

                        case CATEGORY.LEVELUP:
                            return TryProcessPlayVoice(vp.levelUpClips);
                        case CATEGORY.CHARSELECT:
                            return TryProcessPlayVoice(vp.CharSelectClips);
                    }
                }
            }
            return null;
        }

        VoiceClip TryProcessPlayVoice(List<VoiceClip> voiceClipList)
        {
            // An empty category list plays nothing and returns null.
            if (voiceClipList.Count == 0)
            {
                return null;
            }
            // The integer Random.Range excludes its maximum, so any index from 0 to Count-1 can be
            // chosen.
            var rngClipIndex = Random.Range(0, voiceClipList.Count);

            PlayVoice(voiceClipList[rngClipIndex]);
            return voiceClipList[rngClipIndex];
        }

        VoiceClip TryProcessPlayVoiceWithRanges(List<VoiceClip> voiceClipList, int index)
        {
            if (voiceClipList.Count == 0)
            {
                return null;
            }
            // For example, an index of 2 with a Count of 5 picks clip 2, 3 or 4.
            var rngClipIndex = Random.Range(index, voiceClipList.Count);

            PlayVoice(voiceClipList[rngClipIndex]);
            return voiceClipList[rngClipIndex];
        }

        System.Collections.IEnumerator CorProcessVoiceWithDelay(List<VoiceClip> voiceClipList, float delay)
        {
            // Checks for an empty list before waiting, so nothing is scheduled when there is no
            // clip.
            if (voiceClipList.Count == 0)
            {
                yield break;
            }

            yield return new WaitForSeconds(delay);

            // The clip is chosen after the delay has passed.
            var rngClipIndex = Random.Range(0, voiceClipList.Count);
            PlayVoice(voiceClipList[rngClipIndex]);
        }

        public void PlayVoice(VoiceClip clip)
        {
            // isPlaying is still false while an earlier clip waits on its Invoke delay, so a
            // second request during that wait replaces the pending clip and volume.
            if (clip.AudioClip == null || voiceSource.isPlaying)
            {
                return;
            }
            voiceSource.volume = clip.Volume;
            voiceSource.clip = clip.AudioClip;
            // Invoke calls PlayVoiceInternal after StartDelay seconds. The clip and volume are set
            // immediately.
            Invoke(nameof(PlayVoiceInternal), clip.StartDelay);
        }

        void PlayVoiceInternal()
        {
            voiceSource.Play();
        }

        public void StopVoice()
        {
            voiceSource.Stop();
        }

        public void PlayCharacterSelectVoice()
        {
            PlayableCharacter curChar = GameplayManager.CurrentCharacter;

            // Only the DRACULA character gets a character-select line.
            if (curChar != PlayableCharacter.DRACULA) return;

            if (currentVoiceActor == VOICEACTOR.GTL)
            {
                PlayRandomVoiceFromCategory(VOICEACTOR.GTL, CATEGORY.CHARSELECT, out VoiceClip _);
            }
            else if (currentVoiceActor == VOICEACTOR.UNCAGED)
            {
                PlayRandomVoiceFromCategory(VOICEACTOR.UNCAGED, CATEGORY.CHARSELECT, out VoiceClip _);
            }
            else
            {
                // Any other actor, including DRACULA and FINEWATER, uses the RENFIELD pool.
                PlayRandomVoiceFromCategory(VOICEACTOR.RENFIELD, CATEGORY.CHARSELECT, out VoiceClip _);
            }
        }
    }
}
