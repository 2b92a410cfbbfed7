/// <summary>
/// Plain enumerations for levels, arithmetic operations, passing criteria and problem distribution;
/// members take default values counting up from zero.
/// </summary>
public enum LevelAttempt
{
    /// <summary>
    /// As the zero member, this is the value of any unassigned LevelAttempt field.
    /// </summary>
    NotAttempted,
    Failed,
    Passed
}

public enum LevelExpand
{
    Hide,
    ShowHistory,
    ShowLevels,
    ShowHistoryAndLevels
}

public enum LevelType
{
    Exercise,
    Quiz,
    Test
}

public enum OperationTypes
{
    Add,
    Sub,
    AddOrSub,

    Mult,
    Div,
    MultOrDiv,

    AddOrSubOrMultOrDiv,

    MultAndAdd,
    MultAndSub,
    DivAndAdd,
    DivAndSub,
    DivAndMult,
    AnyOppAndAnyOpp
}

public enum PassingCriteria
{
    Percentage,
    TimePerQuestion,
    Both
}

public enum ProblemDistribution
{
    Pair,
    aForAllB,
    EvenAForAllB,
    bForAllA,
    EvenBForAllA
}
