/*
 * Shared helpers for the project tree view: a node comparer, byte-size formatting, expand and
 * collapse, path rewriting after a directory rename, edge scrolling, and shell or editor actions
 * on nodes. Most helpers read the node's Tag, which holds either a ProjectFile (the project root)
 * or a ProjectFileItem (a file, directory or virtual folder), and branch on that item's FileType.
 * NodeSorter keeps its order and sort type in static fields, so changing NodeSortOrder or
 * NodeSortType affects every sorter. The opening actions check the path on disk first, then start
 * a process, send a message to the host editor, or show a message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Diagnostics;

namespace NppPluginNET
{
    public static class Util
    {
        #region " Enums "
        /// <summary>
        /// Comparer for TreeNode objects. Nodes without a ProjectFileItem tag are placed against
        /// tagged nodes by that node's FileType. Directories and virtual folders come before
        /// everything else. Remaining ties are broken by NodeSortType and then by node text. Only
        /// the sort-key and text comparisons follow NodeSortOrder; the placement of untagged nodes
        /// and of directories stays the same in both orders.
        /// </summary>
        public class NodeSorter : IComparer
        {
            #region " Data "
            /// <summary>
            /// Static, so every NodeSorter instance shares one sort order. Change it only through
            /// NodeSortOrder so that m_neg and m_pos stay in step with it.
            /// </summary>
            static SortOrder m_ord = SortOrder.Normal;

            // Neg is used for inverting the result of the compare function
            // when using the reverse sort order
            static int m_neg = -1;
            /// <summary>
            /// Returned by the Size comparison when x is the smaller file. The NodeSortOrder setter
            /// keeps it the opposite sign of m_neg.
            /// </summary>
            static int m_pos = 1;

            /// <summary>
            /// Static and public. Its default is Extension, and the new value applies to every
            /// later Compare call.
            /// </summary>
            public static SortType NodeSortType = SortType.Extension;

            public enum SortOrder
            {
                Normal,
                Reverse
            }

            public enum SortType
            {
                Name,
                Extension,
                DateModified,
                Size
            }
            #endregion

            #region " Properties "
            /// <summary>
            /// The setter swaps the signs used by the Size comparison. In Normal order, m_neg is -1
            /// and m_pos is 1, which matches the initial field values.
            /// </summary>
            public static SortOrder NodeSortOrder
            {
                get
                {
                    return m_ord;
                }
                set
                {
                    m_ord = value;

                    if (m_ord == SortOrder.Normal)
                    {
                        m_neg = -1;
                        m_pos = 1;
                    }
                    else
                    {
                        m_neg = 1;
                        m_pos = -1;
                    }
                }
            }
            #endregion

            #region " Methods "
            /// <summary>
            /// Both arguments must be TreeNodes, because they are cast directly. A Tag that is not
            /// a ProjectFileItem is treated the same as a missing Tag.
            /// </summary>
            public int Compare(Object x, Object y)
            {
                ProjectFileItem px, py;

                // Null does not have a tag property
                TreeNode ntx = (TreeNode)x;
                TreeNode nty = (TreeNode)y;

                if (ntx.Tag != null && ntx.Tag is ProjectFileItem)
                    px = (ProjectFileItem)ntx.Tag;
                else
                    px = null;

                if (nty.Tag != null && nty.Tag is ProjectFileItem)
                    py = (ProjectFileItem)nty.Tag;
                else
                    py = null;

                bool xnull = (px == null);
                bool ynull = (py == null);

                // A do/while(false) loop is used so that each break jumps to the final text
                // comparison after the loop.
                do
                {
                    // Null is always at the end
                    if (xnull)
                    {
                        // Only x lacks an item here; mirrors the case below.
                        if (!ynull)
                            return (py.FileType == ProjectFileType.None ? -1 : 1);
                        break;
                    }
                    else if (ynull)
                    {
                        if (px.FileType == ProjectFileType.None)
                            return 1;
                        else
                            return -1;
                    }

                    // Virtual folders are grouped with real directories, so both sort ahead of
                    // files.
                    bool xdir = (px.FileType == ProjectFileType.Directory || px.FileType == ProjectFileType.Virtual);
                    bool ydir = (py.FileType == ProjectFileType.Directory || py.FileType == ProjectFileType.Virtual);

                    // Directories are before all other items
                    if (xdir || ydir)
                    {
                        // When both nodes are directories, the break skips the sort type and
                        // orders them by text.
                        if (xdir && !ydir)
                            return -1;
                        else if (!xdir && ydir)
                            return 1;
                        else if (xdir)
                            break;
                    }

                    // No directories, sort with sort type
                    switch (NodeSortType)
                    {
                        // Name sorting adds no key of its own here; the text comparison after the
                        // loop decides.
                        case SortType.Name:
                            break;
                        // Example: ".cs" against ".txt" returns a negative value in Normal order,
                        // so the .cs file comes first. In Reverse order the arguments are swapped,
                        // so it comes last.
                        case SortType.Extension:
                            {
                                string xx = Path.GetExtension(px.FilePath);
                                string yy = Path.GetExtension(py.FilePath);

                                if (xx != yy)
                                {
                                    if (m_ord == SortOrder.Normal)
                                        return string.Compare(xx, yy);
                                    else
                                        return string.Compare(yy, xx);
                                }
                            }
                            break;
                        // Example in Normal order: a 2000-byte x against a 10-byte y returns m_neg
                        // = -1, so larger files come first. Reverse order puts smaller files
                        // first.
                        case SortType.Size:
                            {
                                FileInfo fix = new FileInfo(px.FilePath);
                                FileInfo fiy = new FileInfo(py.FilePath);

                                if (fix.Length != fiy.Length)
                                {
                                    if (fix.Length > fiy.Length)
                                        return m_neg;
                                    else
                                        return m_pos;
                                }
                            }
                            break;
                        // Normal order compares y with x, so the newer file comes first. Reverse
                        // order puts the older file first.
                        case SortType.DateModified:
                            {
                                FileInfo fix = new FileInfo(px.FilePath);
                                FileInfo fiy = new FileInfo(py.FilePath);

                                if (fix.LastWriteTime != fiy.LastWriteTime)
                                {
                                    if (m_ord == SortOrder.Normal)
                                        return fiy.LastWriteTime.CompareTo(fix.LastWriteTime);
                                    else
                                        return fix.LastWriteTime.CompareTo(fiy.LastWriteTime);
                                }
                            }
                            // When the chosen key is equal for both nodes, control leaves the
                            // switch and the nodes are ordered by text.
                            break;
                    }
                }
                while (false);

                // If both items are the same extension and file, just sort by
                // name.
                if (m_ord == SortOrder.Reverse)
                    return string.Compare(nty.Text, ntx.Text);
                else
                    return string.Compare(ntx.Text, nty.Text);
            }

            #endregion

           }

        #endregion

        #region " Data "
        /// <summary>
        /// The Win32 vertical-scroll message that both scroll helpers send to the tree view's
        /// handle.
        /// </summary>
        private const uint WM_VSCROLL = 0x115;

        public const int CTRL_KEY = 8;

        /// <summary>
        /// Decimal units. DiskSpaceToString uses only the binary units declared below.
        /// </summary>
        public const uint KB = 1000;
        public const uint MB = 1000000;
        public const uint GB = 1000000000;
        public const ulong TB = 1000000000000;

        public const uint KiB = 1024;
        public const uint MiB = 1048576;
        public const uint GiB = 1073741824;
        public const ulong TiB = 1099511627776;
        
        /// <summary>
        /// The back color that RenameNodesRecursive gives a file or directory node whose path no
        /// longer exists.
        /// </summary>
        public static readonly Color InvalidColor = Color.FromArgb(255, 117, 117);
        /// <summary>
        /// Save-dialog filter made of description|pattern pairs. The project extension here matches
        /// the DefaultExt set by the save dialog.
        /// </summary>
        public static readonly string ProjectFileFilter = "NotePad++ Project View Files|*.nppproj|All Files|*.*";
        #endregion

        #region " Methods "
        /// <summary>
        /// Picks the largest binary unit that the value strictly exceeds and rounds to three
        /// decimals. Example: 1536 is greater than 1024, and 1536/1024 gives "1.5 KiB". Exactly
        /// 1024 is not strictly greater, so it stays "1024 B", and negative values stay in bytes.
        /// The decimal separator follows the current culture.
        /// </summary>
        public static string DiskSpaceToString(long diskSpace)
        {
            string postfix = "B";
            string value = Convert.ToString(diskSpace);

            if (diskSpace > GiB)
            {
                postfix = "GiB";
                value = Math.Round((decimal)((double)diskSpace / GiB), 3).ToString();
            }
            else if (diskSpace > MiB)
            {
                postfix = "MiB";
                value = Math.Round((decimal)((double)diskSpace / MiB), 3).ToString();
            }
            else if (diskSpace > KiB)
            {
                postfix = "KiB";
                value = Math.Round((decimal)((double)diskSpace / KiB), 3).ToString();
            }

            return value + " " + postfix;
        }

        /// <summary>
        /// With chld set, only the direct children are affected. Expanding opens each child and the
        /// node itself. Collapsing calls Collapse(true) on each child, which keeps the children's
        /// own descendants as they were and leaves t open. Without chld, the whole subtree is
        /// expanded, or t is collapsed together with all its descendants.
        /// </summary>
        public static void ExpandCollapseSelectedNode(TreeNode t, bool exp, bool chld)
        {
            if (chld)
            {
                if (exp)
                {
                    foreach (TreeNode n in t.Nodes)
                        n.Expand();

                    t.Expand();
                }
                else
                {
                    foreach (TreeNode n in t.Nodes)
                        n.Collapse(true);
                }
            }
            else
            {
                if (exp)
                    t.ExpandAll();
                else
                    t.Collapse(false);
            }
        }

        /// <summary>
        /// The Tag must be a ProjectFile or a ProjectFileItem; any other type makes the cast throw.
        /// Unlike GetNodeFileType, this does not check for null.
        /// </summary>
        public static string GetFilePathFromNode(TreeNode n)
        {
            if (n.Tag is ProjectFile)
                return ((ProjectFile)n.Tag).FilePath;
            else
                return ((ProjectFileItem)n.Tag).FilePath;
        }

        /// <summary>
        /// A null node, or a Tag that is not a ProjectFileItem, yields None. The IsNode helpers
        /// below depend on this.
        /// </summary>
        public static ProjectFileType GetNodeFileType(TreeNode n)
        {
            if (n != null && n.Tag is ProjectFileItem)
                return ((ProjectFileItem)n.Tag).FileType;
            else
                return ProjectFileType.None;
        }

        /// <summary>
        /// Counts the leaves under a list of items. An item with children adds its children's leaf
        /// count instead of itself, and an item without children adds 1. Example: a directory
        /// holding two files, plus one separate file, gives 2 + 1 = 3. An empty directory counts as
        /// a single leaf.
        /// </summary>
        private static uint _GetPropertyItemCount(List<ProjectFileItem> pi)
        {
            uint ret = 0;
            
            foreach (ProjectFileItem p in pi)
            {
                if(p.Items.Count > 0)
                    ret += _GetPropertyItemCount(p);
                else
                    ret += 1;
            }
            
            return ret;
        }

        /// <summary>
        /// Counts the leaves below pi without counting pi itself, so an item with no children
        /// returns 0.
        /// </summary>
        private static uint _GetPropertyItemCount(ProjectFileItem pi)
        {
            uint ret = 0;

            foreach (ProjectFileItem p in pi.Items)
            {
                if (p.Items.Count > 0)
                    ret += _GetPropertyItemCount(p);
                else
                    ret += 1;
            }

            return ret;
        }

        /// <summary>
        /// The project root shows its name, path and leaf count. A non-virtual item whose path
        /// exists opens the shell's properties sheet. A virtual folder has no disk path, so its
        /// message box shows the node's tree path instead.
        /// </summary>
        public static void GetProperties(TreeNode n)
        {
            if (n == null)
                return;

            if (n.Tag is ProjectFile)
            {
                ProjectFile pf = (ProjectFile)n.Tag;
                string s = string.Format("Name: {0}\r\nPath: {1}\r\nItems: {2}", 
                            pf.Name, 
                            pf.FilePath, 
                            _GetPropertyItemCount(pf.ProjectFileItems));

                MessageBox.Show(s, "Project Info", MessageBoxButtons.OK);
            }
            else
            {
                ProjectFileItem pi = (ProjectFileItem)n.Tag;

                if (pi.FileType != ProjectFileType.Virtual)
                {
                    if (Directory.Exists(pi.FilePath) || File.Exists(pi.FilePath))
                    {
                        Win32.SHELLEXECUTEINFO exinfo = new Win32.SHELLEXECUTEINFO();

                        // The struct size must be the marshalled size, as ShellExecuteEx requires.
                        exinfo.cbSize = Marshal.SizeOf(exinfo);
                        exinfo.lpVerb = "properties";
                        exinfo.lpFile = pi.FilePath;
                        exinfo.nShow = Win32.SW_SHOW;
                        exinfo.fMask = Win32.SEE_MASK_INVOKEIDLIST;

                        if (!Win32.ShellExecuteEx(ref exinfo))
                        {
                            // If the shell call fails, the error text is written only to standard
                            // error; no message box is shown.
                            Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                            Console.Error.WriteLine(ex.Message);
                        }
                    }
                    else
                        MessageBox.Show("Could not find the path: " + pi.FilePath, "Error", MessageBoxButtons.OK);
                }
                else
                {
                    string s = string.Format("Name: {0}\r\nPath: {1}\r\nItems: {2}",
                            pi.Name,
                            n.FullPath,
                            _GetPropertyItemCount(pi));

                    MessageBox.Show(s, "Virtual Directory Info", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Like the two helpers after it, this goes through GetNodeFileType, so a null node or a
        /// node without a ProjectFileItem tag gives false.
        /// </summary>
        public static bool IsNodeFileType(TreeNode n)
        {
            return (GetNodeFileType(n) == ProjectFileType.File);
        }

        public static bool IsNodeVFolder(TreeNode n)
        {
            return (GetNodeFileType(n) == ProjectFileType.Virtual);
        }

        public static bool IsNodeDirectory(TreeNode n)
        {
            return (GetNodeFileType(n) == ProjectFileType.Directory);
        }

        /// <summary>
        /// True only for the project root node, whose Tag is a ProjectFile rather than a
        /// ProjectFileItem.
        /// </summary>
        public static bool IsNodeProjectFile(TreeNode n)
        {
            return (n != null && n.Tag != null && n.Tag is ProjectFile);
        }

        public static bool IsNodeProjectFileItem(TreeNode n)
        {
            return (n != null && n.Tag != null && n.Tag is ProjectFileItem);
        }

        /// <summary>
        /// Walks the subtree after a directory rename and rewrites the paths of non-virtual items
        /// that start with odir to use ndir. Virtual folders take their node's FullPath instead.
        /// Recursion continues only below nodes tagged with a ProjectFileItem. When checkex is set,
        /// files and directories are recolored: nancolor if the path exists, InvalidColor if it
        /// does not.
        /// </summary>
        public static void RenameNodesRecursive(TreeNode t, string odir, string ndir, bool checkex, Color nancolor)
        {
            if (t != null && t.Tag != null && t.Tag is ProjectFileItem)
            {
                ProjectFileItem pi = (ProjectFileItem)t.Tag;

                if (pi.FileType != ProjectFileType.Virtual)
                {
                    // In case our filename exactly equals the 
                    // old directory
                    if (!string.IsNullOrEmpty(odir) &&
                        !string.IsNullOrEmpty(ndir) &&
                        pi.FilePath != ndir && 
                        pi.FilePath.StartsWith(odir))
                    {
                        // Example: with odir C:\a and ndir C:\b, C:\a\x.txt becomes C:\b\x.txt.
                        // The non-empty checks matter here, because an empty odir would match
                        // every path and String.Replace rejects an empty search string.
                        pi.FilePath = pi.FilePath.Replace(odir, ndir);
                        
                        // Update the tool tip text to the new path
                        t.ToolTipText = pi.FilePath;
                    }
                }
                else
                {
                    // Update any vfolders as well, this will solve some 
                    // problems that were taken care of by this function 
                    // prior to MSInvalidateNode
                    pi.FilePath = t.FullPath;
                    // FullPath joins the node texts with the tree's path separator, so this path
                    // tracks the folder's position in the tree.
                    t.ToolTipText = pi.FilePath;
                }

                if(checkex)
                {
                    switch(pi.FileType)
                    {
                        case ProjectFileType.File:
                            t.BackColor = (File.Exists(pi.FilePath) ? nancolor : InvalidColor);
                            break;
                        case ProjectFileType.Directory:
                            t.BackColor = (Directory.Exists(pi.FilePath) ? nancolor : InvalidColor);
                            break;
                    }
                }

                // Pass along any new node paths (sub directories or files)
                foreach (TreeNode nn in t.Nodes)
                    RenameNodesRecursive(nn, odir, ndir, checkex, nancolor);
            }
        }

        /// <summary>
        /// pt must already be in the tree's client coordinates. Within 20 pixels of the bottom the
        /// view scrolls one line down, and within 20 pixels of the top it sends a zero scroll
        /// request. Example: with a height of 300, Y = 290 scrolls down, Y = 10 takes the top
        /// branch, and Y = 150 does nothing.
        /// </summary>
        public static void ScrollTreeView(TreeView t, Point pt)
        {
            if ((pt.Y + 20) > t.Height)
            {
                Win32.SendMessage(t.Handle, WM_VSCROLL, Win32.SB_LINEDOWN, IntPtr.Zero);
            }
            else if (pt.Y < 20)
                Win32.SendMessage(t.Handle, WM_VSCROLL, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Same as ScrollTreeView, except that it takes a screen point and converts it to client
        /// coordinates first.
        /// </summary>
        public static void ScrollTreeViewPointToClient(TreeView t, Point mp)
        {
            Point pt = t.PointToClient(mp);

            if ((pt.Y + 20) > t.Height)
            {
                Win32.SendMessage(t.Handle, WM_VSCROLL, Win32.SB_LINEDOWN, IntPtr.Zero);
            }
            else if (pt.Y < 20)
                Win32.SendMessage(t.Handle, WM_VSCROLL, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Updates the item and the node together so that the name, label and tooltip stay
        /// consistent. It does not rename anything on disk.
        /// </summary>
        public static void SetNodePath(TreeNode t, ProjectFileItem pi, string newp, string newName)
        {
            pi.FilePath = newp;
            pi.Name = newName;
            t.Text = newName;
            t.ToolTipText = pi.FilePath;
        }

        /// <summary>
        /// A file is shown through explorer.exe with /select, while a directory path is passed
        /// directly to Process.Start. Virtual folders and nodes with a null Tag are ignored, and
        /// errors are reported in message boxes.
        /// </summary>
        public static void OpenInExplorer(TreeNode n)
        {
            //Open the file with explorer if possible if not
            //Then try to open the directory
            if (n.Tag != null)
            {
                string tpath;
                
                if((n.Tag is ProjectFile) || 
                    (n.Tag is ProjectFileItem && ((ProjectFileItem)n.Tag).FileType != ProjectFileType.Virtual))
                {
                    tpath = GetFilePathFromNode(n);

                    if (File.Exists(tpath))
                    {
                        try
                        {
                            // The path is quoted so that paths containing spaces reach explorer as
                            // a single argument.
                            System.Diagnostics.Process.Start("explorer.exe", string.Format("/select, \"{0}\"", tpath));
                        }
                        catch (Exception e)
                        {
                            string errs = @"There was an error opening the path ""{0}"" in the shell. This error may be moot if you canceled a system operation.

System error: ""{1}""";
                            MessageBox.Show(string.Format(errs, tpath, e.Message), "System error", MessageBoxButtons.OK);
                        }
                    }
                    else if (Directory.Exists(tpath))
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(tpath);
                        }
                        catch (Exception e)
                        {
                            string errs = @"There was an error opening the path ""{0}"" in the shell. This error may be moot if you canceled a system operation.

System error: ""{1}""";
                            MessageBox.Show(string.Format(errs, tpath, e.Message), "System error", MessageBoxButtons.OK);
                        }
                    }
                    else
                        MessageBox.Show("Could not find the path: " + tpath, "Path not found", MessageBoxButtons.OK);
                 }
            }
        }

        /// <summary>
        /// Uses the same gating as OpenInExplorer, but passes both files and directories directly
        /// to Process.Start rather than to explorer.exe.
        /// </summary>
        public static void OpenWithShell(TreeNode n)
        {
             if (n.Tag != null)
            {
                string tpath;

                if ((n.Tag is ProjectFile) ||
                    (n.Tag is ProjectFileItem && ((ProjectFileItem)n.Tag).FileType != ProjectFileType.Virtual))
                {
                    tpath = GetFilePathFromNode(n);

                    if (File.Exists(tpath))
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(tpath);
                        }
                        catch (Exception e)
                        {
                            string errs = @"There was an error running the file ""{0}"" in the shell. This error may be moot if you canceled a system operation.

System error: ""{1}""";
                            MessageBox.Show(string.Format(errs, tpath, e.Message), "System error", MessageBoxButtons.OK);
                        }
                    }
                    else if (Directory.Exists(tpath))
                    {
                        try
                        {
                            System.Diagnostics.Process.Start(tpath);
                        }
                        catch (Exception e)
                        {
                            string errs = @"There was an error opening the path ""{0}"" in the shell. This error may be moot if you canceled a system operation.

System error: ""{1}""";
                            MessageBox.Show(string.Format(errs, tpath, e.Message), "System error", MessageBoxButtons.OK);
                        }
                    }
                    else
                        MessageBox.Show("Could not find the path: " + tpath, "Path not found", MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// Applies only to non-virtual items; the project root's ProjectFile tag does not qualify.
        /// With isPath set, the parent directory is used, so a directory node opens its parent.
        /// Example: C:\p\a.txt with isPath builds /k cd /d "C:\p". A file without isPath builds /k
        /// "C:\p\a.txt", which cmd runs while keeping the window open.
        /// </summary>
        public static void OpenInCommandPrompt(TreeNode n, bool isPath)
        {
            // A virtual directory has no file path
            if (n.Tag != null &&
                n.Tag is ProjectFileItem && 
                ((ProjectFileItem)n.Tag).FileType != ProjectFileType.Virtual)
            {
                string tpath = GetFilePathFromNode(n);

                if (isPath)
                    tpath = new FileInfo(tpath).DirectoryName;

                if (File.Exists(tpath) || Directory.Exists(tpath))
                {
                    try
                    {
                        StringBuilder sb = new StringBuilder();

                        sb = sb.Append("/k ");

                        if (Directory.Exists(tpath))
                            sb = sb.Append("cd /d ");

                        sb = sb.Append("\"");
                        sb = sb.Append(tpath);
                        sb = sb.Append("\"");
                        
                        System.Diagnostics.Process.Start("cmd.exe", sb.ToString());
                    }
                    catch (Exception e)
                    {
                        string errs = @"There was an error opening the path ""{0}"" in the command prompt. This error may be moot if you canceled a system operation.

System error: ""{1}""";
                        MessageBox.Show(string.Format(errs, tpath, e.Message), "System error", MessageBoxButtons.OK);
                    }
                }
                else
                    MessageBox.Show("Could not find the path: " + tpath, "Path not found", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// An existing file is opened in the host first and the new-instance menu command is sent
        /// after it. Any other path falls back to OpenInExplorer, which handles directories or
        /// reports the missing path.
        /// </summary>
        public static void OpenInNewInstance(TreeNode n)
        {
            if (n != null)
            {
                string fp = GetFilePathFromNode(n);

                if (File.Exists(fp))
                {
                    Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DOOPEN, Win32.MAX_PATH, fp);
                    Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_MENUCOMMAND, 0, NppMenuCmd.IDM_VIEW_GOTO_NEW_INSTANCE);
                }
                else
                    OpenInExplorer(n);
            }
        }

        /// <summary>
        /// Files and directories are both sent to the host as open requests. A virtual folder
        /// recurses into its children, so everything beneath it, including nested virtual folders,
        /// gets opened. Other file types do nothing.
        /// </summary>
        public static void OpenItem(ProjectFileItem pfi)
        {
            switch (pfi.FileType)
            {
                case ProjectFileType.Directory:
                case ProjectFileType.File:
                    Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_DOOPEN, Win32.MAX_PATH, pfi.FilePath);
                    break;
                case ProjectFileType.Virtual:
                    foreach (ProjectFileItem pi in pfi.Items)
                        OpenItem(pi);
                    break;
            }
        }

        /// <summary>
        /// Only directories and files are checked on disk; other types keep dex true and go
        /// straight to OpenItem. A node marked as not found is restored to defaultColor only when
        /// its BackColor equals notFoundColor exactly.
        /// </summary>
        public static void OpenItem(TreeNode n, Color notFoundColor, Color defaultColor)
        {
            if (n != null && n.Tag != null && n.Tag is ProjectFileItem)
            {
                ProjectFileItem pfi = (ProjectFileItem)n.Tag;

                // Make sure the path exists, if we don't have a path for it, 
                // indicate the error in the UI
                bool dex = true;
                switch (pfi.FileType)
                {
                    case ProjectFileType.Directory:
                        dex = Directory.Exists(pfi.FilePath);
                        break;
                    case ProjectFileType.File:
                        dex = File.Exists(pfi.FilePath);
                        break;
                    default:
                        break;
                }

                if (dex)
                {
                    if (n.BackColor == notFoundColor)
                    {
                        n.BackColor = defaultColor;
                        n.ToolTipText = pfi.FilePath;
                    }

                    OpenItem(pfi);
                }
                else
                {
                    n.BackColor = notFoundColor;
                    n.ToolTipText = string.Format("{0} {1}", "Could not find path", pfi.FilePath);
                }
            }
        }
        #endregion
    }
}
