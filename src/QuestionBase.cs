using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine;
using System.Linq;

/// <summary>
/// Contains all the properties/functions that aren't unique to question types.
/// </summary>
public abstract class QuestionBase : MonoBehaviour, IValidate {

    /// <summary>
    /// This is what the A,B,and C fields will be set to when empty.
    /// </summary>
    public const double FieldInitValue = double.NegativeInfinity;
    /// <summary>
    /// The initial value for an answer not set yet.
    /// </summary>
    public const double AnsInitValue = double.PositiveInfinity;

    [Header("Question Base Settings")]
    public double A = FieldInitValue;
    public double B = FieldInitValue;
    public List<double> E = new List<double>(); //extra fields for questions with more than two field inputs.
    public double C = FieldInitValue;
    public double D = FieldInitValue;
    private double lastGuessedAns1 = AnsInitValue;
    private double lastGuessedAns2 = AnsInitValue;
    public OperationTypes operation;
    public AnswerField answerField;

    /// <summary>
    /// This controls if question will draw debug about the state of its 
    /// operation in question rather than the default amount of debug info.
    /// </summary>
    public bool debug = false;

    /// <summary>
    /// Value validation testing information.
    /// </summary>
    protected string _validationResults = "Validation Untested";

    /// ///////
    /// 
    /// Attempt Records:
    /// 

    /// <summary>
    /// When this problem was last attempted.
    /// </summary>
    [Header("Attempt Records")]
    private float timeProblemLastAttempted;

    /// <summary>
    /// How many times this problem has been answered wrong.
    /// </summary>
    [SerializeField]
    private int problemAttemps = 0;

    [SerializeField]
    private bool failedByAttempts = false;

    private bool questionIsPaused = false;

    private bool _ShowFullAnswer;

    #region ImplementedByDerived:
    public abstract void UpdateDisplayForceUpdate();

    public abstract void DisplayFullAnswer();

    public abstract void LoadLastGuesedAnswer();

    public abstract void DestroyQuestionsDisplayed();

    public abstract void CreateQuestionDisplay();

    public abstract void SelectFirstField();

    public abstract bool HasGuessed { get; }
    #endregion
    #region ImplementedByChildren:

    protected abstract void RandomizeAnswerField();

    protected abstract void RandomizeOperation();

    protected abstract void CalculateQuestionAnswers();

    /// <summary>
    /// Rounds the answer(s) that is a float value to the precision of the 
    /// level data if it is enabled.
    /// </summary>
    protected abstract void DoQuestionRounding();

    protected abstract bool HasSupportedOperationType();

    protected abstract bool HasSupportedAnswerField();

    #endregion

    /// <summary>
    /// How many times have the player guessed this problem wrong?
    /// </summary>
    public int ProblemAttemps {
        get {
            return problemAttemps;
        }
        /// <summary>
        /// Sets the class' number of times that the student has guessed this 
        /// problem incorrectly.
        /// </summary>
        /// <param name="value">
        /// Must be 1 greater than the current number of attempts.
        /// </param>
        set {
            if (ActiveLevelData.levelType != LevelType.Test) {
                //Only allow callers to add one attempt:       
                //Restrict the guess attemp rate:
                if ((Time.time - timeProblemLastAttempted) < SingletonPersistant<GameManager>.Instance.gameTimingSettings.MinTimeBetweenProblemAttempts) {
                    return;
                }
                timeProblemLastAttempted = Time.time; //Remeber the time.

                int prevAttempts = problemAttemps;
                problemAttemps = Mathf.Clamp(value, problemAttemps, problemAttemps + 1);


                if (ActiveLevelData.MaxProblemAttempts > 0) {
                    FailedByAttempts
                        = problemAttemps >= ActiveLevelData.MaxProblemAttempts;

                    //If the student overguesses and there is a cooldown period:
                    if (!FailedByAttempts
                        && prevAttempts != problemAttemps
                        && SingletonPersistant<GameManager>.Instance.gameTimingSettings.PauseBetweenProblemAttempts) {

                        QuestionIsPaused = true; //This will disable the question
                        SingletonPersistant<GameManager>.Instance
                            .activeLevel.QuestionFailedAttemptPauses++;

                        StartCoroutine(ActivateQuestionAgainDelayed());
                    }
                    if (debug) {
                        Debug.Log($"Problem <{transform.name}> wrong for the <{ProblemAttemps}/{ActiveLevelData.MaxProblemAttempts}> times.");
                    }
                }
            } else {
                problemAttemps = 0; //Always set to zero for this situation.
            }
        }
    }

