using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Jobs 22-24: properties, shell commands and the info pane.
    /// </summary>
    public class InfoShellTests : PanelTest
    {
        string Properties(TreeNode n)
        {
            Select(n);
            // An empty Reply matches any dialog, and Single requires that exactly one dialog was
            // shown; its text is returned.
            using (var d = new Dialogs(Dialogs.Reply("", DialogResult.OK)))
            {
                Its.Click(Form, "c_MenuProperties_Click");
                return d.Shown.Single();
            }
        }

        [Fact]
        public void PropertiesOfProjectsVirtualFoldersFilesAndMissingPaths()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt"), b = Dir.File("b.txt"), gone = Path.Combine(Dir.Path, "gone.txt");
                // gone.txt is never created, so it is the missing item.
                var root = Project("P", Item("V", ProjectFileType.Virtual, Item(a, ProjectFileType.File), Item(b, ProjectFileType.File)), Item(gone, ProjectFileType.File));

                // The expected counts are 3 for the project and 2 for the virtual folder V, which
                // holds a and b.
                Assert.Contains("Items: 3", Properties(root));
                Assert.Contains("Items: 2", Properties(Find(root, "V")));
                Assert.Contains("Could not find the path: " + gone, Properties(Find(root, "gone.txt")));

                Select(Find(root, "a.txt"));
                string shell = Stdout.Capture(() => Its.Click(Form, "c_MenuProperties_Click"), "properties:");
                Assert.Contains("properties: properties " + a, shell);
            });
        }

        [Fact]
        public void ShellCommandsOpenExplorerAndThePromptAndCopyPasteOnDisk()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt", "text"), lib = Dir.Dir("lib"), dest = Dir.Dir("dest");
                var root = Project("P", Item(a, ProjectFileType.File), Item(lib, ProjectFileType.Directory), Item(dest, ProjectFileType.Directory));

                Select(Find(root, "a.txt"));
                // For a file, the prompt opens in its parent folder, Dir.Path; for the folder lib,
                // it opens in the folder itself.
                Assert.Contains("explorer.exe /select, " + a, Stdout.Capture(() => Its.Click(Form, "c_MenuShellOpenEx_Click"), "explorer.exe"));
                Assert.Contains("cmd.exe /k cd /d " + Dir.Path, Stdout.Capture(() => Its.Click(Form, "c_MenuShellOpenCmdPath_Click"), "cmd.exe"));
                // Copy here and paste into dest below copy a.txt on disk with its text, add a node
                // under dest, and leave the original in place.
                Its.Click(Form, "c_MenuShellCopy_Click");

                Select(Find(root, "lib"));
                Assert.Contains("cmd.exe /k cd /d " + lib, Stdout.Capture(() => Its.Click(Form, "c_MenuShellOpenCmd_Click"), "cmd.exe"));

                Select(Find(root, "dest"));
                Its.Click(Form, "c_MenuShellPaste_Click");
                Assert.Equal("text", File.ReadAllText(Path.Combine(dest, "a.txt")));
                Assert.Equal("a.txt", Find(root, "dest").Nodes.Cast<TreeNode>().Single().Text);
                Assert.True(File.Exists(a));
            });
        }

        [Fact]
        public void InfoPaneDescribesTheSelectionAndCopiesIt()
        {
            Ui.Run(() =>
            {
                // gone.txt exists when the project loads and is deleted later, so the pane is read
                // for a path that vanished after loading.
                string a = Dir.File("a.txt", "hello"), gone = Dir.File("gone.txt");
                var root = Project("P", Item(a, ProjectFileType.File), Item(gone, ProjectFileType.File));
                var info = Its.Get<ListView>(Form, "c_ListViewInfo");
                string[] Values() => info.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();

                Select(Find(root, "a.txt"));
                var values = Values();
                // The value column holds the name, full path, type, size and last write time;
                // "hello" is 5 bytes, hence "5 B".
                Assert.Equal(new[] { "a.txt", a, ".txt File", "5 B" }, values.Take(4));
                Assert.Equal(File.GetLastWriteTime(a).ToString(), values[4]);

                // Row 3 is the size row, and Copy puts its "label: value" line on the clipboard;
                // CopyAll starts with the item's name, followed by one such line per row.
                info.Items[3].Selected = true;
                Its.Click(Form, "c_MenuCopy_Click");
                Assert.Equal("Size: 5 B", Clipboard.GetText());
                Its.Click(Form, "c_MenuCopyAll_Click");
                Assert.StartsWith("a.txt" + Environment.NewLine + "File Name: a.txt" + Environment.NewLine + "Full Path: " + a, Clipboard.GetText());

                File.Delete(gone);
                Select(Find(root, "gone.txt"));
                // With the file gone, the size and time come back empty, while the name, path and
                // type are still shown.
                Assert.Equal(new[] { "gone.txt", gone, ".txt File", "", "" }, Values());
            });
        }
    }
}
