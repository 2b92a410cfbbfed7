using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is for links bound to loading a new level
/// THIS SCRIPT IS MEANT ONLY FOR THE LoadLevelMenuItem Prefab
/// </summary>
[RequireComponent(typeof(UnityPackages.UI.UIFlexbox))]
public class LoadLevelMenuItemControl : MonoBehaviour, IValidate
{
    /* Variables */
    [SerializeField] private TMP_Text levelText;
    [SerializeField] private Button loadLevelButton;
    [SerializeField] private Button expandButton;
    [SerializeField] private Image blankFillImg;
    [SerializeField] private Image buttonBGColor;
    [SerializeField] private Image playedIcon;
    [SerializeField] private Image expandedIcon;

    /// <summary>
    /// BEWARE.:This will be a lesson id that is in the form of the play history, not the actual lesson id
    /// </summary>
    string lessonID = "";
    bool isTestOrQuiz;
    bool isTest;

    //delagates and callbacks
    public delegate void WasSetToShowOrHideHistory(bool show);
    public delegate void WasSetToShowOrHideLevels(bool show);
    public delegate void SetDestroyHistoryDsply();
    public event WasSetToShowOrHideLevels OnSetShowHistory;
    public event WasSetToShowOrHideLevels OnSetShowLevels;
    public event SetDestroyHistoryDsply OnDestroyDisplayedHistory;
    #region Shortcut Interface

    public TMP_Text LevelText { get { return levelText; } }
    public Button LoadLevelButton { get { return loadLevelButton; } }
    public Button ExpandButton { get { return expandButton; } }
    public Image BlankFillImg { get { return blankFillImg; } }
    public Image ButtonBGColor { get { return buttonBGColor; } }
    public Image PlayedIcon { get { return playedIcon; } }
    public Image ExpandedIcon { get { return expandedIcon; } }

    bool ShowHistory { get { return levelStats.expanded == LevelExpand.ShowHistory || levelStats.expanded == LevelExpand.ShowHistoryAndLevels; } }
    bool ShowLevels { get { return levelStats.expanded == LevelExpand.ShowLevels || levelStats.expanded == LevelExpand.ShowHistoryAndLevels; } }
    #endregion

    // Begin Validation Stuff
    #region VerificationStuff
    bool expandButtonBound = false;

    /// <summary>
    /// This function will check to see if everything that should of been in the prefab is there
    /// </summary>
    public bool Validate
    {
        get
        {
            bool validLevelText = LevelText != null;
            bool validLoadLevelButton = LoadLevelButton != null;
            bool validExpandButton = ExpandButton != null;
            bool validBlankFillImg = BlankFillImg != null;
            bool validButtonBGColor = ButtonBGColor != null;
            bool validPlayedIcon = PlayedIcon != null;
            bool validExpandedIcon = ExpandedIcon != null;


            return validLevelText && validLoadLevelButton && validExpandButton && validBlankFillImg && validButtonBGColor && validPlayedIcon && validExpandedIcon;
        }
    }
    public string ValidationStatusMessage
    {
        get
        {
            if (Validate == false)
            {
                return "Something needs to be set in LoadLevelMenuItemControl prefab.";
            }
            return "Everything is set!";
        }
    }
    #endregion
    IEnumerator HideOrShrinkBlankNextFrame()
    {
        if (isTestOrQuiz)
        {
            // The flexbox grow and flexItem.enabled changes only take effect a frame later, so the
            // layout edits below wait one frame.
            yield return null; //the flexbox grow and flexItem.enabled lines take until next frame to take affect 
            // This runs a frame later, so the item may already be destroyed; Unity's == reports a
            // destroyed object as null.
            if (this == null || this.gameObject == null) { yield break; }

            if (isTest)
            {
                //for tests, all I care about is removing the freespace that takes up the left side 
                if (BlankFillImg != null)
                    BlankFillImg.gameObject.SetActive(false);

                // Tests only drop the blank first column so the title starts at the left edge.
                if (flexbox.flexItems.Count >= 1)
                {
                    flexbox.flexItems[0].enabled = false;
                    flexbox.Draw();
                }
            }
            else
            {
                //for other levels, we just want to make every line take up the full area 

                //turns out to ensure that things happen in the correct order 
                // we need to use the UIFlexbox component, 
                //so we turn off the sizing of flexItems[0]
                if (flexbox.flexItems.Count >= 3)
                {
                    // Grow shares out spare width by ratio: with 120 px spare, the columns get 10,
                    // 100 and 10 px.
                    flexbox.flexItems[0].grow = 1; //first row is blank, second row is title or play history
                    flexbox.flexItems[1].grow = 10; //the second row is width sized agressivly 
                    flexbox.flexItems[2].grow = 1; //third is the buttons which should be small
                    flexbox.Draw();
                }
            }
        }
    }

