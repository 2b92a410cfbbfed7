/*
 * Holds the level catalogue and the active level, and drives start-up. Awake caches the sibling
 * GuiAPI and LoadingLevelData components and checks the interface setup. Start asks
 * LoadingLevelData to begin loading. Once Levels is filled, RefreshLoadedLevelsList turns it into
 * checked and possibly reordered data, lookup dictionaries, history slots and the level panel.
 * Loading a level by ID or name closes any open level before replacing activeLevel. Coroutines
 * started for other code run on this object, so StopCurrentLevel halts them all at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// RequireComponent makes Unity add these two components, which the GetComponent calls in
/// Awake_StartUpDebugAndSetup depend on.
/// </summary>
[RequireComponent(typeof(GuiAPI))]
[RequireComponent(typeof(LoadingLevelData))]
public class GameManager : SingletonPersistant<GameManager>
{

    // Inspector settable variables
    [Space(10)]
    [Header("Game Setup")]
    [Space(10)]

    //Game parameters
    [SerializeField]
    public GameTimingSettings gameTimingSettings = new GameTimingSettings();

    //interface parameters
    [Space(10)]
    [SerializeField]
    public prilaTec.InterfaceSetup interfaceSetup = new prilaTec.InterfaceSetup();

    [Space(5)]
    [Tooltip("The list of all levels that are loaded in this application.")]
    public List<LevelData> Levels = new List<LevelData>();
    /// <summary>
    /// Attempt records and pass state per LessonID; RefreshLoadedLevelsList adds slots for the
    /// loaded levels.
    /// </summary>
    public PlayHistory playHistory = new PlayHistory();


    [Space(10)]    
    [Header("Playtime Loaded Level Data")]
    [Tooltip("The level which is currently being displayed within this application.")]
    public ActiveLevel activeLevel;

    GuiAPI _gui;


    public LoadingLevelData LoadingLevelData { get; private set; }

    /// <summary>
    /// True only when a level is loaded whose data has a non-blank LessonID; it guards CloseLevel
    /// in MakeCurrentLevelNull and the editor shortcut in Update.
    /// </summary>
    public bool IsLevelOpen
    {
        get
        {
            return activeLevel != null && activeLevel.leveldata != null && activeLevel.leveldata.LessonID != "";
        }
    }

    /// <summary>
    /// Set by RefreshLoadedLevelsList to whether at least one level exists; Awake reads it to
    /// decide whether to add a placeholder level.
    /// </summary>
    public bool LevelSetLoaded { get; private set; } = false;


    /// <summary>
    /// Rebuilt from Levels by SetLevelLoadingData; every lookup and load method reads these tables,
    /// not the list, so they are empty until RefreshLoadedLevelsList runs.
    /// </summary>
    Dictionary<string, LevelData> levelDataByID = new Dictionary<string, LevelData>();
    Dictionary<string, LevelData> levelDataByName = new Dictionary<string, LevelData>();

    public GuiAPI gui
    {
        get { return _gui; }
        private set { _gui = value; }
    }

    public prilaTec.InterfaceSetup iSet { get { return interfaceSetup; } }

    /// <summary>
    /// The steps run in a fixed order: string lists are converted, IDs are checked and levels
    /// possibly reordered, the dictionaries are rebuilt from the final list, and history slots are
    /// added. Only then is the panel built and a first level loaded, since LoadLevelByLessonID and
    /// the history both read the rebuilt data.
    /// </summary>
    public void RefreshLoadedLevelsList()
    {

        // If we didn't load any lists from file, convert strings to lists
        foreach (LevelData ld in Levels)
        {
            // A level is converted if any one of its three lists is empty; ListA and ListB filled
            // with ListE empty still triggers conversion.
            if (ld.ListA.Count == 0 || ld.ListB.Count == 0 || ld.ListE.Count == 0)
                ld.Convert_ABE_StrListsToFloats();
        }

        //need to have valid PassedLessonID && FailedLessonID items.
        ValidateAllLessonIDsWorkAndSortLevels();
        for (int levelIndex = 0; levelIndex < Levels.Count; levelIndex++)
        {

            // A level that fails Validate is only reported; it stays in Levels and in the lookup
            // tables.
            if (!Levels[levelIndex].Validate)
            {
                Debug.LogWarning($"LessonID <{Levels[levelIndex].LessonID}> failed to Validate (has an invalid set-up), so it cannot be loaded.");
            }
        }

        //Setup the level data dictionaries
        SetLevelLoadingData();

        playHistory.AddLevelIDsFromLoadedLevels();

        //Setup the level panel GUI
        LevelSetLoaded = Levels.Count >= 1;
        gui.GenerateLevelPanel();

        if (LevelSetLoaded && iSet.AfterLevelsLoadStartLevel)
        {
            // Clamping keeps the configured index inside the list and writes it back: with 5
            // levels, 7 becomes 4 and -2 becomes 0.
            iSet.FirstLevelToLoadIndex = Mathf.Clamp(iSet.FirstLevelToLoadIndex, 0, Levels.Count - 1);
            LoadLevelByLessonID(Levels[iSet.FirstLevelToLoadIndex].LessonID);
        }
    }

    /// <summary>
    /// Builds a set of every non-blank LessonID, then requires each level that has an ID to carry a
    /// non-blank PassedLessonID and FailedLessonID found in that set. Levels with a blank ID are
    /// logged and skipped in the second pass. A single bad reference disables reordering for the
    /// whole list; otherwise Levels is replaced by a list built from OrganizeLevels.GroupByTests.
    /// </summary>
    private void ValidateAllLessonIDsWorkAndSortLevels()
    {
        bool PassedLessonID_Valid = true;
        bool FailedLessonID_Valid = true;

        int invalidPassCount = 0;
        int invalidFailCount = 0;

        HashSet<string> lessonIDHashList = new HashSet<string>();

        //make a hash list of all our ids
        for (int levelIndex = 0; levelIndex < Levels.Count; levelIndex++)
        {
            // Repeated IDs collapse into one set entry, so a duplicate does not fail this check.
            if(Levels[levelIndex].LessonID != "")
                lessonIDHashList.Add(Levels[levelIndex].LessonID);
            else if (Levels[levelIndex].LessonNameTag != "")
                Debug.LogError($"LevelData LevelNameTag <{Levels[levelIndex].LessonNameTag}> has a blank LessonID.");
            else
                Debug.LogError("LessonID and LessonNameTag are blank a unnamed level.");
        }


        for (int levelIndex = 0; levelIndex < Levels.Count; levelIndex++)
        {
            if (Levels[levelIndex].LessonID != "")
            {
                //make sure the PassedLessonID is valid
                if (Levels[levelIndex].PassedLessonID != "")
                {
                    if (!lessonIDHashList.Contains(Levels[levelIndex].PassedLessonID))
                    {
                        invalidPassCount++;
                        PassedLessonID_Valid = false;
                        Debug.LogError($"LessonID <{Levels[levelIndex].LessonID}> has non-existing PassedLessonID <{Levels[levelIndex].PassedLessonID}>.");
                    }
                } else
                {
                    invalidPassCount++;
                    PassedLessonID_Valid = false;
                    Debug.LogError($"LessonID <{Levels[levelIndex].LessonID}> PassedLessonID is blank.");
                }

                //make sure the FailedLessonID is valid
                if (Levels[levelIndex].FailedLessonID != "")
                {
                    if (!lessonIDHashList.Contains(Levels[levelIndex].FailedLessonID))
                    {
                        invalidFailCount++;
                        FailedLessonID_Valid = false;
                        Debug.LogError($"LessonID <{Levels[levelIndex].LessonID}> has non-existing FailedLessonID <{Levels[levelIndex].FailedLessonID}>.");
                    }
                } else
                {
                    invalidFailCount++;
                    FailedLessonID_Valid = false;
                    Debug.LogError($"LessonID <{Levels[levelIndex].LessonID}> FailedLessonID is blank.");
                }

            }

        }

        //make sure the level programmers have set the level id's right before we try and order the levels
        if (PassedLessonID_Valid & FailedLessonID_Valid)
        {
            // A new list object replaces Levels, and SetLevelLoadingData runs afterwards on it, so
            // the lookup tables follow the new order.
            Levels = new List<LevelData>(OrganizeLevels.GroupByTests(Levels));
        } else
        {
            if (!PassedLessonID_Valid)
                Debug.LogWarning($"Level sorting has been disabled because {invalidPassCount} level(s) have a PassedLessonID which point to non-existing LessonIDs or are blank.");
            if (!FailedLessonID_Valid)
                Debug.LogWarning($"Level sorting has been disabled because {invalidFailCount} level(s) have a FailedLessonID which point to non-existing LessonIDs or are blank.");
            Debug.LogWarning("Levels will appear in the same order as they are listed in the level data excel because sorting has been disabled.");
        }
    }

    /// <summary>
    /// Uses indexer assignment, so a repeated LessonID or LessonNameTag keeps the later level
    /// instead of throwing.
    /// </summary>
    private void SetLevelLoadingData()
    {
        levelDataByID.Clear();
        levelDataByName.Clear();

        for (int i = 0; i < Levels.Count; i++)
        {
            levelDataByID[Levels[i].LessonID] = Levels[i];
            levelDataByName[Levels[i].LessonNameTag] = Levels[i];
        }
    }

    /// <summary>
    /// Closes the open level, then builds a fresh ActiveLevel from the ID table; an unknown ID is
    /// logged and leaves the current level as it was.
    /// </summary>
    public bool LoadLevelByLessonID(string levelCode)
    {
        if (LessonIDExists(levelCode))
        {
            MakeCurrentLevelNull();
            activeLevel = null;
            activeLevel = new ActiveLevel(levelDataByID[levelCode]);
            return true;
        }
        else
        {
            Debug.LogError("No lesson code: " + levelCode);
            return false;
        }
    }

    //used to translate the lessonID to a translate friendly id
    public string LevelNameByLessonID(string LessonID)
    {
        if(LessonIDExists(LessonID))
        {
            return levelDataByID[LessonID].LessonNameTag;
        }
        return "";
    }

    /// <summary>
    /// Returns false for unknown IDs as well as for Exercise levels; PlayHistory uses it to decide
    /// whether a failed level's entry is expanded.
    /// </summary>
    public bool IsLevelID_NotA_Exercize(string LessonID)
    {
        return LessonIDExists(LessonID) && levelDataByID[LessonID].levelType != LevelType.Exercise;
    }

    public bool LessonIDExists(string LessonID)
    {
        return levelDataByID.ContainsKey(LessonID);
    }

    public bool LevelNameExists(string levelName)
    {
        return levelDataByName.ContainsKey(levelName);
    }

    /// <summary>
    /// Unlike LoadLevelByLessonID, an unknown name returns false without logging.
    /// </summary>
    public bool LoadLevelByName(string levelName)
    {
        if (LevelNameExists(levelName))
        {
            MakeCurrentLevelNull();
            activeLevel = new ActiveLevel(levelDataByName[levelName]);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calls CloseLevel only when IsLevelOpen holds; the caller then overwrites activeLevel in
    /// either case.
    /// </summary>
    void MakeCurrentLevelNull()
    {
        if (IsLevelOpen)
        {
            activeLevel.CloseLevel();
            activeLevel = null;
        }

    }

    /// <summary>
    /// Runs the routine on this persistent object, so StopCurrentLevel also stops routines that
    /// other classes start here.
    /// </summary>
    public void StartClassCoroutine(IEnumerator enumerator)
    {
        StartCoroutine(enumerator);
    }

    public void StopCurrentLevel()
    {
        StopAllCoroutines();
    }

    void Update()
    {
        // Editor-only shortcut: pressing the configured key while a level is open calls
        // CHEAT_AnswerBlankQuestionOnScreen.
        if (Application.isEditor && IsLevelOpen && Input.GetKeyDown(iSet.AnswerBlankDisplayQuestionsKey))
        {
            activeLevel.CHEAT_AnswerBlankQuestionOnScreen();
        }
    }

    void OnApplicationQuit()
    {
        StopCurrentLevel();
    }

    /// <summary>
    /// Zeroes the transform, caches the two sibling components and logs interface setup errors.
    /// LevelSetLoaded stays false until a refresh, so the first Awake adds one default LevelData
    /// and Levels holds at least one entry.
    /// </summary>
    void Awake_StartUpDebugAndSetup()
    {
        Singleton.ZeroOutTransform(transform);
        gui = GetComponent<GuiAPI>();
        LoadingLevelData = GetComponent<LoadingLevelData>();

        if (!iSet.Validate)
        {
            Debug.LogError(iSet.ValidationStatusMessage);
        }

        if (!LevelSetLoaded)
            Levels.Add(new LevelData());

    }

    protected override void OnAwake()
    {
        Awake_StartUpDebugAndSetup();
    }

    void Start()
    {
        StartLevelDataExcelLoad();
    }

    /// <summary>
    /// Starts the load only when LoadingLevelData passes its own validation; otherwise it logs that
    /// component's status message and no load begins.
    /// </summary>
    public void StartLevelDataExcelLoad()
    {
        if (LoadingLevelData.Validate)
        {
            LoadingLevelData.InitExcelLoad();
        }
        else
        {
            Debug.LogError(LoadingLevelData.ValidationStatusMessage);
        }
    }
}
