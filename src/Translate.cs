/*
 * Keeps the tag-to-translation table for the whole game as a persistent singleton. OnAwake
 * restores the active language from PlayerPrefs, or the system language, and fills the table from
 * the cache asset. Start then loads the spreadsheet, whose rows come back through AddTaggedWord
 * and mark SaveNewTranslations when anything is new or different. When loading finishes, the
 * loader calls RecacheNewTranslations to overwrite the cache. Tag lookups are lowercased, and
 * misses are counted per tag. Changing ActiveLanguage raises OnLanguageChanged one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// OnAwake fetches this component with GetComponent, so it must be on the same object.
/// </summary>
[RequireComponent(typeof(LoadingTranslateDataExcel))]
public sealed class Translate : SingletonPersistant<Translate> {
    [Header("Cache and Excel Loading")]
    [SerializeField, Tooltip("This is the cache of translations which is updated automatically when the excel file loads.")]
    CachedTranslations _cachedTranslations;
    LoadingTranslateDataExcel _loadingTranslateDataExcel;

    /// <summary>
    /// Keys are lowercased tags including the leading '#', the same string as each value's Tag.
    /// </summary>
    Dictionary<string, TagTranslation> _taggedTranslations = new Dictionary<string, TagTranslation>();
    /// <summary>
    /// Counts how often each missing tag was asked for; entries are added or incremented, never
    /// removed.
    /// </summary>
    Dictionary<string, int> _unknownTags = new Dictionary<string, int>();
    public const char TagStartChar = '#';

    /// <summary>
    /// The cache- containing all the translation tags and their values is now outdated when this switches to true.
    /// </summary>
    bool _saveNewTranslations;

    /// <summary>
    /// Set to true by AddTaggedWord when the spreadsheet adds or changes a tag, or by
    /// LoadCachedTranslations when the cache's language count is stale.
    /// </summary>
    public bool SaveNewTranslations {
        get { return _saveNewTranslations; }
        set { _saveNewTranslations = value; }
    }

    public LoadingTranslateDataExcel LoadingTranslateDataExcel {
        get { return _loadingTranslateDataExcel; }
    }

    [System.Serializable]
    public class TranslateDebug {
        [Tooltip("Log missing tags when they're requested.")]
        public bool MissingTags = true;
        [Tooltip("Log tags as they're added to the translation dictionary.")]
        public bool LoadingTags = true;
        [Tooltip("Log translation excel loading states.")]
        public bool ExcelLoadingStates = true;
        [Tooltip("Log every time a new language is selected or loaded from PlayerPrefs.")]
        public bool LanguageChanging = true;
    }

    public TranslateDebug debugTranslate = new TranslateDebug();

    public delegate void LanguageChangedNotify();
    public static event LanguageChangedNotify OnLanguageChanged;

    public delegate void FontChangedNotify();
    public static event FontChangedNotify OnFontChangedNotify;

    public static void InvokeFontChanged() {
        OnFontChangedNotify?.Invoke();
    }

    /// <summary>
    /// Yields one frame before raising the event; both a language switch and the end of a
    /// spreadsheet load go through this coroutine.
    /// </summary>
    public IEnumerator InvokeOnLanguageChangeNextFrame() {
        yield return null;
        OnLanguageChanged?.Invoke();
    }

    /// <summary>
    /// Logs an error and returns null when no cache asset is assigned, so callers test for null
    /// before use.
    /// </summary>
    public CachedTranslations CachedTranslations {
        get {
            if(_cachedTranslations != null) {
                return _cachedTranslations;
            }
            Debug.LogError("CachedTranslations must be set in Translate.");
            _cachedTranslations = null;
            return null;

        }
    }


    /// <summary> PlayerPrefs must be used external to this when saving ActiveLanguage before AASettings.Instance is ready with player prefs. </summary>
    static readonly bool UsePlayerPrefsForActiveLanguage = true;
    /// <summary>
    /// Starts as English and is replaced in OnAwake by the stored preference or the system
    /// language.
    /// </summary>
    static TagTranslation.SupportedLanguage _activeLanguage = TagTranslation.SupportedLanguage.English;
    public static TagTranslation.SupportedLanguage ActiveLanguage {
        get { return _activeLanguage; }
        // The event only fires on a real change, but the debug log and the PlayerPrefs write run
        // on every assignment.
        set {
            TagTranslation.SupportedLanguage oldValue = ActiveLanguage;
            if (oldValue != value) {
                _activeLanguage = value;
                // Reached from OnAwake too, which works because Awake stores the instance before
                // calling OnAwake.
                SingletonPersistant<Translate>.Instance.StartCoroutine(SingletonPersistant<Translate>.Instance.InvokeOnLanguageChangeNextFrame());
            }   

            if (SingletonPersistant<Translate>.Instance.debugTranslate.LanguageChanging) {
                Debug.Log(string.Format("Language Change Invoked - Old language: {0}, New language: {1}", oldValue.ToString(), _activeLanguage.ToString()));
            }
            
            WriteActiveLanguagePlayerPref();
        }
    }
    public const string NameOfActiveLanguagePlayerPrefsKey = "ActiveLanguage";

    /// <summary>
    /// Writes only when the key is missing or holds a different value.
    /// </summary>
    private static void WriteActiveLanguagePlayerPref() {
        if (UsePlayerPrefsForActiveLanguage) {
            if (PlayerPrefs.HasKey(NameOfActiveLanguagePlayerPrefsKey)) {
                if((int)ActiveLanguage != PlayerPrefs.GetInt(NameOfActiveLanguagePlayerPrefsKey)) {
                    PlayerPrefs.SetInt(NameOfActiveLanguagePlayerPrefsKey, (int)ActiveLanguage);
                }
                
            } else {
                PlayerPrefs.SetInt(NameOfActiveLanguagePlayerPrefsKey, (int)ActiveLanguage);
            }
        }
    }

    void LoadCachedTranslations() {

        if(CachedTranslations != null) {

            // A cache built for another number of languages is skipped entirely and marked stale,
            // so the spreadsheet load rebuilds it.
            if(CachedTranslations.NumberOfLanguages != TagTranslation.SupportedLanguageCount) {
                SaveNewTranslations = true;
            } else {
                for (int i = 0; i < CachedTranslations.Cached.Length; i++) {
                    // The fromCache flag keeps cached entries from marking the cache dirty again.
                    AddTaggedWord(new TagTranslation(CachedTranslations.Cached[i]), true);
                }
            }
        }
    }

    /// <summary> This checks all Translation tags to see if we need to re-cache the language and save it over the old cache acset. </summary>
    public void RecacheNewTranslations() {
        if (SaveNewTranslations) {
            if(CachedTranslations != null) {
                // A stale cache asset is left untouched and only logged; a new asset is needed
                // before the cache can be rewritten.
                if (CachedTranslations.NumberOfLanguages != TagTranslation.SupportedLanguageCount) {
                    Debug.LogError("A new TranslationCache must be made to support the new number of supported languages! Do this by going to Assets/Create/Translation Cache");
                    return;
                }

                // Replaces the whole array with the table's current entries, in dictionary
                // enumeration order; the array holds the same objects as the dictionary.
                CachedTranslations.Cached = new TagTranslation[_taggedTranslations.Count];
                int i = 0;
                foreach (var val in _taggedTranslations.Values) {
                    CachedTranslations.Cached[i] = val;
                    ++i;
                }
                Debug.Log("Cached translation was updated with new translation.");
            }
        }
    }

    private TagTranslation.SupportedLanguage GetSupportedLanguagePref() {
        if(UsePlayerPrefsForActiveLanguage && PlayerPrefs.HasKey(NameOfActiveLanguagePlayerPrefsKey)) {
            // The stored int is cast straight back to the enum.
            return (TagTranslation.SupportedLanguage)PlayerPrefs.GetInt(NameOfActiveLanguagePlayerPrefsKey);
        } else {
            return TagTranslation.GetSystemLanguage;
        }
    }

    private void Start() {
        StartTranslateExcelLoad();
    }

    public void StartTranslateExcelLoad() {

        if (LoadingTranslateDataExcel.Validate) {
            // Resetting the state first also logs it when ExcelLoadingStates is on.
            LoadingTranslateDataExcel.XLSXState = XLSXLoading.State.HaventSentRequest;
            LoadingTranslateDataExcel.InitExcelLoad();
        } else {
            Debug.LogError(LoadingTranslateDataExcel.ValidationStatusMessage);
        }
    }

    /// <summary> This moves us forward one translate language. This is not guaranteed to be thread safe. </summary>
    public void GoToNextLanguage() {
        //This supports any number of enum translations as long as they are in oder of enum listing with no conflicting values.
        ActiveLanguage = (int)ActiveLanguage + 1 < TagTranslation.SupportedLanguageCount ? ActiveLanguage + 1 : (TagTranslation.SupportedLanguage)0;
    }

    /// <summary>
    /// Language first, then the loader reference, then the cache, so cached entries are in the
    /// table before Start begins the spreadsheet load.
    /// </summary>
    protected override void OnAwake() {
        ZeroOutTransform(transform);
        ActiveLanguage = GetSupportedLanguagePref();
        _loadingTranslateDataExcel = GetComponent<LoadingTranslateDataExcel>();
        LoadCachedTranslations();
    }

    /// <summary> We should mostly only call this from our XLSXParser class, when we load translation values in. </summary>
    public void AddTaggedWord(TagTranslation translation, bool fromCache = false) {
        // Cached entries only fill tags not yet present and never mark the cache dirty.
        // Spreadsheet entries replace an existing tag only when it differs, and they add new tags.
        // For example, a cached "#hi" with "Hi"/"Hola" and an identical row changes nothing. A row
        // reading "Hello"/"Hola" replaces the entry and sets SaveNewTranslations.
        if (fromCache) {
            if (!_taggedTranslations.ContainsKey(translation.Tag)) {
                _taggedTranslations[translation.Tag] = translation;
                if (debugTranslate.LoadingTags) {
                    Debug.Log(string.Format("Loaded Tag: {0} from Cache", translation.Tag));
                }
            }
        } else {
            //If this tag is already known but has a new translation.
            if (_taggedTranslations.ContainsKey(translation.Tag)) {
                // The operator compares the tag and both texts, not references.
                if (_taggedTranslations[translation.Tag] != translation) {
                    _taggedTranslations[translation.Tag] = translation;
                    SaveNewTranslations = true;
                    if (debugTranslate.LoadingTags) {
                        Debug.Log(string.Format("Replaced Tag: {0} from with new value from excel.", translation.Tag));
                    }
                }
            } else {
                _taggedTranslations[translation.Tag] = translation;
                SaveNewTranslations = true;
                if (debugTranslate.LoadingTags) {
                    Debug.Log(string.Format("Added new Tag: {0} from excel.", translation.Tag));
                }
            }
        }
    }

    public void PrintAllTranslations() {
        Debug.Log("~~Start All Translation Tags~~");
        foreach (var val in _taggedTranslations.Keys) {
            Debug.Log(val);
        }
        Debug.Log("~~End All Translation Tags~~");
    }

    public void PrintAllMissingTranslations() {
        Debug.Log("~~Start All Missing Translation Tags~~");
        foreach (var val in _unknownTags.Keys) {
            Debug.Log(val);
        }
        Debug.Log("~~End All  Missing Translation Tags~~");
    }
    /// <summary>
    /// The spreadsheet sheet that TranslateExcelLoad reads rows from.
    /// </summary>
    public const string NameOfTranslationTable = "TranslationTable";

    public string Tag(string tag) {
        if (tag != "") {
            if (tag[0] == TagStartChar) {
                // Lowercased like every stored key: "#Menu" looks up "#menu", and a miss returns
                // "TagMissing: #menu".
                string cachedLowerTag = tag.ToLowerInvariant();
                if (_taggedTranslations.ContainsKey(cachedLowerTag)) {
                    return _taggedTranslations[cachedLowerTag].ToString();
                } else if (_unknownTags.ContainsKey(cachedLowerTag)) {
                    // The warning reports this running count, so repeated misses of one tag show
                    // how often it was requested.
                    _unknownTags[cachedLowerTag] += 1;
                    if (debugTranslate.MissingTags) {
                        Debug.LogWarning(string.Format("Unknown tag <{0}> passed to Tanslate.Tag {1} times so far, implement <{0}> as a new tag within the tag translation excel file.", cachedLowerTag, _unknownTags[cachedLowerTag]));
                    }
                } else {
                    _unknownTags[cachedLowerTag] = 1;
                    if (debugTranslate.MissingTags) {
                        Debug.LogWarning(string.Format("Unknown tag <{0}> passed to Tanslate.Tag, implement <{0}> as a new tag within the tag translation excel file.", cachedLowerTag));
                    }
                }
                return "TagMissing: " + cachedLowerTag;
            } else {
                if (debugTranslate.MissingTags) {
                    Debug.LogWarning(string.Format("Non-tag text ({0}) (all tags start with {1}).", tag, TagStartChar));
                }
                // Text without the tag character is returned with a "NotATag: " prefix instead of
                // being looked up.
                return "NotATag: " + tag;
            }
        } else {
            if (debugTranslate.MissingTags) {
                Debug.LogWarning("Blank tag passed to Translate.Tag.");
            }
            return "";
        }
    }

    /// <summary> This function will send the parameter to Tag if it detects a tag symbol at the front of the string. </summary>
    public string IfTag(string canBeATag) {
        // Null and empty input both return "". Text without the tag character comes back
        // unchanged, unlike Tag, which prefixes it.
        if(canBeATag != null) {
            if (canBeATag.Length > 0) {
                if (canBeATag[0] == TagStartChar) {
                    return Tag(canBeATag);
                } else {
                    return canBeATag;
                }
            } else {
                if (debugTranslate.MissingTags) {
                    Debug.LogWarning("Blank tag passed to Translate.IfTag.");
                }
            }
        }
        return "";

    }
}
