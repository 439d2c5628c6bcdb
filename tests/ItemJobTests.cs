/*
 * Checks the panel's commands that add virtual folders, existing files and folders, and new files
 * and folders to a project. Each test builds a project and selects a node. It then clicks a
 * handler by name, answers the dialog that appears, and checks both the tree and the project read
 * back through Saved, so each add is expected to reach disk at once. Where a first OK must fail,
 * the dialog callbacks click OK twice: the failed click has to leave DialogResult at None.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Jobs 7-11: adding virtual folders, files and folders, and making new ones on disk.
    /// </summary>
    public class ItemJobTests : PanelTest
    {
        [Fact]
        public void AddVirtualFolderAddsItAndSavesAndAnEmptyNameKeepsTheDialogOpen()
        {
            Ui.Run(() =>
            {
                var root = Project("P");
                Select(root);

                bool keptOpen = false;
                // The first OK, with the name still empty, must leave the form open. Only the
                // second OK, after the name is filled in, closes it.
                using (var d = new Dialogs(Dialogs.On("Create Virtual Folder", f =>
                {
                    var ok = Its.Get<Button>(f, "c_ButtonOK");
                    ok.PerformClick();
                    keptOpen = (f.DialogResult == DialogResult.None);
                    Its.Get<TextBox>(f, "c_TextBoxName").Text = "Src";
                    ok.PerformClick();
                })))
                {
                    Its.Click(Form, "c_ButtonAddVFldr_Click");
                    // No pending dialog left means the handler raised the dialog this test
                    // expected.
                    Assert.Equal(0, d.Pending);
                }

                Assert.True(keptOpen);
                Assert.NotNull(Find(root, "Src"));
                // Saved reads the project back, so this proves the folder was written and not only
                // shown.
                var saved = Saved(root).ProjectFileItems.Single();
                Assert.Equal("Src", saved.Name);
                Assert.Equal(ProjectFileType.Virtual, saved.FileType);
            });
        }

        [Fact]
        public void AddFilesAddsToTheSelectedFilesParentWithTheirTypesIcon()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt"), b = Dir.File("b.txt"), c = Dir.File("c.md");
                var root = Project("P", Item("Src", ProjectFileType.Virtual, Item(a, ProjectFileType.File)));
                // A file is selected, so the new files go to its parent folder Src and not under
                // the file.
                Select(Find(root, "a.txt"));

                using (new Dialogs(Dialogs.Choose(b, c)))
                    Its.Click(Form, "c_MenuAddFile_Click");

                var src = Find(root, "Src");
                // The names are sorted before comparing, so insertion order is not part of the
                // check.
                Assert.Equal(new[] { "a.txt", "b.txt", "c.md" }, src.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(t => t));
                // The node's image key is the file's extension, and that key must also be in the
                // panel's image list.
                Assert.Equal(".md", Find(root, "c.md").ImageKey);
                Assert.True(Its.Get<ImageList>(Form, "c_ImageList").Images.ContainsKey(".md"));
                Assert.Equal(3, Saved(root).ProjectFileItems.Single().Items.Count);
            });
        }

        [Fact]
        public void AddFolderAddsEverythingUnderItOnDisk()
        {
            Ui.Run(() =>
            {
                string lib = Dir.Dir("lib");
                Dir.File("lib/x.txt");
                // The folder sub holds y.txt, so adding lib must walk its folders recursively.
                Dir.File("lib/sub/y.txt");
                var root = Project("P");
                Select(root);

                using (new Dialogs(Dialogs.Choose(lib)))
                    Its.Click(Form, "c_ButtonAddExistingDirs_Click");

                var saved = Saved(root).ProjectFileItems.Single();
                Assert.Equal(ProjectFileType.Directory, saved.FileType);
                // A directory item's children are the folder's own contents: sub and x.txt, with
                // y.txt one level further down.
                Assert.Equal(new[] { "sub", "x.txt" }, saved.Items.Select(i => i.Name).OrderBy(t => t));
                Assert.Equal("y.txt", saved.Items.Single(i => i.Name == "sub").Items.Single().Name);
                Assert.NotNull(Find(root, "y.txt"));
            });
        }

        [Fact]
        public void NewFileToDiskCreatesAnEmptyFileAndAddsIt()
        {
            Ui.Run(() =>
            {
                string lib = Dir.Dir("lib");
                var root = Project("P", Item(lib, ProjectFileType.Directory));
                Select(Find(root, "lib"));
                string made = Path.Combine(lib, "new.txt");

                using (new Dialogs(Dialogs.Choose(made)))
                    Its.Click(Form, "c_MenuAddNewFSFile_Click");

                // Length 0 shows the file was created empty. The node's path must be exactly the
                // path chosen in the dialog.
                Assert.Equal(0, new FileInfo(made).Length);
                Assert.Equal(made, Util.GetFilePathFromNode(Find(root, "new.txt")));
            });
        }

        [Fact]
        public void NewFolderToDiskCreatesItOrSaysWhyAndStaysOpen()
        {
            Ui.Run(() =>
            {
                var root = Project("P");
                Select(root);
                // A file named occupied sits where a folder is needed, so creating made inside it
                // fails.
                string occupied = Dir.File("occupied");

                bool keptOpen = false;
                using (var d = new Dialogs(Dialogs.On("Create a new folder", f =>
                {
                    var location = Its.Get<TextBox>(f, "c_TextBoxLocation");
                    Its.Get<TextBox>(f, "c_TextBoxName").Text = "made";
                    location.Text = occupied;
                    // This OK fails and raises "Could not create the folder", which is answered.
                    // The form stays open for a second try with a valid location.
                    Its.Get<Button>(f, "c_ButtonOK").PerformClick();
                    keptOpen = (f.DialogResult == DialogResult.None);
                    location.Text = Dir.Path;
                    Its.Get<Button>(f, "c_ButtonOK").PerformClick();
                }), Dialogs.Reply("Could not create the folder", DialogResult.OK)))
                {
                    Its.Click(Form, "c_MenuAddNewFSFolder_Click");
                    Assert.Equal(0, d.Pending);
                }

                Assert.True(keptOpen);
                Assert.True(Directory.Exists(Path.Combine(Dir.Path, "made")));
                // The new folder is added as a Directory item, not a virtual one.
                Assert.Equal(ProjectFileType.Directory, Util.GetNodeFileType(Find(root, "made")));
            });
        }
    }
}
