namespace NppPluginNET
{
    /// <summary>
    /// Messages sent to the Notepad++ window, and the notification codes it sends to the
    /// plug-in.
    /// </summary>
    public enum NppMsg : uint
    {
        NPPMSG = 0x400 + 1000,
        NPPM_GETCURRENTSCINTILLA = NPPMSG + 4,
        NPPM_DMMSHOW = NPPMSG + 30,
        NPPM_DMMHIDE = NPPMSG + 31,
        NPPM_DMMREGASDCKDLG = NPPMSG + 33,
        NPPM_GETPLUGINSCONFIGDIR = NPPMSG + 46,
        NPPM_MENUCOMMAND = NPPMSG + 48,
        NPPM_GETFULLPATHFROMBUFFERID = NPPMSG + 58,
        NPPM_DOOPEN = NPPMSG + 77,

        NPPN_FIRST = 1000,
        NPPN_SHUTDOWN = NPPN_FIRST + 9,
        NPPN_BUFFERACTIVATED = NPPN_FIRST + 10
    }

    /// <summary>
    /// Messages sent to a Scintilla view.
    /// </summary>
    public enum SciMsg : uint
    {
        SCI_GOTOLINE = 2024
    }

    /// <summary>
    /// Notepad++ menu commands, sent with NPPM_MENUCOMMAND.
    /// </summary>
    public enum NppMenuCmd : int
    {
        IDM_VIEW_GOTO_NEW_INSTANCE = 10003
    }

    /// <summary>
    /// uMask flags of a dockable panel: docked on the left, with an icon on its tab.
    /// </summary>
    public enum NppTbMsg : uint
    {
        DWS_DF_CONT_LEFT = 0,
        DWS_ICONTAB = 0x1
    }
}
