/*
 * Declares enums for console visibility, save storage and which panel is selected.
 */
namespace prilaTec
{
    /// <summary>
    /// No is member zero, so an unassigned field of this type defaults to No.
    /// </summary>
    public enum ShowInGameConsole
    {
        No,
        InEditor,
        InDebug,
        InDebugAndEditor,
        InAllBuilds,
        Always
    }
    public enum SaveSetting
    {
        None,
        PlayPrefs,
        LocalJSON
    }
    public enum PanelSelection
    {
        None,
        Question,
        MainMenu,
        Settings,
        LevelSelection,
        DebugConsole,
        GraphPaper
    }

}
