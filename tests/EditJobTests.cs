/*
 * Drives the panel's rename, remove, delete, relink, refresh, sort and expand-collapse jobs by
 * calling its private key and click handlers through Its, with each test body run on the UI thread
 * by Ui.Run. Each test saves a project in the per-test temporary folder and finds tree nodes by
 * their text. It then checks up to three places: the files on disk, the tree, and the project file
 * reloaded from disk by Saved. Dialogs scopes answer the confirmations each job raises, and a
 * Pending of 0 shows that every expected prompt appeared.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Jobs 15-21: rename, remove, delete, relink, refresh, sort, expand and collapse.
    /// </summary>
    public class EditJobTests : PanelTest
    {
        /// <summary>
        /// F2, then the label typed into the tree's edit box and the edit ended.
        /// </summary>
        void Rename(TreeNode n, string label)
        {
            // F2 goes through a key handler that takes no node argument, so the node is made the
            // selection first.
            Select(n);
            Key(Keys.F2);
            // The new label goes into the tree's private edit box, and EndEdit(false) ends the
            // edit without cancelling it, so the tree commits that text as the label.
            Its.Get<TextBox>(Tree, "edit_text_box").Text = label;
            n.EndEdit(false);
        }

        void Key(Keys keys)
        {
            // The key reaches the form's KeyUp handler directly, with the tree as sender, so
            // modifiers travel inside the Keys value, as Keys.Delete | Keys.Shift does below.
            Its.Call(Form, "c_Tree_KeyUp", Tree, new KeyEventArgs(keys));
        }

        [Fact]
        public void F2RenamesAFileOnDiskAndSavesTheProject()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt");
                var root = Project("P", Item(a, ProjectFileType.File));
                var node = Find(root, "a.txt");

                Rename(node, "b.txt");

                // The path of b is only built here, not created, because the rename must produce
                // it; Saved re-reads the project from disk, so the last check also proves the
                // rename was saved.
                string b = Path.Combine(Dir.Path, "b.txt");
                Assert.True(File.Exists(b));
                Assert.False(File.Exists(a));
                Assert.Equal("b.txt", node.Text);
                Assert.Equal(b, Saved(root).ProjectFileItems.Single().FilePath);
            });
        }

        [Fact]
        public void RenameRemapsAFoldersPathsRenamesProjectsAndVirtualFoldersAndRefusesABlankName()
        {
            Ui.Run(() =>
            {
                string lib = Dir.Dir("lib"), a = Dir.File("lib/a.txt");
                var root = Project("P", Item(lib, ProjectFileType.Directory, Item(a, ProjectFileType.File)), Item("V", ProjectFileType.Virtual));

                // Renaming the folder moves its contents on disk, and the saved child path must
                // follow: lib/a.txt becomes lib2/a.txt under the item now named lib2.
                Rename(Find(root, "lib"), "lib2");
                Assert.True(File.Exists(Path.Combine(Dir.Path, "lib2", "a.txt")));
                Assert.Equal(Path.Combine(Dir.Path, "lib2", "a.txt"), Saved(root).ProjectFileItems.Single(i => i.Name == "lib2").Items.Single().FilePath);

                Rename(Find(root, "V"), "W");
                // The virtual folder and the project root are both renamed before one reload of
                // the project file checks both new names.
                Rename(root, "Q");
                var saved = Saved(root);
                Assert.Equal("Q", saved.Name);
                Assert.Contains(saved.ProjectFileItems, i => i.Name == "W" && i.FileType == ProjectFileType.Virtual);

                // A label made only of spaces must be refused with a dialog; a Pending of 0 proves
                // the dialog was shown, and afterwards W still exists and label editing is
                // switched off again.
                using (var d = new Dialogs(Dialogs.Reply("Name cannot be empty", DialogResult.OK)))
                {
                    Rename(Find(root, "W"), "  ");
                    Assert.Equal(0, d.Pending);
                }
                Assert.NotNull(Find(root, "W"));
                Assert.False(Tree.LabelEdit);
            });
        }

        [Fact]
        public void DeleteKeyRemovesAnItemFromTheProjectAndUnloadsAProject()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt");
                var root = Project("P", Item("V", ProjectFileType.Virtual, Item(a, ProjectFileType.File)));
                Select(Find(root, "a.txt"));

                // Plain Delete only asks to remove the item from the project; answered Yes, the
                // node and its saved entry go, but a.txt stays on disk.
                using (new Dialogs(Dialogs.Reply("from the project?", DialogResult.Yes)))
                    Key(Keys.Delete);
                Assert.Null(Find(root, "a.txt"));
                Assert.Empty(Saved(root).ProjectFileItems.Single().Items);
                Assert.True(File.Exists(a));

                // With the project root selected, the remove button unloads the project: the tree
                // empties while the .nppproj file stays on disk.
                Select(root);
                using (new Dialogs(Dialogs.Reply("Remove project P?", DialogResult.Yes)))
                    Its.Click(Form, "c_ButtonRemove_Click");
                Assert.Empty(Tree.Nodes);
                Assert.True(File.Exists(((ProjectFile)root.Tag).FilePath));

                // With nothing left to select, Delete removes nothing.
                Key(Keys.Delete);
            });
        }

        [Fact]
        public void ShiftDeleteDeletesFromDiskThenRemoves()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt");
                var root = Project("P", Item(a, ProjectFileType.File));
                Select(Find(root, "a.txt"));

                // The prompt text must name the full path of a; Shift+Delete deletes the file,
                // then drops it from the tree and from the saved project.
                using (var d = new Dialogs(Dialogs.Reply("Delete " + a + " from disk?", DialogResult.Yes)))
                {
                    Key(Keys.Delete | Keys.Shift);
                    Assert.Equal(0, d.Pending);
                }

                Assert.False(File.Exists(a));
                Assert.Null(Find(root, "a.txt"));
                Assert.Empty(Saved(root).ProjectFileItems);
            });
        }

        [Fact]
        public void EachItemOfAMultiSelectionDeleteGetsItsOwnAnswer()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt"), b = Dir.File("b.txt");
                var root = Project("P", Item(a, ProjectFileType.File), Item(b, ProjectFileType.File));
                // The multi-selection is made by filling the form's private m_selected list
                // directly rather than by clicking.
                Its.Get<List<TreeNode>>(Form, "m_selected").AddRange(new[] { Find(root, "a.txt"), Find(root, "b.txt") });

                // The steps answer the prompts in turn: a's delete is declined, a follow-up naming
                // a is also answered No, and b's delete is accepted. Pending 0 shows all three
                // appeared, and only a remains on disk, in the tree and in the saved file.
                using (var d = new Dialogs(
                    Dialogs.Reply("Delete " + a, DialogResult.No),
                    Dialogs.Reply("Could not remove " + a, DialogResult.No),
                    Dialogs.Reply("Delete " + b, DialogResult.Yes)))
                {
                    Its.Click(Form, "c_MenuShellDelete_Click");
                    Assert.Equal(0, d.Pending);
                }

                Assert.True(File.Exists(a));
                Assert.NotNull(Find(root, "a.txt"));
                Assert.False(File.Exists(b));
                Assert.Null(Find(root, "b.txt"));
                Assert.Equal(new[] { a }, Saved(root).ProjectFileItems.Select(i => i.FilePath));
            });
        }

        [Fact]
        public void RelinkPointsAMissingItemAtItsNewPath()
        {
            Ui.Run(() =>
            {
                // old.txt and oldlib are never created, while x.txt exists only under lib, so both
                // project items start out missing.
                string gone = Path.Combine(Dir.Path, "old.txt"), now = Dir.File("new.txt");
                string oldLib = Path.Combine(Dir.Path, "oldlib"), lib = Dir.Dir("lib"), x = Dir.File("lib/x.txt");
                var root = Project("P", Item(gone, ProjectFileType.File), Item(oldLib, ProjectFileType.Directory, Item(Path.Combine(oldLib, "x.txt"), ProjectFileType.File)));

                var file = Find(root, "old.txt");
                // A missing item is painted with Util.InvalidColor; once relinked, its back colour
                // returns to the tree's own.
                Assert.Equal(Util.InvalidColor, file.BackColor);
                Select(file);
                // Choose answers the file dialog with the path of new.txt, and the node's label
                // follows the new file name.
                using (new Dialogs(Dialogs.Choose(now)))
                    Its.Click(Form, "c_MenuRelink_Click");
                Assert.Equal("new.txt", file.Text);
                Assert.Equal(Tree.BackColor, file.BackColor);

                Select(Find(root, "oldlib"));
                // Relinking the folder to lib also moves its child: oldlib/x.txt becomes
                // lib/x.txt, which exists, so the child loses the missing colour and its saved
                // path equals x.
                using (new Dialogs(Dialogs.Choose(lib)))
                    Its.Click(Form, "c_MenuRelink_Click");
                Assert.Equal(Tree.BackColor, Find(root, "x.txt").BackColor);

                var saved = Saved(root).ProjectFileItems;
                Assert.Equal(now, saved.Single(i => i.FileType == ProjectFileType.File).FilePath);
                Assert.Equal(x, saved.Single(i => i.FileType == ProjectFileType.Directory).Items.Single().FilePath);
            });
        }

        [Fact]
        public void RefreshRescansARealFolderAndReloadsAProject()
        {
            Ui.Run(() =>
            {
                string lib = Dir.Dir("lib"), a = Dir.File("lib/a.txt");
                var root = Project("P", Item(lib, ProjectFileType.Directory, Item(a, ProjectFileType.File)));
                // b.txt is created after the project was loaded, so only a rescan of lib can add
                // its node.
                Dir.File("lib/b.txt");

                Select(Find(root, "lib"));
                Its.Click(Form, "c_ButtonRefresh_Click");
                Assert.NotNull(Find(root, "b.txt"));

                // A second ProjectFile on the same path edits the project behind the panel's back.
                // With no Dialogs scope active, Dialogs.Tick answers any dialog this save raises
                // with No or Cancel, leaving the refresh button to bring in the new item.
                var outside = new ProjectFile(((ProjectFile)root.Tag).FilePath);
                outside.Load();
                outside.ProjectFileItems.Add(new ProjectFileItem("Added", ProjectFileType.Virtual));
                outside.Save();
                Its.Click(Form, "c_ButtonRefreshProject_Click");
                Assert.NotNull(Find(root, "Added"));
            });
        }

        [Fact]
        public void SortByPutsFoldersFirstThenOrdersFiles()
        {
            Ui.Run(() =>
            {
                string b = Dir.File("b.txt"), a = Dir.File("a.md"), dir = Dir.Dir("z");
                var root = Project("P", Item(b, ProjectFileType.File), Item(a, ProjectFileType.File), Item(dir, ProjectFileType.Directory));
                // Order lists the root's direct children in the order the tree shows them after
                // each sort change.
                string[] Order() => root.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();

                try
                {
                    // Checking a sort menu item reorders the tree at once: by name, the folder z
                    // comes first, then a.md before b.txt; reversed order flips only the files and
                    // keeps z first.
                    Its.Get<ToolStripMenuItem>(Form, "c_MenuSortName").Checked = true;
                    Assert.Equal(new[] { "z", "a.md", "b.txt" }, Order());
                    Its.Get<ToolStripMenuItem>(Form, "c_MenuSortOrdRev").Checked = true;
                    Assert.Equal(new[] { "z", "b.txt", "a.md" }, Order());
                }
                finally
                {
                    // The finally block puts sorting back to by type and normal order, even when
                    // an assertion above fails.
                    Its.Get<ToolStripMenuItem>(Form, "c_MenuSortType").Checked = true;
                    Its.Get<ToolStripMenuItem>(Form, "c_MenuSortOrdNorm").Checked = true;
                }
            });
        }

        [Fact]
        public void ExpandAndCollapseTheSelectedNodeOrItsChildren()
        {
            Ui.Run(() =>
            {
                // A holds B and B holds C, so A and B have children while C is a leaf.
                var root = Project("P", Item("A", ProjectFileType.Virtual, Item("B", ProjectFileType.Virtual, Item("C", ProjectFileType.Virtual))));
                TreeNode a = Find(root, "A"), b = Find(root, "B");
                Select(root);

                // Expand selected opens the root and every descendant below it, and collapse
                // selected closes them all again.
                Its.Click(Form, "c_ButtonExpandSelected_Click");
                Assert.True(root.IsExpanded && a.IsExpanded && b.IsExpanded);

                Its.Click(Form, "c_ButtonCollapseSelected_Click");
                Assert.False(root.IsExpanded || a.IsExpanded || b.IsExpanded);

                // The children variants reach one level further down: expand children opens the
                // root and A but leaves B closed, and collapse children closes A while the root
                // stays open.
                Its.Click(Form, "c_MenuExColExChildren_Click");
                Assert.True(root.IsExpanded && a.IsExpanded);
                Assert.False(b.IsExpanded);

                Its.Click(Form, "c_MenuExColColChildren_Click");
                Assert.True(root.IsExpanded);
                Assert.False(a.IsExpanded);
            });
        }
    }
}
