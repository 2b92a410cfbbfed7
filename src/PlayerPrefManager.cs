/*
 * Caches the player's settings and play history in static fields backed by Unity's PlayerPrefs.
 * Each setter writes to PlayerPrefs only when the value really changes. LoadAllPlayerPrefs fills
 * the cache, writing defaults for missing keys, so it must run before the getters are meaningful.
 * ResetSettingsPrefs deletes the settings and language keys but not the play history, reloads the
 * cache, refreshes the settings panel and asks Translate to raise a language change on the next
 * frame.
 */
using UnityEngine;
public static class PlayerPrefManager
{
    /// <summary>
    /// These strings are the stored keys. Renaming one leaves the old value unread, and the next
    /// load writes the default under the new key.
    /// </summary>
    public const string NameInstrutionsShowing = "AutoShowInstructions";
    public const string NameOpenDyslexic = "UseOpenDyslexic";
    public const string NameScreenScaling = "WhichScreenScaling";
    public const string NameScreenScalingScale = "ScreenScaleFactor";
    public const string NamePlayHistory = "PlayHistroy";

    /// <summary>
    /// Until LoadAllPlayerPrefs runs, getters return these initializers. For ShowInstructions the
    /// initializer is false, while the load default is 1 (shown).
    /// </summary>
    private static bool _showInstructions = false;
    public static bool ShowInstructions
    {
        get { return _showInstructions; }
        set
        {
            if (_showInstructions != value)
            {
                _showInstructions = value;
                SaveIntPlayerPref(NameInstrutionsShowing, _showInstructions ? 1 : 0);
            }
        }
    }

    private static bool _usingOpenDyslexic = false;
    public static bool UsingOpenDyslexic
    {
        get { return _usingOpenDyslexic; }
        set
        {
            if (_usingOpenDyslexic != value)
            {
                _usingOpenDyslexic = value;
                SaveIntPlayerPref(NameOpenDyslexic, _usingOpenDyslexic ? 1 : 0);
            }
        }
    }

    public enum ScreenScalingOptions
    {
        Unscaled,
        AutoScaled,
        CustomScale
    }

    /// <summary>
    /// Stored as its int value, so the order of ScreenScalingOptions members is part of the saved
    /// format.
    /// </summary>
    private static ScreenScalingOptions _scalingOption = ScreenScalingOptions.AutoScaled;
    public static ScreenScalingOptions ScreenScalingOption
    {
        get { return _scalingOption; }
        set
        {
            if (_scalingOption != value)
            {
                _scalingOption = value;
                SaveIntPlayerPref(NameScreenScaling, (int)_scalingOption);
            }
        }
    }

    /// <summary>
    /// The setter compares floats exactly, so any different value, however close, is written.
    /// </summary>
    private static float _screenScale = 1;
    public static float ScreenScale
    {
        get { return _screenScale; }
        set
        {
            if (_screenScale != value)
            {
                _screenScale = value;
                SaveFloatPlayerPref(NameScreenScalingScale, _screenScale);
            }
        }
    }

    /// <summary>
    /// Holds the whole history as one string; every change rewrites the full string under its key.
    /// </summary>
    private static string _playHistory = "";

    public static string PlayHistory
    {
        get { return _playHistory; }
        set
        {
            if (_playHistory != value)
            {
                _playHistory = value;
                SaveStringPlayerPref(NamePlayHistory, _playHistory);
            }
        }
    }

    /// <summary>
    /// NamePlayHistory is not deleted, so play history survives a settings reset. The language
    /// change is raised on the next frame through Translate's coroutine rather than immediately.
    /// </summary>
    public static void ResetSettingsPrefs()
    {
        PlayerPrefs.DeleteKey(NameInstrutionsShowing);
        PlayerPrefs.DeleteKey(NameOpenDyslexic);
        PlayerPrefs.DeleteKey(NameScreenScaling);
        PlayerPrefs.DeleteKey(NameScreenScalingScale);
        PlayerPrefs.DeleteKey(Translate.NameOfActiveLanguagePlayerPrefsKey);

        LoadAllPlayerPrefs();
        SingletonSimple<SettingsPanelController>.Instance.LoadAllPrefsFromSettings();

        Translate.Instance.StartCoroutine(Translate.Instance.InvokeOnLanguageChangeNextFrame());
    }

    /// <summary>
    /// Reads straight into the backing fields, bypassing the setters, so loading doesn't write the
    /// values back. Only missing keys are written, with their defaults.
    /// </summary>
    public static void LoadAllPlayerPrefs()
    {
        _showInstructions = LoadIntPlayerPref(NameInstrutionsShowing, 1) == 1;
        _usingOpenDyslexic = LoadIntPlayerPref(NameOpenDyslexic, 0) == 1;
        _scalingOption = (ScreenScalingOptions)LoadIntPlayerPref(NameScreenScaling, (int)ScreenScalingOptions.AutoScaled);
        _screenScale = LoadFloatPlayerPref(NameScreenScalingScale, 1f);
        _playHistory = LoadStringPlayerPref(NamePlayHistory, "");
    }

    /// <summary>
    /// Returns the stored value if the key exists. Otherwise it stores and returns the default, so
    /// after the first load every key is present. The float and string loaders below follow the
    /// same rule.
    /// </summary>
    private static int LoadIntPlayerPref(string prefName, int defaultValue)
    {
        int retValue = defaultValue;
        if (PlayerPrefs.HasKey(prefName))
        {
            retValue = PlayerPrefs.GetInt(prefName);
        }
        else
        {
            SaveIntPlayerPref(prefName, defaultValue);
        }
        return retValue;
    }
    
    private static float LoadFloatPlayerPref(string prefName, float defaultValue)
    {
        float retValue = defaultValue;
        if (PlayerPrefs.HasKey(prefName))
        {
            retValue = PlayerPrefs.GetFloat(prefName);
        }
        else
        {
            SaveFloatPlayerPref(prefName, defaultValue);
        }
        return retValue;
    }

    private static string LoadStringPlayerPref(string prefName, string defaultValue)
    {
        string retValue = defaultValue;
        if (PlayerPrefs.HasKey(prefName))
        {
            retValue = PlayerPrefs.GetString(prefName);
        }
        else
        {
            SaveStringPlayerPref(prefName, defaultValue);
        }
        return retValue;
    }

    private static void SaveIntPlayerPref(string prefName, int newValue)
    {
        PlayerPrefs.SetInt(prefName, newValue);
    }

    private static void SaveFloatPlayerPref(string prefName, float newValue)
    {
        PlayerPrefs.SetFloat(prefName, newValue);
    }

    private static void SaveStringPlayerPref(string prefName, string newValue)
    {
        PlayerPrefs.SetString(prefName, newValue);
    }
}