    protected IEnumerator ActivateQuestionAgainDelayed() {
        if (SingletonPersistant<GameManager>.Instance
            .gameTimingSettings.PauseBetweenProblemAttempts) {

            yield return new WaitForSeconds(
                SingletonPersistant<GameManager>.Instance
                    .gameTimingSettings.MinTimeBetweenProblemAttempts);
            QuestionIsPaused = false;

            //If there is animations occuring it is possible the select will 
            //run before the animation changes the transform.activeSelf fields.
            //Delay by one frame to allow the transforms to be updated before
            //attempting to focus on them:
            StartCoroutine(SelectFirstFieldNextFrame());

            UpdateDisplayForceUpdate();
        }
    }

    protected IEnumerator SelectFirstFieldNextFrame() {
        yield return 0;
        SelectFirstField();
    }

    public bool IsFinished {
        get {
            return PassedLastGuess || FailedByAttempts;
        }
    }

    /// <summary>
    /// Should this question show the answers fully revealed?
    /// (this also can be true when the QuestionBase.FailedByAttempts is true.)
    /// </summary>
    public bool ShowFullAnswer {
        get {
            if (FailedByAttempts) { return true; }
            return _ShowFullAnswer;
        }
        set {
            _ShowFullAnswer = value;
        }
    }

    /// <summary>
    /// Sets general properties for the question classes.
    /// </summary>
    /// <param name="A">Value for first field.</param>
    /// <param name="B">Value for second field.</param>
    /// <param name="operation">What operation will the problem be using.</param>
    /// <param name="answerField">Which of the answer fields will be used in the question.</param>
    public void SetParams(double A, double B, OperationTypes operation, AnswerField answerField) {
        this.A = A;
        this.B = B;
        this.operation = operation;
        this.answerField = answerField;

        this.problemAttemps = 0;
        this.GenerateAnswers();
        SetQuesitonName();

        if (!Validate) {
            Debug.LogError(ValidationStatusMessage);
        }
    }

    protected void SetQuesitonName() {
        name = $"Q-A:{A} B:{B} C:{C} D:{D}"; //change gameobject name in inspector
    }

    /// <summary>
    /// Checks and sets the answer depending on the answer field and question type.
    /// </summary>
    /// <param name="guess1">is the A or C value of the question.</param>
    /// <param name="guess2">is the B or D value of the question.</param>
    /// <returns>True if the question was guessed correctly.</returns>
    public bool CheckGuess(double guess1, double guess2 = AnsInitValue) {
        LastGuessAns1 = guess1;
        LastGuessAns2 = guess2;
        switch (answerField) {
            case AnswerField.A:
                return guess1 == A;
            case AnswerField.B:
                return guess1 == B;
            case AnswerField.C:
                return guess1 == C;
            case AnswerField.AAndB:
                return guess1 == A && guess2 == B;
            case AnswerField.CAndD:
                return guess1 == C && guess2 == D;
        }
        Debug.LogError($"Unsupported AnswerField Type <{answerField}> detected in CheckGuess.");
        return false;

    }

    public double Answer1 {
        get {
            switch (answerField) {
                case AnswerField.A:
                    return A;
                case AnswerField.B:
                    return B;
                case AnswerField.C:
                    return C;
                case AnswerField.AAndB:
                    return A;
                case AnswerField.CAndD:
                    return C;
            }
            Debug.LogError($"Unsupported AnswerField Type <{answerField}> detected in Answer1.");       
            return AnsInitValue;
        }
    }

    public double Answer2 {
        get {
            switch (answerField) {
                case AnswerField.AAndB:
                    return B;
                case AnswerField.CAndD:
                    return D;
            }
            //return AnsInitValue to show failures if answers in properly implemented.
            return AnsInitValue;
        }
    }

    /// <summary>
    /// Gets the settings for the current level.
    /// </summary>
    protected static LevelData ActiveLevelData {
        get {
            return SingletonPersistant<GameManager>.Instance.activeLevel.leveldata;
        }
    }

    /// <summary>
    /// Checks the most recent guess and sees if it was correct.
    /// </summary>
    public bool PassedLastGuess {
        get {
            return CheckGuess(LastGuessAns1, LastGuessAns2);
        }
    }

    /// <summary>
    /// Parsed value from the TextMeshProUGUI field if it is a number.
    /// </summary>
    public double LastGuessAns1 {
        get {
            return lastGuessedAns1;
        }
        protected set {
            lastGuessedAns1 = value;
        }
    }

    /// <summary>
    /// Parsed value from the TextMeshProUGUI field if it is a number.
    /// </summary>
    public double LastGuessAns2 {
        get {
            return lastGuessedAns2;
        }
        protected set {
            lastGuessedAns2 = value;
        }
    }

    /// <summary>
    /// Blocks the answer fields for question from being filled/interacted 
    /// with.
    /// </summary>
    public bool QuestionIsPaused {
        get {
            return questionIsPaused;
        }
        protected set {
            questionIsPaused = value;
        }
    }

    public bool FailedByAttempts {
        get {
            return failedByAttempts;
        }
        private set {
            failedByAttempts = value;
        }
    }

