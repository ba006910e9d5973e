using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Process-wide settings held in one static instance that Get returns, Set replaces and Clear
/// resets to field defaults.
/// </summary>
public class PersistentSettingsData
{
    static PersistentSettingsData _instance = new PersistentSettingsData();
    /// <summary>
    /// Casting -1 gives a value outside the named SystemLanguage members. It stays in place when
    /// PlayerPrefs has no "SystemLanguage" key.
    /// </summary>
    public SystemLanguage systemLanguage = (SystemLanguage)(-1);

    public Dictionary<string, string> keybinds;
    /// <summary>
    /// Zero width, height and refresh rate are kept when PlayerPrefs holds no stored screen values.
    /// </summary>
    public int screenWidth = 0;
    public int screenHeight = 0;
    public int screenRefreshRate = 0;

    public float masterVolume = 1;
    public float sfxVolume = 1;
    public float bgmVolume = 1;

    //datas
    public bool isShowSpeedRunTimer;
    public bool isAimingSupportOn = false;
    public int colorblindMode = 0;
    public int resolutionIndex;
    public int frameRateIndex = 0;
    public int hapticsFeedbackIndex = 0;
    public bool hasCopiedSettingsPlayerPrefs = false; //Check if the game already copied the playerpref of settings

    public static PersistentSettingsData Get()
    {
        return _instance;
    }

    public static void Set(PersistentSettingsData data)
    {
        _instance = data;
    }

    /// <summary>
    /// One-time copy of PlayerPrefs settings into this object. Each missing key falls back to the
    /// field's current value, so defaults survive.
    /// </summary>
    public void TransferDataFromPlayerPrefs()
    {
        //Check if the game already copied the playerpref of settings to the persistent json
        if (this.hasCopiedSettingsPlayerPrefs == true) return;
        
        //Store the after Init Playerpref -> Booting the Game for the first time with the saved playerpref as the new settings
        this.systemLanguage = (SystemLanguage)PlayerPrefs.GetInt("SystemLanguage", (int)this.systemLanguage);

        //Resolution
        this.screenWidth = PlayerPrefs.GetInt("renfieldWidth", this.screenWidth);
        this.screenHeight = PlayerPrefs.GetInt("renfieldHeight", this.screenHeight);
        this.screenRefreshRate = PlayerPrefs.GetInt("renfieldRefresh", this.screenRefreshRate);


        // volume
        this.masterVolume = PlayerPrefs.GetFloat("renfieldMasterAudioVolume", this.masterVolume);
        this.sfxVolume = PlayerPrefs.GetFloat("renfieldSFXAudioVolume", this.sfxVolume);
        this.bgmVolume = PlayerPrefs.GetFloat("renfieldBGMAudioVolume", this.bgmVolume);

        //Other Options
        this.colorblindMode = PlayerPrefs.GetInt("renfieldColorblind", this.colorblindMode);
        this.hapticsFeedbackIndex = PlayerPrefs.GetInt("renfieldHapticsFeedback", this.hapticsFeedbackIndex);
        // Set last so that a later call returns early and does not overwrite values changed since
        // the copy.
        this.hasCopiedSettingsPlayerPrefs = true;

    }
    public static void Clear()
    {
        _instance = new PersistentSettingsData();
    }
}
