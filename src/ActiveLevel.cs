/*
 * Runs one play session of a lesson from a LevelData. The constructor copies the level data,
 * builds A/B number pairs (plus optional E values) from its lists, and starts a coroutine that
 * turns those pairs into QuestionBase objects on the next frame, marks the level started, and
 * shows the first page a frame later. During play, callers report answers through
 * CheckDisplayedQuestions, which pages forward or, in exercises, ends the level on the last page;
 * tests end through FinishTest. Ending goes through the IsStillRunning setter, which stamps the
 * end time, scores the level and saves it to play history, and elapsed time excludes counted
 * pauses.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[System.Serializable]
public class ActiveLevel
{
    public LevelData leveldata;
    /// <summary>
    /// Every generated question in order; page N covers indices from (N-1)*ProblemsToDisplay up to
    /// the next page boundary.
    /// </summary>
    public List<QuestionBase> questions = new List<QuestionBase>();
    /// <summary>
    /// The questions currently displayed; ChangeQuestionOnDisplay rebuilds it per page and
    /// ShowAllQuestionsAnswers fills it with every question at the end.
    /// </summary>
    public List<QuestionBase> questionsOnScreen = new List<QuestionBase>();

    /// <summary>
    /// Working copies of the level's A, B and E lists after optional sign flips and shuffles; the
    /// input LevelData lists are copied, not changed, by this code.
    /// </summary>
    public List<double> _ListA = new List<double>();
    public List<double> _ListB = new List<double>();
    public List<double> _ListE = new List<double>();

    /// <summary>
    /// _hasStarted only becomes true when the questions are spawned, one frame after construction,
    /// not in the constructor.
    /// </summary>
    bool _hasStarted = false;
    bool _levelStillRunning = false;
    public bool IsFinished { get; private set; } = false;
    bool _isClosed = false;

    /// <summary>
    /// One shared static wait object reused by every UpdateInfoBarTiming cycle, so the info bar
    /// refreshes about three times a second without a new wait per cycle.
    /// </summary>
    public static WaitForSeconds InfoBarUpdateInterval = new WaitForSeconds(0.333f);

    float _startTime = 0;
    float _endTime = 0;
    /// <summary>
    /// _nextQuestionSetPauses counts delayed page changes and _questionFailedAttemptPauses counts
    /// failed-attempt pauses; PausedTime multiplies each by its configured duration.
    /// </summary>
    int _nextQuestionSetPauses = 0;
    int _questionFailedAttemptPauses = 0;
    /// <summary>
    /// _timeLastDisplayChange and _isWithinDisplayChangeLock gate GetQuestionsForDisplay; while the
    /// lock is set, CheckDisplayedQuestions and CHEAT_AnswerBlankQuestionOnScreen return without
    /// acting.
    /// </summary>
    float _timeLastDisplayChange = 0;
    bool _isWithinDisplayChangeLock = false;
    /// <summary>
    /// Records whether ChangedLanguage is registered on the static Translate.OnLanguageChanged
    /// event, so CloseLevel and the finalizer unsubscribe at most once.
    /// </summary>
    bool _subscribedWithOnTranslate = false;

    /// <summary>
    /// Seconds to subtract from the raw clock. Example with QuestionSetPauseTime 1.5 and
    /// MinTimeBetweenProblemAttempts 0.5: 2 set pauses and 3 failed-attempt pauses give 3.0 + 1.5 =
    /// 4.5 s, or only 3.0 s when PauseBetweenProblemAttempts is off.
    /// </summary>
    private float PausedTime {
        get {
            if (SingletonPersistant<GameManager>.Instance.gameTimingSettings.PauseBetweenProblemAttempts) {
                return (_nextQuestionSetPauses * SingletonPersistant<GameManager>.Instance.gameTimingSettings.QuestionSetPauseTime)
                    + (QuestionFailedAttemptPauses * SingletonPersistant<GameManager>.Instance.gameTimingSettings.MinTimeBetweenProblemAttempts);
            } else {
                return _nextQuestionSetPauses * SingletonPersistant<GameManager>.Instance.gameTimingSettings.QuestionSetPauseTime;
            }
        }
    }

    public bool HasPassed { get; private set; } = false;
    public int CorrectAnswers { get; private set; } = 0;

    /// <summary>
    /// Seconds of active play: 0 before the questions spawn, measured up to Time.time while running
    /// and frozen at _endTime after the end, with PausedTime removed in both cases.
    /// </summary>
    public float TimeElapsed {
        get {
            if (!HasStarted) {
                return 0;
            } else {
                if (!IsStillRunning) {
                    return (_endTime - _startTime) - PausedTime;
                } else {
                    return (Time.time - _startTime) - PausedTime;
                }
            }
        }
    }
    /// <summary>
    /// Reads 0 while the level is running. After the end it is TimeElapsed divided by
    /// CorrectAnswers, for example 100 s over 8 correct gives 12.5.
    /// </summary>
    public float AverageTime {
        get {
            if (!IsStillRunning) {
                return TimeElapsed / CorrectAnswers;
            }
            return 0;
        }
    }


    /// <summary>
    /// The setter is the single path that ends a level. Only a true-to-false change after
    /// HasStarted triggers scoring and a history save; any other assignment just stores the flag.
    /// </summary>
    public bool IsStillRunning {
        get => _levelStillRunning;
        private set {
            bool resaveToHistory = false;

            if (HasStarted && _levelStillRunning && !value) {
                // Scoring runs before the flag changes, so TimeElapsed inside it still reads
                // Time.time, which equals the _endTime it stamps within the same frame.
                FinishLevelAndCalculateIfLevelPassed();
                resaveToHistory = true;
            }

            _levelStillRunning = value;

            // The save waits until _levelStillRunning is false, so anything read during it already
            // sees IsStillRunning false and the frozen _endTime.
            if (resaveToHistory) {
                SingletonPersistant<GameManager>.Instance.playHistory.SaveCurrentLevelToHistory();
            }
        }
    }

    /// <summary>
    /// Setting true stamps _startTime, so TimeElapsed counts from the frame the questions are
    /// spawned.
    /// </summary>
    public bool HasStarted {
        get => _hasStarted;
        private set {
            if (value) _startTime = Time.time;
            _hasStarted = value;
        }
    }

    /// <summary>
    /// Set each time a page is shown: true when every question on it already had a guess. This
    /// keeps CheckDisplayQuestionsTest from auto-advancing off a page the player came back to.
    /// </summary>
    public bool AllDisaplayedQuestionGuessedBeforeDisplay { get; private set; }

    /// <summary>
    /// Recomputed by CheckAllQustionsGuessed; true only when every question in the level has a
    /// guess, which shows the grade button and adds the grade prompt to the info bar.
    /// </summary>
    public bool AllAnswersFilled { get; private set; } = false;

    /// <summary>
    /// The setter lets the count grow by at most one per assignment and never shrink: with a
    /// current value of 3, assigning 10 stores 4 and assigning 0 keeps 3. With pauses between
    /// attempts disabled it is forced to 0.
    /// </summary>
    public int QuestionFailedAttemptPauses {
        get => _questionFailedAttemptPauses;
        set {
            if (SingletonPersistant<GameManager>.Instance.gameTimingSettings.PauseBetweenProblemAttempts) {
                _questionFailedAttemptPauses = Mathf.Clamp(value, _questionFailedAttemptPauses, _questionFailedAttemptPauses + 1);
            } else {
                _questionFailedAttemptPauses = 0;
            }
        }
    }

    /// <summary>
    /// Clamped to 1.._questionPageMax; with 3 pages, assigning 5 stores 3 and assigning 0 stores 1.
    /// Every assignment also refreshes the navigation buttons.
    /// </summary>
    public int CurrentQuestionPage {
        get => _currentQuestionPage;
        set {
            _currentQuestionPage = Mathf.Clamp(value, 1, _questionPageMax);
            SetQuestionNavigationButtonsActiveStates();
        }
    }

    int _currentQuestionPage = 1;
    /// <summary>
    /// Stays 1 until the questions are spawned, when it becomes the page count.
    /// </summary>
    int _questionPageMax = 1;

    /// <summary>
    /// One generated problem: operands A and B plus any extra E values. ProbAB is a struct, but E
    /// is a List, so a copy read from _generatedABProblems by index still shares the same E list;
    /// AddListEVariablesToQuestions relies on this to fill E in place.
    /// </summary>
    struct ProbAB
    {
        public double A;
        public double B;
        public List<double> E;

        public ProbAB(double v1, double v2) {
            A = v1;
            B = v2;
            E = new List<double>();
        }
    }

    List<ProbAB> _generatedABProblems = new List<ProbAB>();


    /// <summary>
    /// Both early returns leave leveldata null and start no coroutines. Otherwise the order
    /// matters: leveldata must be copied before MakeQuestionsFromLevelData, which writes swapped
    /// lists into it, and the questions are only spawned a frame later.
    /// </summary>
    public ActiveLevel(LevelData inputLevelData) {
        if (inputLevelData == null) {
            Debug.LogError("Level Data Is Null!");
            return;
        }

        if (!inputLevelData.Validate) {
            Debug.LogError($"The ActiveLevel (LessonID {inputLevelData.LessonID}) has an invalid set-up, level not loaded.");
            SingletonSimple<GuiAPI>.Instance.SetInfoBar($"Invalid Setup for Level Named: {SingletonPersistant<Translate>.Instance.IfTag(inputLevelData.LessonNameTag)}");
            return;
        }

        IsFinished = false;
        _isClosed = false;

        Translate.OnLanguageChanged += ChangedLanguage;
        _subscribedWithOnTranslate = true;

        leveldata = new LevelData(inputLevelData);

        _nextQuestionSetPauses = 0;

        MakeQuestionsFromLevelData(inputLevelData);

        // Questions are built on the next frame, where HasStarted and IsStillRunning are also set;
        // until then questions is empty and TimeElapsed is 0.
        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(SpawnQuestionFromForAllGeneratedProbsNextFrame());

        LevelStartupSetupUI(inputLevelData);
    }

    /// <summary>
    /// Removes the language-change handler if it is still registered.
    /// </summary>
    ~ActiveLevel() {
        if (_subscribedWithOnTranslate) {
            Translate.OnLanguageChanged -= ChangedLanguage;
            _subscribedWithOnTranslate = false;
        }
    }

    /// <summary>
    /// Scores the level: stamps _endTime, counts correct answers, marks IsFinished and sets
    /// HasPassed from the passing criteria. Example: 8 of 10 correct against PassThreshold 0.75
    /// gives 0.8 and passes on percentage; 100 s over 8 correct is 12.5 s per question, which
    /// passes a 15 s limit. With zero correct answers the time criterion counts as failed, and a
    /// criteria value outside the three cases leaves HasPassed as it was.
    /// </summary>
    private void FinishLevelAndCalculateIfLevelPassed() {
        _endTime = Time.time;

        CheckCorrectAnswers();

        IsFinished = true;

        bool passedPercentage = (CorrectAnswers / (float)questions.Count) >= leveldata.PassThreshold;
        bool passedTimePerQ = (CorrectAnswers > 0) ? TimeElapsed / CorrectAnswers <= leveldata.PassSecPerQuestion : false;

        switch (leveldata.passingCriteria) {
            case PassingCriteria.Both:
                HasPassed = passedPercentage & passedTimePerQ;
                break;

            case PassingCriteria.Percentage:
                HasPassed = passedPercentage;
                break;

            case PassingCriteria.TimePerQuestion:
                HasPassed = passedTimePerQ;
                break;
        }
    }

    /// <summary>
    /// Returns the index of the first question without a guess, or -1 when every question has one.
    /// </summary>
    private int IndexOfFirstUnansweredQuestion() {
        for (int q = 0; q < questions.Count; q++) {
            if (!questions[q].HasGuessed) {
                return q;
            }
        }
        return -1;
    }

    /// <summary>
    /// True when some question on a page before the current one still lacks a guess; this drives
    /// the unanswered-questions button. Example: page 3 at 4 per page checks indices 0 to 7, while
    /// on page 1 the range is empty and the result is false.
    /// </summary>
    private bool IsUnansweredPreviouslyShownProblem() {
        int endingIndex = Mathf.Clamp((CurrentQuestionPage - 1) * leveldata.ProblemsToDisplay, 0, questions.Count);

        for (int q = 0; q < endingIndex; q++) {
            if (!questions[q].HasGuessed) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts questions whose last guess passed across the whole level, not only those on screen.
    /// </summary>
    private void CheckCorrectAnswers() {
        CorrectAnswers = 0;
        foreach (QuestionBase q in questions) {
            if (q.PassedLastGuess) {
                CorrectAnswers++;
            }
        }
    }

    /// <summary>
    /// Counts guessed questions on the current page only.
    /// </summary>
    private int CheckNumDisplayQuestionsGuessed() {
        int numQuestionsGuessed = 0;
        foreach (QuestionBase q in questionsOnScreen) {
            if (q.HasGuessed) {
                numQuestionsGuessed++;
            }
        }
        return numQuestionsGuessed;
    }

    /// <summary>
    /// Stops at the first question without a guess; an empty question list yields true.
    /// </summary>
    private void CheckAllQustionsGuessed() {
        foreach (QuestionBase q in questions) {
            if (!q.HasGuessed) {
                AllAnswersFilled = false;
                return;
            }
        }
        AllAnswersFilled = true;
    }

    /// <summary>
    /// Fills every unguessed question on screen with its own Answer1 and Answer2, loads that guess
    /// into the display, then runs the normal page check, so paging or level end happens as for
    /// real answers. It does nothing during a pending delayed page change or after the level has
    /// ended, and it clears the current UI selection first.
    /// </summary>
    public void CHEAT_AnswerBlankQuestionOnScreen() {
        if (IsStillRunning) {
            if (_isWithinDisplayChangeLock) {
                return;
            }

            EventSystem.current.SetSelectedGameObject(null);
            foreach (QuestionBase q in questionsOnScreen) {
                if (!q.HasGuessed) {
                    q.CheckGuess(q.Answer1, q.Answer2);
                    q.LoadLastGuesedAnswer();
                    q.UpdateDisplayForceUpdate();
                }
            }
            CheckDisplayedQuestions();
        }
    }

    /// <summary>
    /// Ends a test level on demand. The IsStillRunning change scores and saves it; then the grade
    /// button is hidden, the buttons are refreshed and the results are shown. Returns HasPassed, or
    /// returns false and does nothing for non-test levels or before the questions have spawned.
    /// </summary>
    public bool FinishTest() {
        if (HasStarted && leveldata.levelType == LevelType.Test) {
            IsStillRunning = false;
            SingletonSimple<GuiAPI>.Instance.ShowHideGradeButton(false);
            SetQuestionNavigationButtonsActiveStates();
            ShowLevelResults();
            return HasPassed;
        }
        return false;
    }

    /// <summary>
    /// Destroys the displayed questions, clears the question holder, tells GameManager to stop the
    /// level and unregisters the language handler. _isClosed makes later DredrawLevelInfoBar and
    /// ChangedLanguage calls do nothing.
    /// </summary>
    public void CloseLevel() {
        _isClosed = true;

        foreach (QuestionBase q in questionsOnScreen) {
            q.DestroyQuestionsDisplayed();
        }

        SingletonSimple<GuiAPI>.Instance.ClearQuestionHolder();
        SingletonPersistant<GameManager>.Instance.StopCurrentLevel();

        if (_subscribedWithOnTranslate) {
            Translate.OnLanguageChanged -= ChangedLanguage;
            _subscribedWithOnTranslate = false;
        }
    }

    /// <summary>
    /// Loads the follow-up lesson the level data names for a pass or a fail; the caller decides
    /// which of the two to call.
    /// </summary>
    public void LoadPassed() {
        SingletonPersistant<GameManager>.Instance.LoadLevelByLessonID(leveldata.PassedLessonID);
    }
    public void LoadFailed() {
        SingletonPersistant<GameManager>.Instance.LoadLevelByLessonID(leveldata.FailedLessonID);
    }

    /// <summary>
    /// The page number is clamped through CurrentQuestionPage first, then the display is rebuilt by
    /// a coroutine. With useDelay the rebuild may wait QuestionSetPauseTime (see
    /// GetQuestionsForDisplay); stepping back never waits.
    /// </summary>
    public void IncrementQuestionsDisplay(bool useDelay = false) {
        CurrentQuestionPage++;
        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(GetQuestionsForDisplay(useDelay));
    }
    public void DecrementQuestionsDisplay() {
        CurrentQuestionPage--;
        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(GetQuestionsForDisplay());
    }

    /// <summary>
    /// Finds the page that holds the first unanswered question. Example with 4 per page and 10
    /// questions, first unanswered index 5: 5 &lt; 4 fails, so the page becomes 2 and the boundary
    /// 8; 5 &lt; 8 stops at page 2. When nothing is unanswered the index is -1, which is below the
    /// first boundary, so page 1 is chosen.
    /// </summary>
    public void NavigateToUnansweredQuestion() {
        int firstProblemUnanswered = IndexOfFirstUnansweredQuestion();
        int desiredPageToShow = 1;
        int problemPageToEvaluate = leveldata.ProblemsToDisplay;

        // The loop stops once the boundary reaches questions.Count, so an index on the last page
        // lands on the last page without being tested.
        while (problemPageToEvaluate < questions.Count) {
            if (firstProblemUnanswered < problemPageToEvaluate) {
                break;
            }
            desiredPageToShow++;
            problemPageToEvaluate += leveldata.ProblemsToDisplay;
        }
        CurrentQuestionPage = desiredPageToShow;

        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(GetQuestionsForDisplay());
    }

    /// <summary>
    /// Test mode. AllAnswersFilled and the grade button are refreshed on every check. The next page
    /// is shown automatically only when the whole page has just been answered, the page was not
    /// already complete when shown, and some question in the level still lacks a guess. The level
    /// never ends here; FinishTest ends it.
    /// </summary>
    private void CheckDisplayQuestionsTest() {
        int numQuestionsGuessed = CheckNumDisplayQuestionsGuessed();
        CheckAllQustionsGuessed();
        SingletonSimple<GuiAPI>.Instance.ShowHideGradeButton(AllAnswersFilled);

        if (!AllAnswersFilled & !AllDisaplayedQuestionGuessedBeforeDisplay && numQuestionsGuessed == questionsOnScreen.Count) {
            IncrementQuestionsDisplay(true);
        }
    }

    /// <summary>
    /// Exercise mode, used for every non-test level type, counts each question's IsFinished rather
    /// than HasGuessed. When the whole page is finished it either ends the level on the last page,
    /// which scores and saves it through IsStillRunning, or moves to the next page with the delay.
    /// </summary>
    private void CheckDisplayQuestionsExercise() {
        int completedCount = 0;
        foreach (QuestionBase question in questionsOnScreen) {
            if (question.IsFinished) {
                completedCount++;
            }
        }

        if (completedCount == questionsOnScreen.Count) {
            if (CurrentQuestionPage == _questionPageMax) {
                IsStillRunning = false;
                SetQuestionNavigationButtonsActiveStates();
                ShowLevelResults();
            } else {
                IncrementQuestionsDisplay(true);
            }
        }
    }

    /// <summary>
    /// Called after answers change. It is ignored while a delayed page change is pending, so one
    /// completed page cannot trigger a second page step.
    /// </summary>
    public void CheckDisplayedQuestions() {
        if (_isWithinDisplayChangeLock) {
            return;
        }

        if (leveldata.levelType == LevelType.Test) {
            CheckDisplayQuestionsTest();

        } else {
            CheckDisplayQuestionsExercise();
        }
    }

    /// <summary>
    /// Rebuilds the on-screen page from CurrentQuestionPage: destroys the current displays, takes
    /// the page's slice of questions, creates their displays and restores earlier guesses. Example:
    /// page 3 at 4 per page with 10 questions gives startOffset 8 and shows indices 8 and 9.
    /// Clearing the lock here ends any pending delayed change.
    /// </summary>
    private void ChangeQuestionOnDisplay() {
        _timeLastDisplayChange = Time.time;
        _isWithinDisplayChangeLock = false;

        foreach (QuestionBase q in questionsOnScreen) {
            q.DestroyQuestionsDisplayed();
        }
        questionsOnScreen.Clear();

        int startOffset = Mathf.Max(0, (CurrentQuestionPage - 1) * leveldata.ProblemsToDisplay);
        for (int i = startOffset; i < Mathf.Min((startOffset + leveldata.ProblemsToDisplay), questions.Count); i++) {
            questionsOnScreen.Add(questions[i]);
        }

        foreach (QuestionBase q in questionsOnScreen) {
            q.CreateQuestionDisplay();

            if (q.HasGuessed) {
                q.LoadLastGuesedAnswer();
                q.UpdateDisplayForceUpdate();
            }
        }

        UpdateInfoBar();

        // Computed after earlier guesses are restored and before the player can answer anything on
        // the new page.
        AllDisaplayedQuestionGuessedBeforeDisplay = CheckNumDisplayQuestionsGuessed() == questionsOnScreen.Count;

        // Focus goes to the first unguessed question; a fully guessed page gets no focus change.
        foreach (QuestionBase q in questionsOnScreen) {
            if (!q.HasGuessed) {
                q.SelectFirstField();
                break;
            }
        }
    }

    /// <summary>
    /// Performs every page rebuild. With useDelay, if less than QuestionSetPauseTime has passed
    /// since the last display change, the rebuild happens at once unless a delayed one is already
    /// pending. Otherwise the lock is set, one set pause is counted so PausedTime removes it from
    /// TimeElapsed, and the rebuild runs after waiting that long.
    /// </summary>
    IEnumerator GetQuestionsForDisplay(bool useDelay = false) {

        if (useDelay) {
            if (Time.time < (_timeLastDisplayChange + SingletonPersistant<GameManager>.Instance.gameTimingSettings.QuestionSetPauseTime)) {
                if (!_isWithinDisplayChangeLock) {
                    ChangeQuestionOnDisplay();
                }

            } else {
                _isWithinDisplayChangeLock = true;
                _nextQuestionSetPauses++;
                yield return new WaitForSeconds(SingletonPersistant<GameManager>.Instance.gameTimingSettings.QuestionSetPauseTime);

                ChangeQuestionOnDisplay();
            }
        } else {
            ChangeQuestionOnDisplay();
        }
    }

    /// <summary>
    /// Results view: puts every question in the level on screen at once with its full answer,
    /// replacing the paged display.
    /// </summary>
    void ShowAllQuestionsAnswers() {
        foreach (QuestionBase q in questionsOnScreen) {
            q.DestroyQuestionsDisplayed();
        }
        questionsOnScreen.Clear();

        for (int i = 0; i < questions.Count; i++) {
            questionsOnScreen.Add(questions[i]);
        }

        foreach (QuestionBase q in questionsOnScreen) {
            q.CreateQuestionDisplay();
            q.DisplayFullAnswer();
        }
    }

    /// <summary>
    /// Handler for Translate.OnLanguageChanged. It redraws the translated results, including the
    /// dials, for a finished level that is still open; during play the periodic info bar refresh
    /// redraws with the current language anyway.
    /// </summary>
    void ChangedLanguage() {
        if (IsFinished && !_isClosed) {
            ShowLevelResults();
        }
    }


    /// <summary>
    /// Sets the instructions text, hides the dials and the next-level button, applies the canvas
    /// layout for the level's operation and starts the repeating info bar refresh.
    /// </summary>
    void LevelStartupSetupUI(LevelData inputLevelData) {
        SingletonSimple<GuiAPI>.Instance.SetInstructionsText(inputLevelData.instructionsTag);
        SingletonSimple<GuiAPI>.Instance.ShowHideDials(false);
        SingletonSimple<GuiAPI>.Instance.ShowHideNextLevelButton(false);
        QuestionGenerate.SetQuestionTypeCanvasLayout(inputLevelData.operation);

        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(UpdateInfoBarTiming());
    }

    /// <summary>
    /// Acts only on a finished level. Writes pass or fail, the criteria line and the time line to
    /// the info bar, and switches to the all-answers view. Unless drawDials is false, it fills the
    /// percentage dial with correct answers out of the total and the time dial with the average
    /// time against the per-question goal, passing the answer colors to the two dials in opposite
    /// order.
    /// </summary>
    void ShowLevelResults(bool drawDials = true) {
        if (IsFinished) {
            if (HasPassed) {
                SingletonSimple<GuiAPI>.Instance.SetInfoBar($"{StrLevelName} {SingletonPersistant<Translate>.Instance.Tag("#Passed!")}\n{PassFailResultsStr}\n{SingletonPersistant<Translate>.Instance.Tag("#Capital-Time")} {StrTimePassedMinSec} | {StrAverageTimePerQuestionWithGoal}");
            } else {
                SingletonSimple<GuiAPI>.Instance.SetInfoBar($"{StrLevelName} {SingletonPersistant<Translate>.Instance.Tag("#Failed!")}\n{PassFailResultsStr}\n{SingletonPersistant<Translate>.Instance.Tag("#Capital-Time")} {StrTimePassedMinSec} | {StrAverageTimePerQuestionWithGoal}");
            }
            ShowAllQuestionsAnswers();

            if (drawDials) {
                SingletonPersistant<GameManager>.Instance.iSet.topBar.dials.PercentageDial.DisplayNewValues(SingletonPersistant<GameManager>.Instance.iSet.questionColors.wrongAnswerColor,
                                                                                       SingletonPersistant<GameManager>.Instance.iSet.questionColors.midAnswerColor,
                                                                                       SingletonPersistant<GameManager>.Instance.iSet.questionColors.correctAnswerColor,
                                                                                       CorrectAnswers, questions.Count, $" {SingletonPersistant<Translate>.Instance.Tag("#Correct")}");

                SingletonPersistant<GameManager>.Instance.iSet.topBar.dials.TimeDial.DisplayNewValues(SingletonPersistant<GameManager>.Instance.iSet.questionColors.correctAnswerColor,
                                                                                       SingletonPersistant<GameManager>.Instance.iSet.questionColors.midAnswerColor,
                                                                                       SingletonPersistant<GameManager>.Instance.iSet.questionColors.wrongAnswerColor,
                                                                                       AverageTime, leveldata.PassSecPerQuestion, $" {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")}");
            }
        }
    }

    /// <summary>
    /// Redraws the info bar for a level that has started and is still open: the results text
    /// without dials when finished, the running status otherwise.
    /// </summary>
    public void DredrawLevelInfoBar() {
        if (HasStarted && !_isClosed) {
            if (IsFinished) {
                ShowLevelResults(false);
            } else {
                UpdateInfoBar();
            }
        }
    }

    /// <summary>
    /// Writes the running status only while the question panel is active, and adds the grade prompt
    /// once every question has a guess.
    /// </summary>
    protected void UpdateInfoBar() {
        if (SingletonSimple<GuiAPI>.Instance.ActivePanel == prilaTec.PanelSelection.Question) {
            if (AllAnswersFilled) {
                SingletonSimple<GuiAPI>.Instance.SetInfoBar($"{StrLevelName}\n{SingletonPersistant<Translate>.Instance.Tag("#PressGradeSubmit")}\n{StrTimePassedMinSec} | {StrQuestionsOnScreen}");
            } else {
                SingletonSimple<GuiAPI>.Instance.SetInfoBar($"{StrLevelName}\n{StrTimePassedMinSec} | {StrQuestionsOnScreen}");
            }
        }
    }

    /// <summary>
    /// Refreshes the info bar, waits InfoBarUpdateInterval, then starts a new copy of itself; the
    /// chain stops at the first check after IsFinished becomes true.
    /// </summary>
    IEnumerator UpdateInfoBarTiming() {
        if (!IsFinished) {
            UpdateInfoBar();

            yield return InfoBarUpdateInterval;

            SingletonPersistant<GameManager>.Instance.StartClassCoroutine(UpdateInfoBarTiming());
        }
    }

    /// <summary>
    /// While running, the instructions button and panel follow the active panel, and test levels
    /// show next, previous and unanswered-question buttons, then return. Exercises and ended levels
    /// fall through: the paging buttons are hidden and the next-level button appears only when the
    /// level is finished and the question panel is active.
    /// </summary>
    public void SetQuestionNavigationButtonsActiveStates() {
        bool questionPanelActive = SingletonSimple<GuiAPI>.Instance.ActivePanel == prilaTec.PanelSelection.Question;

        if (IsStillRunning) {//test not over yet
            SingletonSimple<GuiAPI>.Instance.ShowHideInstructionsButton(questionPanelActive);
            // & on bools evaluates both sides; the instructions stay hidden whenever the question
            // panel is not active, whatever the session preference.
            SingletonSimple<GuiAPI>.Instance.ShowHideInstructions(SingletonSimple<GuiAPI>.Instance.ShowInstructionsSessionPreference & questionPanelActive);

            if (leveldata.levelType == LevelType.Test) {
                SingletonSimple<GuiAPI>.Instance.ShowHideNextQuestionsButton(CurrentQuestionPage < _questionPageMax && questionPanelActive);
                SingletonSimple<GuiAPI>.Instance.ShowHidePreviousQuestionsButton(CurrentQuestionPage != 1 && questionPanelActive);
                SingletonSimple<GuiAPI>.Instance.ShowHideUnansweredQuestionsButton(IsUnansweredPreviouslyShownProblem() && questionPanelActive);
                return;
            }
        } else {
            SingletonSimple<GuiAPI>.Instance.ShowHideInstructionsButton(false);
            SingletonSimple<GuiAPI>.Instance.ShowHideInstructions(false);
        }

        SingletonSimple<GuiAPI>.Instance.ShowHideNextLevelButton(IsFinished && questionPanelActive);

        SingletonSimple<GuiAPI>.Instance.ShowHideNextQuestionsButton(false);
        SingletonSimple<GuiAPI>.Instance.ShowHidePreviousQuestionsButton(false);
        SingletonSimple<GuiAPI>.Instance.ShowHideUnansweredQuestionsButton(false);
    }

    /// <summary>
    /// Formats TimeElapsed as minutes and zero-padded seconds with fractions dropped: 125.7 s gives
    /// 2 minutes and 5 seconds, shown as "2:05".
    /// </summary>
    private string StrTimePassedMinSec {
        get {
            float timeElapsed = TimeElapsed;
            int minutes = Mathf.FloorToInt(timeElapsed / 60f);
            int seconds = Mathf.FloorToInt(timeElapsed - (minutes * 60));
            return $"{minutes}:{seconds.ToString("D2")}";
        }
    }

    /// <summary>
    /// One-based range of question numbers on the current page. Example: page 3 at 4 per page with
    /// 10 questions gives "9-10 / 10"; with one per page, page 7 gives "7 / 10".
    /// </summary>
    private string StrQuestionsOnScreen {
        get {
            int startOffset = (CurrentQuestionPage - 1) * leveldata.ProblemsToDisplay;
            if (leveldata.ProblemsToDisplay == 1) {
                return $"{startOffset + 1} / {questions.Count}";
            } else {
                return $"{startOffset + 1}-{Mathf.Min((startOffset + leveldata.ProblemsToDisplay), questions.Count)} / {questions.Count}";
            }
        }
    }

    /// <summary>
    /// Test and any level type not listed share the test label.
    /// </summary>
    private string StrLevelName {
        get {
            switch (leveldata.levelType) {
                case LevelType.Exercise:
                    return $"{SingletonPersistant<Translate>.Instance.Tag("#Exercise")}: {SingletonPersistant<Translate>.Instance.IfTag(leveldata.LessonNameTag)}";
                case LevelType.Quiz:
                    return $"{SingletonPersistant<Translate>.Instance.Tag("#Quiz")}: {SingletonPersistant<Translate>.Instance.IfTag(leveldata.LessonNameTag)}";
                case LevelType.Test:
                default:
                    return $"{SingletonPersistant<Translate>.Instance.Tag("#Test")}: {SingletonPersistant<Translate>.Instance.IfTag(leveldata.LessonNameTag)}";
            }
        }
    }

    /// <summary>
    /// Picks &lt;, &gt; or = by comparing AverageTime with the goal. The average is shown with two
    /// decimals and the goal with none, so 14.6 against 15 reads "14.60 &lt; 15".
    /// </summary>
    private string StrAverageTimePerQuestionWithGoal {
        get {
            if (AverageTime < leveldata.PassSecPerQuestion) {
                return $"{SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {AverageTime:F2} < {leveldata.PassSecPerQuestion:F0} {SingletonPersistant<Translate>.Instance.Tag("#Goal")}";
            } else if (AverageTime > leveldata.PassSecPerQuestion) {
                return $"{SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {AverageTime:F2} > {leveldata.PassSecPerQuestion:F0} {SingletonPersistant<Translate>.Instance.Tag("#Goal")}";
            } else {
                return $"{SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {AverageTime:F2} = {leveldata.PassSecPerQuestion:F0} {SingletonPersistant<Translate>.Instance.Tag("#Goal")}";
            }
        }
    }

    /// <summary>
    /// Builds the criteria line for the results text from CorrectAnswers over questions.Count; 8 of
    /// 10 gives 0.8, shown as 80 percent by P0. The Both-failed case recomputes each criterion and
    /// uses XOR to find whether exactly one passed, naming the passing side before the however tag
    /// and the failing side after it; if neither passed, both are shown as failed. A criteria value
    /// outside the three cases returns an empty string.
    /// </summary>
    string PassFailResultsStr {
        get {
            float percentCorrect = CorrectAnswers / (float)questions.Count;

            switch (leveldata.passingCriteria) {
                case PassingCriteria.Percentage: {
                        if (HasPassed) {
                            return $"{CorrectAnswers}/{questions.Count} = {percentCorrect:P0} {SingletonPersistant<Translate>.Instance.Tag("#Correct")} > {leveldata.PassThreshold:P0} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                        } else {
                            return $"{CorrectAnswers}/{questions.Count} = {percentCorrect:P0} {SingletonPersistant<Translate>.Instance.Tag("#Correct")} < {leveldata.PassThreshold:P0} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                        }
                    }
                case PassingCriteria.TimePerQuestion: {
                        if (HasPassed) {
                            if (AverageTime < leveldata.PassSecPerQuestion) {
                                return $"{percentCorrect:P0}, {AverageTime:F2} < {leveldata.PassSecPerQuestion:F1} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                            } else {
                                return $"{percentCorrect:P0}, {AverageTime:F2} = {leveldata.PassSecPerQuestion:F2} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                            }
                        } else {
                            return $"{percentCorrect:P0}, {AverageTime:F2} > {leveldata.PassSecPerQuestion:F1} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                        }
                    }
                case PassingCriteria.Both: {
                        if (HasPassed) {
                            return $"{percentCorrect:P0} > {leveldata.PassThreshold:P0} {SingletonPersistant<Translate>.Instance.Tag("#and")} {AverageTime:F2} < {leveldata.PassSecPerQuestion:F1} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                        } else {
                            bool passedPercentage = percentCorrect >= leveldata.PassThreshold;
                            bool passedTimePerQ = (CorrectAnswers > 0) ? AverageTime <= leveldata.PassSecPerQuestion : false;

                            if (passedPercentage ^ passedTimePerQ) {
                                if (passedPercentage) {
                                    return $"{percentCorrect:P0} > {leveldata.PassThreshold:P0} {SingletonPersistant<Translate>.Instance.Tag("#however")} {AverageTime:F2} > {leveldata.PassSecPerQuestion:F1} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                                } else {
                                    return $"{AverageTime:F2} < {leveldata.PassSecPerQuestion:F1} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#however")} {percentCorrect:P0} < {leveldata.PassThreshold:P0} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                                }
                            } else {
                                return $"{percentCorrect:P0} < {leveldata.PassThreshold:P0} {SingletonPersistant<Translate>.Instance.Tag("#and")} {AverageTime:F2} > {leveldata.PassSecPerQuestion:F1} {SingletonPersistant<Translate>.Instance.Tag("#Sec/Prob")} {SingletonPersistant<Translate>.Instance.Tag("#Needed")}";
                            }
                        }
                    }
            }
            return "";
        }
    }

    #region ProblemGeneration
    /// <summary>
    /// Builds _generatedABProblems in a fixed order: optional A/B swap, working copies with sign
    /// flips, list shuffles, pairing, trimming to ProblemsLevelUses, then E values. For-all
    /// distributions pair every A with every B, and equal-length distributions pair A[i] with B[i].
    /// Either error return leaves _generatedABProblems empty.
    /// </summary>
    void MakeQuestionsFromLevelData(LevelData inputLevelData) {
        IfNeededSwapListAAndListB(inputLevelData);

        CopyLevelDataListsLocallyAndIfNeededRandomizeSigns(inputLevelData);

        IfNeededRandomizeListABEOrder(inputLevelData);

        if (ProblemEnums.PDIsForAllVarient(inputLevelData.problemDistribution)) {
            GenerateForAllABProblemDistributions(inputLevelData);

        } else if (ProblemEnums.PDRequiresEqualLengthABLists(inputLevelData.problemDistribution)) {
            if (_ListA.Count != _ListB.Count) {
                Debug.LogError("Lists A & B counts aren't the same after randomization.");
                return;
            }

            // Example: A = [2, 3] and B = [5, 7] give the pairs (2, 5) and (3, 7).
            for (int i = 0; i < _ListA.Count; i++) {
                _generatedABProblems.Add(new ProbAB(_ListA[i], _ListB[i]));
            }

        } else {
            Debug.LogError($"On LessonID: <{inputLevelData.LessonID}>, a problem distribution with a non-implemented A B problem distribution <{inputLevelData.problemDistribution}> was used when generating levels.");
            return;
        }

        MakeGeneratedProblemCountMatchProblemsLevelUses(inputLevelData);

        AddListEVariablesToQuestions(inputLevelData);
    }

    /// <summary>
    /// For the B-for-all-A variant the copy in leveldata gets ListA and ListB exchanged.
    /// inputLevelData keeps its original order, so only code that reads leveldata sees the swap.
    /// </summary>
    void IfNeededSwapListAAndListB(LevelData inputLevelData) {
        if (ProblemEnums.PDIsBForAllAVarient(inputLevelData.problemDistribution)) {
            leveldata.ListB = new List<double>(inputLevelData.ListA.ToArray());
            leveldata.ListA = new List<double>(inputLevelData.ListB.ToArray());
        }
    }

    /// <summary>
    /// For distributions that are not for-all, the working lists come from inputLevelData, and each
    /// value's sign is flipped at random when its list is flagged. For-all distributions copy from
    /// leveldata, which holds any swap, and keep their signs here because pair generation flips
    /// signs per pair. E is sign-randomized here only when repeats from E are off.
    /// </summary>
    void CopyLevelDataListsLocallyAndIfNeededRandomizeSigns(LevelData inputLevelData) {
        if (!ProblemEnums.PDIsForAllVarient(inputLevelData.problemDistribution)) {
            if (ProblemEnums.RandomizeListA(inputLevelData.signRandomizeList)) {
                foreach (double i in inputLevelData.ListA) {
                    _ListA.Add(RandNegate(i));
                }
            } else {
                _ListA = new List<double>(inputLevelData.ListA.ToArray());
            }

            if (ProblemEnums.RandomizeListB(inputLevelData.signRandomizeList)) {
                foreach (double i in inputLevelData.ListB) {
                    _ListB.Add(RandNegate(i));
                }
            } else {
                _ListB = new List<double>(inputLevelData.ListB.ToArray());
            }

            if (!leveldata.allowRepeatsFromE && ProblemEnums.RandomizeListE(inputLevelData.signRandomizeList)) {
                foreach (double i in inputLevelData.ListE) {
                    _ListE.Add(RandNegate(i));
                }
            } else {
                _ListE = new List<double>(inputLevelData.ListE.ToArray());
            }

        } else {
            _ListA = new List<double>(leveldata.ListA.ToArray());
            _ListB = new List<double>(leveldata.ListB.ToArray());
            _ListE = new List<double>(inputLevelData.ListE.ToArray());
        }
    }

    /// <summary>
    /// Shuffles each working list whose order flag is set. E keeps its order when repeats are
    /// allowed, because AddListEVariablesToQuestions reshuffles it for every problem.
    /// </summary>
    void IfNeededRandomizeListABEOrder(LevelData inputLevelData) {
        if (ProblemEnums.RandomizeListA(inputLevelData.orderRandomizeList)) {
            ShuffleList.Shuffle<double>(_ListA);
        }

        if (ProblemEnums.RandomizeListB(inputLevelData.orderRandomizeList)) {
            ShuffleList.Shuffle<double>(_ListB);
        }

        if (!inputLevelData.allowRepeatsFromE && ProblemEnums.RandomizeListE(inputLevelData.orderRandomizeList)) {
            ShuffleList.Shuffle<double>(_ListE);
        }
    }

    /// <summary>
    /// Reads the sign flags from the unswapped input, then chooses the even for-all variant, which
    /// spreads the problem budget evenly across outer values, or the plain cross product.
    /// </summary>
    void GenerateForAllABProblemDistributions(LevelData inputLevelData) {
        bool useBForAllAVarient = ProblemEnums.PDIsBForAllAVarient(inputLevelData.problemDistribution);
        bool randSignA = ProblemEnums.RandomizeListA(inputLevelData.signRandomizeList);
        bool randSignB = ProblemEnums.RandomizeListB(inputLevelData.signRandomizeList);

        if (ProblemEnums.PDIsEvenForAllVarient(leveldata.problemDistribution)) {
            GenerateEvenForAllVarientsABPairs(inputLevelData, useBForAllAVarient, randSignA, randSignB);

        } else {
            GenerateNotEvenForAllVarientsABPairs(inputLevelData, useBForAllAVarient, randSignA, randSignB);
        }
    }

    /// <summary>
    /// Builds one group per outer value, pairing that value with every inner value and optionally
    /// shuffling each group, then takes an equal share from every group. Example: 3 outer values, 5
    /// inner and ProblemsLevelUses 7 give a share of floor(7/3) = 2, which takes 6 pairs; the
    /// round-robin loop then adds group 0's third pair to reach 7. With ProblemsLevelUses 0 or
    /// below, the share is the full group size, giving all 15 pairs.
    /// </summary>
    void GenerateEvenForAllVarientsABPairs(LevelData inputLevelData, bool isBForAllAVarient, bool randSignA, bool randSignB) {
        List<List<ProbAB>> allPairsToRandomlyChoose = new List<List<ProbAB>>();
        List<ProbAB> tempProbList = new List<ProbAB>();
        double valA, valB;

        foreach (double a in _ListA) {
            foreach (double b in _ListB) {
                // In the B-for-all-A variant the lists were swapped, so the outer value came from
                // the original B list and takes B's sign flag, and the inner value takes A's.
                if (isBForAllAVarient & randSignB || !isBForAllAVarient & randSignA) {
                    valA = RandNegate(a);
                } else {
                    valA = a;
                }

                if (isBForAllAVarient & randSignA || !isBForAllAVarient & randSignB) {
                    valB = RandNegate(b);
                } else {
                    valB = b;
                }

                tempProbList.Add(new ProbAB(valA, valB));
            }

            // Order within a group follows the flag of the list that supplied the inner values:
            // the original A in the swapped variant, B otherwise.
            if ((isBForAllAVarient && ProblemEnums.RandomizeListA(inputLevelData.orderRandomizeList)) ||
                (!isBForAllAVarient && ProblemEnums.RandomizeListB(inputLevelData.orderRandomizeList))) {
                ShuffleList.Shuffle<ProbAB>(tempProbList);
            }

            allPairsToRandomlyChoose.Add(tempProbList);
            tempProbList = new List<ProbAB>();
        }

        int offsetSearchNum;
        if (inputLevelData.ProblemsLevelUses > 0) {
            offsetSearchNum = Mathf.FloorToInt(inputLevelData.ProblemsLevelUses / (float)_ListA.Count);
        } else {
            offsetSearchNum = allPairsToRandomlyChoose[0].Count;
        }

        for (int i = 0; i < allPairsToRandomlyChoose.Count; i++) {
            for (int j = 0; j < offsetSearchNum; j++) {
                _generatedABProblems.Add(allPairsToRandomlyChoose[i][j]);
            }
        }

        if (inputLevelData.ProblemsLevelUses > 0) {
            int listIter = 0;
            int iterOffset = offsetSearchNum;

            // Round robin over the groups, one position deeper per full pass, until the count
            // reaches ProblemsLevelUses; this requires ProblemsLevelUses to be no larger than the
            // total number of pairs.
            while (_generatedABProblems.Count < inputLevelData.ProblemsLevelUses) {
                _generatedABProblems.Add(allPairsToRandomlyChoose[listIter][iterOffset]);

                listIter++;
                if (listIter == allPairsToRandomlyChoose.Count) {
                    listIter = 0;
                    iterOffset += 1;
                }
            }
        }

        // The final shuffle follows the flag of the list that supplied the outer values and mixes
        // problems across groups.
        if ((!isBForAllAVarient && ProblemEnums.RandomizeListA(inputLevelData.orderRandomizeList)) ||
            (isBForAllAVarient && ProblemEnums.RandomizeListB(inputLevelData.orderRandomizeList))) {
            ShuffleList.Shuffle<ProbAB>(_generatedABProblems);
        }
    }

    /// <summary>
    /// Produces the full cross product of the working lists, with per-pair sign flips chosen as in
    /// the even variant, and shuffles it if either order flag is set. Trimming to ProblemsLevelUses
    /// happens afterwards in MakeGeneratedProblemCountMatchProblemsLevelUses.
    /// </summary>
    void GenerateNotEvenForAllVarientsABPairs(LevelData inputLevelData, bool isBForAllAVarient, bool randSignA, bool randSignB) {
        double valA, valB;

        foreach (double a in _ListA) {
            foreach (double b in _ListB) {
                if (isBForAllAVarient & randSignB || !isBForAllAVarient & randSignA) {
                    valA = RandNegate(a);
                } else {
                    valA = a;
                }

                if (isBForAllAVarient & randSignA || !isBForAllAVarient & randSignB) {
                    valB = RandNegate(b);
                } else {
                    valB = b;
                }

                _generatedABProblems.Add(new ProbAB(valA, valB));
            }
        }

        if (ProblemEnums.RandomizeListA(inputLevelData.orderRandomizeList) ||
            ProblemEnums.RandomizeListB(inputLevelData.orderRandomizeList)) {
            ShuffleList.Shuffle<ProbAB>(_generatedABProblems);
        }
    }

    /// <summary>
    /// Keeps only the first ProblemsLevelUses entries, and only when the distribution is not the
    /// even for-all variant and ProblemsLevelUses is positive, since the even variant already
    /// produced the exact count. Example: 15 pairs with ProblemsLevelUses 10 keeps the first 10,
    /// and a request of 20 keeps all 15.
    /// </summary>
    void MakeGeneratedProblemCountMatchProblemsLevelUses(LevelData inputLevelData) {
        if (!((ProblemEnums.PDIsEvenForAllVarient(inputLevelData.problemDistribution)) || !(inputLevelData.ProblemsLevelUses > 0))) {
            int genProbsCutOff = Mathf.Min(inputLevelData.ProblemsLevelUses, _generatedABProblems.Count);
            List<ProbAB> tempProblist = new List<ProbAB>();

            for (int i = 0; i < genProbsCutOff; i++) {
                tempProblist.Add(_generatedABProblems[i]);
            }

            _generatedABProblems.Clear();

            for (int i = 0; i < genProbsCutOff; i++) {
                _generatedABProblems.Add(tempProblist[i]);
            }
        }
    }

    /// <summary>
    /// Appends extra E values to each problem when the upper bound of numRangeEUsePerQ is positive.
    /// The per-problem count comes from the integer Random.Range, whose upper bound is exclusive,
    /// so a range of (1, 3) gives 1 or 2; the size of _ListE also caps it.
    /// </summary>
    void AddListEVariablesToQuestions(LevelData inputLevelData) {
        if (inputLevelData.numRangeEUsePerQ.Item2 > 0) {
            int eVarsToAdd;
            int listEIter;
            bool randSignE = ProblemEnums.RandomizeListE(inputLevelData.signRandomizeList);


            // With repeats allowed, _ListE is reshuffled for every problem and read from its
            // start, so no value repeats within one problem but values can recur across problems.
            if (inputLevelData.allowRepeatsFromE) {
                for (int genProbsIter = 0; genProbsIter < _generatedABProblems.Count; genProbsIter++) {
                    listEIter = 0;
                    ShuffleList.Shuffle<double>(_ListE);

                    eVarsToAdd = UnityEngine.Random.Range(inputLevelData.numRangeEUsePerQ.Item1, inputLevelData.numRangeEUsePerQ.Item2);
                    for (int eVarsAdded = 0; eVarsAdded < eVarsToAdd; eVarsAdded++) {
                        if (randSignE) {
                            _generatedABProblems[genProbsIter].E.Add(RandNegate(_ListE[listEIter]));
                        } else {
                            _generatedABProblems[genProbsIter].E.Add(_ListE[listEIter]);
                        }
                        listEIter++;
                        if (listEIter == _ListE.Count) {
                            break;
                        }
                    }
                }

            } else {
                // Without repeats, one cursor walks _ListE across all problems, so each E value is
                // used once. When the list runs out the outer loop stops and later problems get no
                // E values. Example: 5 E values at 2 per problem fill the first two problems and
                // give the third one value.
                listEIter = 0;
                for (int genProbsIter = 0; genProbsIter < _generatedABProblems.Count; genProbsIter++) {
                    eVarsToAdd = UnityEngine.Random.Range(inputLevelData.numRangeEUsePerQ.Item1, inputLevelData.numRangeEUsePerQ.Item2);

                    for (int eVarsAdded = 0; eVarsAdded < eVarsToAdd; eVarsAdded++) {
                        if (randSignE) {
                            _generatedABProblems[genProbsIter].E.Add(RandNegate(_ListE[listEIter]));
                        } else {
                            _generatedABProblems[genProbsIter].E.Add(_ListE[listEIter]);
                        }

                        listEIter++;
                        if (listEIter == _ListE.Count) {
                            break;
                        }
                    }

                    if (listEIter == _ListE.Count) {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flips the sign for draws 51 to 100 out of 0 to 100, so 50 of the 101 outcomes negate.
    /// </summary>
    static double RandNegate(double n) {
        return UnityEngine.Random.Range(0, 101) > 50 ? n * -1 : n;
    }

    /// <summary>
    /// Waits one frame, turns each generated pair into a question in list order, then starts the
    /// clock and the running state and sets the page count. Example: 10 questions at 4 per page
    /// give ceil(2.5) = 3 pages. CurrentQuestionPage is set after the page count so the navigation
    /// buttons refresh with it.
    /// </summary>
    IEnumerator SpawnQuestionFromForAllGeneratedProbsNextFrame() {
        yield return 0;

        foreach (ProbAB prob in _generatedABProblems) {
            questions.Add(QuestionGenerate.Generate(prob.A, prob.B, prob.E, leveldata.operation, leveldata.answerField));
        }
        HasStarted = true;
        IsStillRunning = true;

        _questionPageMax = (int)Mathf.Ceil(questions.Count / (float)leveldata.ProblemsToDisplay);
        CurrentQuestionPage = 1;

        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(DisplayQuestionsNextFrame());
    }

    /// <summary>
    /// Waits one more frame before building the first page, then rebuilds it without delay.
    /// </summary>
    IEnumerator DisplayQuestionsNextFrame() {
        yield return 0;
        SingletonPersistant<GameManager>.Instance.StartClassCoroutine(GetQuestionsForDisplay());
    }
    #endregion
}
