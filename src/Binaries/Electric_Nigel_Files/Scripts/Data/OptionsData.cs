/*
 * Holds the player's settings as one serializable value: screen size and refresh rate, timer and
 * aiming toggles, three volume levels, a color-blind mode and three selection indices, all set by
 * its constructor.
 */
using UnityEngine;
using System;

[Serializable]
public struct OptionsData {
    public int resHeight;
    public int resWidth;
    public int resRefreshRate;
    public bool isShowSpeedRunTimer;
    public bool isAimingSupportOn;
    public float masterVol;
    public float sfxVol;
    public float musicVol;
    public int colorBlindMode;
    public int resolutionIndex;
    public int frameRateIndex;
    public int hapticsFeedbackIndex;

    /// <summary>
    /// Only the first five arguments are required; omitted ones give volumes of 1.0, color-blind
    /// mode 0 and -1 for each index.
    /// </summary>
    public OptionsData(int resHeight, int resWidth, int resRefreshRate, bool isShowSpeedRunTimer, bool isAimingSupportOn, float masterVol=1.0f, float sfxVol=1.0f, float musicVol=1.0f, int colorBlindMode=0, int resolutionInt=-1, int frameRateIndex=-1, int hapticsFeedbackIndex=-1) {
        this.resHeight = resHeight;
        this.resWidth = resWidth;
        this.resRefreshRate = resRefreshRate;
        this.isShowSpeedRunTimer = isShowSpeedRunTimer;
        this.isAimingSupportOn = isAimingSupportOn;
        this.masterVol = masterVol;
        this.sfxVol = sfxVol;
        this.musicVol = musicVol;
        this.colorBlindMode = colorBlindMode;
        // The parameter named resolutionInt is what fills resolutionIndex.
        this.resolutionIndex = resolutionInt;
        this.frameRateIndex = frameRateIndex;
        this.hapticsFeedbackIndex = hapticsFeedbackIndex;
    }
}
