/// <summary>
/// Declares three top-level enums, outside any namespace, whose members name the letters A, B, E or
/// their combinations.
/// </summary>
public enum ProblemSafteyModifiers
{
    None,
    SubPositiveAnswer,
    DivWholeAnswer,
    AllModifications,
}
public enum RandomizeLists
{
    None,
    A,
    B,
    E,
    AB,
    AE,
    BE,
    ABE
}
public enum SwitchFields
{
    None,
    AB,
    AE,
    BE,
    E,
    AB_E,
    AE4Plus,
    BE4Plus,
    ABE
}
