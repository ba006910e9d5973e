/*
 * Plays the game's music and sound effects through two AudioSources and sets AudioMixer volumes
 * from saved settings. Initialize must run first: it loads the mixer and starts a coroutine that
 * pushes the stored volumes into it. A music change runs as a coroutine that records where the
 * outgoing clip stopped, so a clip can later resume from that point. TransitionToBGM fades the
 * current music out before the change. One-shot effects must pass a per-name cooldown and a random
 * chance roll before they play. Looping effects are tracked by clip in a dictionary so they can be
 * paused, resumed, stopped or faded as a group.
 */
using System.Collections;
using System.Collections.Generic;
using CalveDex.Services;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Windows;
using Button = UnityEngine.UI.Button;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace CalveDex.Managers
{
    public class AudioManager : MonoBehaviour
    {
        private static AudioManager _;
        /// <summary>
        /// Fetches the instance from the service registry on first use. Unity's overloaded bool
        /// test treats a destroyed instance as missing, so the instance is fetched again after it
        /// is destroyed.
        /// </summary>
        public static AudioManager Services => _ ? _ : _ = Game.Services.Get<AudioManager>();

        [Header("Asset Dependencies")]
        [SerializeField] private AssetReferenceT<AudioMixer> _mixerAsset;

        [Header("Local Dependencies")]
        [SerializeField] private AudioSource BGMAudioSource;
        /// <summary>
        /// Fallback source for one-shots when the caller passes no AudioSource.
        /// </summary>
        [SerializeField] private AudioSource SFXAudioSource;

        //BGM
        [Header("BGM")]
        public MusicClip[] BackgroundMusicList;

        [Header("UI SFX")]
        public SFXClip[] UISoundEffectsList;
        [Header("Boss SFX")]
        public SFXClip[] BossSoundEffectsList;
        [Header("Enemy SFX")]
        public SFXClip[] EnemySoundEffectsList;
        [Header("Weapon SFX")]
        public SFXClip[] WeaponSoundEffectsList;
        //SFX stuff
        [Header("Others SFX")]
        public SFXClip[] OtherSoundEffectsList;

        [Header("SFX Parameters")] 
        [SerializeField] private int _chanceToPlaySFX = 5;
        /// <summary>
        /// A one-shot plays when an integer drawn from 0 to _numberOfElements-1 is below
        /// _chanceToPlaySFX. For example, 2 and 5 give a 2 in 5 chance, and the defaults of 5 and 5
        /// let every one-shot through.
        /// </summary>
        [SerializeField] private int _numberOfElements = 5;
        
        //Other variables
        readonly Dictionary<SFXClip, AudioSource> _sfxLooping = new();
        /// <summary>
        /// Playback position for each music clip, saved in Co_ChangeBGM just before the BGM source
        /// stops it and read back when a later change asks to resume.
        /// </summary>
        readonly Dictionary<AudioClip, float> _musicLastStoppedTime = new();
        
        //Audio Management
        [Header("Fade Out Settings")]
        [SerializeField] private FadeOutType _fadeOutType = FadeOutType.PitchDown;
        /// <summary>
        /// Length in seconds of the music fade that TransitionToBGM runs.
        /// </summary>
        [SerializeField] private float _fadeOutDuration = 1.5f;
        /// <summary>
        /// During a fade, the starting pitch or volume is multiplied by this curve's value at
        /// progress 0 to 1.
        /// </summary>
        [SerializeField] private AnimationCurve _fadeOutCurve;
        
        [Header("Boss BGM Settings")]
        [SerializeField] private float _pauseBufferBeforeBGMPlay = 0.25f;

        /// <summary>
        /// When true, Awake and the by-name ChangeBGM both zero the music volume, and the by-name
        /// ChangeBGM returns without changing the clip.
        /// </summary>
        bool noMusicBuild;

        public enum FadeOutType
        {
            PitchDown,
            VolumeDown,
        }

        private AudioMixer _mixer;

        /// <summary>
        /// realtimeSinceStartup value when each effect name last actually played. Because it is
        /// keyed by name, clips that share a name share one cooldown.
        /// </summary>
        private readonly Dictionary<string, float> _sfxToLastPlayedTimestamp = new();

        private void Awake()
        {
            if (noMusicBuild)
            {
                BGMAudioSource.volume = 0;
            }
        }

        public void Initialize()
        {
            var settingsData = PersistentSettingsData.Get();
            // WaitForCompletion blocks until the Addressables load finishes, so _mixer is normally
            // set before the LoadVolumes coroutine checks it.
            _mixer = _mixerAsset.LoadAssetAsync().WaitForCompletion();
            StartCoroutine(LoadVolumes(settingsData));
        }

        private IEnumerator LoadVolumes(PersistentSettingsData settingsData)
        {
            yield return new WaitUntil(() => _mixer != null);
            SetMixerVolume("MasterVolume", settingsData.masterVolume);
            SetMixerVolume("SfxVolume", settingsData.sfxVolume);
            SetMixerVolume("UiVolume", settingsData.sfxVolume);
            SetMixerVolume("MusicVolume", settingsData.bgmVolume);
        }

        //audio mixer 
        public void SetMixerVolume(string mixerName, float normalizedVolume)
        {
            // Converts linear volume to decibels, so 1 maps to 0 dB and 0.5 maps to about -6.02
            // dB. Values of 0.01 or lower map to float.MinValue to silence the group.
            if (normalizedVolume > 0.01f)
            {
                _mixer.SetFloat(mixerName, Mathf.Log10(normalizedVolume) * 20);
            } else
            {
                _mixer.SetFloat(mixerName, float.MinValue);
            }
        }

        public void AdjustVolume(AudioSource audioSource, float value)
        {
            audioSource.volume = value;
        }
        public void MuteAudio(AudioSource audioSource, bool value)
        {
            audioSource.mute = value;
        }
        
        /// <summary>
        /// Searches BackgroundMusicList linearly by name. The first match is played and an unknown
        /// name does nothing.
        /// </summary>
        public void ChangeBGM(string bgmName, bool resumeFromLastTime = false)
        {
            if (noMusicBuild)
            {
                BGMAudioSource.volume = 0;
                return;
            }
            //Tries to find the music clip with the name and play it
            foreach (var music in BackgroundMusicList)
            {
                if (music.name != bgmName)
                {
                    continue;
                }
                ChangeBGM(music, resumeFromLastTime);
                break;
            }
        }
        
        public void ChangeBGM(MusicClip musicClip, bool resumeFromLastTime = false)
        {
            StartCoroutine(Co_ChangeBGM(musicClip, resumeFromLastTime));
        }

        private IEnumerator Co_ChangeBGM(MusicClip musicClip, bool resumeFromLastTime)
        {
            // Saves the outgoing clip's position before Stop, so a later resume can return to that
            // point.
            if (BGMAudioSource.clip != null)
            {
                _musicLastStoppedTime[BGMAudioSource.clip] = BGMAudioSource.time;
            }
            BGMAudioSource.Stop();
            // The wait comes after Stop, so there is silence for StartDelay seconds before the new
            // clip starts.
            if (musicClip.StartDelay > float.Epsilon)
            {
                yield return new WaitForSeconds(musicClip.StartDelay);
            }
            BGMAudioSource.clip = musicClip.AudioClip;
            // Only a saved position is applied. For a clip that was never stopped before, no time
            // is set here.
            if (resumeFromLastTime)
            {
                if (_musicLastStoppedTime.TryGetValue(musicClip.AudioClip, out float lastStoppedTime))
                {
                    BGMAudioSource.time = lastStoppedTime;
                }
            }
            else
            {
                BGMAudioSource.time = 0;    
            }
            BGMAudioSource.volume = musicClip.Volume;
            BGMAudioSource.Play();
        }

        public void PlayBgm()
        {
            BGMAudioSource.Play();
        }
        public void StopBgm()
        {
            BGMAudioSource.Stop();
        }

        /// <summary>
        /// Plays the first clip whose Name matches. If nothing matches, nothing plays.
        /// </summary>
        public void PlaySfx(string sfxName, SFXClip[] arrayToLookFor, AudioSource audioSource = null, float overrideDelay = 0)
        {
            foreach (SFXClip sfx in arrayToLookFor)
            {
                if (sfx.Name != sfxName)
                {
                    continue;
                }
                PlaySfx(sfx, audioSource, overrideDelay);
                break;
            }
        }

        /// <summary>
        /// An overrideDelay above zero takes precedence over the clip's own Delay. For example, an
        /// override of 0.5 with a Delay of 1 waits 0.5 seconds.
        /// </summary>
        public void PlaySfx(SFXClip sfxClip, AudioSource audioSource = null, float overrideDelay = 0)
        {
            if (overrideDelay > float.Epsilon)
            {
                PlayOneShotDelayed(sfxClip, overrideDelay, audioSource);
            }
            else if (sfxClip.Delay > float.Epsilon)
            {
                PlayOneShotDelayed(sfxClip, sfxClip.Delay, audioSource);
            }
            else
            {
                PlayOneShot(sfxClip, audioSource);
            }
        }

        public void PlayOneShotDelayed(SFXClip sfx, float delay, AudioSource audioSource = null)
        {
            StartCoroutine(Co_PlayOneShotDelayed(sfx, delay, audioSource));
        }

        private IEnumerator Co_PlayOneShotDelayed(SFXClip sfx, float delay, AudioSource audioSource)
        {
            yield return new WaitForSeconds(delay);

            PlayOneShot(sfx, audioSource);
        }

        public void PlayOneShot(SFXClip sfxClip, AudioSource audioSource = null, bool loop = false)
        {
            if (sfxClip != null)
            {
                // Blocks replays inside the cooldown window. With a Cooldown of 0.2 and a last
                // play at 10.0, calls before 10.2 return silently.
                if(_sfxToLastPlayedTimestamp.TryGetValue(sfxClip.Name, out var lastPlayed))
                {
                    if (Time.realtimeSinceStartup < lastPlayed + sfxClip.Cooldown)
                    {
                        return;
                    }

                    PlayOneShot_Internal(sfxClip, audioSource);
                }
                else
                {
                    PlayOneShot_Internal(sfxClip, audioSource);
                }
            }
            else{
                Debug.LogWarning("Audio clip not found");
            }
        }

        private void PlayOneShot_Internal(SFXClip sfxClip, AudioSource audioSource)
        {
            // The integer Random.Range excludes its maximum, so the draw runs from 0 to
            // _numberOfElements-1.
            var randomNumberChance = Random.Range(0, _numberOfElements);
            if (randomNumberChance >= _chanceToPlaySFX)
            {
                return;
            }
            if (audioSource != null)
            {
                audioSource.PlayOneShot(sfxClip.GetClip(), sfxClip.Volume);
            }
            else
            {
                SFXAudioSource.PlayOneShot(sfxClip.GetClip(), sfxClip.Volume);
            }
            // The timestamp is written only after the sound actually plays, so a failed chance
            // roll does not start the cooldown.
            _sfxToLastPlayedTimestamp[sfxClip.Name] = Time.realtimeSinceStartup;
        }
        
        public void PlayLoopDelayed(SFXClip sfxClip, float delay, AudioSource audioSource = null)
        {
            StartCoroutine(Co_PlayLoopDelayed(sfxClip, delay, audioSource));
        }

        private IEnumerator Co_PlayLoopDelayed(SFXClip sfxClip, float delay, AudioSource audioSource)
        {
            yield return new WaitForSeconds(delay);
            PlayLoop(sfxClip, audioSource);
        }
        
        /// <summary>
        /// Acts only when a source is passed. It sets that source's clip, loop flag and volume,
        /// then records the source under the clip so StopLoop and the group methods can reach it.
        /// Looping the same clip on another source replaces the earlier entry.
        /// </summary>
        public void PlayLoop(SFXClip sfxClip, AudioSource audioSource = null)
        {
            if (audioSource != null)
            {
                audioSource.clip = sfxClip.GetClip();
                audioSource.loop = true;
                audioSource.volume = sfxClip.Volume;
                audioSource.Play();
                _sfxLooping[sfxClip] = audioSource;
            }
        }

        public void StopLoop(SFXClip sfxClip)
        {
            // A clip that is not currently tracked is ignored.
            if(!_sfxLooping.TryGetValue(sfxClip, out var audioSource))
            {
                return;
            }
            audioSource.Stop();
            _sfxLooping.Remove(sfxClip);
        }
        
        public void PauseAllLoopingSfx()
        {
            foreach(var keyValuePair in _sfxLooping) {
                keyValuePair.Value.Pause();
            }
        }
        
        public void UnpauseAllLoopingSfx()
        {
            foreach(var keyValuePair in _sfxLooping) {
                keyValuePair.Value.UnPause();
            }
        }

        /// <summary>
        /// Stops every tracked source, then clears the dictionary, which also drops loops that were
        /// only paused.
        /// </summary>
        public void StopAllLoopingSfx()
        {
            foreach (var keyValuePair in _sfxLooping) {
                keyValuePair.Value.Stop();
            }
            _sfxLooping.Clear();
        }

        public void TransitionToBGM(string musicName, bool resumeFromLastTime = false)
        {
            StartCoroutine(Co_TransitionToBGM(musicName, resumeFromLastTime));
        }

        #region Fade Functions

        public void FadeOutAudio(FadeOutType fadeOutType, float fadeOutDuration, AnimationCurve fadeOutCurve, AudioSource audioSource)
        {
            StartCoroutine(Co_FadeOutAudio(fadeOutType, fadeOutDuration, fadeOutCurve, audioSource));
        }
        
        private IEnumerator Co_FadeOutAudio(FadeOutType fadeOutType, float fadeOutDuration, AnimationCurve fadeOutCurve, AudioSource audioSource)
        {
            // Fade progress per second. For example, a duration of 1.5 gives about 0.667, so
            // percent reaches 1 after 1.5 seconds. Unscaled delta time keeps the fade running
            // while Time.timeScale is 0.
            var percentDelta = 1 / fadeOutDuration;
            var originalValue = 1f;
            if (fadeOutType == FadeOutType.PitchDown)
            {
                originalValue = audioSource.pitch;
            } 
            else if (fadeOutType == FadeOutType.VolumeDown)
            {
                originalValue = audioSource.volume;
            }
            
            var percent = 0f;
            while (percent < 1)
            {
                percent += percentDelta * Time.unscaledDeltaTime;
                if (fadeOutType == FadeOutType.PitchDown)
                {
                    audioSource.pitch = fadeOutCurve.Evaluate(percent) * originalValue;
                }  
                else if (fadeOutType == FadeOutType.VolumeDown)
                {
                    audioSource.volume = fadeOutCurve.Evaluate(percent) * originalValue;
                }
                yield return null;
            }
            
            // Restores the original pitch or volume before Stop, so the source starts its next
            // clip at its previous level.
            if (fadeOutType == FadeOutType.PitchDown)
            {
                audioSource.pitch = originalValue;
            }
            else if (fadeOutType == FadeOutType.VolumeDown)
            {
                audioSource.volume = originalValue;
            }
            audioSource.Stop();
        }
        
        public void FadeOutAudioLoop(SFXClip sfxClip, FadeOutType fadeOutType, float fadeOutDuration, AnimationCurve fadeOutCurve, AudioSource audioSource)
        {
            StartCoroutine(Co_FadeOutAudioLoop(sfxClip, fadeOutType, fadeOutDuration, fadeOutCurve, audioSource));
        }
        
        /// <summary>
        /// Waits for the whole fade to finish, then drops the loop from tracking. The fade itself
        /// stops the source.
        /// </summary>
        private IEnumerator Co_FadeOutAudioLoop(SFXClip sfxClip, FadeOutType fadeOutType, float fadeOutDuration, AnimationCurve fadeOutCurve, AudioSource audioSource)
        {
            yield return StartCoroutine(Co_FadeOutAudio(fadeOutType, fadeOutDuration, fadeOutCurve, audioSource));
            
            _sfxLooping.Remove(sfxClip);
        }
        #endregion

        /// <summary>
        /// Fades the music out, pauses in real time, then changes the clip. ChangeBGM starts its
        /// own coroutine, so the new clip may still be waiting out its StartDelay when this
        /// coroutine ends.
        /// </summary>
        private IEnumerator Co_TransitionToBGM(string musicName, bool resumeFromLastTime)
        {
            yield return StartCoroutine(Co_FadeOutAudio(_fadeOutType, _fadeOutDuration, _fadeOutCurve, BGMAudioSource));
            yield return new WaitForSecondsRealtime(_pauseBufferBeforeBGMPlay);
            ChangeBGM(musicName, resumeFromLastTime);
            BGMAudioSource.pitch = 1f;
        }
        
        /// <summary>
        /// Stops the music when the application quits.
        /// </summary>
        void OnApplicationQuit()
        {
            StopBgm();
        }
    }
}
