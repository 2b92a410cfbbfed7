/*
 * Builds and drives the game's menu interface: it shows one panel at a time, toggles the top-bar
 * buttons and dials, fills the level list, swaps localized text and fonts, and switches between
 * full screen and windowed mode. Its references come from the GameManager on the same GameObject
 * in Awake, and the menus are set up in Start. From then on, every panel change goes through the
 * ActivePanel setter, which records the previous panel and calls ChangeActivePanel to recompute
 * what is visible. Language and font change events from Translate re-run the text and font setup
 * while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using TMPro;

public class GuiAPI : SingletonSimple<GuiAPI>
{
    /// <summary>
    /// Both references are read in Awake from the GameManager on this GameObject; every other
    /// method reaches panels, buttons, images and fonts through iSet, so none of them may run
    /// before Awake.
    /// </summary>
    private GameManager gm;
    private prilaTec.InterfaceSetup iSet;
    /// <summary>
    /// Flipped by HistoryButtonAction. Starting false means the first press expands every history
    /// entry.
    /// </summary>
    private bool showAllHistory = false;
    /// <summary>
    /// Tag last passed to SetInstructionsText, kept so TranslateUI can re-translate those
    /// instructions after a language change; empty means none have been shown yet.
    /// </summary>
    private string _lastShownLevelInstructionsTag = "";

    /// <summary>
    /// Session-only visibility of the instructions bar: assigning it shows or hides the bar at
    /// once, while the saved preference only decides what it falls back to when new instructions
    /// arrive.
    /// </summary>
    public bool ShowInstructionsSessionPreference
    {
        get { return _showInstructions; }
        set
        {
            _showInstructions = value;
            ShowHideInstructions(_showInstructions);
        }
    }
    /// <summary>
    /// Overwritten in MenuSetup with the saved preference before any panel is shown.
    /// </summary>
    private bool _showInstructions = true;

    /// <summary>
    /// GetComponent requires GameManager on this same GameObject, and its iSet must already be
    /// assigned when this Awake runs.
    /// </summary>
    private void Awake()
    {
        gm = GetComponent<GameManager>();
        iSet = gm.iSet;
    }

    /// <summary>
    /// Start runs after every Awake, so gm and iSet are set before MenuSetup reads them.
    /// </summary>
    private void Start()
    {
        MenuSetup();
    }

    /// <summary>
    /// Used both to show the full-screen button and to guard ToggleFullScreenButtonAction, so the
    /// button and the action agree on which platforms support the switch.
    /// </summary>
    private bool PlatformSupportsWindowedMode()
    {
        return (Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.WebGLPlayer);
    }

    /// <summary>
    /// Puts the menus into their initial state: it sizes the grids, applies fonts and text, hides
    /// platform-specific and top-bar buttons, applies the background colour and finally opens the
    /// configured start panel.
    /// </summary>
    private void MenuSetup()
    {
        SetMenuSpacing();
        ChangeFont();

        //set scroll sensitivity
        iSet.panels.prefabsAndLook.ScrollSensitivity = iSet.panels.prefabsAndLook.ScrollSensitivity;

        // fullscreen is only supported on WindowsPlayer, OSXPlayer, LinuxPlayer or WebGLPlayer
        iSet.panels.mainMenuButtons.FullScreenButton.gameObject.SetActive(PlatformSupportsWindowedMode());

        // quitting is not a thing that WebGLPlayer's can do, so remove it.
        iSet.panels.mainMenuButtons.QuitButton.gameObject.SetActive(Application.platform != RuntimePlatform.WebGLPlayer);

        iSet.panels.mainMenuButtons.ConsoleDebugButton.gameObject.SetActive(CanShowConsolePanel);
        iSet.panels.mainMenuButtons.ConsoleDebugButton.enabled = CanShowConsolePanel;

        // The setter applies the saved preference and shows or hides the bar. The next line then
        // hides the bar anyway, so instructions stay hidden until ChangeActivePanel opens the
        // question panel.
        ShowInstructionsSessionPreference = PlayerPrefManager.ShowInstructions;
        ShowHideInstructions(false);
        ShowHideInstructionsButton(false);
        ShowHideNextLevelButton(false);
        ShowHideGradeButton(false);
        ShowHideUnansweredQuestionsButton(false);
        ShowHideNextQuestionsButton(false);
        ShowHidePreviousQuestionsButton(false);
        ShowHideReloadExcelsButton(false);
        ShowHideDials(false);

        // Only the first active Camera found gets the background colour.
        Camera mainCamera = FindObjectOfType<Camera>();
        if (mainCamera != null)
        {
            mainCamera.backgroundColor = iSet.BackgroundColor;
        }

        iSet.topBar.InfoBarGradient.m_color2 = iSet.BackgroundColor;

        // Assigned last because the setter runs ChangeActivePanel, which should see every button
        // already in its initial state. If the chosen panel equals the current _activePanel, the
        // setter does nothing.
        ActivePanel = Application.isEditor ? iSet.EditorOpenPanel : iSet.AppBuildOpenPanel;
    }

    private void ClearLevelPanel()
    {
        foreach (Transform child in iSet.panels.Level.transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void ClearQuestionHolder()
    {
        foreach (Transform child in iSet.questionTypes.QuestionHolder.transform)
        {
            Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the level menu from gm.Levels and links each button to a parent, so that tests own
    /// their quizzes and quizzes own their exercises. Nothing happens until the level set has
    /// loaded.
    /// </summary>
    public void GenerateLevelPanel()
    {
        if (!SingletonPersistant<GameManager>.Instance.LevelSetLoaded)
            return;

        ClearLevelPanel();

        LoadLevelMenuItemControl lastTestRegistered = null;
        LoadLevelMenuItemControl lastQuizRegistered = null;

        // Example for Test A, Quiz B, Exercise C, Test D, Exercise E: B is under A, C is under B,
        // D clears the last quiz, so E falls back under D. A quiz or exercise listed before any
        // test is registered with null.
        foreach (LevelData ld in gm.Levels)
        {
            GameObject button = Instantiate(iSet.panels.prefabsAndLook.BlankLevelsMenuButtonPrefab);
            button.transform.SetParent(iSet.panels.Level.transform);
            button.transform.localScale = Vector3.one;

            LoadLevelMenuItemControl loadLevelIC = button.GetComponent<LoadLevelMenuItemControl>();
            loadLevelIC.DoLookSetup(ld);

            if (ld.levelType != LevelType.Exercise)
            {
                if (ld.levelType == LevelType.Test)
                {
                    lastTestRegistered = loadLevelIC;
                    lastQuizRegistered = null;
                }
                else //must be quiz
                {
                    loadLevelIC.RegisterParentShowHide(lastTestRegistered);
                    lastQuizRegistered = loadLevelIC;
                }
            }
            else //must be exercise
            {
                loadLevelIC.RegisterParentShowHide(lastQuizRegistered == null ? lastTestRegistered : lastQuizRegistered);
            }

            if (loadLevelIC.LoadLevelButton != null)
            {
                // Each lambda captures that iteration's ld, so every button loads its own lesson
                // by name and then switches to the question panel, in that order.
                loadLevelIC.LoadLevelButton.onClick.AddListener(() => { gm.LoadLevelByName(ld.LessonNameTag); });
                loadLevelIC.LoadLevelButton.onClick.AddListener(() => { ShowQuestionPanel(); });
            }
        }
    }

    public void SetGridLayoutRectSize(GridLayoutGroup glg, Vector2 size, Vector2 spacing)
    {
        if (glg != null)
        {
            glg.cellSize = size;
            glg.spacing = spacing;
        }
    }

    /// <summary>
    /// Pushes the global column limits to every ScaleColumnCount that FindObjectsOfType returns,
    /// skipping those flagged to keep their own settings.
    /// </summary>
    public void SetGridSizingVars()
    {
        ScaleColumnCount[] allScaleColCountObjs = FindObjectsOfType<ScaleColumnCount>();
        foreach (ScaleColumnCount scc in allScaleColCountObjs)
        {
            if (!scc.ignoreGlobalSettings)
            {
                scc.maxColumns = iSet.panels.prefabsAndLook.MaxColumnsPerGrid;
                scc.minChildrenMoreThanOneColumn = iSet.panels.prefabsAndLook.MinChildrenMoreThanOneColumn;
            }
        }
    }

    private void SetMenuSpacing()
    {
        SetGridLayoutRectSize(iSet.panels.MainMenu, iSet.panels.prefabsAndLook.MenuButtonSize, iSet.panels.prefabsAndLook.MenuButtonSpacing);
        SetGridLayoutRectSize(iSet.panels.Level, iSet.panels.prefabsAndLook.MenuButtonSize, iSet.panels.prefabsAndLook.MenuButtonSpacing);
        SetGridLayoutRectSize(iSet.panels.Settings, iSet.panels.prefabsAndLook.MenuButtonSize, iSet.panels.prefabsAndLook.MenuButtonSpacing);
        SetGridSizingVars();
    }

    /// <summary>
    /// Backing field for ActivePanel. It starts at the enum's default value until MenuSetup assigns
    /// the start panel.
    /// </summary>
    private prilaTec.PanelSelection _activePanel;
    public prilaTec.PanelSelection ActivePanel
    {
        get
        {
            return _activePanel;
        }
        internal set
        {
            // Assigning the current panel again is ignored, so LastActivePanel is only overwritten
            // by a real change and ChangeActivePanel doesn't run twice.
            if (_activePanel != value)
            {
                LastActivePanel = _activePanel;
                _activePanel = value;
                ChangeActivePanel();
            }
        }
    }

    public prilaTec.PanelSelection LastActivePanel { get; private set; }

    /// <summary>
    /// Applies the configured sensitivity to the four scroll panels; a panel without a ScrollRect
    /// is skipped.
    /// </summary>
    public void SetScrollSensitivity()
    {
        ScrollRect scroll = iSet.panels.QuestionPanelScroll.GetComponent<ScrollRect>();
        if (scroll != null)
        {
            scroll.scrollSensitivity = iSet.panels.prefabsAndLook.ScrollSensitivity;
        }

        scroll = iSet.panels.MenuPanelScroll.GetComponent<ScrollRect>();
        if (scroll != null)
        {
            scroll.scrollSensitivity = iSet.panels.prefabsAndLook.ScrollSensitivity;
        }

        scroll = iSet.panels.LevelPanelScroll.GetComponent<ScrollRect>();
        if (scroll != null)
        {
            scroll.scrollSensitivity = iSet.panels.prefabsAndLook.ScrollSensitivity;
        }

        scroll = iSet.panels.SettingsPanelScroll.GetComponent<ScrollRect>();
        if (scroll != null)
        {
            scroll.scrollSensitivity = iSet.panels.prefabsAndLook.ScrollSensitivity;
        }
    }

    /// <summary>
    /// Decides whether the debug console and its related buttons are allowed, based on where the
    /// game runs and on the ShowDebuggingConsole setting.
    /// </summary>
    public bool CanShowConsolePanel
    {
        get
        {
            // In the editor, the three allowed settings are listed explicitly.
            if (Application.isEditor)
            {
                return iSet.ShowDebuggingConsole == prilaTec.ShowInGameConsole.InEditor
                    || iSet.ShowDebuggingConsole == prilaTec.ShowInGameConsole.InDebugAndEditor
                    || iSet.ShowDebuggingConsole == prilaTec.ShowInGameConsole.Always;
            }
            else if (Debug.isDebugBuild)
            {
                // Debug and release builds compare by the enum's declared order. Debug builds
                // allow InDebugAndEditor and every later member; release builds allow only Always
                // and later members.
                return iSet.ShowDebuggingConsole >= prilaTec.ShowInGameConsole.InDebugAndEditor;
            }
            else
            {
                return iSet.ShowDebuggingConsole >= prilaTec.ShowInGameConsole.Always;
            }
        }
    }

    /// <summary>
    /// Recomputes the whole visible state from ActivePanel. It switches the scroll panels and the
    /// graph paper, opens or closes the console, sets the info bar, and shows or hides the top-bar
    /// buttons, the instructions and the dials. It can be called again at any time, as TranslateUI
    /// does.
    /// </summary>
    public void ChangeActivePanel()
    {
        bool isLevelSelected = SingletonPersistant<GameManager>.Instance.IsLevelOpen;
        bool isQuestionActive = (ActivePanel == prilaTec.PanelSelection.Question);
        bool isMainMenuActive = (ActivePanel == prilaTec.PanelSelection.MainMenu);
        bool isLevelSelectActive = (ActivePanel == prilaTec.PanelSelection.LevelSelection);
        bool isSettingsActive = (ActivePanel == prilaTec.PanelSelection.Settings);
        bool isGraphPaperActive = (ActivePanel == prilaTec.PanelSelection.GraphPaper);
        bool isConsoleActive = (ActivePanel == prilaTec.PanelSelection.DebugConsole);
        bool canShowConsole = CanShowConsolePanel;

        iSet.panels.QuestionPanelScroll.SetActive(isQuestionActive);
        iSet.panels.MenuPanelScroll.SetActive(isMainMenuActive);
        iSet.panels.LevelPanelScroll.SetActive(isLevelSelectActive);
        iSet.panels.SettingsPanelScroll.SetActive(isSettingsActive);
        iSet.panels.GraphPaper.SetActive(isGraphPaperActive);

        // The console opens only when it is not already shown and is allowed. Choosing any other
        // panel always closes it.
        if (isConsoleActive)
        {
            if (!iSet.panels.Console.IsShown())
            {
                if (canShowConsole)
                {
                    iSet.panels.Console.Show();
                }
            }
        }
        else
        {
            iSet.panels.Console.Close();
        }

        // GraphPaper has no case, so the info bar keeps its previous text. For Question, the
        // active level redraws the bar only when a level is open.
        switch (ActivePanel)
        {
            case prilaTec.PanelSelection.LevelSelection:
                SetInfoBar(SingletonPersistant<Translate>.Instance.Tag("#LoadLevel"));
                break;
            case prilaTec.PanelSelection.MainMenu:
                SetInfoBar(SingletonPersistant<Translate>.Instance.Tag("#MainMenu"));
                break;
            case prilaTec.PanelSelection.None:
                SetInfoBar(SingletonPersistant<Translate>.Instance.Tag("#NoPanel"));
                break;
            case prilaTec.PanelSelection.Settings:
                SetInfoBar(SingletonPersistant<Translate>.Instance.Tag("#SettingsPanel"));
                break;
            case prilaTec.PanelSelection.DebugConsole:
                SetInfoBar(SingletonPersistant<Translate>.Instance.Tag("#DebugPanel"));
                break;
            case prilaTec.PanelSelection.Question:
                if (isLevelSelected)
                {
                    SingletonPersistant<GameManager>.Instance.activeLevel.DredrawLevelInfoBar();
                }
                break;
        }

        // With a level open, the question navigation buttons are reset on every panel change.
        if (isLevelSelected)
        {
            SingletonPersistant<GameManager>.Instance.activeLevel.SetQuestionNavigationButtonsActiveStates();
        }

        // ShowHideDeleteHistoryButton also zeroes the delete confirmation counter, so any panel
        // change restarts the ten-press count.
        ShowHideAllHistoryButton(isLevelSelectActive);
        ShowHideDeleteHistoryButton(isLevelSelectActive && !SavePlayHistory.PlayHistoryEmpty);
        ShowHideReloadExcelsButton(isLevelSelectActive & canShowConsole);
        ShowHideInstructionsButton(isQuestionActive);

        // Show instructions, only when allowed.
        ShowHideInstructions(isQuestionActive && ShowInstructionsSessionPreference);

        // Dials need both the question panel and a finished level. With no level open they are
        // hidden, and activeLevel isn't touched.
        if (isLevelSelected)
        {
            // Only show on the Grading panel. Never anywhere else.
            ShowHideDials(isQuestionActive && SingletonPersistant<GameManager>.Instance.activeLevel.IsFinished);
        }
        else
        {
            ShowHideDials(false);
        }
    }

    /// <summary>
    /// From the main menu, this returns to the open level's questions, or to level selection if no
    /// level is open. From any other panel it goes to the main menu.
    /// </summary>
    public void ToggleMenu()
    {
        if (ActivePanel == prilaTec.PanelSelection.MainMenu)
        {
            if (gm.IsLevelOpen)
            {
                ActivePanel = prilaTec.PanelSelection.Question;
            }
            else
            {
                ActivePanel = prilaTec.PanelSelection.LevelSelection;
            }
        }
        else
        {
            ActivePanel = prilaTec.PanelSelection.MainMenu;
        }
    }

    public void ShowLevelPanel()
    {
        ActivePanel = prilaTec.PanelSelection.LevelSelection;
    }

    public void ShowSettingsPanel()
    {
        ActivePanel = prilaTec.PanelSelection.Settings;
    }

    public void ShowQuestionPanel()
    {
        ActivePanel = prilaTec.PanelSelection.Question;
    }

    public void ShowDebugPanel()
    {
        if (CanShowConsolePanel)
        {
            ActivePanel = prilaTec.PanelSelection.DebugConsole;
        }
    }

    /// <summary>
    /// A None history falls back to Question. Because the setter then records the current panel as
    /// LastActivePanel, two calls in a row swap between the same two panels.
    /// </summary>
    public void ShowLastActivePanel()
    {
        if (LastActivePanel == prilaTec.PanelSelection.None)
        {
            LastActivePanel = prilaTec.PanelSelection.Question;
        }

        ActivePanel = LastActivePanel;
    }

    /// <summary>
    /// Shows the refresh icon when the open level isn't passed and failing it leads back to the
    /// same lesson ID, so the button will reload this lesson. Otherwise it shows the next-level
    /// icon.
    /// </summary>
    public void ChangeNextLevelButtonIcon()
    {
        if (SingletonPersistant<GameManager>.Instance.IsLevelOpen
            && !SingletonPersistant<GameManager>.Instance.activeLevel.HasPassed
            && SingletonPersistant<GameManager>.Instance.activeLevel.leveldata.LessonID == SingletonPersistant<GameManager>.Instance.activeLevel.leveldata.FailedLessonID)
        {
            iSet.topBar.buttons.NextLevelButton.GetComponent<Image>().sprite = iSet.guiImages.RefreshLevelImage;
        }
        else
        {
            iSet.topBar.buttons.NextLevelButton.GetComponent<Image>().sprite = iSet.guiImages.NextLevelImage;
        }
    }

    public void ShowHideInstructionsButton(bool show)
    {
        iSet.topBar.buttons.InstructionsButton.gameObject.SetActive(show);
    }

    public void ShowHideReloadExcelsButton(bool show)
    {
        iSet.topBar.buttons.ReloadExcelsButton.gameObject.SetActive(show);
    }

    /// <summary>
    /// Touches only the bar and the button sprite, not ShowInstructionsSessionPreference, so
    /// ChangeActivePanel can hide the bar on other panels without losing the session choice.
    /// </summary>
    public void ShowHideInstructions(bool show)
    {
        iSet.topBar.InstructionsBar.SetActive(show);
        Image imgInstructions = iSet.topBar.buttons.InstructionsButton.GetComponent<Image>();
        if (imgInstructions != null)
        {
            if (show)
            {
                imgInstructions.sprite = iSet.guiImages.QuestionMarkFlippedImage;
            }
            else
            {
                imgInstructions.sprite = iSet.guiImages.QuestionMarkImage;
            }
        }
    }

    /// <summary>
    /// The icon is refreshed before the button is activated, so it never appears with a stale
    /// image.
    /// </summary>
    public void ShowHideNextLevelButton(bool show)
    {
        ChangeNextLevelButtonIcon();
        iSet.topBar.buttons.NextLevelButton.gameObject.SetActive(show);
    }

    public void ShowHideGradeButton(bool show)
    {
        iSet.topBar.buttons.GradeButton.gameObject.SetActive(show);
    }

    public void ShowHideNextQuestionsButton(bool show)
    {
        iSet.topBar.buttons.NextQuestionsButton.gameObject.SetActive(show);
    }

    public void ShowHidePreviousQuestionsButton(bool show)
    {
        iSet.topBar.buttons.PreviousQuesitonsButton.gameObject.SetActive(show);
    }

    public void ShowHideUnansweredQuestionsButton(bool show)
    {
        iSet.topBar.buttons.UnansweredButton.gameObject.SetActive(show);
    }

    public void ShowHideAllHistoryButton(bool show)
    {
        iSet.topBar.buttons.ShowAllHistoryButton.gameObject.SetActive(show);
    }

    /// <summary>
    /// Resets the confirmation counter on every call, whether the button is shown or hidden.
    /// </summary>
    public void ShowHideDeleteHistoryButton(bool show)
    {
        iSet.topBar.buttons.DeletePlayHistoryButton.gameObject.SetActive(show);
        SavePlayHistory.ConfirmDeletePlayHistoryPressCount = 0;
    }

    public void ShowHideDials(bool show)
    {
        iSet.topBar.dials.PercentageDial.SetShowHide(show);
        iSet.topBar.dials.TimeDial.SetShowHide(show);
    }

    /// <summary>
    /// Needs ten presses in a row. After three presses, the info bar shows the translated prompt
    /// followed by ": 7". The tenth press deletes the history and resets the counter.
    /// </summary>
    public void DeletePlayHistoryButtonAction()
    {
        SavePlayHistory.ConfirmDeletePlayHistoryPressCount++;
        if (SavePlayHistory.ConfirmDeletePlayHistoryPressCount == 10)
        {
            SavePlayHistory.ConfirmDeletePlayHistoryPressCount = 0;
            SavePlayHistory.DeletePlayHistory();
        }
        else
        {
            SetInfoBar(SingletonPersistant<Translate>.Instance.Tag("#deleteplayhistory") + ": " + (10-SavePlayHistory.ConfirmDeletePlayHistoryPressCount));
        }
    }

    public void GradeButtonAction()
    {
        gm.activeLevel.FinishTest();
    }

    public void NextQuestionsButtonAction()
    {
        gm.activeLevel.IncrementQuestionsDisplay(false);
    }

    public void PreviousQuestionsButtonAction()
    {
        gm.activeLevel.DecrementQuestionsDisplay();
    }

    public void UnansweredButtonAction()
    {
        gm.activeLevel.NavigateToUnansweredQuestion();
    }

    /// <summary>
    /// Cycles to the next language, then moves the dropdown to the new active language so the two
    /// stay in sync.
    /// </summary>
    public void LanguageButtonAction()
    {
        SingletonPersistant<Translate>.Instance.GoToNextLanguage();
        iSet.panels.settingMenuItems.LanguageDropdown.DropdownValue = (int)Translate.ActiveLanguage;
    }

    /// <summary>
    /// Flips from the bar's actual active state rather than the stored flag, so the button always
    /// inverts what the player currently sees.
    /// </summary>
    public void InstructionsButtonAction()
    {
        ShowInstructionsSessionPreference = !iSet.topBar.InstructionsBar.activeSelf;
    }

    public void LogAllLevelsButtonAction()
    {
        if (!CanShowConsolePanel)
            return;

        foreach (LevelData ld in gm.Levels)
        {
            Debug.Log($"LessonID <{ld.LessonID}> named <{ld.LessonNameTag}> is a {ld.levelType}, passed goes to <{ld.PassedLessonID}> and failed to <{ld.FailedLessonID}>.");
        }
    }

    public void ReloadExcelDataButtonAction()
    {
        if (CanShowConsolePanel)
        {
            SingletonPersistant<GameManager>.Instance.StartLevelDataExcelLoad();
            SingletonPersistant<Translate>.Instance.StartTranslateExcelLoad();
        }
    }

    /// <summary>
    /// Toggles the expand-all state, swaps the button sprite, and applies the same expand setting
    /// to every history menu entry.
    /// </summary>
    public void HistoryButtonAction()
    {
        showAllHistory = !showAllHistory;
        Image imgAllHistory = iSet.topBar.buttons.ShowAllHistoryButton.GetComponent<Image>();
        if (imgAllHistory != null)
        {
            if (showAllHistory)
            {
                imgAllHistory.sprite = iSet.guiImages.ExpandShowAllImage;
            }
            else
            {
                imgAllHistory.sprite = iSet.guiImages.ExpandHideImage;
            }
        }

        // Keys come from MenuControllers and are used to index passedLevels, so each controller
        // key is expected to have a matching passedLevels entry.
        foreach (string lessonID in SingletonPersistant<GameManager>.Instance.playHistory.MenuControllers.Keys)
        {
            SingletonPersistant<GameManager>.Instance.playHistory.passedLevels[lessonID].expanded = (showAllHistory ? LevelExpand.ShowHistoryAndLevels : LevelExpand.Hide);
            SingletonPersistant<GameManager>.Instance.playHistory.MenuControllers[lessonID].DoActionExpandingOrHiding();
        }
    }

    public void ToggleFullScreenButtonAction()
    {
        if (PlatformSupportsWindowedMode())
        {
            ToggleFullScreenAndWindowed();
            StartCoroutine(TranslateMenuButtonsWhenFullscreenSwitch());
        }
    }

    /// <summary>
    /// WebGL only flips Screen.fullScreen. Desktop players switch between the display's native size
    /// in full-screen window mode and a capped windowed size.
    /// </summary>
    private void ToggleFullScreenAndWindowed()
    {
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
        else
        {
            int fullWidth = Display.main.systemWidth;
            int fullHeight = Display.main.systemHeight;

            if (!Screen.fullScreen)
            {
                Screen.SetResolution(fullWidth, fullHeight, FullScreenMode.FullScreenWindow);
            }
            else
            {
                // The window is smaller than the display and capped at 1600 by 900. A 1920 by 1080
                // display gives 1600 by 900; a 1366 by 768 display gives 1266 by 618.
                int windowedWidth = Mathf.Min(fullWidth - 100, 1600);
                int windowedHeight = Mathf.Min(fullHeight - 150, 900);

                Screen.SetResolution(windowedWidth, windowedHeight, FullScreenMode.Windowed);
            }
        }
    }

    /// <summary>
    /// Does nothing until the level has started; then passing loads the passed lesson and failing
    /// loads the failed one.
    /// </summary>
    public void NextLevelButtonAction()
    {
        if (gm.activeLevel.HasStarted)
        {
            if (gm.activeLevel.HasPassed)
            {
                gm.activeLevel.LoadPassed();
            }
            else
            {
                gm.activeLevel.LoadFailed();
            }
        }
    }

    public void QuitButtonAction()
    {
        Application.Quit();
    }

    /// <summary>
    /// Looks for TMP_Text on the object first, then in its children, including inactive ones. It
    /// writes the translated tag plus the suffix and applies the active font. A null object is
    /// ignored; a missing text only logs a warning.
    /// </summary>
    public void SetTagTextOnGO(GameObject gameObject, string textTag, string extraTxtOnEnd = "")
    {
        if (gameObject != null)
        {
            TMP_Text tmpTxt = gameObject.GetComponent<TMP_Text>();

            if (tmpTxt == null)
                tmpTxt = gameObject.GetComponentInChildren<TMP_Text>(true);

            if (tmpTxt != null)
            {
                tmpTxt.text = (SingletonPersistant<Translate>.Instance.Tag(textTag) + extraTxtOnEnd);
                tmpTxt.font = iSet.fonts.ActiveFont;
            }
            else
            {
                Debug.LogWarning("No TMP_Text found on " + gameObject.name);
            }
        }
    }

    public void SetTextOnGO(GameObject gameObject, string txtToSet)
    {
        if (gameObject != null)
        {
            TMP_Text tmpTxt = gameObject.GetComponent<TMP_Text>();

            if (tmpTxt == null)
                tmpTxt = gameObject.GetComponentInChildren<TMP_Text>(true);

            if (tmpTxt != null)
            {
                tmpTxt.text = txtToSet;
                tmpTxt.font = iSet.fonts.ActiveFont;
            }
            else
            {
                Debug.LogWarning("No TMP_Text found on " + gameObject.name);
            }
        }
    }

    /// <summary>
    /// Only direct children are recoloured; a child without an Image is skipped.
    /// </summary>
    private void SetMenuButtonsColor(Transform menuTrnasform)
    {
        Image img;
        foreach (Transform tr in menuTrnasform)
        {
            img = tr.GetComponent<Image>();
            if (img != null)
            {
                img.color = iSet.panels.prefabsAndLook.defaultButtonColor;
            }
        }
    }

    /// <summary>
    /// Rewrites every main and settings menu label in the current language and font. The
    /// full-screen and instructions labels are chosen from their current states, and the
    /// OpenDyslexic label is assembled from two tags around the fixed font name.
    /// </summary>
    public void TranslateMenuButtonText()
    {
        SetTagTextOnGO(iSet.panels.mainMenuButtons.LoadLevelButton.gameObject, "#LoadLevel");
        SetTagTextOnGO(iSet.panels.mainMenuButtons.ConsoleDebugButton.gameObject, "#DebugPanel");
        SetTagTextOnGO(iSet.panels.mainMenuButtons.SettingsButton.gameObject, "#SettingsPanel");
        SetTagTextOnGO(iSet.panels.mainMenuButtons.FullScreenButton.gameObject, Screen.fullScreen ? "#ExitFullScreen" : "#EnterFullScreen");
        SetTagTextOnGO(iSet.panels.mainMenuButtons.QuitButton.gameObject, "#Quit");

        string instructionsTag = PlayerPrefManager.ShowInstructions ? "#AutoShowInstructions" : "#AutoHideInstructions";
        SetTagTextOnGO(iSet.panels.settingMenuItems.ShowInstructionsButton.gameObject, instructionsTag);

        SetTagTextOnGO(iSet.panels.settingMenuItems.AccessabilityTitle.gameObject, "#AccessibilitySettings");

        string bodyTxt = SingletonPersistant<Translate>.Instance.Tag(PlayerPrefManager.UsingOpenDyslexic ? "#Use" : "#DontUse") + " OpenDyslexic " + SingletonPersistant<Translate>.Instance.Tag("#font");
        SetTextOnGO(iSet.panels.settingMenuItems.OpenDyslexicButton.gameObject, bodyTxt);
        SetTagTextOnGO(iSet.panels.settingMenuItems.ScreenScaleSlider.gameObject, "#customscale");

        SetMenuButtonsColor(iSet.panels.MainMenu.transform);
        SetMenuButtonsColor(iSet.panels.Settings.transform);
    }

    /// <summary>
    /// The screen mode doesn't change within the same frame, so the label first shows the current
    /// text with "..." and then waits.
    /// </summary>
    private IEnumerator TranslateMenuButtonsWhenFullscreenSwitch()
    {
        SetTagTextOnGO(iSet.panels.mainMenuButtons.FullScreenButton.gameObject, Screen.fullScreen ? "#ExitFullScreen" : "#EnterFullScreen", "...");
        // The loop yields one frame at a time. It stops at 1000 frames or as soon as
        // Screen.fullScreen differs from this start value, whichever comes first; the labels are
        // then rebuilt from the new state.
        bool isFullscreenStart = Screen.fullScreen;
        // pause for 1000 frames, or until the state of fullscreen has been changed. whichever happens first.
        for (int i = 0; i < 1000 && (isFullscreenStart == Screen.fullScreen); i++)
            yield return 0;
        TranslateMenuButtonText();
    }

    /// <summary>
    /// Subscribed to Translate.OnLanguageChanged. It re-translates the menus, rebuilds the level
    /// list, re-runs the panel state so the info bar text is translated, and re-translates the last
    /// shown instructions, if any.
    /// </summary>
    public void TranslateUI()
    {
        TranslateMenuButtonText();
        GenerateLevelPanel();
        ChangeActivePanel();

        if (_lastShownLevelInstructionsTag != "")
        {
            SetInstructionsText(_lastShownLevelInstructionsTag);
        }
    }
    /// <summary>
    /// Subscribed to font change notifications. TranslateMenuButtonText reapplies the font on the
    /// menu labels, and the two top-bar fields are set here.
    /// </summary>
    public void ChangeFont()
    {
        TranslateMenuButtonText();
        iSet.topBar.text.TextInfoBar.font = iSet.fonts.ActiveFont;
        iSet.topBar.text.InstructionField.font = iSet.fonts.ActiveFont;
    }

    /// <summary>
    /// Translate's events are subscribed here and unsubscribed in OnDisable, so a disabled or
    /// destroyed GUI receives no language or font callbacks.
    /// </summary>
    private void OnEnable()
    {
        Translate.OnLanguageChanged += TranslateUI;
        Translate.OnFontChangedNotify += ChangeFont;
    }

    private void OnDisable()
    {
        Translate.OnLanguageChanged -= TranslateUI;
        Translate.OnFontChangedNotify -= ChangeFont;
    }

    /// <summary>
    /// The text is always refreshed. Only a new tag resets visibility: if the saved preference is
    /// off, the bar is hidden; if it is on, the session choice is kept.
    /// </summary>
    public void SetInstructionsText(string instructionsTag)
    {
        iSet.topBar.text.InstructionField.text = SingletonPersistant<Translate>.Instance.IfTag(instructionsTag);
        if (_lastShownLevelInstructionsTag != instructionsTag)
        {
            _lastShownLevelInstructionsTag = instructionsTag;
            ShowInstructionsSessionPreference = PlayerPrefManager.ShowInstructions ? ShowInstructionsSessionPreference : false; // set again, incase the new instructions comes up and preference is to hide instructions.
        }
    }

    public void SetInfoBar(string status)
    {
        iSet.topBar.text.TextInfoBar.text = status;
    }
}
