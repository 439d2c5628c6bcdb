/*
 * Checks how the panel reacts when the project file is changed, renamed or deleted outside it, and
 * when its watcher reports an error. Each change is answered through a prompt. The test then waits
 * for the tree, because watcher events arrive asynchronously.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Job 27: the project file changed, renamed or deleted outside the panel.
    /// </summary>
    public class WatcherTests : PanelTest
    {
        [Fact]
        public void AProjectFileChangedRenamedOrDeletedOutsideIsReloadedOrRemoved()
        {
            Ui.Run(() =>
            {
                var root = Project("P");
                string path = ((ProjectFile)root.Tag).FilePath, moved = Path.Combine(Dir.Path, "moved.nppproj");

                // Answering Yes to the modified prompt reloads the file, so the item written
                // outside appears in the tree.
                using (var d = new Dialogs(Dialogs.Reply("has been modified", DialogResult.Yes)))
                {
                    var outside = new ProjectFile("P", path);
                    outside.ProjectFileItems.Add(new ProjectFileItem("Outside", ProjectFileType.Virtual));
                    outside.Save();
                    Assert.True(Ui.WaitFor(() => Find(root, "Outside") != null));
                }

                // Mono's watcher reports a rename to a name outside its filter as a deletion, so the
                // rename arrives through the handler the watcher raises for it on Windows.
                using (var d = new Dialogs(Dialogs.Reply("has been deleted", DialogResult.No), Dialogs.Reply("has been renamed", DialogResult.Yes)))
                {
                    File.Move(path, moved);
                    // One pending reply left means the deleted prompt was answered No and the
                    // renamed reply is still waiting.
                    Assert.True(Ui.WaitFor(() => d.Pending == 1));
                    var watcher = Its.Get<List<FileSystemWatcher>>(Form, "m_watchers").Single();
                    Its.Call(Form, "FileSystemWatcher_Renamed", watcher, new RenamedEventArgs(WatcherChangeTypes.Renamed, Dir.Path, "moved.nppproj", "P.nppproj"));
                    // The root's tooltip now holds the new path.
                    Assert.Equal(moved, Tree.Nodes.Cast<TreeNode>().Single().ToolTipText);
                }

                using (var d = new Dialogs(Dialogs.Reply("has been deleted", DialogResult.Yes)))
                {
                    File.Delete(moved);
                    // Answering Yes to the deleted prompt removes the project's root node.
                    Assert.True(Ui.WaitFor(() => Tree.Nodes.Count == 0));
                }
            });
        }

        [Fact]
        public void AWatcherErrorSaysWhatWentWrongAndStopsWatching()
        {
            Ui.Run(() =>
            {
                Project("P");
                var watcher = Its.Get<List<FileSystemWatcher>>(Form, "m_watchers").Single();

                using (var d = new Dialogs(Dialogs.Reply("internal error", DialogResult.OK)))
                {
                    // The error handler is called directly. The exception's message must appear
                    // after "Error: " in the dialog.
                    Its.Call(Form, "FileSystemWatcher_Error", watcher, new ErrorEventArgs(new IOException("too many changes")));
                    Assert.Contains("Error: too many changes", d.Shown.Single());
                }
                // After an error, the watcher raises no more events.
                Assert.False(watcher.EnableRaisingEvents);
            });
        }
    }
}