    /// <summary>
    /// spawns the play history, one history item for each play of
    /// the lesson denoted by the lessonID.
    /// </summary>
    void SpawnPlayHistory()
    {
        // Earlier history items are removed first, so calling this again does not duplicate them.
        OnDestroyDisplayedHistory?.Invoke();

        // Items go straight after this entry, in play order: an entry at index 4 puts three plays
        // at 5, 6 and 7.
        int inSib = transform.GetSiblingIndex() + 1; //this gets the siblingIndex of this game object and adds one to
                                                         //spawn the play history next to the appropriate level


        Transform parent = this.transform.parent;
        LevelHistoryItemController current = null;
        List<LevelPlayHistory> play = SingletonPersistant<GameManager>.Instance.playHistory.lessonIDHistory[lessonID];

        // This is a waste but dont wanna chance it working incorrectly
        if (parent == null)
        {
            // Each logged number shows which precondition stopped the spawn.
            Debug.Log(1);
            return;
        }
        if (play == null)
        {
            Debug.Log(2);
            return;
        }
        if (levelStats == null)
        {
            Debug.Log(3);
            return;
        }
        if (SingletonPersistant<GameManager>.Instance.iSet.panels.prefabsAndLook.BlankLevelsPlayHistoryPrefab == null)
        {
            Debug.Log(4);
            return;
        }

        // An empty play list spawns nothing.
        for (int i = 0; i < play.Count; i++)
        {
            GameObject s = Instantiate( SingletonPersistant<GameManager>.Instance.iSet.panels.prefabsAndLook.BlankLevelsPlayHistoryPrefab, parent);
            s.transform.SetSiblingIndex(inSib);
            inSib++;
            current = s.GetComponent<LevelHistoryItemController>();
            // A prefab without the controller still gets placed, but its text is never set.
            if(current != null)
                current.SetLLMCIAndText(this, ShowHistory, play[i].ToString());
        }
    }

    /// <summary>
    /// This function is supposed to be called whenever a new history item was made, and we need to update it.
    /// </summary>
    public void UpdateLevelPanelDsplyWithNewHistory()
    {
        // Icon first, then the rebuilt history, then the visibility broadcast, so the new items
        // also get the current expand state.
        SetPlayedImage();
        SpawnPlayHistory();
        DoActionExpandingOrHiding();
    }
    /// <summary>
    /// This function just shows the history and show levels display correctly if the expansion status changes
    /// </summary>
    public void DoActionExpandingOrHiding()
    {
        // ShowHistory and ShowLevels read levelStats, so nothing can be sent before DoLookSetup
        // has set it. A hidden entry keeps its rows hidden: SetShowHideThis passes its state on
        // when the entry is shown.
        if(levelStats == null) { return; }
        OnSetShowHistory?.Invoke(ShowHistory && gameObject.activeSelf);
        OnSetShowLevels?.Invoke(ShowLevels && gameObject.activeSelf);
        SetExpandedImageAndButton();
    }
    /// <summary>
    /// The events only reach current subscribers, so waiting a frame also reaches handlers attached
    /// after DoLookSetup in the same frame.
    /// </summary>
    IEnumerator DoActionExpandOrHideNextFrame() { yield return null; DoActionExpandingOrHiding(); }
    /// <summary>
    /// This function disables/enables everything as needed.
    /// Should only be called by other load lvl menu items
    /// </summary>
    /// <param name="show"></param>
    public void SetShowHideThis(bool show)
    {
        // This is called through a parent's event and can reach an item that is already destroyed.
        if (this == null || this.gameObject == null) { return; }

        // The else belongs to the inner if. When shown, this entry passes on its own expand state;
        // when hidden, it hides its whole subtree, because children subscribe SetShowHideThis to
        // OnSetShowLevels.
        if (levelStats != null)
            if (show == true)
            {
                OnSetShowLevels?.Invoke(ShowLevels);
                OnSetShowHistory?.Invoke(ShowHistory);
            }
            else
            {
                OnSetShowLevels?.Invoke(false);
                OnSetShowHistory?.Invoke(false);
            }
        // Without levelStats, only the active state changes.
        this.gameObject.SetActive(show);
    }

