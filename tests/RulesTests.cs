/*
 * Checks three rules the panel rests on. Util.DiskSpaceToString formats byte counts,
 * Util.NodeSorter orders nodes under each sort type and order, and the context menu shows items
 * that fit each kind of node. The sort settings are static and shared, so the sorting test
 * restores the defaults when it ends.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// The rules the jobs rest on: sizes, sort orders and the context menu for each node.
    /// </summary>
    public class RulesTests : PanelTest
    {
        [Fact]
        public void DiskSpaceIsShownInTheLargestBinaryUnitItExceeds()
        {
            Assert.Equal("0 B", Util.DiskSpaceToString(0));
            // 1024 bytes is not above one KiB, so the count stays in bytes.
            Assert.Equal("1024 B", Util.DiskSpaceToString(1024));
            // 1536 / 1024 = 1.5 KiB. The expected text is built from a decimal, so its separator
            // follows the current culture.
            Assert.Equal(1.5m + " KiB", Util.DiskSpaceToString(1536));
            // 1500000 / 1048576 = 1.4305..., shown rounded to three places as 1.431 MiB.
            Assert.Equal(1.431m + " MiB", Util.DiskSpaceToString(1500000));
            // 2684354560 / 1073741824 = 2.5 GiB.
            Assert.Equal(2.5m + " GiB", Util.DiskSpaceToString(2684354560));
        }

        [Fact]
        public void NodeSorterPutsFoldersFirstAndOrdersFilesByTypeNameSizeOrDate()
        {
            using (var dir = new TempDir())
            {
                // The sizes are 5, 1 and 3 bytes. big is dated oldest, and small, left at its
                // write time, is the newest.
                string big = dir.File("b.txt", "12345"), small = dir.File("a.txt", "1"), md = dir.File("c.md", "123");
                File.SetLastWriteTime(big, DateTime.Now.AddDays(-2));
                File.SetLastWriteTime(md, DateTime.Now.AddDays(-1));
                var nodes = new[] { big, small, md }.Select(p => new TreeNode(Path.GetFileName(p)) { Tag = new ProjectFileItem(p, ProjectFileType.File) }).ToList();
                // A virtual folder and a directory are added to show that folders lead in every
                // order.
                nodes.Add(new TreeNode("z") { Tag = new ProjectFileItem("z", ProjectFileType.Virtual) });
                nodes.Add(new TreeNode("y") { Tag = new ProjectFileItem(dir.Path, ProjectFileType.Directory) });
                var sorter = new Util.NodeSorter();
                // The sorter's type and order are static, so Order sets them before each sort.
                string Order(Util.NodeSorter.SortType type, Util.NodeSorter.SortOrder order)
                {
                    Util.NodeSorter.NodeSortType = type;
                    Util.NodeSorter.NodeSortOrder = order;
                    var list = nodes.ToList();
                    list.Sort(sorter.Compare);
                    return string.Join(" ", list.Select(n => n.Text));
                }

                try
                {
                    // The directory comes before the virtual folder. Files follow by extension,
                    // .md before .txt, and by name within one extension.
                    Assert.Equal("y z c.md a.txt b.txt", Order(Util.NodeSorter.SortType.Extension, Util.NodeSorter.SortOrder.Normal));
                    Assert.Equal("y z a.txt b.txt c.md", Order(Util.NodeSorter.SortType.Name, Util.NodeSorter.SortOrder.Normal));
                    // Size puts the largest file first, and DateModified puts the newest first.
                    Assert.Equal("y z b.txt c.md a.txt", Order(Util.NodeSorter.SortType.Size, Util.NodeSorter.SortOrder.Normal));
                    Assert.Equal("y z a.txt c.md b.txt", Order(Util.NodeSorter.SortType.DateModified, Util.NodeSorter.SortOrder.Normal));
                    // Reverse flips the order among folders and among files, but folders still
                    // come before files.
                    Assert.Equal("z y b.txt a.txt c.md", Order(Util.NodeSorter.SortType.Extension, Util.NodeSorter.SortOrder.Reverse));
                    Assert.Equal("z y a.txt c.md b.txt", Order(Util.NodeSorter.SortType.Size, Util.NodeSorter.SortOrder.Reverse));
                }
                finally
                {
                    // Restores the defaults, so later tests sort as if this test had not run.
                    Util.NodeSorter.NodeSortType = Util.NodeSorter.SortType.Extension;
                    Util.NodeSorter.NodeSortOrder = Util.NodeSorter.SortOrder.Normal;
                }
            }
        }

        [Fact]
        public void TheContextMenuOffersWhatFitsEachKindOfNode()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt"), lib = Dir.Dir("lib"), gone = Path.Combine(Dir.Path, "gone.txt");
                var root = Project("P", Item(a, ProjectFileType.File), Item(lib, ProjectFileType.Directory), Item(gone, ProjectFileType.File),
                    Item("V", ProjectFileType.Virtual, Item(Dir.File("b.txt"), ProjectFileType.File)));
                var menu = Its.Get<ContextMenuStrip>(Form, "c_ContextMenuStrip");
                string Menu(TreeNode n)
                {
                    Tree.SelectedNode = n;
                    // The Opening handler is called directly, so the menu reflects whatever node
                    // is selected at that moment.
                    Its.Call(Form, "c_ContextMenuStrip_Opening", menu, new CancelEventArgs());
                    return string.Join(", ", menu.Items.Cast<ToolStripItem>().Select(i => i.Text));
                }

                Assert.Equal("Projects, Shell, Add, Sort By, Refresh Project, Rename, Expand/Collapse, Search, Properties, Remove", Menu(root));
                Assert.Equal("Shell, Sort By, Rename, Open, Open In New Instance, Search, Properties, Remove", Menu(Find(root, "a.txt")));
                // A file missing on disk is offered only sorting, re-linking and removal.
                Assert.Equal("Sort By, Re-link, Remove", Menu(Find(root, "gone.txt")));
                Assert.Equal("Shell, Add, Sort By, Refresh Folder, Rename, Open, Search, Properties, Remove", Menu(Find(root, "lib")));
                // Checked right after the directory's menu was built: its Add submenu has no
                // Virtual Folder entry.
                Assert.DoesNotContain("Virtual Folder", Its.Get<ToolStripMenuItem>(Form, "c_MenuAdd").DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Assert.Equal("Add, Sort By, Refresh Virtual Folder, Rename, Expand/Collapse, Open, Search, Properties, Remove", Menu(Find(root, "V")));
                // With nothing selected, only Projects and Sort By are shown.
                Assert.Equal("Projects, Sort By", Menu(null));

                // Two nodes in m_selected make a multiple selection, which gets its own shorter
                // menu.
                Its.Get<System.Collections.Generic.List<TreeNode>>(Form, "m_selected").AddRange(new[] { Find(root, "a.txt"), Find(root, "lib") });
                Assert.Equal("Shell, Refresh Selected, Open, Search, Re-link, Remove", Menu(Find(root, "a.txt")));
            });
        }
    }
}
