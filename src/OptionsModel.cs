/*
 * Keeps the game's settings in memory and pushes each change to the engine the moment it is made.
 * The options menus pair each GetNext or GetPrevious call, which only works out a candidate value
 * by wrapping through a fixed list, with the matching Set call that applies it and records it.
 * Awake seeds every property from the engine, and LoadSaveDictSystem later replaces them with
 * saved values through the same setters. The customQuality flag is shared state: reading a preset
 * clears it, and any hand-set antialiasing, vsync, shadow or filtering value sets it again.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's settings: volumes (0..1) go to the AudioController, display and quality settings
/// to Screen and QualitySettings. Changing antialiasing, vsync, shadows or anisotropic filtering
/// by hand turns the quality preset into "Custom". SaveModel stores and restores everything.
/// </summary>
public class OptionsModel : Singleton<OptionsModel>
{
    /// <summary>
    /// Starting level for all three volumes, kept until LoadSaveDictSystem supplies saved ones.
    /// </summary>
    private const float DEFAULT_VOLUME = 0.7f;
    /// <summary>
    /// Sample counts the antialiasing option cycles through; Step wraps 8 forward to 0.
    /// </summary>
    private static readonly int[] ANTIALIASING_MODES = { 0, 2, 4, 8 };
    /// <summary>
    /// Unity vSyncCount values: 0 is off, 1 waits for every vertical blank, 2 for every second one.
    /// </summary>
    private static readonly int[] VSYNC_MODES = { 0, 1, 2 };

    public float masterVolume { get; private set; }
    public float soundFXVolume { get; private set; }
    public float musicVolume { get; private set; }

    /// <summary>
    /// The resolution last asked for; only its width and height are saved.
    /// </summary>
    public Resolution resolutionMode { get; private set; }
    public bool fullScreenMode { get; private set; }

    public string currentQuality { get; private set; }
    /// <summary>
    /// Cleared by ReadQualitySettings, so picking a preset forgets earlier hand changes.
    /// </summary>
    public bool customQuality { get; private set; }

    public float fovSetting { get; private set; }
    /// <summary>
    /// Raised by UpdateFOV, including once at the end of loading.
    /// </summary>
    public event Action<float> fovUpdated;

    public int antiAliasingMode { get; private set; }
    public int vsyncCountSetting { get; private set; }
    public ShadowProjection shadowProjectionMode { get; private set; }
    public ShadowResolution shadowResolutionMode { get; private set; }
    public AnisotropicFiltering anisotropicFilteringMode { get; private set; }
    public bool drawTerrainDetails { get; private set; }

    /// <summary>
    /// Starts from what the engine uses now, until SaveModel loads the saved settings.
    /// </summary>
    void Awake()
    {
        masterVolume = DEFAULT_VOLUME;
        soundFXVolume = DEFAULT_VOLUME;
        musicVolume = DEFAULT_VOLUME;
        resolutionMode = Screen.currentResolution;
        fullScreenMode = Screen.fullScreen;
        fovSetting = 60f;
        drawTerrainDetails = true;
        // Also sets customQuality to false, so a fresh start counts as an unmodified preset.
        ReadQualitySettings();
    }

    #region Audio
    public void SetMasterVolume(float volume)
    {
        // Out-of-range input is pinned, e.g. 1.3 becomes 1 and -0.2 becomes 0. The clamped value
        // is stored and saved even when there is no AudioController to hear it.
        masterVolume = Mathf.Clamp01(volume);
        if (AudioController.instance != null)
        {
            AudioController.instance.SetMasterVolume(masterVolume);
        }
    }

    public void SetSFXVolume(float volume)
    {
        soundFXVolume = Mathf.Clamp01(volume);
        if (AudioController.instance != null)
        {
            AudioController.instance.SetMixerGroupVolume(soundFXVolume, AudioGroupEnum.SoundEffects);
        }
    }

    public void SetMusicVolume(float volume)
    {
        musicVolume = Mathf.Clamp01(volume);
        if (AudioController.instance != null)
        {
            AudioController.instance.SetMixerGroupVolume(musicVolume, AudioGroupEnum.Music);
        }
    }
    #endregion

    #region Display
    /// <summary>
    /// Steps through Screen.resolutions, skipping modes of the same size as current (they differ
    /// only in refresh rate). A size not in the list starts from either end.
    /// </summary>
    public Resolution GetNextResolution(Resolution current)
    {
        return StepResolution(current, 1);
    }

    public Resolution GetPreviousResolution(Resolution current)
    {
        return StepResolution(current, -1);
    }

    Resolution StepResolution(Resolution current, int step)
    {
        Resolution[] resolutions = Screen.resolutions;
        // The start index when current's size is absent: -1 going forward makes the first step
        // land on 0, Length going back makes it land on the last mode.
        int index = step > 0 ? -1 : resolutions.Length;
        for (int i = 0; i < resolutions.Length; i++)
        {
            // Only size is compared, so the first mode of that size is taken whatever its refresh
            // rate.
            if (resolutions[i].width == current.width && resolutions[i].height == current.height)
            {
                index = i;
                break;
            }
        }
        for (int n = 1; n <= resolutions.Length; n++)
        {
            // C# % keeps the sign, so the extra + Length and second % keep the index in range.
            // With modes [800x600@60, 800x600@75, 1024x768@60] and current 800x600, going forward
            // index 1 is skipped as the same size and 1024x768 is returned; going back, -1 wraps
            // to 2 and also gives 1024x768.
            Resolution next = resolutions[((index + step * n) % resolutions.Length + resolutions.Length) % resolutions.Length];
            if (next.width != current.width || next.height != current.height)
            {
                return next;
            }
        }
        // Reached when every mode has current's size or the list is empty.
        return current;
    }

    public void SetResolution(Resolution resolution)
    {
        resolutionMode = resolution;
        // Uses the stored fullScreenMode, so that must be set before this call.
        Screen.SetResolution(resolution.width, resolution.height, fullScreenMode);
    }

    public void SetFullscreen(bool fullScreen)
    {
        fullScreenMode = fullScreen;
        Screen.fullScreen = fullScreen;
    }
    #endregion

    #region Quality
    public string GetNextQualityPreset(string current)
    {
        // Presets follow the order of QualitySettings.names; a name not in it, such as "Custom",
        // steps from either end.
        return Step(QualitySettings.names, current, 1);
    }

    public string GetPreviousQualityPreset(string current)
    {
        return Step(QualitySettings.names, current, -1);
    }

    /// <summary>
    /// An unknown name (such as "Custom") changes nothing. A preset brings its own antialiasing,
    /// vsync, shadow and filtering values.
    /// </summary>
    public void SetQualityPreset(string preset)
    {
        int index = Array.IndexOf(QualitySettings.names, preset);
        if (index >= 0)
        {
            // The true argument makes costly changes such as antialiasing take effect at once.
            QualitySettings.SetQualityLevel(index, true);
            ReadQualitySettings();
        }
    }

    void ReadQualitySettings()
    {
        // After a preset change the model is refilled from the engine, so its advanced values
        // match the preset.
        currentQuality = QualitySettings.names[QualitySettings.GetQualityLevel()];
        customQuality = false;
        antiAliasingMode = QualitySettings.antiAliasing;
        vsyncCountSetting = QualitySettings.vSyncCount;
        shadowProjectionMode = QualitySettings.shadowProjection;
        shadowResolutionMode = QualitySettings.shadowResolution;
        anisotropicFilteringMode = QualitySettings.anisotropicFiltering;
    }
    #endregion

    #region Advanced
    /// <summary>
    /// Tells the listening cameras at once.
    /// </summary>
    public void UpdateFOV(float fov)
    {
        fovSetting = fov;
        if (fovUpdated != null)
        {
            // Subscribers run synchronously, before UpdateFOV returns.
            fovUpdated(fov);
        }
    }

    public int GetNextAntialiasing(int current)
    {
        return Step(ANTIALIASING_MODES, current, 1);
    }

    public int GetPreviousAntialiasing(int current)
    {
        return Step(ANTIALIASING_MODES, current, -1);
    }

    /// <summary>
    /// Keeps what QualitySettings accepted, which the menu reads back.
    /// </summary>
    public void SetAntialiasing(int antialiasing)
    {
        QualitySettings.antiAliasing = antialiasing;
        antiAliasingMode = QualitySettings.antiAliasing;
        customQuality = true;
    }

    public int GetNextVsync(int current)
    {
        return Step(VSYNC_MODES, current, 1);
    }

    public int GetPreviousVsync(int current)
    {
        return Step(VSYNC_MODES, current, -1);
    }

    public void SetVsync(int vsync)
    {
        QualitySettings.vSyncCount = vsync;
        vsyncCountSetting = QualitySettings.vSyncCount;
        customQuality = true;
    }

    public ShadowProjection GetNextShadowProjection(ShadowProjection current)
    {
        // Enum.GetValues lists the members in value order, which is the cycling order here.
        return Step((ShadowProjection[])Enum.GetValues(typeof(ShadowProjection)), current, 1);
    }

    public ShadowProjection GetPreviousShadowProjection(ShadowProjection current)
    {
        return Step((ShadowProjection[])Enum.GetValues(typeof(ShadowProjection)), current, -1);
    }

    public void SetShadowProjection(ShadowProjection shadowProjection)
    {
        QualitySettings.shadowProjection = shadowProjection;
        shadowProjectionMode = shadowProjection;
        customQuality = true;
    }

    public ShadowResolution GetNextShadowResolution(ShadowResolution current)
    {
        return Step((ShadowResolution[])Enum.GetValues(typeof(ShadowResolution)), current, 1);
    }

    public ShadowResolution GetPreviousShadowResolution(ShadowResolution current)
    {
        return Step((ShadowResolution[])Enum.GetValues(typeof(ShadowResolution)), current, -1);
    }

    public void SetShadowResolution(ShadowResolution shadowResolution)
    {
        QualitySettings.shadowResolution = shadowResolution;
        shadowResolutionMode = shadowResolution;
        customQuality = true;
    }

    /// <summary>
    /// Terrain detail is the game's own switch; nothing in the engine settings holds it.
    /// </summary>
    public bool ToggleTerrainDetail()
    {
        drawTerrainDetails = !drawTerrainDetails;
        return drawTerrainDetails;
    }

    /// <summary>
    /// Off is Disable, on is ForceEnable (every texture, not just those that ask for it).
    /// Returns whether it is now on.
    /// </summary>
    public bool ToggleAnistropicFiltering()
    {
        // The per-texture Enable mode counts as on, so toggling from it goes to Disable and
        // returns false.
        SetAnisotropicFiltering(anisotropicFilteringMode == AnisotropicFiltering.Disable ? AnisotropicFiltering.ForceEnable : AnisotropicFiltering.Disable);
        return anisotropicFilteringMode != AnisotropicFiltering.Disable;
    }

    void SetAnisotropicFiltering(AnisotropicFiltering mode)
    {
        QualitySettings.anisotropicFiltering = mode;
        anisotropicFilteringMode = mode;
        customQuality = true;
    }
    #endregion

    /// <summary>
    /// The value after current in values, wrapping around; a value not in the list steps from
    /// either end, so "Custom" goes forward to the first preset and back to the last.
    /// </summary>
    static T Step<T>(T[] values, T current, int step)
    {
        // For strings this is exact, case-sensitive equality, so the preset name must match
        // QualitySettings.names exactly.
        int index = Array.IndexOf(values, current);
        if (index < 0)
        {
            index = step > 0 ? -1 : values.Length;
        }
        // With values {0,2,4,8}: current 8 going forward has index 3, and (3+1)%4 gives 0. An
        // unlisted 3 going back starts at index 4 and (4-1)%4 gives 3, so the result is 8.
        return values[((index + step) % values.Length + values.Length) % values.Length];
    }

    #region Saving
    public SaveDict GetSaveDictSystem()
    {
        SaveDict saveDict = new SaveDict();
        // The keys must match the ones LoadSaveDictSystem reads; a renamed key loads as its
        // default.
        saveDict.Add("MasterVolume", masterVolume);
        saveDict.Add("SoundFXVolume", soundFXVolume);
        saveDict.Add("MusicVolume", musicVolume);
        // Refresh rate is not stored; on load it comes from the current resolutionMode.
        saveDict.Add("ResolutionWidth", resolutionMode.width);
        saveDict.Add("ResolutionHeight", resolutionMode.height);
        saveDict.Add("FullScreen", fullScreenMode);
        saveDict.Add("Quality", currentQuality);
        saveDict.Add("CustomQuality", customQuality);
        saveDict.Add("FOV", fovSetting);
        saveDict.Add("AntiAliasing", antiAliasingMode);
        saveDict.Add("Vsync", vsyncCountSetting);
        // Enums are stored as ints and cast back on load, so their numeric values must not change.
        saveDict.Add("ShadowProjection", (int)shadowProjectionMode);
        saveDict.Add("ShadowResolution", (int)shadowResolutionMode);
        saveDict.Add("AnisotropicFiltering", (int)anisotropicFilteringMode);
        saveDict.Add("TerrainDetails", drawTerrainDetails);
        return saveDict;
    }

    /// <summary>
    /// Applies every setting, saved or current, so the mixer and screen match the model. The
    /// preset goes first; hand-made changes to it follow only for a custom quality.
    /// </summary>
    public void LoadSaveDictSystem(SaveDict saveDict)
    {
        // Each setter clamps the value and passes it to the mixer, so the sound matches the model
        // straight away.
        SetMasterVolume(saveDict.GetValueOrDefault("MasterVolume", masterVolume));
        SetSFXVolume(saveDict.GetValueOrDefault("SoundFXVolume", soundFXVolume));
        SetMusicVolume(saveDict.GetValueOrDefault("MusicVolume", musicVolume));

        // Resolution is a struct, so this is a copy; resolutionMode changes only in SetResolution.
        Resolution resolution = resolutionMode;
        resolution.width = saveDict.GetValueOrDefault("ResolutionWidth", resolution.width);
        resolution.height = saveDict.GetValueOrDefault("ResolutionHeight", resolution.height);
        // Assigned directly rather than through SetFullscreen, so SetResolution applies size and
        // mode in a single Screen call.
        fullScreenMode = saveDict.GetValueOrDefault("FullScreen", fullScreenMode);
        SetResolution(resolution);

        bool custom = saveDict.GetValueOrDefault("CustomQuality", customQuality);
        // Read before SetQualityPreset, because its ReadQualitySettings overwrites the properties
        // that serve as defaults here.
        int antialiasing = saveDict.GetValueOrDefault("AntiAliasing", antiAliasingMode);
        int vsync = saveDict.GetValueOrDefault("Vsync", vsyncCountSetting);
        ShadowProjection shadowProjection = (ShadowProjection)saveDict.GetValueOrDefault("ShadowProjection", (int)shadowProjectionMode);
        ShadowResolution shadowResolution = (ShadowResolution)saveDict.GetValueOrDefault("ShadowResolution", (int)shadowResolutionMode);
        AnisotropicFiltering anisotropicFiltering = (AnisotropicFiltering)saveDict.GetValueOrDefault("AnisotropicFiltering", (int)anisotropicFilteringMode);
        // A name not in QualitySettings.names, such as "Custom", leaves the engine's current level
        // in place.
        SetQualityPreset(saveDict.GetValueOrDefault("Quality", currentQuality));
        if (custom)
        {
            // Each setter sets customQuality to true again after the preset cleared it.
            SetAntialiasing(antialiasing);
            SetVsync(vsync);
            SetShadowProjection(shadowProjection);
            SetShadowResolution(shadowResolution);
            SetAnisotropicFiltering(anisotropicFiltering);
        }

        // Assigned directly; the flag has no engine setting to push to.
        drawTerrainDetails = saveDict.GetValueOrDefault("TerrainDetails", drawTerrainDetails);
        // Called last so that FOV listeners hear the loaded value once everything else is applied.
        UpdateFOV(saveDict.GetValueOrDefault("FOV", fovSetting));
    }
    #endregion
}