    /// <summary>
    /// Tests and quizzes that were never attempted: Hide and ShowLevels. Attempted: Hide,
    /// ShowHistory, ShowLevels, ShowHistoryAndLevels, then Hide. Exercises: Hide and
    /// ShowHistory.
    /// </summary>
    public void ToggleExpandOrHide()
    {
        if (levelStats != null)
        {
            if (isTestOrQuiz)
            {
                //be sure to handle the special case of ShowHistoryAndLevels, where the next step should be to hide
                if(levelStats.expanded == LevelExpand.ShowHistoryAndLevels)
                {
                    levelStats.expanded = LevelExpand.Hide;
                }
                else if (levelStats.levelAttempted == LevelAttempt.NotAttempted)
                {
                    levelStats.expanded = (levelStats.expanded == LevelExpand.ShowLevels) ? LevelExpand.Hide : LevelExpand.ShowLevels; //swap between Hide and ShowLevels
                }
                else
                {

                    switch (levelStats.expanded )
                    {
                        // ShowHistoryAndLevels is handled above, so this covers any other value.
                        default:// hide
                            levelStats.expanded = LevelExpand.Hide;
                            break;
                        case LevelExpand.Hide:
                            levelStats.expanded = LevelExpand.ShowHistory;
                            break;
                        case LevelExpand.ShowHistory:
                            levelStats.expanded = LevelExpand.ShowLevels;
                            break;
                        case LevelExpand.ShowLevels:
                            levelStats.expanded = LevelExpand.ShowHistoryAndLevels;
                            break;
                    }
                }
            }
            else
            {
                // An exercise left in ShowHistoryAndLevels also goes back to Hide here.
                levelStats.expanded = (levelStats.expanded == LevelExpand.ShowHistory ||
                    levelStats.expanded == LevelExpand.ShowHistoryAndLevels ) ? LevelExpand.Hide : LevelExpand.ShowHistory;
                //swap between Hide and ShowHistory
            }
            DoActionExpandingOrHiding();
        }
    }
    void OnEnable() { Translate.OnFontChangedNotify += SetFont; }
    void OnDisable() { Translate.OnFontChangedNotify -= SetFont; }
    /// <summary>
    /// Assumes levelText is assigned, because this also runs from the font-change event.
    /// </summary>
    public void SetFont() { levelText.font = SingletonPersistant<GameManager>.Instance.iSet.fonts.ActiveFont; }

    LevelStats levelStats;
    UnityPackages.UI.UIFlexbox flexbox;

    /// <summary>
    /// This must run before the other members are used, since it sets levelStats, lessonID and
    /// flexbox. Every type other than Exercise counts as test or quiz.
    /// </summary>
    public void DoLookSetup(LevelData ld)
    {
        flexbox = GetComponent<UnityPackages.UI.UIFlexbox>();
        lessonID = ld.LessonID;
        isTestOrQuiz = (ld.levelType != LevelType.Exercise);
        isTest = (ld.levelType == LevelType.Test);
        //set up for the name buttons and labels
        if (LevelText != null)
        {
            LevelText.text = SingletonPersistant<Translate>.Instance.IfTag(SingletonPersistant<GameManager>.Instance.LevelNameByLessonID(lessonID));
            SetFont();
        }
        if (ButtonBGColor != null)
        {
            ButtonBGColor.color = SingletonPersistant<GameManager>.Instance.iSet.panels.prefabsAndLook.defaultButtonColor;
        }

        // Setup can run more than once. Two listeners would toggle twice per click, and
        // Hide/ShowHistory would then never change.
        if (expandButtonBound == false)
        {
            ExpandButton.onClick.AddListener(() => { this.ToggleExpandOrHide(); });
            expandButtonBound = true;
        }
        // levelStats is the shared entry in playHistory, so changes to expanded are stored there
        // and outlive this item.
        levelStats = SingletonPersistant<GameManager>.Instance.playHistory.passedLevels[lessonID];
        // A newer item for the same lesson replaces the earlier one as its controller.
        SingletonPersistant<GameManager>.Instance.playHistory.MenuControllers[lessonID] = this;


        SetPlayedImage();
        SetExpandedImageAndButton();
        SpawnPlayHistory();


        // Both coroutines run through the GameManager, which is why they check whether this object
        // still exists.
        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(HideOrShrinkBlankNextFrame());
        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(DoActionExpandOrHideNextFrame());
    }

