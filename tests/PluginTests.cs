/*
 * Checks what Notepad++ sees of the plug-in: its exported name, its Unicode flag and its command
 * list. It also checks the docked panel, the About box, and the handling of buffer-activated and
 * shutdown notifications. Commands are called by index in the order shown in the first test.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Jobs 1-3, 26 and 28: what Notepad++ calls in the plug-in.
    /// </summary>
    public class PluginTests : PanelTest
    {
        [Fact]
        public void LoadingListsThePluginByNameWithItsCommands()
        {
            Ui.Run(() =>
            {
                Assert.True(UnmanagedExports.isUnicode());
                Assert.Equal("Project View", Marshal.PtrToStringUni(UnmanagedExports.getName()));
                // The position of each name is the index other tests use in Npp.Commands, so About
                // is 4.
                Assert.Equal(new[] { "Project View", "New Project", "Add Existing Project", "Recent Projects", "About" }, Npp.Names);
            });
        }

        [Fact]
        public void ProjectViewDocksThePanelThenHidesAndShowsIt()
        {
            Ui.Run(() =>
            {
                var docked = Npp.SentOf(NppMsg.NPPM_DMMREGASDCKDLG).Single();
                Assert.Equal(Form.Handle.ToInt64(), docked.LParam);
                Assert.Equal("Project View", docked.Text);
                Assert.True(Form.IsDocked);

                // The first command toggles the panel: once it is docked, this call hides it and
                // the next call shows it again.
                Npp.Commands[0]();
                Assert.Equal(Form.Handle.ToInt64(), Npp.SentOf(NppMsg.NPPM_DMMHIDE).Single().LParam);
                Assert.False(Form.Visible);

                Npp.Commands[0]();
                Assert.Equal(Form.Handle.ToInt64(), Npp.SentOf(NppMsg.NPPM_DMMSHOW).Single().LParam);
                // Showing the panel again must not register the dialog a second time.
                Assert.Single(Npp.SentOf(NppMsg.NPPM_DMMREGASDCKDLG));
            });
        }

        [Fact]
        public void AboutShowsItsTextAndEscapeClosesIt()
        {
            Ui.Run(() =>
            {
                string text = null;
                using (var d = new Dialogs(Dialogs.On("About", f =>
                {
                    var box = Its.Get<TextBox>(f, "c_TextBoxAbout");
                    text = box.Text;
                    // Pressing Escape in the text box closes the form, which the zero pending
                    // count then confirms.
                    Its.Call(f, "c_TextBoxAbout_KeyUp", box, new KeyEventArgs(Keys.Escape));
                })))
                {
                    Npp.Commands[4]();
                    Assert.Equal(0, d.Pending);
                }
                Assert.Contains("Project View", text);
            });
        }

        [Fact]
        public void BufferActivatedSelectsTheNodeOfTheDocument()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("src/a.txt");
                Project("P", Item(Path.GetDirectoryName(a), ProjectFileType.Directory, Item(a, ProjectFileType.File)));

                // Buffer id 7 is mapped to a.txt, so the notification for id 7 must find and
                // select that file's node inside the directory item.
                Npp.Buffers[7] = a;
                Npp.Notify(NppMsg.NPPN_BUFFERACTIVATED, 7);

                Assert.Equal(a, Util.GetFilePathFromNode(Tree.SelectedNode));
            });
        }

        [Fact]
        public void ShutdownSavesEveryLoadedProject()
        {
            Ui.Run(() =>
            {
                var root = Project("P");
                ((ProjectFile)root.Tag).ProjectFileItems.Add(new ProjectFileItem("Unsaved", ProjectFileType.Virtual));

                Npp.Notify(NppMsg.NPPN_SHUTDOWN, 0);

                Assert.Equal("Unsaved", Saved(root).ProjectFileItems.Single().Name);
            });
        }
    }
}
