/*
 * Holds the plug-in's behaviour. CommandMenuInit registers five Plugins menu commands, and each
 * command either toggles the docked ProjectForm or brings it into sight before calling into it.
 * ShowProjectView creates the single ProjectForm on first use and registers it once with Notepad++
 * as a dockable panel. After that, the same command hides or shows it with NPPM_DMMHIDE and
 * NPPM_DMMSHOW. OnNotification ignores everything until the panel exists. It then passes each
 * buffer switch on as a full path and closes the panel on shutdown.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using NppPluginNET.Properties;

namespace NppPluginNET
{
    /// <summary>
    /// The plug-in: its Plugins menu commands, the one docked ProjectForm, and what it does on
    /// Notepad++'s notifications.
    /// </summary>
    internal static class Main
    {
        #region " Data "
        internal const string PluginName = "Project View";

        /// <summary>
        /// Used both as command index 0 and as the panel's dlgID, which ties the first menu entry
        /// to the docked panel.
        /// </summary>
        private static int m_idProjectForm = 0;
        private static ProjectForm m_projectForm = null;
        #endregion

        #region " Properties "
        /// <summary>
        /// The panel, created by the first "Project View" command.
        /// </summary>
        internal static ProjectForm ProjectForm
        {
            get
            {
                return m_projectForm;
            }
        }
        #endregion

        #region " Methods "
        internal static void CommandMenuInit()
        {
            var none = new ShortcutKey(false, false, false, Keys.None);

            // Indexes 0 to 4 are set in order, matching the order in which FuncItems stores them.
            PluginBase.SetCommand(m_idProjectForm, PluginName, ShowProjectView, none);
            PluginBase.SetCommand(1, "New Project", NewProject, none);
            PluginBase.SetCommand(2, "Add Existing Project", AddExistingProject, none);
            PluginBase.SetCommand(3, "Recent Projects", RecentProjects, none);
            PluginBase.SetCommand(4, "About", About, none);
        }

        /// <summary>
        /// The first call docks the panel; later calls hide or show it.
        /// </summary>
        internal static void ShowProjectView()
        {
            // The form is not built when the plug-in loads; the first command that needs the panel
            // builds it.
            if (m_projectForm == null)
                m_projectForm = new ProjectForm();

            if (!m_projectForm.IsDocked)
            {
                var tb = new NppTbData();
                tb.hClient = m_projectForm.Handle;
                tb.pszName = PluginName;
                tb.dlgID = m_idProjectForm;
                tb.uMask = NppTbMsg.DWS_DF_CONT_LEFT | NppTbMsg.DWS_ICONTAB;
                tb.hIconTab = Resources.ico.GetHicon();
                // The plug-in assembly's file name, without its folder.
                tb.pszModuleName = Path.GetFileName(typeof(Main).Assembly.Location);

                // Notepad++ reads the structure after the call too, so it is never freed.
                IntPtr ptb = Marshal.AllocHGlobal(Marshal.SizeOf(tb));
                Marshal.StructureToPtr(tb, ptb, false);
                Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DMMREGASDCKDLG, 0, ptb);
                // Set after registration so that later calls toggle the panel instead of
                // registering it a second time.
                m_projectForm.IsDocked = true;
            }
            else if (m_projectForm.Visible)
                Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DMMHIDE, 0, m_projectForm.Handle);
            else
                Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DMMSHOW, 0, m_projectForm.Handle);
        }

        internal static void NewProject()
        {
            _ShowPanel();
            // _ShowPanel runs first so that m_projectForm is not null when it is used here.
            m_projectForm.AddNewProject();
        }

        internal static void AddExistingProject()
        {
            _ShowPanel();
            m_projectForm.AddExistingProjectFile();
        }

        internal static void RecentProjects()
        {
            _ShowPanel();
            m_projectForm.ShowRecentProjects();
        }

        internal static void About()
        {
            using (var about = new AboutForm())
                about.ShowDialog();
        }

        internal static void OnNotification(ScNotificationHeader nc)
        {
            // Notifications can arrive before any command has created the panel, and they are
            // dropped until then.
            if (m_projectForm == null)
                return;

            switch ((NppMsg)nc.code)
            {
                case NppMsg.NPPN_BUFFERACTIVATED:
                    var path = new StringBuilder(Win32.MAX_PATH);
                    // For this notification idFrom holds the buffer id, and the path is written
                    // into a buffer of MAX_PATH characters.
                    Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_GETFULLPATHFROMBUFFERID, nc.idFrom, path);
                    m_projectForm.BufferChanged(path.ToString());
                    break;

                case NppMsg.NPPN_SHUTDOWN:
                    // FormClosing saves every loaded project.
                    m_projectForm.Close();
                    break;
            }
        }
        #endregion

        #region " Private "
        /// <summary>
        /// Docks the panel, or shows it again, unless it is in sight.
        /// </summary>
        private static void _ShowPanel()
        {
            if (m_projectForm == null || !m_projectForm.Visible)
                ShowProjectView();
        }
        #endregion
    }
}