    LoadLevelMenuItemControl registeredLlmicParent;
    /// <summary>
    /// This function should only get called once,
    /// but it registers the parents show hide so that the children will be disabled when
    /// a parent is disabled
    /// </summary>
    /// <param name="llmicParent"></param>
    public void RegisterParentShowHide(LoadLevelMenuItemControl llmicParent)
    {
        // Only the first non-null parent is kept; later calls are ignored.
        if (llmicParent != null && registeredLlmicParent == null)
        {
            registeredLlmicParent = llmicParent;
            registeredLlmicParent.OnSetShowLevels += SetShowHideThis;
        }
    }
    // Unregisters levels, and subscriptions
    void OnDestroy()
    {
        if (registeredLlmicParent != null)
        {
            // Unsubscribing stops the parent from calling into a destroyed child.
            registeredLlmicParent.OnSetShowLevels -= SetShowHideThis;
            registeredLlmicParent = null;
        }
        // The spawned history items go away with this entry.
        OnDestroyDisplayedHistory?.Invoke();
    }

    private void SetPlayedImage()
    {
        if (this.PlayedIcon == null) { return; }

        if (levelStats == null) { return; }

        if (lessonID != null)
        {
            // Any other value leaves the previous sprite as it was.
            switch (levelStats.levelAttempted)
            {
                case LevelAttempt.Failed:
                    PlayedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.WrongAnswerImage;
                    break;
                case LevelAttempt.Passed:
                    PlayedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.CorrectAnswerImage;
                    break;
                case LevelAttempt.NotAttempted:
                    PlayedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.NotAttemptedImage;
                    break;
            }
        }
        else
        {
            PlayedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.NotAttemptedImage;
        }
        // A white tint shows the sprite in its own colours.
        PlayedIcon.color = Color.white;

    }
    void SetExpandedImageAndButton()
    {
        if ( this.ExpandedIcon == null) { return;}
        if (lessonID == "") { return; }
        if (levelStats == null) { return; }

        switch (levelStats.expanded)
        {
            case LevelExpand.Hide:
                // An exercise that was never attempted has no history, and exercise toggling never
                // shows levels, so the button is disabled.
                if (levelStats.levelAttempted == LevelAttempt.NotAttempted && !isTestOrQuiz)
                {
                    ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandCantShowImage;
                    ExpandedIcon.color = Color.gray;
                    ExpandButton.enabled = false;
                }
                else
                {
                    ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandHideImage;
                    ExpandedIcon.color = Color.white;
                    ExpandButton.enabled = true;
                }
                break;

            case LevelExpand.ShowHistory:
                ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandShowHistoryImage;
                ExpandedIcon.color = Color.white;
                ExpandButton.enabled = true;
                break;

            case LevelExpand.ShowLevels:
                ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandShowLevelsImage;
                ExpandedIcon.color = Color.white;
                ExpandButton.enabled = true;
                break;

            case LevelExpand.ShowHistoryAndLevels:
                if (levelStats.levelAttempted == LevelAttempt.NotAttempted && !isTestOrQuiz)
                {
                    ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandCantShowImage;
                    ExpandedIcon.color = Color.gray;
                    ExpandButton.enabled = false;
                }
                else if (isTestOrQuiz)
                {
                    //be sure to handle the special case of ShowHistoryAndLevels, where the next step should be to hide
                    ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandShowAllImage;
                    ExpandedIcon.color = Color.white;
                    ExpandButton.enabled = true;
                }
                else
                {
                    // Exercise toggling never shows levels, so the history icon is shown instead.
                    ExpandedIcon.sprite = SingletonPersistant<GameManager>.Instance.iSet.guiImages.ExpandShowHistoryImage;
                    ExpandedIcon.color = Color.white;
                    ExpandButton.enabled = true;
                }
                break;
        }
    }
}
