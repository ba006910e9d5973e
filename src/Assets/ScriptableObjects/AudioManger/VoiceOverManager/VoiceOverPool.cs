/*
 * Serializable record pairing a voice actor and pool name with separate clip lists per game
 * moment: unlock, game over, near death, room clear, level up, character select.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static CalveDex.Managers.VoiceOverManager;

[Serializable]
public class VoicePool
{
    public string poolName;
    public VOICEACTOR voiceActor;
    public List<VoiceClip> unlockClips;
    public List<VoiceClip> gameOverClips;
    public List<VoiceClip> nearDeathClips;
    public List<VoiceClip> roomClearClips;
    public List<VoiceClip> levelUpClips;
    public List<VoiceClip> CharSelectClips;
}
