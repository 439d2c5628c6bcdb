using System;

namespace NppPluginNET
{
    /// <summary>
    /// What the plug-in knows of Notepad++: its window handles and the plug-in's menu commands.
    /// </summary>
    public static class PluginBase
    {
        #region " Data "
        internal static NppData m_nppData;
        internal static FuncItems m_funcItems = new FuncItems();
        #endregion

        #region " Properties "
        /// <summary>
        /// The Notepad++ window, which takes the NPPM_ messages.
        /// </summary>
        public static IntPtr Npp
        {
            get
            {
                return m_nppData._nppHandle;
            }
        }

        /// <summary>
        /// The Scintilla view that has the focus, as Notepad++ reports it (0 main, 1 second).
        /// </summary>
        public static IntPtr Scintilla
        {
            get
            {
                int view;
                Win32.SendMessage(Npp, NppMsg.NPPM_GETCURRENTSCINTILLA, 0, out view);
                return (view == 0 ? m_nppData._scintillaMainHandle : m_nppData._scintillaSecondHandle);
            }
        }
        #endregion

        #region " Methods "
        /// <summary>
        /// Commands are added in the order of their index, which is their place in the menu.
        /// </summary>
        public static void SetCommand(int index, string commandName, Action functionPointer, ShortcutKey shortcut)
        {
            var item = new FuncItem();
            item._cmdID = index;
            item._itemName = commandName;
            m_funcItems.Add(item, functionPointer, shortcut);
        }
        #endregion
    }
}
