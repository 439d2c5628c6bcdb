/*
 * Searches the text of project files on a worker thread and lists the matches in a tree grouped by
 * file, from which the user can open a file at a matched line in the host editor. SetSearch stores
 * the tree nodes whose Tag holds a ProjectFile or ProjectFileItem; Start adds a new result root
 * and starts _SearchThread, which walks those items and searches each file by plain text, wildcard
 * or regular expression. The worker hands the current file name and each file's results to the UI
 * thread through Invoke, and _Complete restores the controls and writes the totals. The volatile
 * _stopreq flag is shared by both threads and is checked between items, files and lines; Stop sets
 * it, waits, then aborts the worker. Closing the window only hides it, so the same instance and
 * its results are reused.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace NppPluginNET
{
    public class SearchForm : Form
    {
		#region Private Class Members
		/// <summary>
		/// Root node of the current search. Its children are file nodes keyed by path, and their
		/// children are line nodes keyed by line number and tagged with a SearchResult.
		/// </summary>
		private TreeNode _search;
		/// <summary>
		/// Number of line nodes added under _search; _Complete shows it in the root's text.
		/// </summary>
		private int _scount;
		/// <summary>
		/// Roots chosen by SetSearch, read by the worker thread during a run.
		/// </summary>
		private List<TreeNode> _nodes;
		private Thread _thread;
		/// <summary>
		/// Set true by the worker itself when _SearchThread begins, so it can still be false for a
		/// moment after Start returns.
		/// </summary>
		private volatile bool _run;
		private volatile bool _stopreq;
		/// <summary>
		/// Guards the tree updates in _SearchFormAddResult.
		/// </summary>
		private object _slock = new object();
		#endregion

		#region Designer Members
		private IContainer components;
		private Button c_ButtonCancel;
		private Button c_ButtonOK;
		private CheckBox c_CheckBoxWholeWord;
		private CheckBox c_CheckBoxMatchCase;
		private CheckBox c_CheckBoxUseRegEx;
		private TextBox c_TextBoxFind;
		private Label c_LabelFindWhat;
		private GroupBox c_GroupBoxResults;
		private GroupBox c_GroupBoxOptions;
		private TreeView c_TreeViewResults;
		private CheckBox c_CheckBoxRegExNL;
		private Label c_LabelSrching;
		private Label c_LabelFile;
		private ContextMenuStrip c_MenuResults;
		private ToolStripMenuItem c_MenuExpand;
		private ToolStripMenuItem c_MenuCollapse;
		private ToolStripSeparator c_MenuSeparator;
		private ToolStripMenuItem c_MenuOpen;
		private ToolStripMenuItem c_MenuOpenAll;
		private CheckBox c_CheckBoxUseWildcard;
		private ToolTip c_ToolTip;
		private ToolStripMenuItem c_MenuClearResults;
		#endregion

		// Constructor
		public SearchForm()
		{
            this.InitializeComponent();
            this._Init();
		}

		// Public Functions
		public bool IsRunning
		{
			get { return this._run; }
		}

		/// <summary>
		/// Starts a run unless one is active. A fresh root goes at the top of the tree so earlier
		/// searches stay below it. The worker reads the search text and option checkboxes during
		/// the run, which is why they are locked here until _Complete.
		/// </summary>
		public void Start()
		{
			if(this.IsRunning)
			{
				MessageBox.Show("Search thread already running.", "Search already running", MessageBoxButtons.OK);
				return;
			}

			this._thread = new Thread(this._SearchThread);

			this.c_ButtonOK.Enabled     = false;
			this.c_ButtonCancel.Text    = "Cancel";
			this.c_TextBoxFind.ReadOnly = true;
			// Sets the back colour explicitly so the read-only box keeps the normal window colour.
			this.c_TextBoxFind.BackColor = SystemColors.Window;
			this.c_GroupBoxOptions.Enabled = false;

			this.c_LabelSrching.Visible = true;
			this.c_LabelFile.Visible = true;
			this.c_LabelFile.Text = string.Empty;

			// Both flags are cleared before the worker starts; the worker sets _run once it
			// actually runs.
			this._run      = false;
			this._stopreq  = false;
			// ToolTipText keeps the plain "Search: term" text, because _Complete rebuilds Text
			// from it with the counts appended.
			this._search   = new TreeNode("Search: " + this.c_TextBoxFind.Text);
			this._search.ToolTipText = this._search.Text;
			this._scount   = 0;
			this.c_TreeViewResults.Nodes.Insert(0, this._search);
			this.c_TreeViewResults.SelectedNode = this._search;

            // Collapses older searches; _Complete expands the new root when the run ends.
            this.c_TreeViewResults.CollapseAll();

			this._thread.Start();
		}

		public void Stop()
		{
			if( this._run || 
			   (this._thread != null && this._thread.ThreadState == System.Threading.ThreadState.Running) )
			{
				this._stopreq = true;
				// Waits up to one second for the worker to notice _stopreq, then aborts it. Messages
				// are pumped meanwhile, so a worker waiting in Invoke on this thread can finish.
				for (int i = 0; i < 100 && !this._thread.Join(10); i++) // give the thread 1 seconds to stop
					Application.DoEvents();
				// If the worker has not ended after the wait, it is aborted. _Complete only sets
				// texts and control states, so calling it again after the worker's own call gives
				// the same result.
				if (this._thread.IsAlive)
                    this._thread.Abort();
				this._Complete();
                this._run = false;
			}
		}

        /// <summary>
        /// Replaces the roots with one node and shows its text in the title. It does not search;
        /// focus goes to the text box so Return can start the search through SearchForm_KeyUp.
        /// </summary>
        public void SetSearch(TreeNode t)
        {
            if (t != null)
            {
                this.Text = "Searching in " + t.Text;
                this._nodes.Clear();
                this._nodes.Add(t);
                this.c_TreeViewResults.CollapseAll();
                this.c_TextBoxFind.Select();
            }
        }

        /// <summary>
        /// Null entries are skipped. Each name is appended with ", " and the last two characters
        /// are then cut. For nodes A and B the title becomes "Searching in A, B".
        /// </summary>
        public void SetSearch(List<TreeNode> nodes)
        {
            if (nodes != null && nodes.Count > 0)
            {
                this.Text = "Searching in ";
                this._nodes.Clear();
                foreach (TreeNode node in nodes)
                {
                    if (node != null)
                    {
                        this._nodes.Add(node);
                        this.Text += string.Format("{0}, ", node.Text);
                    }
                }
                this.Text = this.Text.Substring(0, this.Text.Length - 2);
                this.c_TreeViewResults.CollapseAll();
                this.c_TextBoxFind.Select();
            }
        }
		
		// Private Functions
		private delegate void DelegateSearchComplete();
		/// <summary>
		/// When called from the worker, this re-runs itself through Invoke, which blocks the worker
		/// until the UI thread has finished. With root tooltip "Search: foo", 5 line nodes and 2
		/// file nodes, the root reads "Search: foo (5 results in 2 files)".
		/// </summary>
		private void _Complete()
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new DelegateSearchComplete(this._Complete));
				return;
			}
			
			if(this._scount > 0)
				this._search.Text = string.Format("{0} ({1} results in {2} files)", this._search.ToolTipText, this._scount, this._search.Nodes.Count);
			else
				this._search.Text = string.Format("{0} (0 results)", this._search.ToolTipText);

			this._search.Expand();

			c_ButtonOK.Enabled = true;
			c_ButtonCancel.Text = "Close";
			c_TextBoxFind.ReadOnly = false;
			c_TextBoxFind.BackColor = SystemColors.Window;

			this.c_GroupBoxOptions.Enabled = true;

			c_LabelSrching.Visible = false;
			c_LabelFile.Visible = false;
			c_LabelFile.Text = string.Empty;
		}
		
		/// <summary>
		/// Converts the screen mouse position to tree coordinates; returns null when the pointer is
		/// not over a node.
		/// </summary>
		private TreeNode _GetMouseNode()
		{
			return c_TreeViewResults.GetNodeAt(c_TreeViewResults.PointToClient(Control.MousePosition));
		}

        /// <summary>
        /// Needs the controls created by InitializeComponent, so the constructor calls it second.
        /// </summary>
        private void _Init()
        {
            this._nodes = new List<TreeNode>();
            this._thread = null;
            this._run = false;
            this._stopreq = false;

            this.c_ToolTip.SetToolTip(this.c_CheckBoxMatchCase, "If un-checked, the search will ignore letter casing");
            this.c_ToolTip.SetToolTip(this.c_CheckBoxWholeWord, "Will match the whole word in a search instead of any part of a word");
            this.c_ToolTip.SetToolTip(this.c_CheckBoxUseWildcard, "Will use wildcard searching (allows use of certain glob characters like * and ?)");
            this.c_ToolTip.SetToolTip(this.c_CheckBoxUseRegEx, "Will treat the search term as a regular expression search");
            this.c_ToolTip.SetToolTip(this.c_CheckBoxRegExNL, "The '.' will match every character (instead of every character except \n)");

            // Keeps the window above the editor; the Activated and Deactivate handlers switch it
            // between opaque and half transparent.
            this.TopMost = true;

            this.Deactivate += new EventHandler(this.SearchForm_Deactivate);
            this.Activated += new EventHandler(this.SearchForm_Activated);
            this.FormClosing += new FormClosingEventHandler(this.SearchForm_FormClosing);

            this.c_MenuResults.Opening += new CancelEventHandler(this.c_MenuResults_Opening);
        }

        private void c_TreeViewResults_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            this.c_TreeViewResults.SelectedNode = e.Node;
        }

		/// <summary>
		/// Asks the editor window to open the file through NPPM_DOOPEN; a missing file only shows a
		/// message box.
		/// </summary>
		private void _OpenInNpp(string path)
		{
            // Open file
            if (System.IO.File.Exists(path))
                Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DOOPEN, Win32.MAX_PATH, path);
            else
                MessageBox.Show(string.Format("Could not find path {0}", path), "Path not found", MessageBoxButtons.OK);
		}

		/// <summary>
		/// SearchResult lines are 1-based and Scintilla's SCI_GOTOLINE is 0-based, hence line-1. A
		/// line of 0 or less opens the file without moving the caret.
		/// </summary>
		private void _OpenInNpp(string path, int line)
		{
			if(System.IO.File.Exists(path))
			{
				Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DOOPEN, Win32.MAX_PATH, path);

				if(line > 0)
					Win32.SendMessage(PluginBase.Scintilla, SciMsg.SCI_GOTOLINE, line-1, 0);
			}
			else
				MessageBox.Show(string.Format("Could not find path {0}", path), "Path not found", MessageBoxButtons.OK);
		}

		
		private delegate void DelegateSetFile(string f);
		/// <summary>
		/// Called from the worker for every file; the Invoke is synchronous, so each file waits for
		/// the label to update.
		/// </summary>
		private void _SetFile(string f)
		{
			if(this.c_LabelFile.InvokeRequired)
			{
				this.c_LabelFile.Invoke(new DelegateSetFile(this._SetFile), f);
				return;
			}

			this.c_LabelFile.Text = f;
		}

		private delegate void DelegateSearchFormAddResult(List<SearchResult> res);
		private void _SearchFormAddResult(List<SearchResult> res)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new DelegateSearchFormAddResult(this._SearchFormAddResult), res);
				return;
			}

			// After a stop request, results still waiting in Invoke are dropped so nothing is
			// added after cancelling.
			if(this._stopreq)
				return;

			if(res != null)
			{
				lock (this._slock)
				{
					TreeNode[] tl = null;
					TreeNode[] tl2 = null;
					TreeNode tn = null;

					foreach(SearchResult r in res)
					{
						if(this._stopreq)
							return;

						tl = this._search.Nodes.Find(r.FilePath, false);
						if(tl.Length > 0)
						{
							tl2 = tl[0].Nodes.Find(r.Line.ToString(), false);
							if(tl2.Length == 0)
							{
								tn = tl[0].Nodes.Add(r.Line.ToString(), r.Text);
								tn.Tag = r;
                                this._scount++;
								tl[0].Text = string.Format("{0} ({1} results)", r.FilePath, tl[0].Nodes.Count);
							}
						}
						else
						{
							tn = this._search.Nodes.Add(r.FilePath, r.FilePath);
							tn.Nodes.Add(r.Line.ToString(), r.Text).Tag = r;
							tn.Text = string.Format("{0} ({1} results)", r.FilePath, tn.Nodes.Count);
							tn.ToolTipText = r.FilePath;
							// A new file node holds exactly one line here, so this adds 1.
							this._scount += tn.Nodes.Count;
						}
					}
				}

				// Lets the tree repaint between batches while the worker is blocked on this call.
				Application.DoEvents();
			}
		}

		/// <summary>
		/// Searches files in the list and goes into non-file items only when recursive is set; a
		/// stop request ends the walk before the next item.
		/// </summary>
		private void _SearchItems(List<ProjectFileItem> p, bool recursive)
		{
			foreach(ProjectFileItem i in p)
			{
				if(this._stopreq)
					return;

				if(i.FileType == ProjectFileType.File)
					this._SearchItem(i);
				else if(recursive)
				{
					if(this._stopreq)
						return;

					this._SearchItems(i, recursive);
				}
			}
		}

		/// <summary>
		/// Same walk as the list overload, over the children of one item.
		/// </summary>
		private void _SearchItems(ProjectFileItem p, bool recursive)
		{
			foreach(ProjectFileItem i in p.Items)
			{
				if(this._stopreq)
					return;

				if(i.FileType == ProjectFileType.File)
					this._SearchItem(i);
				else if(recursive)
				{
					if(this._stopreq)
						return;

					this._SearchItems(i, recursive);
				}
			}
		}

		/// <summary>
		/// Worker body. The Tag of each root chooses the walk: a ProjectFile searches all its
		/// items, a file item searches that file alone, and any other item searches its children
		/// recursively. Roots with a null or other Tag are skipped. The run ends with _Complete,
		/// which waits on the UI thread, and only then clears _run.
		/// </summary>
		private void _SearchThread()
		{
			this._stopreq = false;
			this._run     = true;

			foreach(TreeNode tn in this._nodes)
			{
				if(this._stopreq)
					break;

				if(tn.Tag != null)
				{
					try
					{
                        if (tn.Tag is ProjectFile)
                            this._SearchItems((tn.Tag as ProjectFile).ProjectFileItems, true);
                        else if (tn.Tag is ProjectFileItem)
                        {
                            if ((tn.Tag as ProjectFileItem).FileType == ProjectFileType.File)
                                this._SearchItem((tn.Tag as ProjectFileItem));
                            else
                                this._SearchItems((tn.Tag as ProjectFileItem), true);
                        }
                            
					}
					catch(Exception ex)
					{
						// An exception aborts only the current root and is shown to the user, unless
						// the search was cancelled. The remaining roots are still searched and
						// _Complete still runs.
						Console.Error.WriteLine(ex.ToString());
						if (!this._stopreq)
							this.BeginInvoke((MethodInvoker)delegate { MessageBox.Show(this, ex.Message, "Search error", MessageBoxButtons.OK); });
					}
				}
			}

			this._Complete();
			this._run = false;
		}

        /// <summary>
        /// Escapes the whole term, then turns the escaped * and ? back into .* and . for regex. The
        /// pattern is not anchored, so it can match anywhere in the line: "f?o*" becomes "f.o.*"
        /// and matches "xx fao bar".
        /// </summary>
        public static bool IsWildCardMatch(string search, string data, bool match_case)
        {
            var wcpat = System.Text.RegularExpressions.Regex.Escape(search).Replace(@"\*", ".*").Replace(@"\?", ".");
            var options = System.Text.RegularExpressions.RegexOptions.None;

            if (!match_case)
                options = System.Text.RegularExpressions.RegexOptions.IgnoreCase;

            return System.Text.RegularExpressions.Regex.IsMatch(data, wcpat, options);
        }

		/// <summary>
		/// Shows the path in the status label before searching. Directory and virtual items search
		/// every child whatever the recursive flag of the caller; other types are ignored.
		/// </summary>
		private void _SearchItem(ProjectFileItem p)
		{
			if(this._stopreq)
				return;

			this._SetFile(p.FilePath);

			switch(p.FileType)
			{
				case ProjectFileType.File:
				{
					// The option controls are read again for every file; Start disables them, so
					// all files in a run use the same settings.
					List<SearchResult> lr = _SearchItem(p,
					                                    this.c_TextBoxFind.Text,
					                                    this.c_CheckBoxMatchCase.Checked,
					                                    this.c_CheckBoxWholeWord.Checked,
					                                    this.c_CheckBoxUseWildcard.Checked,
					                                    this.c_CheckBoxUseRegEx.Checked,
                                                        this.c_CheckBoxRegExNL.Checked);

					// Files without matches make no UI call.
					if(lr != null && lr.Count > 0)
						this._SearchFormAddResult(lr);

					break;
				}

				case ProjectFileType.Directory:
				case ProjectFileType.Virtual:
				{
					foreach(ProjectFileItem pfi in p.Items)
					{
						if(this._stopreq)
							return;

						this._SearchItem(pfi);
					}
					break;
				}
			}
		}

        /// <summary>
        /// Counts the '\n' characters before pos, which gives the 0-based line index of the
        /// character at pos. In "ab\ncd", pos 4 passes one '\n' at index 2, so it returns 1; pos 0
        /// returns 0.
        /// </summary>
        private int _Idx2Ln(string s, int pos)
        {
            int line = 0;
            for (int i = 0; i <= pos - 1; i++)
                if (s[i] == '\n')
                    line++;
            return line;
        }

        /// <summary>
        /// Matches against the whole file text so that a pattern can span lines. Each match is
        /// reported on the line where it starts, and that line's text comes from ReadAllLines, or
        /// is empty if the index is past the end. Several matches on one line are reduced to one
        /// node by the line key in _SearchFormAddResult.
        /// </summary>
        private List<SearchResult> _SearchRegex(string path, string search, bool match_case, bool rexnl)
        {
            List<SearchResult> results = new List<SearchResult>();
            if (System.IO.File.Exists(path))
            {
                string text = System.IO.File.ReadAllText(path);
                string[] lines = System.IO.File.ReadAllLines(path);
                var options = System.Text.RegularExpressions.RegexOptions.None;
                if (!match_case)
                    options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
                if (rexnl)
                    options |= System.Text.RegularExpressions.RegexOptions.Singleline;
                // An invalid pattern throws here; _SearchThread catches it and shows the message.
                var matches = System.Text.RegularExpressions.Regex.Matches(text, search, options);
                if (matches != null && matches.Count > 0)
                {
                    SearchResult s = null;
                    int l = 0;
                    foreach (System.Text.RegularExpressions.Match match in matches)
                    {
                        l = _Idx2Ln(text, match.Index);
                        s = new SearchResult(path, l + 1, l < lines.Length ? lines[l] : string.Empty);
                        if (!results.Contains(s))
                            results.Add(s);
                    }
                }
            }
            
            return results;
        }

        /// <summary>
        /// Searches line by line. A stop request breaks out mid-file and returns the lines found so
        /// far. When case is ignored, the term is lowered once and each line is lowered before
        /// comparing.
        /// </summary>
        private List<SearchResult> _SearchText(string path, string search, bool match_case, bool wildcard, bool whole_word)
        {
            List<SearchResult> results = new List<SearchResult>();
            if (System.IO.File.Exists(path))
            {
			    string[] lines = System.IO.File.ReadAllLines(path);
			    string line    = null;
                string wcs     = match_case ? search : search.ToLower();

			    for(int i = 0; i < lines.Length; i++)
			    {
				    if(this._stopreq)
					    break;

                    // wildcard processing; if enabled, ignore all other settings and check for wildcard match
                    if (wildcard)
                    {
                        if (IsWildCardMatch(search, lines[i], match_case))
                            results.Add(new SearchResult(path, i + 1, lines[i]));
                    }
                    // do normal string search; match case against each line and match whole word
                    else
                    {
                        line = match_case ? lines[i] : lines[i].ToLower();

					    if(line.Contains(wcs))
					    {
						    if(whole_word)
						    {
							    // Only plain spaces count as word boundaries. "a foo b" and "foo"
							    // alone match "foo", but "foo," or a tab before it does not.
							    if ((line == wcs) ||
							        (line.StartsWith(wcs + " ")) ||	// should find first word (search text first with tailing whitespace)
                                    (line.EndsWith(" " + wcs)) ||	// should find end word (search text last with leading whitespace)
							        (line.Contains(" " + wcs + " ")))	// should find center word (search text surrounded by whitespace)
								    results.Add(new SearchResult(path, i + 1, lines[i]));
						    }
						    else
                                results.Add(new SearchResult(path, i + 1, lines[i]));
					    }
				    }
			    }
            }

			return results;
		}

        /// <summary>
        /// Returns null for an empty term, a missing file or no matches, so callers only need the
        /// null and count checks. Regex mode wins over wildcard, and wildcard wins over whole-word
        /// inside _SearchText.
        /// </summary>
        private List<SearchResult> _SearchItem(ProjectFileItem p, string search, bool match_case, bool whole_word, bool wildcard, bool regex, bool rexnl)
        {
            if (!string.IsNullOrEmpty(search) && System.IO.File.Exists(p.FilePath))
            {
                List<SearchResult> results;

                if (regex)
                {
                    results = _SearchRegex(p.FilePath, search, match_case, rexnl);
                }
                else
                    results = _SearchText(p.FilePath, search, match_case, wildcard, whole_word);

                if (results.Count > 0)
                    return results;
            }

            return null;
        }

		#region Event Handling
        private void SearchForm_Shown(object sender, EventArgs e)
        {
        }

        private void SearchForm_Activated(object sender, EventArgs e)
        {
            this.Opacity = 1;
        }

        private void SearchForm_Deactivate(object sender, EventArgs e)
        {
            this.Opacity = 0.5;
        }

        /// <summary>
        /// Closing stops any run and hides the form instead of disposing it, so the window and its
        /// results survive until it is shown again.
        /// </summary>
        private void SearchForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Stop();
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Wired to the form, the text box and the option checkboxes: Return starts a search and
        /// Escape stops it and hides the form.
        /// </summary>
        private void SearchForm_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    this.Start();
                    break;
                case Keys.Escape:
                    this.Stop();
                    this.Hide();
                    break;
            }
        }

        /// <summary>
        /// Only line nodes open a file: level 0 is a search root, level 1 a file and level 2 a
        /// matched line.
        /// </summary>
        private void c_TreeViewResults_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    TreeNode tn = this.c_TreeViewResults.SelectedNode;
                    if (tn != null && tn.Level > 1 && tn.Tag != null && tn.Tag is SearchResult)
                    {
                        SearchResult res = (SearchResult)(tn.Tag);
                        this._OpenInNpp(res.FilePath, res.Line);
                    }
                    break;
                case Keys.Escape:
                    this.Stop();
                    this.Hide();
                    break;
            }
        }

        private void c_ButtonOK_Click(object sender, EventArgs e)
        {
            this.Start();
        }

        /// <summary>
        /// The button is labelled "Close" while idle and "Cancel" during a run, as set by Start and
        /// _Complete; its text decides which action it takes.
        /// </summary>
        private void c_ButtonCancel_Click(object sender, EventArgs e)
        {
            if (this.c_ButtonCancel.Text == "Close")
            {
                this.Hide();
                return;
            }
            this.Stop();
        }

        /// <summary>
        /// Only the Enabled states change; the checked states stay as they are, and _SearchItem
        /// gives regex precedence over wildcard and whole-word.
        /// </summary>
        private void c_CheckBoxUseRegEx_CheckedChanged(object sender, EventArgs e)
        {
            this.c_CheckBoxUseWildcard.Enabled = !this.c_CheckBoxUseRegEx.Checked;
            this.c_CheckBoxWholeWord.Enabled = !this.c_CheckBoxUseRegEx.Checked;
            this.c_CheckBoxRegExNL.Enabled = this.c_CheckBoxUseRegEx.Checked;
        }

        private void c_CheckBoxUseWildcard_CheckedChanged(object sender, EventArgs e)
        {
            this.c_CheckBoxUseRegEx.Enabled = !this.c_CheckBoxUseWildcard.Checked;
            this.c_CheckBoxWholeWord.Enabled = !this.c_CheckBoxUseWildcard.Checked;
        }

        /// <summary>
        /// Climbs from the selection to its level-0 search root and expands that whole search.
        /// </summary>
        private void c_MenuExpand_Click(object sender, EventArgs e)
        {
            TreeNode tn = this.c_TreeViewResults.SelectedNode;

            if (tn != null)
            {
                // Tree Root Node
                while (tn.Level > 0)
                    tn = tn.Parent;

                tn.ExpandAll();
            }
        }

        private void c_MenuCollapse_Click(object sender, EventArgs e)
        {
            TreeNode tn = this.c_TreeViewResults.SelectedNode;

            if (tn != null)
            {
                // Tree Root Node
                while (tn.Level > 0)
                    tn = tn.Parent;

                // Passing false also collapses every node below the root.
                tn.Collapse(false);
            }
        }

        /// <summary>
        /// A file node's Text carries a count suffix, so its path is taken from ToolTipText.
        /// </summary>
        private void c_MenuOpen_Click(object sender, EventArgs e)
        {
            TreeNode tn = this.c_TreeViewResults.SelectedNode;

            // Open From Last Selection
            if (tn != null && tn.Level > 0)
            {
                if (tn.Level == 1)
                    this._OpenInNpp(tn.ToolTipText);
                else if (tn.Tag != null && tn.Tag is SearchResult)
                {
                    SearchResult res = (SearchResult)(tn.Tag);
                    this._OpenInNpp(res.FilePath, res.Line);
                }
            }
        }

        /// <summary>
        /// Opens every file node of the search that contains the selection, using the paths in
        /// their tooltips.
        /// </summary>
        private void c_MenuOpenAll_Click(object sender, EventArgs e)
        {
            TreeNode tn = this.c_TreeViewResults.SelectedNode;

            if (tn != null)
            {
                // Tree Root Node
                while (tn.Level > 0)
                    tn = tn.Parent;

                // Each File Node
                foreach (TreeNode t in tn.Nodes)
                    this._OpenInNpp(t.ToolTipText);
            }
        }

        private void c_MenuClearResults_Click(object sender, EventArgs e)
        {
            this.c_TreeViewResults.Nodes.Clear();
            // After clearing, no root exists until the next Start creates one. A running search
            // keeps its root and count, which it still fills and completes.
            if (this._run)
                return;
            this._search = null;
            this._scount = 0;
        }

        /// <summary>
        /// An empty tree shows no menu. Otherwise the node under the pointer is selected, because
        /// the menu handlers act on SelectedNode.
        /// </summary>
        private void c_MenuResults_Opening(object sender, CancelEventArgs e)
        {
            if (c_TreeViewResults.Nodes.Count == 0)
                e.Cancel = true;
            else
            {
                TreeNode tno = _GetMouseNode();
                if (tno != null)
                    this.c_TreeViewResults.SelectedNode = tno;
            }
        }

        private void c_TreeViewResults_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Level > 1 && e.Node.Tag != null && e.Node.Tag is SearchResult)
            {
                SearchResult res = (SearchResult)(e.Node.Tag);
                this._OpenInNpp(res.FilePath, res.Line);
            }
        }
        #endregion

        #region Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls and wires their events; the KeyUp handlers of the text
        /// box and checkboxes all route to SearchForm_KeyUp.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SearchForm));
            this.c_ButtonCancel = new Button();
            this.c_ButtonOK = new Button();
            this.c_CheckBoxWholeWord = new CheckBox();
            this.c_CheckBoxMatchCase = new CheckBox();
            this.c_CheckBoxUseRegEx = new CheckBox();
            this.c_TextBoxFind = new TextBox();
            this.c_LabelFindWhat = new Label();
            this.c_GroupBoxResults = new GroupBox();
            this.c_TreeViewResults = new TreeView();
            this.c_MenuResults = new ContextMenuStrip(this.components);
            this.c_MenuExpand = new ToolStripMenuItem();
            this.c_MenuCollapse = new ToolStripMenuItem();
            this.c_MenuSeparator = new ToolStripSeparator();
            this.c_MenuOpen = new ToolStripMenuItem();
            this.c_MenuOpenAll = new ToolStripMenuItem();
            this.c_MenuClearResults = new ToolStripMenuItem();
            this.c_GroupBoxOptions = new GroupBox();
            this.c_CheckBoxUseWildcard = new CheckBox();
            this.c_CheckBoxRegExNL = new CheckBox();
            this.c_LabelSrching = new Label();
            this.c_LabelFile = new Label();
            this.c_ToolTip = new ToolTip(this.components);
            this.c_GroupBoxResults.SuspendLayout();
            this.c_MenuResults.SuspendLayout();
            this.c_GroupBoxOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // c_ButtonCancel
            // 
            this.c_ButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.c_ButtonCancel.FlatStyle = FlatStyle.Flat;
            this.c_ButtonCancel.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.c_ButtonCancel.Location = new Point(411, 341);
            this.c_ButtonCancel.Name = "c_ButtonCancel";
            this.c_ButtonCancel.Size = new Size(75, 23);
            this.c_ButtonCancel.TabIndex = 11;
            this.c_ButtonCancel.Text = "Close";
            this.c_ButtonCancel.UseVisualStyleBackColor = true;
            this.c_ButtonCancel.Click += new EventHandler(this.c_ButtonCancel_Click);
            // 
            // c_ButtonOK
            // 
            this.c_ButtonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.c_ButtonOK.FlatStyle = FlatStyle.Flat;
            this.c_ButtonOK.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.c_ButtonOK.Location = new Point(492, 341);
            this.c_ButtonOK.Name = "c_ButtonOK";
            this.c_ButtonOK.Size = new Size(75, 23);
            this.c_ButtonOK.TabIndex = 10;
            this.c_ButtonOK.Text = "Search";
            this.c_ButtonOK.UseVisualStyleBackColor = true;
            this.c_ButtonOK.Click += new EventHandler(this.c_ButtonOK_Click);
            // 
            // c_CheckBoxWholeWord
            // 
            this.c_CheckBoxWholeWord.AutoSize = true;
            this.c_CheckBoxWholeWord.FlatStyle = FlatStyle.Flat;
            this.c_CheckBoxWholeWord.Location = new Point(162, 20);
            this.c_CheckBoxWholeWord.Name = "c_CheckBoxWholeWord";
            this.c_CheckBoxWholeWord.Size = new Size(148, 19);
            this.c_CheckBoxWholeWord.TabIndex = 2;
            this.c_CheckBoxWholeWord.Text = "Match whole word only";
            this.c_CheckBoxWholeWord.UseVisualStyleBackColor = true;
            this.c_CheckBoxWholeWord.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            // 
            // c_CheckBoxMatchCase
            // 
            this.c_CheckBoxMatchCase.AutoSize = true;
            this.c_CheckBoxMatchCase.FlatStyle = FlatStyle.Flat;
            this.c_CheckBoxMatchCase.Location = new Point(8, 20);
            this.c_CheckBoxMatchCase.Name = "c_CheckBoxMatchCase";
            this.c_CheckBoxMatchCase.Size = new Size(86, 19);
            this.c_CheckBoxMatchCase.TabIndex = 3;
            this.c_CheckBoxMatchCase.Text = "Match case";
            this.c_CheckBoxMatchCase.UseVisualStyleBackColor = true;
            this.c_CheckBoxMatchCase.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            // 
            // c_CheckBoxUseRegEx
            // 
            this.c_CheckBoxUseRegEx.AutoSize = true;
            this.c_CheckBoxUseRegEx.FlatStyle = FlatStyle.Flat;
            this.c_CheckBoxUseRegEx.Location = new Point(8, 70);
            this.c_CheckBoxUseRegEx.Name = "c_CheckBoxUseRegEx";
            this.c_CheckBoxUseRegEx.Size = new Size(150, 19);
            this.c_CheckBoxUseRegEx.TabIndex = 4;
            this.c_CheckBoxUseRegEx.Text = "Use regular expression";
            this.c_CheckBoxUseRegEx.UseVisualStyleBackColor = true;
            this.c_CheckBoxUseRegEx.CheckedChanged += new EventHandler(this.c_CheckBoxUseRegEx_CheckedChanged);
            this.c_CheckBoxUseRegEx.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            // 
            // c_TextBoxFind
            // 
            this.c_TextBoxFind.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.c_TextBoxFind.BorderStyle = BorderStyle.FixedSingle;
            this.c_TextBoxFind.Font = new Font("Consolas", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.c_TextBoxFind.Location = new Point(4, 27);
            this.c_TextBoxFind.Name = "c_TextBoxFind";
            this.c_TextBoxFind.Size = new Size(563, 22);
            this.c_TextBoxFind.TabIndex = 1;
            this.c_TextBoxFind.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            // 
            // c_LabelFindWhat
            // 
            this.c_LabelFindWhat.AutoSize = true;
            this.c_LabelFindWhat.Location = new Point(1, 9);
            this.c_LabelFindWhat.Margin = new Padding(0);
            this.c_LabelFindWhat.Name = "c_LabelFindWhat";
            this.c_LabelFindWhat.Size = new Size(63, 15);
            this.c_LabelFindWhat.TabIndex = 0;
            this.c_LabelFindWhat.Text = "Find what:";
            // 
            // c_GroupBoxResults
            // 
            this.c_GroupBoxResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.c_GroupBoxResults.Controls.Add(this.c_TreeViewResults);
            this.c_GroupBoxResults.Location = new Point(4, 158);
            this.c_GroupBoxResults.Name = "c_GroupBoxResults";
            this.c_GroupBoxResults.Size = new Size(563, 177);
            this.c_GroupBoxResults.TabIndex = 12;
            this.c_GroupBoxResults.TabStop = false;
            this.c_GroupBoxResults.Text = "Results:";
            // 
            // c_TreeViewResults
            // 
            this.c_TreeViewResults.BorderStyle = BorderStyle.FixedSingle;
            this.c_TreeViewResults.ContextMenuStrip = this.c_MenuResults;
            this.c_TreeViewResults.Dock = DockStyle.Fill;
            this.c_TreeViewResults.FullRowSelect = true;
            this.c_TreeViewResults.HideSelection = false;
            this.c_TreeViewResults.Location = new Point(3, 17);
            this.c_TreeViewResults.Name = "c_TreeViewResults";
            this.c_TreeViewResults.PathSeparator = ":";
            this.c_TreeViewResults.ShowNodeToolTips = true;
            this.c_TreeViewResults.Size = new Size(557, 157);
            this.c_TreeViewResults.TabIndex = 5;
            this.c_TreeViewResults.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.c_TreeViewResults_NodeMouseDoubleClick);
            this.c_TreeViewResults.KeyUp += new KeyEventHandler(this.c_TreeViewResults_KeyUp);
            // 
            // c_MenuResults
            // 
            this.c_MenuResults.Items.AddRange(new ToolStripItem[] {
                this.c_MenuExpand,
                this.c_MenuCollapse,
                this.c_MenuSeparator,
                this.c_MenuOpen,
                this.c_MenuOpenAll,
                this.c_MenuClearResults});
            this.c_MenuResults.Name = "c_MenuResults";
            this.c_MenuResults.Size = new Size(151, 120);
            this.c_MenuResults.Opening += new CancelEventHandler(this.c_MenuResults_Opening);
            // 
            // c_MenuExpand
            // 
            this.c_MenuExpand.Name = "c_MenuExpand";
            this.c_MenuExpand.Size = new Size(150, 22);
            this.c_MenuExpand.Text = "Expand All";
            this.c_MenuExpand.Click += new EventHandler(this.c_MenuExpand_Click);
            // 
            // c_MenuCollapse
            // 
            this.c_MenuCollapse.Name = "c_MenuCollapse";
            this.c_MenuCollapse.Size = new Size(150, 22);
            this.c_MenuCollapse.Text = "Collapse All";
            this.c_MenuCollapse.Click += new EventHandler(this.c_MenuCollapse_Click);
            // 
            // c_MenuSeparator
            // 
            this.c_MenuSeparator.Name = "c_MenuSeparator";
            this.c_MenuSeparator.Size = new Size(147, 6);
            // 
            // c_MenuOpen
            // 
            this.c_MenuOpen.Name = "c_MenuOpen";
            this.c_MenuOpen.Size = new Size(150, 22);
            this.c_MenuOpen.Text = "Open Selected";
            this.c_MenuOpen.Click += new EventHandler(this.c_MenuOpen_Click);
            // 
            // c_MenuOpenAll
            // 
            this.c_MenuOpenAll.Name = "c_MenuOpenAll";
            this.c_MenuOpenAll.Size = new Size(150, 22);
            this.c_MenuOpenAll.Text = "Open All";
            this.c_MenuOpenAll.Click += new EventHandler(this.c_MenuOpenAll_Click);
            // 
            // c_MenuClearResults
            // 
            this.c_MenuClearResults.Name = "c_MenuClearResults";
            this.c_MenuClearResults.Size = new Size(150, 22);
            this.c_MenuClearResults.Text = "Clear Results";
            this.c_MenuClearResults.Click += new EventHandler(this.c_MenuClearResults_Click);
            // 
            // c_GroupBoxOptions
            // 
            this.c_GroupBoxOptions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.c_GroupBoxOptions.Controls.Add(this.c_CheckBoxUseWildcard);
            this.c_GroupBoxOptions.Controls.Add(this.c_CheckBoxRegExNL);
            this.c_GroupBoxOptions.Controls.Add(this.c_CheckBoxWholeWord);
            this.c_GroupBoxOptions.Controls.Add(this.c_CheckBoxMatchCase);
            this.c_GroupBoxOptions.Controls.Add(this.c_CheckBoxUseRegEx);
            this.c_GroupBoxOptions.Location = new Point(4, 55);
            this.c_GroupBoxOptions.Name = "c_GroupBoxOptions";
            this.c_GroupBoxOptions.Size = new Size(563, 97);
            this.c_GroupBoxOptions.TabIndex = 13;
            this.c_GroupBoxOptions.TabStop = false;
            this.c_GroupBoxOptions.Text = "Options:";
            // 
            // c_CheckBoxUseWildcard
            // 
            this.c_CheckBoxUseWildcard.AutoSize = true;
            this.c_CheckBoxUseWildcard.FlatStyle = FlatStyle.Flat;
            this.c_CheckBoxUseWildcard.Location = new Point(8, 45);
            this.c_CheckBoxUseWildcard.Name = "c_CheckBoxUseWildcard";
            this.c_CheckBoxUseWildcard.Size = new Size(102, 19);
            this.c_CheckBoxUseWildcard.TabIndex = 6;
            this.c_CheckBoxUseWildcard.Text = "Use Wildcards";
            this.c_CheckBoxUseWildcard.UseVisualStyleBackColor = true;
            this.c_CheckBoxUseWildcard.CheckedChanged += new EventHandler(this.c_CheckBoxUseWildcard_CheckedChanged);
            this.c_CheckBoxUseWildcard.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            // 
            // c_CheckBoxRegExNL
            // 
            this.c_CheckBoxRegExNL.AutoSize = true;
            this.c_CheckBoxRegExNL.Enabled = false;
            this.c_CheckBoxRegExNL.FlatStyle = FlatStyle.Flat;
            this.c_CheckBoxRegExNL.Location = new Point(162, 70);
            this.c_CheckBoxRegExNL.Name = "c_CheckBoxRegExNL";
            this.c_CheckBoxRegExNL.Size = new Size(128, 19);
            this.c_CheckBoxRegExNL.TabIndex = 5;
            this.c_CheckBoxRegExNL.Text = ". matches newlines";
            this.c_CheckBoxRegExNL.UseVisualStyleBackColor = true;
            this.c_CheckBoxRegExNL.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            // 
            // c_LabelSrching
            // 
            this.c_LabelSrching.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.c_LabelSrching.AutoSize = true;
            this.c_LabelSrching.Location = new Point(9, 344);
            this.c_LabelSrching.Name = "c_LabelSrching";
            this.c_LabelSrching.Size = new Size(67, 15);
            this.c_LabelSrching.TabIndex = 6;
            this.c_LabelSrching.Text = "Looking at:";
            this.c_LabelSrching.Visible = false;
            // 
            // c_LabelFile
            // 
            this.c_LabelFile.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.c_LabelFile.Location = new Point(74, 344);
            this.c_LabelFile.Name = "c_LabelFile";
            this.c_LabelFile.Size = new Size(331, 15);
            this.c_LabelFile.TabIndex = 14;
            this.c_LabelFile.Visible = false;
            // 
            // SearchForm
            // 
            this.AutoScaleDimensions = new SizeF(7F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(572, 372);
            this.Controls.Add(this.c_LabelFile);
            this.Controls.Add(this.c_LabelSrching);
            this.Controls.Add(this.c_GroupBoxOptions);
            this.Controls.Add(this.c_GroupBoxResults);
            this.Controls.Add(this.c_TextBoxFind);
            this.Controls.Add(this.c_LabelFindWhat);
            this.Controls.Add(this.c_ButtonCancel);
            this.Controls.Add(this.c_ButtonOK);
            this.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new Size(278, 186);
            this.Name = "SearchForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Search Project";
            this.KeyUp += new KeyEventHandler(this.SearchForm_KeyUp);
            this.c_GroupBoxResults.ResumeLayout(false);
            this.c_MenuResults.ResumeLayout(false);
            this.c_GroupBoxOptions.ResumeLayout(false);
            this.c_GroupBoxOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region private class SearchResult
        /// <summary>
        /// One matched line: path, 1-based line number and the full line text. Text, "Line {n}:
        /// {line}", becomes the tree node's text. The values are fixed at construction; the empty
        /// constructor leaves them null and 0.
        /// </summary>
        private class SearchResult
        {
            public SearchResult()
            {
            }

            public SearchResult(string path, int line, string res)
            {
                this.FilePath = path;
                this.Line     = line;
                this.Result   = res;
                this.Text     = string.Format("Line {0}: {1}", this.Line, this.Result);
            }

            public string FilePath
            {
                get;
                private set;
            }

            public int Line
            {
                get;
                private set;
            }

            public string Result
            {
                get;
                private set;
            }

            public string Text
            {
                get;
                private set;
            }


            public override string ToString()
            {
                return this.Text;
            }
        }
        #endregion
    }
}
