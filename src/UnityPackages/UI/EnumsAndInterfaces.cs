/*
 * Holds the UI layout option enums: direction, justification, self-alignment, spacing and basis
 * units.
 */
namespace UnityPackages.UI
{
    public enum FlexDirection
    {
        Row,
        Column
    }
    public enum JustifyContent
    {
        /// <summary>
        /// Stretch is member zero, so an unassigned JustifyContent defaults to it.
        /// </summary>
        Stretch,
        Start,
        Center,
        End,
    }
    public enum AlignSelf
    {
        Stretch,
        Start,
        Center,
        End,
    }
    public enum ContentSpacing
    {
        None,
        SpaceAround,
        SpaceBetween,
    }
    public enum BasisType
    {
        Percent,
        Pixels,
    }
}
