/*
 * Checks creating a new project, adding existing project files and the recent projects list. The
 * new and existing commands must each show a root node in the tree. The recent list is stored
 * outside the form, so a fresh RecentsForm reads entries another instance added.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Jobs 4-6: new, existing and recent projects.
    /// </summary>
    public class ProjectJobTests : PanelTest
    {
        /// <summary>
        /// The list box of project paths inside a RecentsForm.
        /// </summary>
        ListBox Recent(RecentsForm f)
        {
            return Its.Get<ListBox>(f, "c_ListBoxRecent");
        }

        [Fact]
        public void NewProjectWritesTheFileShowsItsRootAndRemembersIt()
        {
            Ui.Run(() =>
            {
                bool keptOpen = false;
                using (var d = new Dialogs(Dialogs.On("Select a project name", f =>
                {
                    var ok = Its.Get<Button>(f, "c_ButtonOK");
                    // With no name entered, OK must leave the form open.
                    ok.PerformClick();
                    keptOpen = (f.DialogResult == DialogResult.None);
                    Its.Get<TextBox>(f, "c_TextBoxName").Text = "Demo";
                    Its.Get<ComboBox>(f, "c_TextBoxFile").Text = Dir.Path;
                    ok.PerformClick();
                })))
                {
                    Npp.Commands[1]();
                    Assert.Equal(0, d.Pending);
                }

                // The file is named after the project, with .nppproj added, inside the chosen
                // folder.
                string path = Path.Combine(Dir.Path, "Demo.nppproj");
                Assert.True(keptOpen);
                Assert.True(File.Exists(path));
                Assert.Equal("Demo", Tree.Nodes.Cast<TreeNode>().Single().Text);
                Assert.Equal(path, Recent(Its.Get<RecentsForm>(Form, "m_recent")).Items[0]);
            });
        }

        [Fact]
        public void AddExistingProjectsLoadsThemAndListsTheFailures()
        {
            Ui.Run(() =>
            {
                var good = new ProjectFile("Good", Path.Combine(Dir.Path, "good.nppproj"));
                good.Save();
                string bad = Dir.File("bad.nppproj", "not a project");

                // Of the two chosen files only good loads. The message that follows names each
                // failed file as its path and a colon.
                using (var d = new Dialogs(Dialogs.Choose(good.FilePath, bad), Dialogs.Reply("could not be loaded", DialogResult.OK)))
                {
                    Npp.Commands[2]();
                    Assert.Equal(0, d.Pending);
                    Assert.Contains(bad + ":", d.Shown.Last());
                }
                Assert.Equal("Good", Tree.Nodes.Cast<TreeNode>().Single().Text);

                // With nothing selected, adding a project that is already loaded must not add a
                // second root. The existing root is selected instead.
                Tree.SelectedNode = null;
                using (new Dialogs(Dialogs.Choose(good.FilePath)))
                    Its.Click(Form, "c_ButtonAddExistingProject_Click");
                Assert.Single(Tree.Nodes);
                Assert.Same(Tree.Nodes[0], Tree.SelectedNode);
            });
        }

        [Fact]
        public void RecentProjectsAreKeptNewestFirstOnceAndReopen()
        {
            Ui.Run(() =>
            {
                var a = new ProjectFile("A", Path.Combine(Dir.Path, "a.nppproj"));
                var b = new ProjectFile("B", Path.Combine(Dir.Path, "b.nppproj"));
                a.Save();
                b.Save();

                var recent = Its.Get<RecentsForm>(Form, "m_recent");
                recent.AddRecent(a.FilePath);
                recent.AddRecent(b.FilePath);
                // Adding a again moves it back to the front instead of listing it twice.
                recent.AddRecent(a.FilePath);

                // A new form reads the stored list. Only the first two entries are compared, and a
                // must appear exactly once.
                var kept = Recent(new RecentsForm()).Items.Cast<string>().ToList();
                Assert.Equal(new[] { a.FilePath, b.FilePath }, kept.Take(2));
                Assert.Single(kept, a.FilePath);

                using (var d = new Dialogs(Dialogs.On("Recent Projects", f =>
                {
                    // Opening the top entry, a, loads project A as the only root.
                    Recent((RecentsForm)f).SelectedIndex = 0;
                    Its.Get<Button>(f, "c_ButtonOpen").PerformClick();
                })))
                {
                    Npp.Commands[3]();
                    Assert.Equal(0, d.Pending);
                }
                Assert.Equal("A", Tree.Nodes.Cast<TreeNode>().Single().Text);
            });
        }
    }
}
