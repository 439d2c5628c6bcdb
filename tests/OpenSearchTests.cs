/*
 * Checks opening project items in the editor, and the search window. Opening is judged from the
 * NPPM_DOOPEN and menu command messages recorded by Npp, in the order they were sent. Search tests
 * drive SearchForm through its controls and wait for the worker before reading the results tree.
 * They also call the private _SearchText and _SearchRegex methods directly to pin down each match
 * mode.
 */
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// Jobs 12-14: opening items in the editor and searching them.
    /// </summary>
    public class OpenSearchTests : PanelTest
    {
        /// <summary>
        /// Returns the path of each NPPM_DOOPEN message sent so far, oldest first. Tests clear
        /// Npp.Messages when only later opens should count.
        /// </summary>
        static string[] Opened()
        {
            return Npp.SentOf(NppMsg.NPPM_DOOPEN).Select(m => m.Text).ToArray();
        }

        [Fact]
        public void DoubleClickOpensTheFileInTheEditor()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt");
                var node = Find(Project("P", Item(a, ProjectFileType.File)), "a.txt");

                // The handler is called directly with a click count of 2, the count a double click
                // reports.
                Its.Call(Form, "c_Tree_NodeMouseDoubleClick", Tree, new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0));

                Assert.Equal(new[] { a }, Opened());
            });
        }

        [Fact]
        public void OpenOpensWhatAFolderHoldsAndMarksAMissingPath()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt"), b = Dir.File("b.txt"), c = Dir.File("c.txt");
                var root = Project("P", Item("V", ProjectFileType.Virtual, Item(a, ProjectFileType.File), Item(b, ProjectFileType.File)), Item(c, ProjectFileType.File));

                // Opening the virtual folder V opens its two files, but not c.txt, which sits
                // beside V at the root.
                Select(Find(root, "V"));
                Its.Click(Form, "c_ButtonOpen_Click");
                Assert.Equal(new[] { a, b }, Opened().OrderBy(p => p));

                // Cleared so the next check sees only the opens caused by the missing file.
                Npp.Messages.Clear();
                File.Delete(c);
                var missing = Find(root, "c.txt");
                Select(missing);
                Its.Click(Form, "c_MenuOpenItem_Click");
                Assert.Empty(Opened());
                // A path that no longer exists is not sent to the editor. Instead the node is
                // coloured and its tooltip names the path.
                Assert.Equal(Util.InvalidColor, missing.BackColor);
                Assert.Equal("Could not find path " + c, missing.ToolTipText);
            });
        }

        [Fact]
        public void OpenInNewInstanceOpensThenMovesTheFile()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt");
                Select(Find(Project("P", Item(a, ProjectFileType.File)), "a.txt"));

                Its.Click(Form, "c_ButtonOpenNewInstance_Click");

                // Order matters: the file must be opened before the menu command moves the current
                // document to a new instance.
                var sent = Npp.Messages.Where(m => m.Msg == (uint)NppMsg.NPPM_DOOPEN || m.Msg == (uint)NppMsg.NPPM_MENUCOMMAND).ToList();
                Assert.Equal(a, sent[0].Text);
                Assert.Equal((uint)NppMsg.NPPM_MENUCOMMAND, sent[1].Msg);
                Assert.Equal((long)NppMenuCmd.IDM_VIEW_GOTO_NEW_INSTANCE, sent[1].LParam);
            });
        }

        /// <summary>
        /// Runs a search from the given node and returns the panel's search form, kept in
        /// m_srchfrm. The search may still be running when this returns.
        /// </summary>
        SearchForm StartSearch(TreeNode n, string text, bool regex = false)
        {
            Select(n);
            Its.Click(Form, "c_ButtonSearch_Click");
            var sf = Its.Get<SearchForm>(Form, "m_srchfrm");
            Its.Get<TextBox>(sf, "c_TextBoxFind").Text = text;
            Its.Get<CheckBox>(sf, "c_CheckBoxUseRegEx").Checked = regex;
            Its.Click(sf, "c_ButtonOK_Click");
            return sf;
        }

        [Fact]
        public void SearchListsTheHitsAndAResultOpensAtItsLine()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt", "alpha\nfind me\nomega find");
                string b = Dir.File("b.txt", "nothing here");
                var sf = StartSearch(Project("P", Item(a, ProjectFileType.File), Item(b, ProjectFileType.File)), "find");
                var results = Its.Get<TreeView>(sf, "c_TreeViewResults");

                // Results arrive from the worker, so the test waits until the header ends with
                // "files)", the form the header takes once the count is known.
                Assert.True(Ui.WaitFor(() => results.Nodes[0].Text.EndsWith("files)")));
                Assert.Equal("Search: find (2 results in 1 files)", results.Nodes[0].Text);
                var file = results.Nodes[0].Nodes.Cast<TreeNode>().Single();
                Assert.Equal(new[] { "Line 2: find me", "Line 3: omega find" }, file.Nodes.Cast<TreeNode>().Select(n => n.Text));

                results.SelectedNode = file.Nodes[1];
                Its.Call(sf, "c_TreeViewResults_KeyUp", results, new KeyEventArgs(Keys.Return));
                Assert.Equal(new[] { a }, Opened());
                var gotoLine = Npp.Messages.Single(m => m.Text == "editor");
                Assert.Equal((uint)SciMsg.SCI_GOTOLINE, gotoLine.Msg);
                Assert.Equal(2, gotoLine.WParam);

                // Open All opens the one file again. The messages were not cleared, so the list
                // now holds a twice.
                Its.Click(sf, "c_MenuOpenAll_Click");
                Assert.Equal(new[] { a, a }, Opened());
                Its.Click(sf, "c_MenuClearResults_Click");
                Assert.Empty(results.Nodes);
                sf.Dispose();
            });
        }

        [Fact]
        public void CancelStopsARunningSearch()
        {
            Ui.Run(() =>
            {
                string a = Dir.File("a.txt", "find");
                var sf = StartSearch(Project("P", Item(a, ProjectFileType.File)), "find");

                // The search waits for this thread at its first file, so it is still running, and
                // Cancel lets it finish without waiting out the worker.
                Assert.True(SpinWait.SpinUntil(() => sf.IsRunning, 5000));
                // Cancel must return in under 900 ms even though the worker is still held at its
                // first file.
                var time = Stopwatch.StartNew();
                Its.Click(sf, "c_ButtonCancel_Click");
                Assert.InRange(time.ElapsedMilliseconds, 0, 900);

                Assert.False(sf.IsRunning);
                Assert.Equal("Close", Its.Get<Button>(sf, "c_ButtonCancel").Text);
                // The search stopped before any hit was counted, so the header reports 0 results
                // and the button reads Close.
                Assert.Equal("Search: find (0 results)", Its.Get<TreeView>(sf, "c_TreeViewResults").Nodes[0].Text);

                // Results cleared while a search runs leave it to finish.
                Its.Click(sf, "c_ButtonOK_Click");
                Assert.True(SpinWait.SpinUntil(() => sf.IsRunning, 5000));
                Its.Click(sf, "c_MenuClearResults_Click");
                Assert.True(Ui.WaitFor(() => !sf.IsRunning));
                Assert.Equal("Close", Its.Get<Button>(sf, "c_ButtonCancel").Text);

                // A cancel that has to abort the worker, here in an expression that backtracks
                // for minutes, shows no error.
                File.WriteAllText(a, new string('a', 40));
                Its.Get<TextBox>(sf, "c_TextBoxFind").Text = "(a+)+b";
                Its.Get<CheckBox>(sf, "c_CheckBoxUseRegEx").Checked = true;
                using (var d = new Dialogs())
                {
                    Its.Click(sf, "c_ButtonOK_Click");
                    // Gives the worker time to start matching before the cancel.
                    Ui.Pump(200);
                    Its.Click(sf, "c_ButtonCancel_Click");
                    Assert.True(Ui.WaitFor(() => !Its.Get<Thread>(sf, "_thread").IsAlive));
                    Ui.Pump(200);
                    // No dialog appeared while the worker was being stopped.
                    Assert.Empty(d.Shown);
                }
                sf.Dispose();
            });
        }

        [Fact]
        public void SearchModesMatchCaseWholeWordsWildcardsAndRegularExpressions()
        {
            Ui.Run(() =>
            {
                string f = Dir.File("t.txt", "Foo bar\nfoo\nfood court\nfoo, x\nba\nr");
                var sf = new SearchForm();
                // Reads the Line property of each result the private search methods return.
                int[] Lines(object found) => ((IEnumerable)found).Cast<object>().Select(r => Its.Prop<int>(r, "Line")).ToArray();

                Assert.Equal(new[] { 2, 3, 4 }, Lines(Its.Call(sf, "_SearchText", f, "foo", true, false, false)));
                Assert.Equal(new[] { 1, 2, 3, 4 }, Lines(Its.Call(sf, "_SearchText", f, "foo", false, false, false)));
                Assert.Equal(new[] { 1, 2 }, Lines(Its.Call(sf, "_SearchText", f, "foo", false, false, true)));
                Assert.Equal(new[] { 3 }, Lines(Its.Call(sf, "_SearchText", f, "f?o*t", false, true, false)));
                Assert.Empty(Lines(Its.Call(sf, "_SearchRegex", f, "ba.r", false, false)));
                Assert.Equal(new[] { 5 }, Lines(Its.Call(sf, "_SearchRegex", f, "ba.r", false, true)));
                // A match after the last line break is on the empty line that follows it.
                Assert.Equal(new[] { 1, 2 }, Lines(Its.Call(sf, "_SearchRegex", Dir.File("n.txt", "x\n"), "$", false, false)));
                sf.Dispose();

                // An expression that is not valid is reported.
                using (var d = new Dialogs(Dialogs.Reply("Search error", DialogResult.OK)))
                {
                    // A lone opening bracket is not a valid expression. The error comes from the
                    // worker, hence the wait for the reply to be used.
                    StartSearch(Project("P", Item(f, ProjectFileType.File)), "(", true);
                    Assert.True(Ui.WaitFor(() => d.Pending == 0));
                }
            });
        }
    }
}