    /// <summary>
    /// Swaps A Field and B field with themself randomly.
    /// </summary>
    protected void RandomizeSwitchingFields() {
        double temp;
        int extraIndex = UnityEngine.Random.Range(0, E.Count);
        bool swapFields = (UnityEngine.Random.Range(0, 100) <= 50);
        bool swapExtraField
             = (UnityEngine.Random.Range(0, 
               20 * (E.Count + 1)) > 20);
        bool noExtraFields = E.Count == 0;
        switch (ActiveLevelData.switchFields) {

            case SwitchFields.AB:
                if (swapFields) {
                    temp = B;
                    B = A;
                    A = temp;
                }
                break;
            case SwitchFields.AE:
                if (!noExtraFields && swapExtraField) {
                    temp = E[extraIndex];
                    E[extraIndex] = A;
                    A = temp;
                }
                break;
            case SwitchFields.BE:
                if (!noExtraFields && swapExtraField) {
                    temp = E[extraIndex];
                    E[extraIndex] = B;
                    B = temp;
                }
                break;
            case SwitchFields.E:
                E.Shuffle<double>();
                break;     
            case SwitchFields.AB_E:
                if (swapFields) {
                    temp = B;
                    B = A;
                    A = temp;
                }
                // will not run when _extraFields is empty.
                E.Shuffle<double>();
                break;
            case SwitchFields.AE4Plus:
                if (!noExtraFields && swapExtraField) {
                    temp = E[extraIndex];
                    E[extraIndex] = A;
                    A = temp;
                }
                // will not run when _extraFields is empty.
                E.Shuffle<double>();
                break;
            case SwitchFields.BE4Plus:
                if (!noExtraFields && swapExtraField) {
                    temp = E[extraIndex];
                    E[extraIndex] = B;
                    B = temp;
                }
                // will not run when _extraFields is empty.
                E.Shuffle<double>();
                break;
            case SwitchFields.ABE:
                E.Add(A);
                E.Add(B);
                E.Shuffle();
                A = E[0];
                B = E[1];
                E.RemoveAt(0);
                E.RemoveAt(0);
                break;
            case SwitchFields.None:
                break;
        }
    }

    /// <summary>
    /// Runs probability calculations for all randomized problems and runs 
    /// the ones that are needd for this instance of the QuestionSingle object.
    /// </summary>
    protected void CalculateProblemRandomization() {
        RandomizeAnswerField();
        RandomizeOperation();
        RandomizeSwitchingFields();
        if (ProblemEnums.SubtractonAnswerMustBePositive(
                ActiveLevelData.problemSafteyModifiers)) {

            if (operation == OperationTypes.Sub
                || operation == OperationTypes.MultAndSub
                || operation == OperationTypes.DivAndSub) {
                // Force the first number to be larger than the second
                if (B > A) {
                    double temp = A;
                    A = B;
                    B = temp;
                }
            }
        }
    }
    
    /// <summary>
    /// Automatically rounds problems for division so that they are safe to use.
    /// </summary>
    protected void CalculateSafeDivisionProblem() {
        double prod = A * B;
        if (prod == 0) {
            // division by zero can be possible in this scenario.
            if (A == 0) {
                C = 0;
            }
            if (B == 0) {
                B = 1;
                C = A;
            }
            // return before flattening.
        } else if (ProblemEnums.DivideToWholeNumber(
                ActiveLevelData.problemSafteyModifiers)) {
            //Swap main fields to prevent division to decimals.
            C = A;
            A = prod;
        } else {
            C = A / B;
        }
    }

    /// <summary>
    /// Tries to change the answer fields to be rounded.
    /// </summary>
    protected void GenerateAnswers() {
        CalculateProblemRandomization();
        CalculateQuestionAnswers();
        if (ActiveLevelData.RoundingAnswerDigits > 0) {
            DoQuestionRounding();
        }
    }

    /// <summary>
    /// Used to kill any coroutines when the UI parent switches/is inactive.
    /// </summary>
    protected void OnDisable() {
        this.StopAllCoroutines();
    }

    /// <summary>
    /// A question paused when its coroutines were killed waits out its pause again.
    /// </summary>
    protected void OnEnable() {
        if (QuestionIsPaused) {
            StartCoroutine(ActivateQuestionAgainDelayed());
        }
    }

    #region IValidate:
    public bool Validate {
        get {
            bool valid = true;
            if (!HasSupportedOperationType()) {
                Debug.LogError($"Question named <{name}> has an unsupported operation type <{operation}>.");
                valid = false;
            }
            if (!HasSupportedAnswerField()) {
                Debug.LogError($"Question named <{name}> has an unsupported answer field type <{answerField}>.");
                valid = false;
            }

            _validationResults = valid ? "Validation Passed" : $"{name} had one or more failed validation test.";
            return valid;
        }
    }

    public string ValidationStatusMessage {
        get {
            return _validationResults;
        }
    }
    #endregion
}
