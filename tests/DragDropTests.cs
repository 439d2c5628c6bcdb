using System;
using System.Drawing;
using System.Reflection;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Job 25: dragging nodes within the tree and dropping files from outside.
    /// </summary>
    public class DragDropTests : PanelTest
    {
        /// <summary>
        /// Puts the pointer over the node, or outside the tree for none.
        /// </summary>
        void Point(TreeNode n)
        {
            var bounds = n == null ? new Rectangle(0, Tree.Height - 2, 1, 1) : n.Bounds;
            Cursor.Position = Tree.PointToScreen(new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2));
        }

        void Drop(TreeNode target, IDataObject data, DragDropEffects effect)
        {
            Point(target);
            Its.Call(Form, "c_Tree_DragDrop", Tree, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy | DragDropEffects.Move, effect));
        }

        string Move(TreeNode to, TreeNode node, bool move)
        {
            return (string)Its.Call(Form, "_AddNodeToOtherNode", to, node, move);
        }

        [Fact]
        public void DraggingAFileOntoAnotherProjectMovesItThere()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt");
                var p = Project("P", Item("V", ProjectFileType.Virtual, Item(a, ProjectFileType.File)));
                var q = Project("Q");

                Drop(q, new DataObject(Find(p, "a.txt")), DragDropEffects.Move);

                Assert.Null(Find(p, "a.txt"));
                Assert.NotNull(Find(q, "a.txt"));
                Assert.Empty(Saved(p).ProjectFileItems.Single().Items);
                Assert.Equal(a, Saved(q).ProjectFileItems.Single().FilePath);
            });
        }

        [Fact]
        public void DragBranchesBetweenVirtualAndRealFolders()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("src/a.txt", "a"), b = Dir.File("b.txt", "b"), c = Dir.File("c.txt", "c"), d = Dir.File("src/d.txt", "d");
                string src = Path.GetDirectoryName(a), dest = Dir.Dir("dest");
                var root = Project("P", Item(src, ProjectFileType.Directory, Item(a, ProjectFileType.File), Item(d, ProjectFileType.File)), Item(dest, ProjectFileType.Directory),
                    Item("V", ProjectFileType.Virtual, Item(b, ProjectFileType.File), Item(c, ProjectFileType.File)), Item("W", ProjectFileType.Virtual));
                TreeNode V() => Find(root, "V");
                TreeNode Dest() => Find(root, "dest");

                // A real folder's item dropped on a virtual folder is referenced there too.
                Assert.Null(Move(Find(root, "W"), Find(root, "a.txt"), true));
                Assert.NotNull(Find(Find(root, "W"), "a.txt"));
                Assert.NotNull(Find(Find(root, "src"), "a.txt"));

                // A virtual folder is refused by a real one.
                Assert.StartsWith("Virtual Directories can only be added", Move(Dest(), Find(root, "W"), true));

                // From a virtual folder to a real one: a copy on disk, or a move on disk.
                Assert.Null(Move(Dest(), Find(V(), "b.txt"), false));
                Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "b.txt")));
                Assert.NotNull(Find(V(), "b.txt"));
                using (new Dialogs(Dialogs.Reply("Move source to new location on disk", DialogResult.Yes)))
                    Assert.Null(Move(Dest(), Find(V(), "c.txt"), true));
                Assert.False(File.Exists(c));
                Assert.Null(Find(V(), "c.txt"));
                Assert.NotNull(Find(Dest(), "c.txt"));

                // Between real folders, Ctrl copies and leaves the source; a plain drag moves it.
                Assert.Null(Move(Dest(), Find(Find(root, "src"), "a.txt"), false));
                Assert.True(File.Exists(a));
                Assert.NotNull(Find(Find(root, "src"), "a.txt"));
                Assert.True(File.Exists(Path.Combine(dest, "a.txt")));
                Assert.Null(Move(Dest(), Find(Find(root, "src"), "d.txt"), true));
                Assert.False(File.Exists(d));
                Assert.Null(Find(Find(root, "src"), "d.txt"));

                var saved = Saved(root).ProjectFileItems;
                Assert.Equal(new[] { "a.txt" }, saved.Single(i => i.Name == "src").Items.Select(i => i.Name));
                Assert.Equal(new[] { "a.txt", "b.txt", "c.txt", "d.txt" }, saved.Single(i => i.Name == "dest").Items.Select(i => i.Name).OrderBy(t => t));
            });
        }

        [Fact]
        public void DroppedFilesLoadProjectsOrJoinTheProjectOrMoveIntoARealFolder()
        {
            Ui.Run(() =>
            {
                var other = new ProjectFile("Other", Path.Combine(Dir.Path, "other.nppproj"));
                other.Save();
                string a = Dir.File("a.txt"), lib = Dir.Dir("lib"), b = Dir.File("out/b.txt");
                var root = Project("P", Item(lib, ProjectFileType.Directory));

                Drop(null, new DataObject(DataFormats.FileDrop, new[] { other.FilePath }), DragDropEffects.Link);
                Assert.Contains(Tree.Nodes.Cast<TreeNode>(), n => n.Text == "Other");

                Drop(root, new DataObject(DataFormats.FileDrop, new[] { a }), DragDropEffects.Link);
                Assert.Equal(a, Util.GetFilePathFromNode(Find(root, "a.txt")));

                using (var d = new Dialogs(Dialogs.Reply("non-virtual directory", DialogResult.Yes)))
                {
                    Drop(Find(root, "lib"), new DataObject(DataFormats.FileDrop, new[] { b }), DragDropEffects.Link);
                    Assert.Equal(0, d.Pending);
                }
                Assert.False(File.Exists(b));
                Assert.Equal(Path.Combine(lib, "b.txt"), Util.GetFilePathFromNode(Find(root, "b.txt")));
            });
        }

        [Fact]
        public void AHoveredNodeExpandsDuringADrag()
        {
            Ui.Run(() =>
            {
                var root = Project("P", Item("V", ProjectFileType.Virtual, Item("Inner", ProjectFileType.Virtual)), Item("W", ProjectFileType.Virtual));
                var v = Find(root, "V");
                v.Collapse();
                var drag = new DataObject(Find(root, "W"));

                Point(v);
                Its.Call(Form, "c_Tree_DragOver", Tree, new DragEventArgs(drag, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));
                Thread.Sleep(800);
                Its.Call(Form, "c_Tree_DragOver", Tree, new DragEventArgs(drag, 0, 0, 0, DragDropEffects.Move, DragDropEffects.Move));

                Assert.True(v.IsExpanded);
            });
        }

        [Fact]
        public void ACancelledDragLeavesTheTreeSelectingOnMouseDown()
        {
            Ui.Run(() =>
            {
                var root = Project("P", Item("V", ProjectFileType.Virtual), Item("W", ProjectFileType.Virtual));
                var v = Find(root, "V");
                Select(Find(root, "W"));

                // An Escape waiting in the queue cancels the drag as soon as it starts.
                var msg = typeof(Control).Assembly.GetType("System.Windows.Forms.Msg");
                typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("PostMessage", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public,
                    null, new[] { typeof(IntPtr), msg, typeof(IntPtr), typeof(IntPtr) }, null).Invoke(null, new object[] { Tree.Handle, Enum.ToObject(msg, 0x100), new IntPtr((int)Keys.Escape), IntPtr.Zero });
                Its.Call(Form, "c_Tree_ItemDrag", Tree, new ItemDragEventArgs(MouseButtons.Left, Find(root, "W")));

                Its.Call(Form, "c_Tree_MouseDown", Tree, new MouseEventArgs(MouseButtons.Left, 1, v.Bounds.X + 2, v.Bounds.Y + 2, 0));
                Assert.Same(v, Tree.SelectedNode);
            });
        }
    }
}
