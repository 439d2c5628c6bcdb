/*
 * Shows one or more project files as a tree and keeps the tree, the project model and the disk in
 * step. Each root node's Tag holds a ProjectFile and every deeper node's Tag holds a
 * ProjectFileItem, so changes made in the tree are mirrored into the model lists and then saved
 * through _SaveProjectFile, which walks up to the root. A FileSystemWatcher per loaded project
 * turns outside changes to the project file into prompts on the UI thread. The m_mod, m_isdrag,
 * m_issort and m_checksort flags stop the form's own saves, drags, sorts and menu check changes
 * from re-entering those handlers. Ctrl-selection collects nodes in m_selected, and the context
 * menu and toolbar are rebuilt from the current selection before each use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;

namespace NppPluginNET
{
	public class ProjectForm : Form
	{
        #region Fields

        /// <summary>
        /// Designer-created container. The context menus and the image list are created with it, so
        /// Dispose(true) releases them along with it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip c_ContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem c_MenuRemove;
        private System.Windows.Forms.ImageList c_ImageList;
        /// <summary>
        /// Main tree. Root nodes are projects, keyed by project name. Every child node is keyed by
        /// its item's FilePath, and _AddItem, BufferChanged and the refresh code all rely on that
        /// key.
        /// </summary>
        private System.Windows.Forms.TreeView c_Tree;
        private System.Windows.Forms.ToolStripMenuItem c_MenuAdd;
        private System.Windows.Forms.ToolStripMenuItem c_MenuAddFile;
        private System.Windows.Forms.ToolStripMenuItem c_MenuAddFolder;
        private System.Windows.Forms.ToolStripMenuItem c_MenuProperties;
        private System.Windows.Forms.ToolStripMenuItem c_MenuRename;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSearch;
        private System.Windows.Forms.ToolStripMenuItem c_MenuExCol;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShell;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellOpenEx;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellOpenShell;
        private System.Windows.Forms.ToolStripMenuItem c_MenuAddVFldr;
        private System.Windows.Forms.ToolStripMenuItem c_MenuProjects;
        private System.Windows.Forms.ToolStripMenuItem c_MenuProjectsNew;
        private System.Windows.Forms.ToolStripMenuItem c_MenuProjectsAddExisting;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellOpenCmd;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellOpenCmdPath;
        private System.Windows.Forms.ToolStripMenuItem c_MenuExColExAll;
        private System.Windows.Forms.ToolStripMenuItem c_MenuExColExChildren;
        private System.Windows.Forms.ToolStripMenuItem c_MenuExColColAll;
        private System.Windows.Forms.ToolStripMenuItem c_MenuExColColChildren;
        private System.Windows.Forms.ToolStripMenuItem c_MenuRefresh;
        private System.Windows.Forms.ToolStripMenuItem c_MenuOpenItem;
        private System.Windows.Forms.ToolStripMenuItem c_MenuOpenInNewInstance;
        private System.Windows.Forms.ToolStripMenuItem c_MenuRelink;
        private System.Windows.Forms.SplitContainer c_SplitContainerMain;
        private System.Windows.Forms.ToolStrip c_ToolStripMain;
        private System.Windows.Forms.ToolStripButton c_ButtonRefreshCurrent;
        private System.Windows.Forms.ToolStripButton c_ButtonNewProject;
        private System.Windows.Forms.ToolStripButton c_ButtonAddExistingProject;
        private System.Windows.Forms.ToolStripSeparator c_SeperatorProj;
        private System.Windows.Forms.ToolStripButton c_ButtonAddVFldr;
        private System.Windows.Forms.ToolStripButton c_ButtonAddExistingFiles;
        private System.Windows.Forms.ToolStripButton c_ButtonAddExistingDirs;
        private System.Windows.Forms.ToolStripSeparator c_SeperatorAdd;
        private System.Windows.Forms.ToolStripSeparator c_SeperatorRefresh;
        private System.Windows.Forms.ToolStripButton c_ButtonExpandSelected;
        private System.Windows.Forms.ToolStripButton c_ButtonCollapseSelected;
        private System.Windows.Forms.ToolStripSeparator c_SeperatorExCol;
        private System.Windows.Forms.ToolStripButton c_ButtonOpen;
        private System.Windows.Forms.ToolStripButton c_ButtonOpenNewInstance;
        private System.Windows.Forms.ToolStripSeparator c_SeperatorOpen;
        private System.Windows.Forms.ToolStripButton c_ButtonSearch;
        private System.Windows.Forms.ToolStripButton c_ButtonRemove;
        private System.Windows.Forms.ToolStripButton c_ButtonRefreshProject;
        private System.Windows.Forms.ToolStripMenuItem c_MenuAddNewFSFile;
        private System.Windows.Forms.ToolStripMenuItem c_MenuAddNewFSFolder;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellDelete;
        private System.Windows.Forms.SplitContainer c_Split;
        /// <summary>
        /// Details view with exactly five rows (name, path, type, size, date). The m_info*
        /// properties address them by index 0 to 4, so the rows must keep that order.
        /// </summary>
        private System.Windows.Forms.ListView c_ListViewInfo;
        private System.Windows.Forms.ColumnHeader c_ColumnItem;
        private System.Windows.Forms.ColumnHeader c_ColumnValue;
        private System.Windows.Forms.ContextMenuStrip c_ContextMenuInfo;
        private System.Windows.Forms.ToolStripMenuItem c_MenuCopy;
        private System.Windows.Forms.ToolStripMenuItem c_MenuCopyAll;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellCopy;
        private System.Windows.Forms.ToolStripMenuItem c_MenuShellPaste;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSort;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSortName;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSortType;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSortDate;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSortSize;
        private System.Windows.Forms.ToolStripSeparator c_MenuSortSeparator;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSortOrdNorm;
        private System.Windows.Forms.ToolStripMenuItem c_MenuSortOrdRev;
        private System.Windows.Forms.ToolStripButton c_ButtonRecentProject;

        /// <summary>
        /// True only while _Sort runs c_Tree.Sort. Sorting can raise expand/collapse events, and
        /// this flag makes c_Tree_AfterExpandCollapse ignore them so folder icons are not toggled
        /// by a sort.
        /// </summary>
        private bool m_issort;
        /// <summary>
        /// Set around the form's own project saves and while a watcher event is handled.
        /// FileSystemWatcher_Changed and FileSystemWatcher_Renamed do nothing while it is true, so
        /// the form's own writes do not prompt for a reload.
        /// </summary>
        private bool m_mod;
        /// <summary>
        /// Re-entrancy guard for c_MenuSort_Click. That handler sets Checked on the other sort
        /// items, which raises CheckedChanged and calls it again.
        /// </summary>
        private bool m_checksort;
        /// <summary>
        /// Extensions (lower case) that already have an icon in c_ImageList. _AddFileExtension
        /// checks it so each key is added once.
        /// </summary>
        private List<string> m_exts = new List<string>();
        /// <summary>
        /// One watcher per loaded project. Each watches only that project's file. All are disabled
        /// when the form closes, and one is disposed when its project root goes through
        /// _RemoveNode.
        /// </summary>
        private List<FileSystemWatcher> m_watchers = new List<FileSystemWatcher>();

        /// <summary>
        /// Created on first search and set back to null when that window closes. _SearchNodes uses
        /// it to allow only one running search at a time.
        /// </summary>
        private SearchForm m_srchfrm;
        /// <summary>
        /// Created once in the constructor. _AddProject records newly added project paths here, and
        /// ShowRecentProjects shows it as a modal dialog.
        /// </summary>
        private RecentsForm m_recent;

        /// <summary>
        /// Nodes gathered by Ctrl-selection, each painted with SystemColors.Highlight. When it is
        /// non-empty, most commands act on these nodes instead of c_Tree.SelectedNode.
        /// _ClearSelected repaints them and empties the list.
        /// </summary>
        private List<TreeNode> m_selected = new List<TreeNode>();
        /// <summary>
        /// Nodes captured by Shell &gt; Copy. Shell &gt; Paste copies their paths on disk into the
        /// selected directory. A non-empty list is also what makes Paste appear in the context
        /// menu.
        /// </summary>
        private List<TreeNode> m_copy = new List<TreeNode>();

        //keep in synch with ContextMenuStrip
        private ToolStripItem[] m_menuAddItems;
        /// <summary>
        /// The three Shell arrays are the Shell submenu entries offered for a project root, an
        /// existing file item and an existing directory item. c_ContextMenuStrip_Opening adds them
        /// in the order given here.
        /// </summary>
        private ToolStripItem[] m_menuShellItemsPF; //project file
        private ToolStripItem[] m_menuShellItemsPFIF; //project file item file
        private ToolStripItem[] m_menuShellItemsPFID; //project file item directory

        //keep in synch with ToolStrip
        private ToolStripItem[] m_btnMultiSelect;
        /// <summary>
        /// The button sets shown for a multi-selection, a project root, a file item and any other
        /// item. _PopulateButtonsAfterNodeSelect appends them in this order after the fixed project
        /// buttons.
        /// </summary>
        private ToolStripItem[] m_btnPF; //project file
        private ToolStripItem[] m_btnPFF; //project file item file
        private ToolStripItem[] m_btnPFD; //project file item directory

        /// <summary>
        /// Holds e.Control from the last KeyDown, and every KeyUp clears it. BeforeSelect and
        /// AfterSelect add nodes to m_selected only while it is true.
        /// </summary>
        private bool m_ctrl;
        /// <summary>
        /// The node selected before the current one. It lets the first node of a Ctrl-click series
        /// join m_selected when the second node is clicked.
        /// </summary>
        private TreeNode m_old;

        /// <summary>
        /// The node the pointer last hovered over during a drag, and the time that hover began.
        /// DragOver expands the node once the same node has been hovered for more than 750 ms.
        /// </summary>
        private TreeNode m_lnode;
        private DateTime m_ldrag;
        /// <summary>
        /// Drag state recomputed on each DragOver: the node under the pointer, the node being
        /// dragged and the pointer position in tree coordinates.
        /// </summary>
        private TreeNode m_drag_to;
        private TreeNode m_drag_dragging;
        private Point m_drag_pt;
        /// <summary>
        /// Set in BeforeExpand and cleared in AfterExpandCollapse. While it is set, MouseDown does
        /// not change the selection, so clicking an expand glyph does not also select.
        /// </summary>
        private bool m_isexpand;
        /// <summary>
        /// True during a drag, and briefly while BufferChanged selects a node from code. The select
        /// handlers return early while it is set, and a Changed watcher prompt is skipped.
        /// </summary>
        private bool m_isdrag;

        #endregion

        #region Disposer

        /// <summary>
        /// Releases the designer container and its components before the base form disposes the
        /// controls. Watchers in m_watchers are not part of that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponents

        /// <summary>
        /// Designer layout. It builds every menu item and button and wires their Click handlers.
        /// The context menu gets its full item list here, but c_ContextMenuStrip_Opening strips and
        /// rebuilds that list each time it opens.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NppPluginNET.ProjectForm));
            this.c_ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.c_MenuProjects = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuProjectsNew = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuProjectsAddExisting = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShell = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellOpenEx = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellOpenShell = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellOpenCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellOpenCmdPath = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuShellDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuAddVFldr = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuAddFile = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuAddFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuAddNewFSFile = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuAddNewFSFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSort = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSortName = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSortType = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSortDate = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSortSize = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSortSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.c_MenuSortOrdNorm = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSortOrdRev = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuRefresh = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuRename = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuExCol = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuExColExAll = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuExColExChildren = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuExColColAll = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuExColColChildren = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuOpenItem = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuOpenInNewInstance = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuRelink = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.c_ImageList = new System.Windows.Forms.ImageList(this.components);
            this.c_Tree = new System.Windows.Forms.TreeView();
            this.c_SplitContainerMain = new System.Windows.Forms.SplitContainer();
            this.c_ToolStripMain = new System.Windows.Forms.ToolStrip();
            this.c_ButtonNewProject = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonRecentProject = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonAddExistingProject = new System.Windows.Forms.ToolStripButton();
            this.c_SeperatorProj = new System.Windows.Forms.ToolStripSeparator();
            this.c_ButtonAddVFldr = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonAddExistingFiles = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonAddExistingDirs = new System.Windows.Forms.ToolStripButton();
            this.c_SeperatorAdd = new System.Windows.Forms.ToolStripSeparator();
            this.c_ButtonRefreshCurrent = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonRefreshProject = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonSearch = new System.Windows.Forms.ToolStripButton();
            this.c_SeperatorRefresh = new System.Windows.Forms.ToolStripSeparator();
            this.c_ButtonOpen = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonOpenNewInstance = new System.Windows.Forms.ToolStripButton();
            this.c_SeperatorOpen = new System.Windows.Forms.ToolStripSeparator();
            this.c_ButtonExpandSelected = new System.Windows.Forms.ToolStripButton();
            this.c_ButtonCollapseSelected = new System.Windows.Forms.ToolStripButton();
            this.c_SeperatorExCol = new System.Windows.Forms.ToolStripSeparator();
            this.c_ButtonRemove = new System.Windows.Forms.ToolStripButton();
            this.c_Split = new System.Windows.Forms.SplitContainer();
            this.c_ListViewInfo = new System.Windows.Forms.ListView();
            this.c_ColumnItem = new System.Windows.Forms.ColumnHeader();
            this.c_ColumnValue = new System.Windows.Forms.ColumnHeader();
            this.c_ContextMenuInfo = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.c_MenuCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.c_MenuCopyAll = new System.Windows.Forms.ToolStripMenuItem();
            this.c_ContextMenuStrip.SuspendLayout();
            this.c_SplitContainerMain.Panel1.SuspendLayout();
            this.c_SplitContainerMain.Panel2.SuspendLayout();
            this.c_SplitContainerMain.SuspendLayout();
            this.c_ToolStripMain.SuspendLayout();
            this.c_Split.Panel1.SuspendLayout();
            this.c_Split.Panel2.SuspendLayout();
            this.c_Split.SuspendLayout();
            this.c_ContextMenuInfo.SuspendLayout();
            this.SuspendLayout();

            this.c_ContextMenuStrip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c_ContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuProjects,
            this.c_MenuShell,
            this.c_MenuAdd,
            this.c_MenuSort,
            this.c_MenuRefresh,
            this.c_MenuRename,
            this.c_MenuExCol,
            this.c_MenuOpenItem,
            this.c_MenuOpenInNewInstance,
            this.c_MenuSearch,
            this.c_MenuProperties,
            this.c_MenuRelink,
            this.c_MenuRemove});
            this.c_ContextMenuStrip.Name = "c_ContextMenuStrip";
            this.c_ContextMenuStrip.Size = new System.Drawing.Size(182, 290);

            this.c_MenuProjects.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuProjectsNew,
            this.c_MenuProjectsAddExisting});
            this.c_MenuProjects.Name = "c_MenuProjects";
            this.c_MenuProjects.Size = new System.Drawing.Size(181, 22);
            this.c_MenuProjects.Text = "Projects";

            this.c_MenuProjectsNew.Name = "c_MenuProjectsNew";
            this.c_MenuProjectsNew.Size = new System.Drawing.Size(168, 22);
            this.c_MenuProjectsNew.Text = "New Project";
            this.c_MenuProjectsNew.Click += new System.EventHandler(this.c_MenuProjectsNew_Click);

            this.c_MenuProjectsAddExisting.Name = "c_MenuProjectsAddExisting";
            this.c_MenuProjectsAddExisting.Size = new System.Drawing.Size(168, 22);
            this.c_MenuProjectsAddExisting.Text = "Add Existing Project";
            this.c_MenuProjectsAddExisting.Click += new System.EventHandler(this.c_MenuProjectsAddExisting_Click);

            this.c_MenuShell.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuShellOpenEx,
            this.c_MenuShellOpenShell,
            this.c_MenuShellOpenCmd,
            this.c_MenuShellOpenCmdPath,
            this.c_MenuShellCopy,
            this.c_MenuShellPaste,
            this.c_MenuShellDelete});
            this.c_MenuShell.Name = "c_MenuShell";
            this.c_MenuShell.Size = new System.Drawing.Size(181, 22);
            this.c_MenuShell.Text = "Shell";

            this.c_MenuShellOpenEx.Name = "c_MenuShellOpenEx";
            this.c_MenuShellOpenEx.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellOpenEx.Text = "Open In Explorer";
            this.c_MenuShellOpenEx.Click += new System.EventHandler(this.c_MenuShellOpenEx_Click);

            this.c_MenuShellOpenShell.Name = "c_MenuShellOpenShell";
            this.c_MenuShellOpenShell.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellOpenShell.Text = "Run In Shell";
            this.c_MenuShellOpenShell.Click += new System.EventHandler(this.c_MenuShellOpenShell_Click);

            this.c_MenuShellOpenCmd.Name = "c_MenuShellOpenCmd";
            this.c_MenuShellOpenCmd.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellOpenCmd.Text = "Open In Shell";
            this.c_MenuShellOpenCmd.Click += new System.EventHandler(this.c_MenuShellOpenCmd_Click);

            this.c_MenuShellOpenCmdPath.Name = "c_MenuShellOpenCmdPath";
            this.c_MenuShellOpenCmdPath.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellOpenCmdPath.Text = "Open Path In Shell";
            this.c_MenuShellOpenCmdPath.Click += new System.EventHandler(this.c_MenuShellOpenCmdPath_Click);

            this.c_MenuShellCopy.Name = "c_MenuShellCopy";
            this.c_MenuShellCopy.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellCopy.Text = "Copy";
            this.c_MenuShellCopy.Click += new System.EventHandler(this.c_MenuShellCopy_Click);

            this.c_MenuShellPaste.Name = "c_MenuShellPaste";
            this.c_MenuShellPaste.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellPaste.Text = "Paste";
            this.c_MenuShellPaste.Click += new System.EventHandler(this.c_MenuShellPaste_Click);

            this.c_MenuShellDelete.Name = "c_MenuShellDelete";
            this.c_MenuShellDelete.Size = new System.Drawing.Size(163, 22);
            this.c_MenuShellDelete.Text = "Delete";
            this.c_MenuShellDelete.Click += new System.EventHandler(this.c_MenuShellDelete_Click);

            this.c_MenuAdd.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuAddVFldr,
            this.c_MenuAddFile,
            this.c_MenuAddFolder,
            this.c_MenuAddNewFSFile,
            this.c_MenuAddNewFSFolder});
            this.c_MenuAdd.Name = "c_MenuAdd";
            this.c_MenuAdd.Size = new System.Drawing.Size(181, 22);
            this.c_MenuAdd.Text = "Add";

            this.c_MenuAddVFldr.Name = "c_MenuAddVFldr";
            this.c_MenuAddVFldr.Size = new System.Drawing.Size(164, 22);
            this.c_MenuAddVFldr.Text = "Virtual Folder";
            this.c_MenuAddVFldr.Click += new System.EventHandler(this.c_MenuAddVFldr_Click);

            this.c_MenuAddFile.Name = "c_MenuAddFile";
            this.c_MenuAddFile.Size = new System.Drawing.Size(164, 22);
            this.c_MenuAddFile.Text = "File(s)";
            this.c_MenuAddFile.ToolTipText = "Add existing file";
            this.c_MenuAddFile.Click += new System.EventHandler(this.c_MenuAddFile_Click);

            this.c_MenuAddFolder.Name = "c_MenuAddFolder";
            this.c_MenuAddFolder.Size = new System.Drawing.Size(164, 22);
            this.c_MenuAddFolder.Text = "Folder(s)";
            this.c_MenuAddFolder.ToolTipText = "Add a existing folder (recursive)";
            this.c_MenuAddFolder.Click += new System.EventHandler(this.c_MenuAddFolder_Click);

            this.c_MenuAddNewFSFile.Name = "c_MenuAddNewFSFile";
            this.c_MenuAddNewFSFile.Size = new System.Drawing.Size(164, 22);
            this.c_MenuAddNewFSFile.Text = "New File to Disk";
            this.c_MenuAddNewFSFile.Click += new System.EventHandler(this.c_MenuAddNewFSFile_Click);

            this.c_MenuAddNewFSFolder.Name = "c_MenuAddNewFSFolder";
            this.c_MenuAddNewFSFolder.Size = new System.Drawing.Size(164, 22);
            this.c_MenuAddNewFSFolder.Text = "New Folder to Disk";
            this.c_MenuAddNewFSFolder.Click += new System.EventHandler(this.c_MenuAddNewFSFolder_Click);

            this.c_MenuSort.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuSortName,
            this.c_MenuSortType,
            this.c_MenuSortDate,
            this.c_MenuSortSize,
            this.c_MenuSortSeparator,
            this.c_MenuSortOrdNorm,
            this.c_MenuSortOrdRev});
            this.c_MenuSort.Name = "c_MenuSort";
            this.c_MenuSort.Size = new System.Drawing.Size(181, 22);
            this.c_MenuSort.Text = "Sort By";

            this.c_MenuSortName.CheckOnClick = true;
            this.c_MenuSortName.Name = "c_MenuSortName";
            this.c_MenuSortName.Size = new System.Drawing.Size(140, 22);
            this.c_MenuSortName.Text = "Name";

            this.c_MenuSortType.CheckOnClick = true;
            this.c_MenuSortType.Checked = true;
            this.c_MenuSortType.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_MenuSortType.Name = "c_MenuSortType";
            this.c_MenuSortType.Size = new System.Drawing.Size(140, 22);
            this.c_MenuSortType.Text = "Type";

            this.c_MenuSortDate.CheckOnClick = true;
            this.c_MenuSortDate.Name = "c_MenuSortDate";
            this.c_MenuSortDate.Size = new System.Drawing.Size(140, 22);
            this.c_MenuSortDate.Text = "Date Modified";

            this.c_MenuSortSize.CheckOnClick = true;
            this.c_MenuSortSize.Name = "c_MenuSortSize";
            this.c_MenuSortSize.Size = new System.Drawing.Size(140, 22);
            this.c_MenuSortSize.Text = "Size";

            this.c_MenuSortSeparator.Name = "c_MenuSortSeparator";
            this.c_MenuSortSeparator.Size = new System.Drawing.Size(137, 6);

            this.c_MenuSortOrdNorm.Checked = true;
            this.c_MenuSortOrdNorm.CheckOnClick = true;
            this.c_MenuSortOrdNorm.CheckState = System.Windows.Forms.CheckState.Checked;
            this.c_MenuSortOrdNorm.Name = "c_MenuSortOrdNorm";
            this.c_MenuSortOrdNorm.Size = new System.Drawing.Size(140, 22);
            this.c_MenuSortOrdNorm.Text = "Normal";

            this.c_MenuSortOrdRev.CheckOnClick = true;
            this.c_MenuSortOrdRev.Name = "c_MenuSortOrdRev";
            this.c_MenuSortOrdRev.Size = new System.Drawing.Size(140, 22);
            this.c_MenuSortOrdRev.Text = "Reverse";

            this.c_MenuRefresh.Name = "c_MenuRefresh";
            this.c_MenuRefresh.Size = new System.Drawing.Size(181, 22);
            this.c_MenuRefresh.Text = "Refresh";
            this.c_MenuRefresh.Click += new System.EventHandler(this.c_MenuRefresh_Click);

            this.c_MenuRename.Name = "c_MenuRename";
            this.c_MenuRename.Size = new System.Drawing.Size(181, 22);
            this.c_MenuRename.Text = "Rename";
            this.c_MenuRename.Click += new System.EventHandler(this.c_MenuRename_Click);

            this.c_MenuExCol.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuExColExAll,
            this.c_MenuExColExChildren,
            this.c_MenuExColColAll,
            this.c_MenuExColColChildren});
            this.c_MenuExCol.Name = "c_MenuExCol";
            this.c_MenuExCol.Size = new System.Drawing.Size(181, 22);
            this.c_MenuExCol.Text = "Expand/Collapse";

            this.c_MenuExColExAll.Name = "c_MenuExColExAll";
            this.c_MenuExColExAll.Size = new System.Drawing.Size(155, 22);
            this.c_MenuExColExAll.Text = "Expand All";
            this.c_MenuExColExAll.Click += new System.EventHandler(this.c_MenuExColExAll_Click);

            this.c_MenuExColExChildren.Name = "c_MenuExColExChildren";
            this.c_MenuExColExChildren.Size = new System.Drawing.Size(155, 22);
            this.c_MenuExColExChildren.Text = "Expand Children";
            this.c_MenuExColExChildren.Click += new System.EventHandler(this.c_MenuExColExChildren_Click);

            this.c_MenuExColColAll.Name = "c_MenuExColColAll";
            this.c_MenuExColColAll.Size = new System.Drawing.Size(155, 22);
            this.c_MenuExColColAll.Text = "Collapse All";
            this.c_MenuExColColAll.Click += new System.EventHandler(this.c_MenuExColColAll_Click);

            this.c_MenuExColColChildren.Name = "c_MenuExColColChildren";
            this.c_MenuExColColChildren.Size = new System.Drawing.Size(155, 22);
            this.c_MenuExColColChildren.Text = "Collapse Children";
            this.c_MenuExColColChildren.Click += new System.EventHandler(this.c_MenuExColColChildren_Click);

            this.c_MenuOpenItem.Name = "c_MenuOpenItem";
            this.c_MenuOpenItem.Size = new System.Drawing.Size(181, 22);
            this.c_MenuOpenItem.Text = "Open";
            this.c_MenuOpenItem.Click += new System.EventHandler(this.c_MenuOpenItem_Click);

            this.c_MenuOpenInNewInstance.Name = "c_MenuOpenInNewInstance";
            this.c_MenuOpenInNewInstance.Size = new System.Drawing.Size(181, 22);
            this.c_MenuOpenInNewInstance.Text = "Open In New Instance";
            this.c_MenuOpenInNewInstance.Click += new System.EventHandler(this.c_MenuOpenInNewInstance_Click);

            this.c_MenuSearch.Name = "c_MenuSearch";
            this.c_MenuSearch.Size = new System.Drawing.Size(181, 22);
            this.c_MenuSearch.Text = "Search";
            this.c_MenuSearch.Click += new System.EventHandler(this.c_MenuSearch_Click);

            this.c_MenuProperties.Name = "c_MenuProperties";
            this.c_MenuProperties.Size = new System.Drawing.Size(181, 22);
            this.c_MenuProperties.Text = "Properties";
            this.c_MenuProperties.Click += new System.EventHandler(this.c_MenuProperties_Click);

            this.c_MenuRelink.Name = "c_MenuRelink";
            this.c_MenuRelink.Size = new System.Drawing.Size(181, 22);
            this.c_MenuRelink.Text = "Re-link";
            this.c_MenuRelink.Click += new System.EventHandler(this.c_MenuRelink_Click);

            this.c_MenuRemove.Name = "c_MenuRemove";
            this.c_MenuRemove.Size = new System.Drawing.Size(181, 22);
            this.c_MenuRemove.Text = "Remove";
            this.c_MenuRemove.Click += new System.EventHandler(this.c_MenuRemove_Click);

            this.c_ImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.c_ImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.c_ImageList.TransparentColor = System.Drawing.Color.Transparent;

            this.c_Tree.AllowDrop = true;
            this.c_Tree.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_Tree.ContextMenuStrip = this.c_ContextMenuStrip;
            this.c_Tree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_Tree.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c_Tree.HideSelection = false;
            this.c_Tree.ImageIndex = 0;
            this.c_Tree.ImageList = this.c_ImageList;
            this.c_Tree.Location = new System.Drawing.Point(0, 0);
            this.c_Tree.Name = "c_Tree";
            this.c_Tree.SelectedImageIndex = 0;
            this.c_Tree.ShowNodeToolTips = true;
            this.c_Tree.Size = new System.Drawing.Size(369, 208);
            this.c_Tree.TabIndex = 1;

            this.c_SplitContainerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_SplitContainerMain.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.c_SplitContainerMain.IsSplitterFixed = true;
            this.c_SplitContainerMain.Location = new System.Drawing.Point(0, 0);
            this.c_SplitContainerMain.Name = "c_SplitContainerMain";
            this.c_SplitContainerMain.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.c_SplitContainerMain.Panel1.Controls.Add(this.c_ToolStripMain);
            this.c_SplitContainerMain.Panel2.Controls.Add(this.c_Split);
            this.c_SplitContainerMain.Size = new System.Drawing.Size(369, 341);
            this.c_SplitContainerMain.SplitterDistance = 26;
            this.c_SplitContainerMain.TabIndex = 2;

            this.c_ToolStripMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_ToolStripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.c_ToolStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_ButtonNewProject,
            this.c_ButtonRecentProject,
            this.c_ButtonAddExistingProject,
            this.c_SeperatorProj,
            this.c_ButtonAddVFldr,
            this.c_ButtonAddExistingFiles,
            this.c_ButtonAddExistingDirs,
            this.c_SeperatorAdd,
            this.c_ButtonRefreshCurrent,
            this.c_ButtonRefreshProject,
            this.c_ButtonSearch,
            this.c_SeperatorRefresh,
            this.c_ButtonOpen,
            this.c_ButtonOpenNewInstance,
            this.c_SeperatorOpen,
            this.c_ButtonExpandSelected,
            this.c_ButtonCollapseSelected,
            this.c_SeperatorExCol,
            this.c_ButtonRemove});
            this.c_ToolStripMain.Location = new System.Drawing.Point(0, 0);
            this.c_ToolStripMain.Name = "c_ToolStripMain";
            this.c_ToolStripMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.c_ToolStripMain.Size = new System.Drawing.Size(369, 26);
            this.c_ToolStripMain.TabIndex = 0;
            this.c_ToolStripMain.Text = "Main Tools";

            this.c_ButtonNewProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonNewProject.Image = NppPluginNET.Properties.Resources.new_proj;
            this.c_ButtonNewProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonNewProject.Margin = new System.Windows.Forms.Padding(3, 1, 0, 2);
            this.c_ButtonNewProject.Name = "c_ButtonNewProject";
            this.c_ButtonNewProject.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonNewProject.Text = "New Project";
            this.c_ButtonNewProject.Click += new System.EventHandler(this.c_ButtonNewProject_Click);

            this.c_ButtonRecentProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonRecentProject.Image = NppPluginNET.Properties.Resources.recent_proj;
            this.c_ButtonRecentProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonRecentProject.Name = "c_ButtonRecentProject";
            this.c_ButtonRecentProject.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonRecentProject.Text = "Recent Projects";
            this.c_ButtonRecentProject.Click += new System.EventHandler(this.c_ButtonRecentProject_Click);

            this.c_ButtonAddExistingProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonAddExistingProject.Image = NppPluginNET.Properties.Resources.exist_proj;
            this.c_ButtonAddExistingProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonAddExistingProject.Name = "c_ButtonAddExistingProject";
            this.c_ButtonAddExistingProject.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonAddExistingProject.Text = "Add Existing Project";
            this.c_ButtonAddExistingProject.Click += new System.EventHandler(this.c_ButtonAddExistingProject_Click);

            this.c_SeperatorProj.Name = "c_SeperatorProj";
            this.c_SeperatorProj.Size = new System.Drawing.Size(6, 26);

            this.c_ButtonAddVFldr.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonAddVFldr.Image = NppPluginNET.Properties.Resources.add_vf;
            this.c_ButtonAddVFldr.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonAddVFldr.Name = "c_ButtonAddVFldr";
            this.c_ButtonAddVFldr.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonAddVFldr.Text = "Add Virtual Folder";
            this.c_ButtonAddVFldr.Click += new System.EventHandler(this.c_ButtonAddVFldr_Click);

            this.c_ButtonAddExistingFiles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonAddExistingFiles.Image = NppPluginNET.Properties.Resources.add_exfile;
            this.c_ButtonAddExistingFiles.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonAddExistingFiles.Name = "c_ButtonAddExistingFiles";
            this.c_ButtonAddExistingFiles.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonAddExistingFiles.Text = "Add Existing File(s)";
            this.c_ButtonAddExistingFiles.Click += new System.EventHandler(this.c_ButtonAddExistingFiles_Click);

            this.c_ButtonAddExistingDirs.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonAddExistingDirs.Image = NppPluginNET.Properties.Resources.add_exfold;
            this.c_ButtonAddExistingDirs.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonAddExistingDirs.Name = "c_ButtonAddExistingDirs";
            this.c_ButtonAddExistingDirs.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonAddExistingDirs.Text = "Add Existing Folder(s)";
            this.c_ButtonAddExistingDirs.Click += new System.EventHandler(this.c_ButtonAddExistingDirs_Click);

            this.c_SeperatorAdd.Name = "c_SeperatorAdd";
            this.c_SeperatorAdd.Size = new System.Drawing.Size(6, 26);

            this.c_ButtonRefreshCurrent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonRefreshCurrent.Image = NppPluginNET.Properties.Resources.refresh_cur;
            this.c_ButtonRefreshCurrent.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonRefreshCurrent.Name = "c_ButtonRefreshCurrent";
            this.c_ButtonRefreshCurrent.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonRefreshCurrent.Text = "Refresh Selected";
            this.c_ButtonRefreshCurrent.Click += new System.EventHandler(this.c_ButtonRefresh_Click);

            this.c_ButtonRefreshProject.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonRefreshProject.Image = NppPluginNET.Properties.Resources.refresh_proj;
            this.c_ButtonRefreshProject.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonRefreshProject.Name = "c_ButtonRefreshProject";
            this.c_ButtonRefreshProject.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonRefreshProject.Text = "Refresh Project";
            this.c_ButtonRefreshProject.Click += new System.EventHandler(this.c_ButtonRefreshProject_Click);

            this.c_ButtonSearch.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonSearch.Image = NppPluginNET.Properties.Resources.search;
            this.c_ButtonSearch.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonSearch.Name = "c_ButtonSearch";
            this.c_ButtonSearch.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonSearch.Text = "Search";
            this.c_ButtonSearch.Click += new System.EventHandler(this.c_ButtonSearch_Click);

            this.c_SeperatorRefresh.Name = "c_SeperatorRefresh";
            this.c_SeperatorRefresh.Size = new System.Drawing.Size(6, 26);

            this.c_ButtonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonOpen.Image = NppPluginNET.Properties.Resources.open;
            this.c_ButtonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonOpen.Name = "c_ButtonOpen";
            this.c_ButtonOpen.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonOpen.Text = "Open";
            this.c_ButtonOpen.Click += new System.EventHandler(this.c_ButtonOpen_Click);

            this.c_ButtonOpenNewInstance.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonOpenNewInstance.Image = NppPluginNET.Properties.Resources.new_instance;
            this.c_ButtonOpenNewInstance.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonOpenNewInstance.Name = "c_ButtonOpenNewInstance";
            this.c_ButtonOpenNewInstance.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonOpenNewInstance.Text = "Open in New Instance";
            this.c_ButtonOpenNewInstance.Click += new System.EventHandler(this.c_ButtonOpenNewInstance_Click);

            this.c_SeperatorOpen.Name = "c_SeperatorOpen";
            this.c_SeperatorOpen.Size = new System.Drawing.Size(6, 26);

            this.c_ButtonExpandSelected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonExpandSelected.Image = NppPluginNET.Properties.Resources.expand;
            this.c_ButtonExpandSelected.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonExpandSelected.Name = "c_ButtonExpandSelected";
            this.c_ButtonExpandSelected.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonExpandSelected.Text = "Expand Selected";
            this.c_ButtonExpandSelected.Click += new System.EventHandler(this.c_ButtonExpandSelected_Click);

            this.c_ButtonCollapseSelected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonCollapseSelected.Image = NppPluginNET.Properties.Resources.collapse;
            this.c_ButtonCollapseSelected.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonCollapseSelected.Name = "c_ButtonCollapseSelected";
            this.c_ButtonCollapseSelected.Size = new System.Drawing.Size(23, 23);
            this.c_ButtonCollapseSelected.Text = "Collapse Selected";
            this.c_ButtonCollapseSelected.Click += new System.EventHandler(this.c_ButtonCollapseSelected_Click);

            this.c_SeperatorExCol.Name = "c_SeperatorExCol";
            this.c_SeperatorExCol.Size = new System.Drawing.Size(6, 26);

            this.c_ButtonRemove.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.c_ButtonRemove.Image = NppPluginNET.Properties.Resources.remove;
            this.c_ButtonRemove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.c_ButtonRemove.Name = "c_ButtonRemove";
            this.c_ButtonRemove.Size = new System.Drawing.Size(23, 20);
            this.c_ButtonRemove.Text = "Remove";
            this.c_ButtonRemove.Click += new System.EventHandler(this.c_ButtonRemove_Click);

            this.c_Split.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_Split.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.c_Split.Location = new System.Drawing.Point(0, 0);
            this.c_Split.Name = "c_Split";
            this.c_Split.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.c_Split.Panel1.Controls.Add(this.c_Tree);
            this.c_Split.Panel1MinSize = 50;
            this.c_Split.Panel2.Controls.Add(this.c_ListViewInfo);
            this.c_Split.Panel2MinSize = 1;
            this.c_Split.Size = new System.Drawing.Size(369, 311);
            this.c_Split.SplitterDistance = 208;
            this.c_Split.SplitterWidth = 6;
            this.c_Split.TabIndex = 2;

            this.c_ListViewInfo.AutoArrange = false;
            this.c_ListViewInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.c_ListViewInfo.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.c_ColumnItem,
            this.c_ColumnValue});
            this.c_ListViewInfo.ContextMenuStrip = this.c_ContextMenuInfo;
            this.c_ListViewInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.c_ListViewInfo.FullRowSelect = true;
            this.c_ListViewInfo.GridLines = true;
            this.c_ListViewInfo.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.c_ListViewInfo.HideSelection = false;
            this.c_ListViewInfo.LabelWrap = false;
            this.c_ListViewInfo.Location = new System.Drawing.Point(0, 0);
            this.c_ListViewInfo.MultiSelect = false;
            this.c_ListViewInfo.Name = "c_ListViewInfo";
            this.c_ListViewInfo.ShowItemToolTips = true;
            this.c_ListViewInfo.Size = new System.Drawing.Size(369, 97);
            this.c_ListViewInfo.TabIndex = 0;
            this.c_ListViewInfo.UseCompatibleStateImageBehavior = false;
            this.c_ListViewInfo.View = System.Windows.Forms.View.Details;
            this.c_ColumnItem.Text = "Item";
            this.c_ColumnItem.Width = 120;
            this.c_ColumnValue.Text = "Value";
            this.c_ColumnValue.Width = 150;

            this.c_ContextMenuInfo.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.c_MenuCopy,
            this.c_MenuCopyAll});
            this.c_ContextMenuInfo.Name = "c_ContextMenuInfo";
            this.c_ContextMenuInfo.Size = new System.Drawing.Size(120, 48);

            this.c_MenuCopy.Name = "c_MenuCopy";
            this.c_MenuCopy.Size = new System.Drawing.Size(119, 22);
            this.c_MenuCopy.Text = "Copy";
            this.c_MenuCopy.Click += new System.EventHandler(this.c_MenuCopy_Click);

            this.c_MenuCopyAll.Name = "c_MenuCopyAll";
            this.c_MenuCopyAll.Size = new System.Drawing.Size(119, 22);
            this.c_MenuCopyAll.Text = "Copy All";
            this.c_MenuCopyAll.Click += new System.EventHandler(this.c_MenuCopyAll_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(369, 341);
            this.Controls.Add(this.c_SplitContainerMain);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
            this.Name = "ProjectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Notepad++ Project View";
            this.c_ContextMenuStrip.ResumeLayout(false);
            this.c_SplitContainerMain.Panel1.ResumeLayout(false);
            this.c_SplitContainerMain.Panel1.PerformLayout();
            this.c_SplitContainerMain.Panel2.ResumeLayout(false);
            this.c_SplitContainerMain.ResumeLayout(false);
            this.c_ToolStripMain.ResumeLayout(false);
            this.c_ToolStripMain.PerformLayout();
            this.c_Split.Panel1.ResumeLayout(false);
            this.c_Split.Panel2.ResumeLayout(false);
            this.c_Split.ResumeLayout(false);
            this.c_ContextMenuInfo.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        public bool IsDocked
        {
            get;
            set;
        }

        /// <summary>
        /// Value of row 0 (File Name). Setting an empty value also blanks the row's label, which
        /// hides the row's text. A non-empty value restores the label from Name, which the
        /// constructor set to the original label. c_MenuCopyAll_Click skips rows whose label is
        /// empty.
        /// </summary>
        private string m_infoName
        {
            get
            {
                return c_ListViewInfo.Items[0].SubItems[1].Text;
            }
            set
            {
                c_ListViewInfo.Items[0].SubItems[1].Text = value;
                // An empty value also empties the label, so the row looks blank rather than
                // showing a label with no value.
                if (String.IsNullOrEmpty(value))
                {
                    c_ListViewInfo.Items[0].Text = String.Empty;
                }
                else
                {
                    c_ListViewInfo.Items[0].Text = c_ListViewInfo.Items[0].Name;
                }
            }
        }

        /// <summary>
        /// Value of row 1 (Full Path), with the same rule of blanking the label on an empty value.
        /// </summary>
        private string m_infoPath
        {
            get
            {
                return c_ListViewInfo.Items[1].SubItems[1].Text;
            }
            set
            {
                c_ListViewInfo.Items[1].SubItems[1].Text = value;
                if (String.IsNullOrEmpty(value))
                {
                    c_ListViewInfo.Items[1].Text = String.Empty;
                }
                else
                {
                    c_ListViewInfo.Items[1].Text = c_ListViewInfo.Items[1].Name;
                }
            }
        }

        /// <summary>
        /// Value of row 2 (Type), with the same rule of blanking the label on an empty value.
        /// </summary>
        private string m_infoType
        {
            get
            {
                return c_ListViewInfo.Items[2].SubItems[1].Text;
            }
            set
            {
                c_ListViewInfo.Items[2].SubItems[1].Text = value;
                if (String.IsNullOrEmpty(value))
                {
                    c_ListViewInfo.Items[2].Text = String.Empty;
                }
                else
                {
                    c_ListViewInfo.Items[2].Text = c_ListViewInfo.Items[2].Name;
                }
            }
        }

        /// <summary>
        /// Value of row 3 (Size), with the same rule of blanking the label on an empty value.
        /// </summary>
        private string m_infoSize
        {
            get
            {
                return c_ListViewInfo.Items[3].SubItems[1].Text;
            }
            set
            {
                c_ListViewInfo.Items[3].SubItems[1].Text = value;
                if (String.IsNullOrEmpty(value))
                {
                    c_ListViewInfo.Items[3].Text = String.Empty;
                }
                else
                {
                    c_ListViewInfo.Items[3].Text = c_ListViewInfo.Items[3].Name;
                }
            }
        }

        /// <summary>
        /// Value of row 4 (Date Modified), with the same rule of blanking the label on an empty
        /// value.
        /// </summary>
        private string m_infoDate
        {
            get
            {
                return c_ListViewInfo.Items[4].SubItems[1].Text;
            }
            set
            {
                c_ListViewInfo.Items[4].SubItems[1].Text = value;
                if (String.IsNullOrEmpty(value))
                {
                    c_ListViewInfo.Items[4].Text = String.Empty;
                }
                else
                {
                    c_ListViewInfo.Items[4].Text = c_ListViewInfo.Items[4].Name;
                }
            }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Order matters. InitializeComponent must run first so the controls exist. The info rows
        /// must exist before any m_info property is used. The menu and button arrays must be built
        /// before _PopulateButtonsAfterNodeSelect, which adds from them.
        /// </summary>
        public ProjectForm()
        {
            this.InitializeComponent();
            m_recent = new RecentsForm();
       
            //FileInfoView
            c_ListViewInfo.Items.Add(new ListViewItem(new string[] {"File Name",""}));
            // Rows go in the order the m_info properties index: 0 name, 1 path, 2 type, 3 size, 4
            // date.
            c_ListViewInfo.Items.Add(new ListViewItem(new string[] {"Full Path", ""}));
            c_ListViewInfo.Items.Add(new ListViewItem(new string[] {"Type",""}));
            c_ListViewInfo.Items.Add(new ListViewItem(new string[] {"Size",""}));
            c_ListViewInfo.Items.Add(new ListViewItem(new string[] {"Date Modified",""}));

            //Set names
            for (int i = 0; i < c_ListViewInfo.Items.Count; ++i)
            {
                // Name keeps the label text permanently, because the m_info setters blank Text
                // whenever a value is empty and later need the label back.
                c_ListViewInfo.Items[i].Name = c_ListViewInfo.Items[i].Text;
            }

            //Common Imagery
            c_ImageList.Images.Add(ImgKey.Folder.Open, NppPluginNET.Properties.Resources.folder_open);
            // Folder and project icons live under fixed keys. File icons are added later under
            // their extension by _AddFileExtension, so an extension must never equal one of these
            // keys.
            c_ImageList.Images.Add(ImgKey.Folder.Closed, NppPluginNET.Properties.Resources.folder_close);
            c_ImageList.Images.Add(ImgKey.Project, NppPluginNET.Properties.Resources.ico);

            // Each array's items appear in this order when AddRange appends them to an emptied
            // menu, so reordering an array reorders the menu.
            m_menuAddItems = new ToolStripItem[5] { c_MenuAddVFldr, c_MenuAddFile, c_MenuAddFolder, c_MenuAddNewFSFile, c_MenuAddNewFSFolder };
            m_menuShellItemsPF = new ToolStripItem[3] { c_MenuShellOpenEx, c_MenuShellOpenCmdPath, c_MenuShellDelete };
            m_menuShellItemsPFIF = new ToolStripItem[6] { c_MenuShellOpenEx, c_MenuShellOpenShell, c_MenuShellOpenCmd, c_MenuShellOpenCmdPath, c_MenuShellCopy, c_MenuShellDelete };
            m_menuShellItemsPFID = new ToolStripItem[5] { c_MenuShellOpenEx, c_MenuShellOpenCmd, c_MenuShellOpenCmdPath, c_MenuShellCopy, c_MenuShellDelete };
            // Toolbar sets. _PopulateButtonsAfterNodeSelect removes every button listed in any of
            // these arrays before appending one set, so the same button may appear in several
            // sets.
            m_btnMultiSelect = new ToolStripItem[7] { c_SeperatorProj, c_ButtonRefreshCurrent, c_ButtonSearch, c_SeperatorRefresh, c_ButtonOpen, c_SeperatorOpen, c_ButtonRemove };
            m_btnPF = new ToolStripItem[11] { c_ButtonAddVFldr, c_ButtonAddExistingFiles, c_ButtonAddExistingDirs, c_SeperatorAdd, c_ButtonRefreshProject, c_ButtonSearch, c_SeperatorRefresh, c_ButtonExpandSelected, c_ButtonCollapseSelected, c_SeperatorExCol, c_ButtonRemove };
            m_btnPFF = new ToolStripItem[7] { c_ButtonRefreshProject, c_ButtonSearch, c_SeperatorRefresh, c_ButtonOpen, c_ButtonOpenNewInstance, c_SeperatorOpen, c_ButtonRemove };
            m_btnPFD = new ToolStripItem[14] { c_ButtonAddVFldr, c_ButtonAddExistingFiles, c_ButtonAddExistingDirs, c_SeperatorAdd, c_ButtonRefreshCurrent, c_ButtonRefreshProject, c_ButtonSearch, c_SeperatorRefresh, c_ButtonOpen, c_SeperatorOpen, c_ButtonExpandSelected, c_ButtonCollapseSelected, c_SeperatorExCol, c_ButtonRemove };

            // c_Tree.Sort uses this comparer. c_MenuSort_Click changes its static NodeSortType and
            // NodeSortOrder, which affects every later sort.
            c_Tree.TreeViewNodeSorter = new Util.NodeSorter();

            //Events
            c_Tree.AfterLabelEdit += new NodeLabelEditEventHandler(c_Tree_AfterLabelEdit);
            // Expand and collapse share one handler. It swaps the folder icon between its open and
            // closed form either way.
            c_Tree.AfterCollapse += new TreeViewEventHandler(c_Tree_AfterExpandCollapse);
            c_Tree.AfterExpand += new TreeViewEventHandler(c_Tree_AfterExpandCollapse);
            c_Tree.BeforeExpand += new TreeViewCancelEventHandler(c_Tree_BeforeExpand);
            c_Tree.DragDrop += new DragEventHandler(c_Tree_DragDrop);
            c_Tree.DragEnter += new DragEventHandler(c_Tree_DragEnter);
            c_Tree.DragOver += new DragEventHandler(c_Tree_DragOver);
            c_Tree.ItemDrag += new ItemDragEventHandler(c_Tree_ItemDrag);
            c_Tree.MouseClick += new MouseEventHandler(c_Tree_MouseClick);
            c_Tree.MouseDown += new MouseEventHandler(c_Tree_MouseDown);
            c_Tree.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(c_Tree_NodeMouseDoubleClick);
            c_Tree.KeyUp += new KeyEventHandler(c_Tree_KeyUp);
            c_Tree.KeyDown += new KeyEventHandler(c_Tree_KeyDown);
            c_Tree.BeforeSelect += new TreeViewCancelEventHandler(c_Tree_BeforeSelect);
            c_Tree.AfterSelect += new TreeViewEventHandler(c_Tree_AfterSelect);
            c_ContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(c_ContextMenuStrip_Opening);
            // The sort items react to CheckedChanged, not Click, so setting Checked from code also
            // calls c_MenuSort_Click. m_checksort keeps that from recursing.
            c_MenuSortName.CheckedChanged += new EventHandler(c_MenuSort_Click);
            c_MenuSortType.CheckedChanged += new EventHandler(c_MenuSort_Click);
            c_MenuSortDate.CheckedChanged += new EventHandler(c_MenuSort_Click);
            c_MenuSortSize.CheckedChanged += new EventHandler(c_MenuSort_Click);
            c_MenuSortOrdNorm.CheckedChanged += new EventHandler(c_MenuSort_Click);
            c_MenuSortOrdRev.CheckedChanged += new EventHandler(c_MenuSort_Click);
            // On closing, every loaded project is saved.
            FormClosing += new FormClosingEventHandler(this.ProjectForm_FormClosing);

            _InitToolTips();
            // With no node and an empty m_selected, only the new, recent and add-existing project
            // buttons remain on the toolbar.
            _PopulateButtonsAfterNodeSelect(null);
            _SetTheme();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Lets the user pick several project files. Each one is loaded on its own. Those that load
        /// are added to the tree and to the recent list. Those that fail are gathered as
        /// "path:error" lines and shown in a single message box, so one bad file does not stop the
        /// rest.
        /// </summary>
        public void AddExistingProjectFile()
        {
            _ClearSelected();
            var ofd = new OpenFileDialog();
            ofd.CheckFileExists = true;
            ofd.Filter = Util.ProjectFileFilter;
            ofd.Multiselect = true;
            ofd.RestoreDirectory = true;
            ofd.Title = "Select a file to add";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                ProjectFile pf = null;
                var fails = new List<string>();

                string err = null;
                foreach (var fn in ofd.FileNames)
                {
                    // Load returns null on success or an error text, and that return value alone
                    // decides the branch below.
                    pf = new ProjectFile(fn);
                    err = pf.Load();

                    if (err == null)
                        _AddProject(pf, true);
                    else
                        fails.Add(String.Format("{0}:{1}", pf.FilePath, err));
                }

                // For example, two failures give one message whose first line is the heading,
                // followed by one line per failed path and its error.
                if (fails.Count > 0)
                {
                    string msg = "The following project files could not be loaded: ";
                    foreach (var f in fails)
                    {
                        msg += Environment.NewLine + f;
                    }

                    MessageBox.Show(msg, "Load Error", MessageBoxButtons.OK);
                }
            }
        }

        public void AddNewProject()
        {
            _ShowCreateProject();
        }

        /// <summary>
        /// Loads one project by path and shows any load error as a warning. Unlike
        /// AddExistingProjectFile, it passes false and so does not add the path to the recent list.
        /// </summary>
        public void AddExistingProject(string path)
        {
            var pf = new ProjectFile(path);
            var fail = pf.Load();
            if (fail == null)
                _AddProject(pf, false);
            else
                MessageBox.Show(String.Format("{0}:{1}", pf.FilePath, fail), "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Selects the first node anywhere in the tree whose key equals path; item nodes are keyed
        /// by FilePath. It only acts when the file exists and no multi-selection is active.
        /// m_isdrag is raised around the assignment, so the select handlers return early and leave
        /// m_selected, the toolbar and the info pane untouched.
        /// </summary>
        public void BufferChanged(string path)
        {
            if (File.Exists(path) && m_selected.Count == 0)
            {
                TreeNode[] nodes = c_Tree.Nodes.Find(path, true);
                if (nodes.Length > 0)
                {
                    m_isdrag = true;
                    c_Tree.SelectedNode = nodes[0];
                    m_isdrag = false;
                }
            }
        }

        /// <summary>
        /// Shown modally, so this call returns only after the recent-projects window closes.
        /// </summary>
        public void ShowRecentProjects()
        {
            if (m_recent != null)
                m_recent.ShowDialog();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Menu items and toolbar buttons that run the same command share one ToolTips text. For
        /// example, New Project uses ProjNew in both the menu and the toolbar.
        /// </summary>
        private void _InitToolTips()
        {
            //Set up ToolTips
            c_MenuProjectsNew.ToolTipText = ToolTips.ProjNew;
            c_MenuProjectsAddExisting.ToolTipText = ToolTips.ProjExisting;
            c_MenuShellOpenEx.ToolTipText = ToolTips.ShellOpenEx;
            c_MenuShellOpenShell.ToolTipText = ToolTips.ShellRun;
            c_MenuShellOpenCmd.ToolTipText = ToolTips.ShellCmd;
            c_MenuShellOpenCmdPath.ToolTipText = ToolTips.ShellCmdPath;
            c_MenuShellDelete.ToolTipText = ToolTips.ShellDelete;
            c_MenuExColExAll.ToolTipText = ToolTips.ExAll;
            c_MenuExColExChildren.ToolTipText = ToolTips.ExChild;
            c_MenuExColColAll.ToolTipText = ToolTips.ColAll;
            c_MenuExColColChildren.ToolTipText = ToolTips.ColChild;
            c_MenuAddVFldr.ToolTipText = ToolTips.AddVFolder;
            c_MenuAddFile.ToolTipText = ToolTips.AddFiles;
            c_MenuAddFolder.ToolTipText = ToolTips.AddFolders;
            c_MenuAddNewFSFile.ToolTipText = ToolTips.AddNewFSFile;
            c_MenuAddNewFSFolder.ToolTipText = ToolTips.AddNewFSFolder;
            c_MenuOpenItem.ToolTipText = ToolTips.OpenItem;
            c_MenuOpenInNewInstance.ToolTipText = ToolTips.OpenNewInstance;
            c_MenuProperties.ToolTipText = ToolTips.Properties;
            c_MenuSearch.ToolTipText = ToolTips.Search;
            c_MenuRename.ToolTipText = ToolTips.Rename;
            c_MenuRelink.ToolTipText = ToolTips.Relink;
            c_MenuRemove.ToolTipText = ToolTips.Remove;
            c_ButtonNewProject.ToolTipText = ToolTips.ProjNew;
            c_ButtonAddExistingProject.ToolTipText = ToolTips.ProjExisting;
            c_ButtonAddVFldr.ToolTipText = ToolTips.AddVFolder;
            c_ButtonAddExistingFiles.ToolTipText = ToolTips.AddFiles;
            c_ButtonAddExistingDirs.ToolTipText = ToolTips.AddFolders;
            c_ButtonRefreshCurrent.ToolTipText = ToolTips.RefreshSelected;
            c_ButtonRefreshProject.ToolTipText = ToolTips.RefreshProj;
            c_ButtonExpandSelected.ToolTipText = ToolTips.ExAll;
            c_ButtonCollapseSelected.ToolTipText = ToolTips.ColAll;
            c_ButtonOpen.ToolTipText = ToolTips.OpenItem;
            c_ButtonOpenNewInstance.ToolTipText = ToolTips.OpenNewInstance;
            c_ButtonSearch.ToolTipText = ToolTips.Search;
            c_ButtonRemove.ToolTipText = ToolTips.Remove;
        }

        private void _SetTheme()
        {
        }

        /// <summary>
        /// Watchers are disabled before saving, so the saves below raise no reload prompts. Every
        /// root node's Tag is cast to ProjectFile, which relies on level 0 holding only projects.
        /// </summary>
        private void ProjectForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (var w in m_watchers)
                w.EnableRaisingEvents = false;

            foreach (TreeNode n in c_Tree.Nodes)
                ((ProjectFile)n.Tag).Save();
        }

        /// <summary>
        /// Acts only on c_Tree.SelectedNode. A Ctrl multi-selection is ignored here, unlike in
        /// _OpenItem.
        /// </summary>
        private void _OpenNewInstance()
        {
            if (c_Tree.SelectedNode != null)
            {
                Util.OpenInNewInstance(c_Tree.SelectedNode);
            }
            else
            {
                MessageBox.Show("Nothing selected.", "Nothing selected", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// The multi-selection takes precedence over the single selected node. Each node is handed
        /// to Util.OpenItem together with the invalid color and the tree's normal back color.
        /// </summary>
        private void _OpenItem()
        {
            if (m_selected.Count > 0)
            {
                foreach (TreeNode t in m_selected)
                    Util.OpenItem(t, Util.InvalidColor, c_Tree.BackColor);
            }
            else if (c_Tree.SelectedNode != null)
            {
                Util.OpenItem(c_Tree.SelectedNode, Util.InvalidColor, c_Tree.BackColor);
            }
            else
            {
                MessageBox.Show("Nothing selected.", "Nothing selected", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Fills the info pane for t. Date and size are cleared first, and a file's date and size
        /// are written only when it exists on disk, so a missing item shows none.
        /// </summary>
        private void _PopulateFileInfoView(TreeNode t)
        {
            // Date and size are blanked up front, so a branch that finds no file on disk leaves
            // them empty.
            m_infoName = t.Text;
            m_infoDate = String.Empty;
            m_infoSize = String.Empty;

            // For a project, Size shows the count of top-level items, not the file size. For
            // example, a project with 3 root items shows "3 items".
            if (t.Tag is ProjectFile)
            {
                var f = new FileInfo(((ProjectFile)t.Tag).FilePath);

                m_infoPath = f.FullName;
                m_infoType = "Project File";
                if (f.Exists)
                {
                    m_infoDate = f.LastWriteTime.ToString();
                    m_infoSize = String.Format("{0} items", ((ProjectFile)t.Tag).ProjectFileItems.Count);
                }
            }
            else if (t.Tag is ProjectFileItem && ((ProjectFileItem)t.Tag).FileType != ProjectFileType.None)
            {
                switch (((ProjectFileItem)t.Tag).FileType)
                {
                    case NppPluginNET.ProjectFileType.File:
                        var f = new FileInfo(((ProjectFileItem)t.Tag).FilePath);

                        m_infoPath = f.FullName;
                        // Type is the extension followed by " File". For example, "notes.txt"
                        // gives ".txt File", and a file without an extension gives " File".
                        m_infoType = f.Extension + " File";
                        if (f.Exists)
                        {
                            m_infoDate = f.LastWriteTime.ToString();
                            m_infoSize = Util.DiskSpaceToString(f.Length);
                        }
                        break;

                    case ProjectFileType.Virtual:
                        // A virtual folder has no disk path, so the tree path is shown instead.
                        // For example, virtual folder "Src" under project "Demo" shows "Demo\Src"
                        // with the default separator. No date is shown.
                        m_infoPath = t.FullPath;
                        m_infoType = "Virtual Directory";
                        m_infoDate = String.Empty;
                        m_infoSize = String.Format("{0} items", ((ProjectFileItem)t.Tag).Items.Count);
                        break;

                    // This branch is reached by Directory items, which show their child count and
                    // the directory's date if it still exists.
                    default:
                        var d = new DirectoryInfo(((ProjectFileItem)t.Tag).FilePath);

                        m_infoPath = d.FullName;
                        m_infoType = "Directory";
                        if (d.Exists)
                        {
                            m_infoDate = d.LastWriteTime.ToString();
                        }
                        m_infoSize = String.Format("{0} items", ((ProjectFileItem)t.Tag).Items.Count);
                        break;
                }
            }
            else
            {
                // Any other Tag, such as an item of type None, leaves only the name filled in.
                m_infoPath = String.Empty;
                m_infoType = String.Empty;
                m_infoDate = String.Empty;
                m_infoSize = String.Empty;
            }

            // Widths follow the new contents, so long paths are not cut off.
            c_ListViewInfo.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }

        /// <summary>
        /// Only one search may run at a time. An idle search window is reused. Its scope is
        /// m_selected if that is non-empty, otherwise the selected node, otherwise the first root.
        /// </summary>
        private void _SearchNodes()
        {
            if (m_srchfrm != null && m_srchfrm.IsRunning)
            {
                MessageBox.Show("Search thread already running.", "Search already running", MessageBoxButtons.OK);
                return;
            }

            if (m_srchfrm == null)
            {
                m_srchfrm = new SearchForm();
                // The FormClosed hook stops the search and drops the reference, so the next call
                // builds a new window.
                m_srchfrm.FormClosed += _srchfrm_FormClosed;
            }

            if (m_selected.Count > 0)
            {
                m_srchfrm.SetSearch(m_selected);
            }
            else
            {
                m_srchfrm.SetSearch((c_Tree.SelectedNode == null ? c_Tree.Nodes[0] : c_Tree.SelectedNode));
            }

            m_srchfrm.Show();
            m_srchfrm.BringToFront();
        }

        /// <summary>
        /// Stops any running search, then clears m_srchfrm so _SearchNodes creates a fresh form
        /// next time.
        /// </summary>
        private void _srchfrm_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_srchfrm.Stop();
            m_srchfrm = null;
        }

        /// <summary>
        /// exp and chld are passed through to Util as given. The menu maps them as Expand All to
        /// (true,false), Expand Children to (true,true), Collapse All to (false,false) and Collapse
        /// Children to (false,true).
        /// </summary>
        private void _ExpandCollapseSelectedNode(bool exp, bool chld)
        {
            if (m_selected.Count > 0)
            {
                foreach (TreeNode t in m_selected)
                    Util.ExpandCollapseSelectedNode(t, exp, chld);

            }
            else if (c_Tree.SelectedNode != null)
            {
                Util.ExpandCollapseSelectedNode(c_Tree.SelectedNode, exp, chld);
            }
        }

        /// <summary>
        /// Returns the node that new items should go under. With nothing selected that is the first
        /// project, optionally after offering to create one, and null if there is still none. A
        /// file node gives its parent. A project, directory or virtual folder is returned
        /// unchanged.
        /// </summary>
        private TreeNode _GetValidatedNode(TreeNode o, bool create)
        {
            if (o == null)
            {
                if (create && c_Tree.Nodes.Count == 0)
                    _ShowCreateProject();

                if (c_Tree.Nodes.Count == 0)
                {
                    MessageBox.Show("You must have a project to add files to.", "Create project", MessageBoxButtons.OK);
                    return null;
                }

                // With no selection, items always go to the first project, even when several
                // projects are loaded.
                return c_Tree.Nodes[0];
            }
            else if (Util.IsNodeFileType(o))
            {
                // Files cannot contain items, so for example dropping onto "a.txt" inside folder
                // "Src" targets "Src".
                return o.Parent;
            }

            return o;
        }

        /// <summary>
        /// Converts the screen pointer to tree coordinates. Drop events report screen positions,
        /// and GetNodeAt needs client ones.
        /// </summary>
        private TreeNode _GetMouseNode()
        {
            return c_Tree.GetNodeAt(c_Tree.PointToClient(Control.MousePosition));
        }

        /// <summary>
        /// Wraps a path in a new ProjectFileItem before the shared add. For virtual folders the
        /// "path" is the folder name.
        /// </summary>
        private TreeNode _AddItem(TreeNode cnode, string path, ProjectFileType type, string ikey, string sikey, bool save)
        {
            var pi = new ProjectFileItem(path, type);
            return _AddItem(cnode, pi, ikey, sikey, save);
        }

        /// <summary>
        /// Adds pi under cnode in both the tree and the model, and returns the node. If cnode
        /// already has a child keyed by the same FilePath, that child is returned and nothing is
        /// added, which keeps duplicates out of the tree.
        /// </summary>
        private TreeNode _AddItem(TreeNode cnode, ProjectFileItem pi, string ikey, string sikey, bool save)
        {
            var nodes = cnode.Nodes.Find(pi.FilePath, false);
            if (nodes != null && nodes.Length > 0)
                return nodes[0];

            TreeNode t = cnode.Nodes.Add(pi.FilePath, pi.Name, ikey);
            t.SelectedImageKey = sikey;
            // A virtual item's tooltip is its tree path. A real item's tooltip is its disk path,
            // which the paste and drag code later read back as the destination path.
            t.ToolTipText = (pi.FileType == ProjectFileType.Virtual ? t.FullPath : pi.FilePath);
            t.Tag = pi;

            //Validate path
            switch (pi.FileType)
            {
                // Missing files and directories still get a node, painted with Util.InvalidColor,
                // and the tooltip states the missing path. The context menu offers Re-link for
                // such nodes.
                case ProjectFileType.File:
                    if (!File.Exists(pi.FilePath))
                    {
                        t.BackColor = Util.InvalidColor;
                        t.ToolTipText = String.Format("Could not find path {0}", pi.FilePath);
                    }
                    break;

                case ProjectFileType.Directory:
                    if (!Directory.Exists(pi.FilePath))
                    {
                        t.BackColor = Util.InvalidColor;
                        t.ToolTipText = String.Format("Could not find path {0}", pi.FilePath);
                    }
                    break;
            }

            //Add to parent list
            if (cnode.Level == 0)
            {
                // Contains prevents a second copy when rebuilding from a model that already holds
                // pi. Items are never added under a File parent.
                if (!((ProjectFile)cnode.Tag).ProjectFileItems.Contains(pi))
                    ((ProjectFile)cnode.Tag).ProjectFileItems.Add(pi);
            }
            else if (((ProjectFileItem)cnode.Tag).FileType != ProjectFileType.File)
            {
                if (!((ProjectFileItem)cnode.Tag).Items.Contains(pi))
                    ((ProjectFileItem)cnode.Tag).Items.Add(pi);
            }

            // save writes the whole project that cnode belongs to. Callers adding many items at
            // once pass false and save once afterwards.
            if (save)
                _SaveProjectFile(cnode);

            return t;
        }

        /// <summary>
        /// Returns the image-list key for path and adds the icon the first time that key is seen.
        /// Files are keyed by lower-case extension, and files without one share "._". A directory
        /// keeps its own extension as key, usually empty, but gets the closed-folder icon.
        /// </summary>
        private string _AddFileExtension(string path)
        {
            var ext = Path.GetExtension(path).ToLower();
            Bitmap img = null;

            if (Directory.Exists(path))
            {
                img = Win32.GetFolderIcon(Win32.IconSize.Small, Win32.FolderType.Closed).ToBitmap();
            }
            else
            {
                if (String.IsNullOrEmpty(ext))
                    ext = "._";

                img = Win32.GetFileIcon("C:\\test" + ext, Win32.IconSize.Small, false).ToBitmap();
            }

            // Only the first path with a given key supplies its icon, so two directories keyed by
            // the same extension share one image.
            if (!m_exts.Contains(ext))
            {
                c_ImageList.Images.Add(ext, img);
                m_exts.Add(ext);
            }

            return ext;
        }

        /// <summary>
        /// The same key serves as both normal and selected image, so the icon does not change on
        /// selection.
        /// </summary>
        private TreeNode _AddFile(TreeNode cnode, string path, bool save)
        {
            var ext = _AddFileExtension(path);
            return _AddItem(cnode, path, ProjectFileType.File, ext, ext, save);
        }

        /// <summary>
        /// Adds dir and then recurses into its subdirectories and files, so the node mirrors the
        /// disk tree at this moment. A missing dir becomes a single invalid node with no children.
        /// With save true, every nested add writes the project again.
        /// </summary>
        private TreeNode _AddFolder(TreeNode cnode, string dir, bool save)
        {
            TreeNode t = _AddItem(cnode, dir, ProjectFileType.Directory, ImgKey.Folder.Closed, ImgKey.Folder.Closed, save);

            if (Directory.Exists(dir))
            {
                foreach (string d in Directory.GetDirectories(dir))
                {
                    _AddFolder(t, d, save);
                }

                foreach (string f in Directory.GetFiles(dir))
                {
                    _AddFile(t, f, save);
                }
            }

            return t;
        }

        /// <summary>
        /// Rebuilds nodes from an existing model item without saving. Folders and virtual folders
        /// recurse into their stored Items rather than reading the disk.
        /// </summary>
        private TreeNode _AddProjectItem(TreeNode cnode, ProjectFileItem pi)
        {
            TreeNode t = null;

            if (pi.FileType != ProjectFileType.File)
            {
                t = _AddItem(cnode, pi, ImgKey.Folder.Closed, ImgKey.Folder.Closed, false);
                foreach (ProjectFileItem i in pi.Items)
                {
                    _AddProjectItem(t, i);
                    // Pumps pending messages after each child, so the window keeps repainting
                    // while a large project loads.
                    Application.DoEvents();
                }
            }
            else
            {
                var ext = _AddFileExtension(pi.FilePath);
                t = _AddItem(cnode, pi, ext, ext, false);
            }

            return t;
        }

        /// <summary>
        /// Adds project p as a new root, builds its items, sorts, expands it, starts watching its
        /// file and records it as recent if asked. If a root with the same FilePath already exists,
        /// that root is just selected and expanded and nothing else happens.
        /// </summary>
        private void _AddProject(ProjectFile p, bool addToRecent)
        {
            foreach (TreeNode t in c_Tree.Nodes)
            {
                if (t.Tag != null && ((ProjectFile)t.Tag).FilePath == p.FilePath)
                {
                    c_Tree.SelectedNode = t;
                    c_Tree.SelectedNode.Expand();
                    return;
                }
            }

            // The root is keyed by project name, not by path, so BufferChanged's path search never
            // matches a root.
            TreeNode pnode = c_Tree.Nodes.Add(p.Name, p.Name, ImgKey.Project, ImgKey.Project);
            pnode.Tag = p;
            pnode.ToolTipText = p.FilePath;

            // The wait cursor stays on only while the item nodes are built.
            Cursor = Cursors.WaitCursor;
            foreach (ProjectFileItem pi in p.ProjectFileItems)
            {
                _AddProjectItem(pnode, pi);
            }
            Cursor = Cursors.Default;

            _Sort();
            pnode.Expand();

            // The watcher covers the project file's directory, filtered to that one file name, so
            // only changes to the project file itself are reported.
            var fsw = new FileSystemWatcher(Path.GetDirectoryName(p.FilePath),
                Path.GetFileName(p.FilePath));
            fsw.IncludeSubdirectories = false;
            fsw.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite;
            fsw.Changed += FileSystemWatcher_Changed;
            fsw.Renamed += FileSystemWatcher_Renamed;
            fsw.Deleted += FileSystemWatcher_Deleted;
            fsw.Error += FileSystemWatcher_Error;
            fsw.EnableRaisingEvents = true;
            m_watchers.Add(fsw);

            if (addToRecent)
            {
                m_recent.AddRecent(p.FilePath);
            }
        }

        /// <summary>
        /// Copies or moves node onode into node_to and returns null on success or an error text.
        /// The first matching case decides: real-dir child into project or virtual (reference
        /// only); virtual into real dir (refused); virtual-to-virtual (model only); virtual child
        /// into real dir (disk); real dir to real dir (disk); anything else (model merge).
        /// </summary>
        private string _AddNodeToOtherNode(TreeNode node_to, TreeNode onode, bool move)
        {
            // Only item nodes are handled. Equal tooltips mean the source and the target point at
            // the same path or tree path, and then nothing happens.
            if (onode.Tag is ProjectFileItem && onode.ToolTipText != node_to.ToolTipText)
            {
                var pi = (ProjectFileItem)onode.Tag;
                var parent = onode.Parent;
                var parentIsProject = (parent.Tag is ProjectFile);
                var parentIsVirtual = (!parentIsProject && (parent.Tag is ProjectFileItem && ((ProjectFileItem)parent.Tag).FileType == ProjectFileType.Virtual));
                var destIsProject = (node_to.Tag is ProjectFile);
                var destIsVirtual = (!destIsProject && (node_to.Tag is ProjectFileItem && ((ProjectFileItem)node_to.Tag).FileType == ProjectFileType.Virtual));
                // True when node_to already has a child with the same FilePath, which means the
                // add would collide with an existing node.
                var sameFilePath = false;

                foreach (TreeNode n in node_to.Nodes)
                {
                    if (((ProjectFileItem)n.Tag).FilePath == pi.FilePath)
                    {
                        sameFilePath = true;
                        break;
                    }
                }

                //If the parent is a real directory and destination is a project or virtual folder
                if (!parentIsProject && ((ProjectFileItem)onode.Parent.Tag).FileType == ProjectFileType.Directory &&
                    (destIsProject || ((ProjectFileItem)node_to.Tag).FileType == ProjectFileType.Virtual))
                {
                    // Dragging out of a real directory into a project or virtual folder only adds
                    // a reference. The source stays on disk and in its folder, even for a move,
                    // which matches DragOver showing Copy for this case.
                    _AddProjectItem(node_to, pi);
                    _SaveProjectFile(node_to);
                    return null;
                }

                //Block users from adding virtual DIRECTORIES to windows directories
                if (pi.FileType == ProjectFileType.Virtual &&
                    !destIsProject &&
                    ((ProjectFileItem)node_to.Tag).FileType == ProjectFileType.Directory)
                {
                    // A virtual folder has no disk path, so it cannot be placed inside a real
                    // directory.
                    return "Virtual Directories can only be added to Projects or other Virtual Directories.";
                }

                //If sources parent is a virtual FILE/PROJECT
                if ((parentIsProject || parentIsVirtual) &&
                    (destIsProject || destIsVirtual))
                {
                    //let user know if the copy or move op will clobber existing files with the same path
                    var clobberOp = sameFilePath && move &&
                        MessageBox.Show("The source path exists in the destination. Remove source from parent?",
                        "Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

                    // A model-only move. The item leaves its old parent's list and tree, and that
                    // project is saved. When the path already exists at the target, this happens
                    // only if the user agreed to remove the source.
                    if (move)
                    {
                        //merge nodes if no clobbering will occur, or ignore clobbering
                        if (!sameFilePath || clobberOp)
                        {
                            if (parentIsProject)
                                ((ProjectFile)parent.Tag).ProjectFileItems.Remove(pi);
                            else
                                ((ProjectFileItem)parent.Tag).Items.Remove(pi);

                            onode.Remove();
                            _SaveProjectFile(parent);
                        }
                    }

                    // With a path collision, a copy adds nothing, and a move re-adds only after
                    // the user confirmed. Otherwise the item is added under node_to and that
                    // project is saved.
                    if (!sameFilePath || clobberOp)
                    {
                        _AddProjectItem(node_to, pi);
                        _SaveProjectFile(node_to);
                    }

                    return null;
                }

                //If source is a virtual FILE/PROJECT (only file can hit this if)
                if ((parentIsVirtual || parentIsProject) &&
                    !destIsProject && ((ProjectFileItem)node_to.Tag).FileType == ProjectFileType.Directory)
                {
                    //Get dest path info
                    var dest = ((ProjectFileItem)node_to.Tag).FilePath;
                    // The target path keeps the source name. For example, "C:\a\x.txt" dropped on
                    // directory "C:\b" gives "C:\b\x.txt".
                    var dpath = Path.Combine(dest, Path.GetFileName(pi.FilePath));

                    //Validate path
                    if (dpath == pi.FilePath)
                    {
                        return String.Format("Path already exists: {0}", dpath);
                    }

                    //if not already known
                    if (!sameFilePath)
                    {
                        //check up to global FS again
                        switch (pi.FileType)
                        {
                            case ProjectFileType.Directory:
                                sameFilePath = Directory.Exists(dpath);
                                break;

                            case ProjectFileType.File:
                                sameFilePath = File.Exists(dpath);
                                break;
                        }
                    }

                    // A copy to disk keeps the source item where it is. Only the new disk copy is
                    // added under node_to.
                    if (!move)
                    {
                        //copy virtual to fs
                        var canCopy = false;

                        switch (pi.FileType)
                        {
                            case ProjectFileType.Directory:
                                canCopy = !sameFilePath ||
                                    MessageBox.Show("The source name exists in the destination. Overwrite?",
                                    "Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

                                if (canCopy)
                                {
                                    try
                                    {
                                        // AllDialogs shows the shell's progress and conflict
                                        // dialogs. ThrowException turns a user cancel into an
                                        // exception, which the catch below separates from real
                                        // errors.
                                        Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                        // A short pause before the existence check. The folder is
                                        // added to the tree only if the target is there
                                        // afterwards.
                                        System.Threading.Thread.Sleep(100);
                                        if (Directory.Exists(dpath))
                                            _AddFolder(node_to, dpath, true);
                                    }
                                    catch (Exception e)
                                    {
                                        // An exception whose message contains "cancel" is taken as
                                        // the user's cancel and dropped. Any other becomes the
                                        // returned error.
                                        if (!e.Message.Contains("cancel"))
                                            return String.Format("Error copying path {0}: {1}", pi.FilePath, e.Message);
                                    }
                                }
                                return null;

                            case ProjectFileType.File:
                                canCopy = !sameFilePath ||
                                    MessageBox.Show("The source name exists in the destination. Overwrite?",
                                    "Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

                                if (canCopy)
                                {
                                    try
                                    {
                                        Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                        System.Threading.Thread.Sleep(100);
                                        if (File.Exists(dpath))
                                            _AddFile(node_to, dpath, true);
                                    }
                                    catch (Exception e)
                                    {
                                        if (!e.Message.Contains("cancel"))
                                            return String.Format("Error copying path {0}: {1}", pi.FilePath, e.Message);
                                    }
                                }
                                return null;
                        }
                    }
                    else
                    {
                        //move virtual to fs
                        if (pi.FileType != ProjectFileType.Virtual)
                        {
                            // A move with no collision asks for confirmation. The item is then
                            // detached and saved first, and only after that moved on disk and
                            // re-added under node_to.
                            if (!sameFilePath)
                            {
                                if (MessageBox.Show("The source's parent is virtual. Move source to new location on disk and remove from virtual parent?",
                                    "Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    if (parentIsProject)
                                        ((ProjectFile)parent.Tag).ProjectFileItems.Remove(pi);
                                    else
                                        ((ProjectFileItem)parent.Tag).Items.Remove(pi);

                                    onode.Remove();
                                    _SaveProjectFile(parent);

                                    if (pi.FileType == ProjectFileType.Directory)
                                    {
                                        try
                                        {
                                            Microsoft.VisualBasic.FileIO.FileSystem.MoveDirectory(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                            System.Threading.Thread.Sleep(100);
                                            if (Directory.Exists(dpath))
                                                _AddFolder(node_to, dpath, true);
                                        }
                                        catch (Exception e)
                                        {
                                            if (!e.Message.Contains("cancel"))
                                                return String.Format("Error moving path {0}: {1}", pi.FilePath, e.Message);
                                        }
                                    }
                                    else
                                    {
                                        try
                                        {
                                            Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                            System.Threading.Thread.Sleep(100);
                                            if (File.Exists(dpath))
                                                _AddFile(node_to, dpath, true);
                                        }
                                        catch (Exception e)
                                        {
                                            if (!e.Message.Contains("cancel"))
                                                return String.Format("Error moving path {0}: {1}", pi.FilePath, e.Message);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // If the target already has that path, nothing is moved on disk.
                                // The user may still drop the source item from its virtual parent.
                                if (MessageBox.Show("The source path exists in the destination. Remove source from parent?",
                                   "Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    if (parentIsProject)
                                        ((ProjectFile)parent.Tag).ProjectFileItems.Remove(pi);
                                    else
                                        ((ProjectFileItem)parent.Tag).Items.Remove(pi);

                                    onode.Remove();
                                    _SaveProjectFile(parent);
                                }
                            }

                            return null;
                        }
                    }
                }

                //If destination and source are both FS
                if (!parentIsProject && ((ProjectFileItem)parent.Tag).FileType == ProjectFileType.Directory && !destIsProject && ((ProjectFileItem)node_to.Tag).FileType == ProjectFileType.Directory)
                {
                    //Get dest path info
                    var dest = ((ProjectFileItem)node_to.Tag).FilePath;
                    // Same target-path rule as above: the destination directory plus the source's
                    // file name.
                    var dpath = Path.Combine(dest, Path.GetFileName(pi.FilePath));

                    //Validate path
                    if (dpath == pi.FilePath)
                    {
                        return String.Format("Path already exists: {0}", dpath);
                    }

                    //if not already known
                    if (!sameFilePath)
                    {
                        //check up to global FS again
                        switch (pi.FileType)
                        {
                            case ProjectFileType.Directory:
                                sameFilePath = Directory.Exists(dpath);
                                break;

                            case ProjectFileType.File:
                                sameFilePath = File.Exists(dpath);
                                break;
                        }
                    }

                    //Ask before overwriting an existing destination path
                    if (!sameFilePath || MessageBox.Show("The source path exists in the destination. Overwrite?",
                        "Confirm?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        //Move source to new global location; a copy leaves it where it is
                        if (move)
                        {
                            // For a move, the item is detached from its old parent and that
                            // project saved before the disk move. If the disk move then fails, the
                            // item is no longer in the old parent's list.
                            if (parentIsProject)
                                ((ProjectFile)parent.Tag).ProjectFileItems.Remove(pi);
                            else
                                ((ProjectFileItem)parent.Tag).Items.Remove(pi);

                            onode.Remove();
                            _SaveProjectFile(parent);
                        }

                        if (pi.FileType == ProjectFileType.Directory)
                        {
                            try
                            {
                                // One try block serves both operations. The error text uses "mov"
                                // or "copy" plus "ing", so for example a failed move reads "Error
                                // moving path ...".
                                if (move)
                                    Microsoft.VisualBasic.FileIO.FileSystem.MoveDirectory(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                else
                                    Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                System.Threading.Thread.Sleep(100);
                                if (Directory.Exists(dpath))
                                    _AddFolder(node_to, dpath, true);
                            }
                            catch (Exception e)
                            {
                                if (!e.Message.Contains("cancel"))
                                    return String.Format("Error {0}ing path {1}: {2}", (move ? "mov" : "copy"), pi.FilePath, e.Message);
                            }
                        }
                        else
                        {
                            try
                            {
                                if (move)
                                    Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                else
                                    Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(pi.FilePath, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                System.Threading.Thread.Sleep(100);
                                if (File.Exists(dpath))
                                    _AddFile(node_to, dpath, true);
                            }
                            catch (Exception e)
                            {
                                if (!e.Message.Contains("cancel"))
                                    return String.Format("Error {0}ing path {1}: {2}", (move ? "mov" : "copy"), pi.FilePath, e.Message);
                            }
                        }
                    }

                    return null;
                }

                //Merge src file/project into target virtual folder/file/project
                if (move)
                {
                    // Fallback: a plain model merge. A move detaches the source from its parent
                    // list and tree first, then the item is added under node_to and both projects
                    // are saved.
                    if (parent.Tag is ProjectFile)
                        ((ProjectFile)parent.Tag).ProjectFileItems.Remove(pi);
                    else
                        ((ProjectFileItem)parent.Tag).Items.Remove(pi);

                    onode.Remove();
                    _SaveProjectFile(parent);
                }

                _AddProjectItem(node_to, pi);
                _SaveProjectFile(node_to);
            }

            // Also the result when the guard at the top skipped everything.
            return null;
        }

        /// <summary>
        /// Repaints each multi-selected node with the tree's back color and empties the list. Call
        /// it before any action that should no longer work on the old multi-selection.
        /// </summary>
        private void _ClearSelected()
        {
            foreach (TreeNode t in m_selected)
                t.BackColor = c_Tree.BackColor;

            m_selected.Clear();
            m_selected.TrimExcess();
        }

        /// <summary>
        /// Detaches t from its parent's model list and optionally from the tree. Project roots
        /// (level 0) have no parent list, so for them the tree node is removed and their watcher
        /// released. The info pane is always cleared.
        /// </summary>
        private void _RemoveNode(TreeNode t, bool dotree, bool save, bool is_delete)
        {
            // Level 0 nodes are projects. Anything deeper holds a ProjectFileItem that must leave
            // its parent's model list.
            var isItem = (t != null && t.Level > 0);

            if (isItem)
            {
                var pi = (ProjectFileItem)t.Tag;

                if (t.Parent.Tag is ProjectFile)
                    ((ProjectFile)t.Parent.Tag).ProjectFileItems.Remove(pi);
                else
                    ((ProjectFileItem)t.Parent.Tag).Items.Remove(pi);
            }
            else if (t != null && t.Tag is ProjectFile)
            {
                // A project root's watcher goes with it, so an unloaded project is not reported.
                var fsw = m_watchers.Find(w => Path.Combine(w.Path, w.Filter) == ((ProjectFile)t.Tag).FilePath);
                if (fsw != null)
                {
                    m_watchers.Remove(fsw);
                    fsw.Dispose();
                }
            }

            // Saving happens before t.Remove, while t still has its parent chain, because
            // _SaveProjectFile walks up to find the root. A delete saves only for items, so a
            // project file just deleted from disk is not written again.
            if (save)
            {
                if (is_delete)
                {
                    if (isItem)
                        _SaveProjectFile(t);
                }
                else
                    _SaveProjectFile(t);
            }

            // TreeNode.Remove detaches the node from whichever parent holds it.
            if (dotree)
                t.Remove();

            // The info pane is blanked, since it may have been showing the node just removed.
            m_infoName = String.Empty;
            m_infoPath = String.Empty;
            m_infoType = String.Empty;
            m_infoDate = String.Empty;
            m_infoSize = String.Empty;
        }

        /// <summary>
        /// Returns true only when the user confirmed the delete and the path is gone afterwards. A
        /// path that is already missing gets no prompt and returns false. Virtual items match no
        /// case and also return false. Delete errors are shown, and the result comes from the
        /// existence check that follows.
        /// </summary>
        private bool _RemoveNodeFromDisk(TreeNode t)
        {
            var status = false;

            if (t != null)
            {
                var cap = "Confirm Delete?";
                var btns = MessageBoxButtons.YesNo;
                var icon = MessageBoxIcon.Warning;
                var result = DialogResult.Yes;
                var ts = (t.Tag is ProjectFile ? ((ProjectFile)t.Tag).FilePath : ((ProjectFileItem)t.Tag).FilePath);

                if (t.Tag is ProjectFile)
                {
                    if (File.Exists(ts) && MessageBox.Show(String.Format("Delete the project file {0} from disk?", ts), cap, btns, icon) == result)
                    {
                        try
                        {
                            File.Delete(ts);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(String.Format("Could not remove path {0}: {1}", ts, e.Message), "Path error", MessageBoxButtons.OK);
                        }

                        // The result is re-checked on disk rather than assumed from the absence of
                        // an exception.
                        status = !File.Exists(ts);
                    }
                }
                else
                {
                    switch (((ProjectFileItem)t.Tag).FileType)
                    {
                        case NppPluginNET.ProjectFileType.File:
                            if (File.Exists(ts) && MessageBox.Show(String.Format("Delete {0} from disk?", ts), cap, btns, icon) == result)
                            {
                                try
                                {
                                    File.Delete(ts);
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show(String.Format("Could not remove path {0}: {1}", ts, e.Message), "Path error", MessageBoxButtons.OK);
                                }

                                status = !File.Exists(ts);
                            }
                            break;

                        case ProjectFileType.Directory:
                            if (Directory.Exists(ts) && MessageBox.Show(String.Format("Delete the directory {0} and all of it's content from disk?", ts), cap, btns, icon) == result)
                            {
                                try
                                {
                                    // Recursive delete, which removes the directory's entire
                                    // contents.
                                    Directory.Delete(ts, true);
                                }
                                catch (Exception e)
                                {
                                    MessageBox.Show(String.Format("Could not remove path {0}: {1}", ts, e.Message), "Path error", MessageBoxButtons.OK);
                                }

                                status = !Directory.Exists(ts);
                            }
                            break;
                    }
                }
            }

            return status;
        }

        /// <summary>
        /// Removes the multi-selection or else the selected node. When is_delete is true, the
        /// general confirmation is skipped because _RemoveNodeFromDisk asks per path. If deleting a
        /// path fails, the user decides whether the node still leaves the project.
        /// </summary>
        private void _RemoveSelectedNode(bool is_delete)
        {
            var cap = "Confirm removal?";
            var btns = MessageBoxButtons.YesNo;
            bool goforth = true;
            bool isProj = false;
            string cont;

            if (m_selected.Count > 0)
            {
                cont = String.Format("Remove the {0} selected items?", m_selected.Count);

                // For example, three selected nodes give "Remove the 3 selected items?".
                if (is_delete || MessageBox.Show(cont, cap, btns) == DialogResult.Yes)
                {
                    foreach (var t in m_selected)
                    {
                        isProj = (t.Tag is ProjectFile);
                        goforth = true;

                        if (is_delete)
                        {
                            if (!_RemoveNodeFromDisk(t))
                            {
                                cont = "Could not remove " + (t.Tag is ProjectFile ? ((ProjectFile)t.Tag).FilePath :
                                    ((ProjectFileItem)t.Tag).FilePath) + " from disk." + Environment.NewLine +
                                    " Continue with removal from project?";
                                goforth = (MessageBox.Show(cont, cap, btns) == DialogResult.Yes);
                            }
                        }

                        // Projects are removed without saving (save=!isProj). Items save their
                        // project after leaving it.
                        if (goforth)
                            _RemoveNode(t, true, !isProj, is_delete);
                    }

                    _ClearSelected();
                }
            }
            else if (c_Tree.SelectedNode != null)
            {
                // The selected node. With none, as in an empty tree, nothing is removed.
                TreeNode n = c_Tree.SelectedNode;

                isProj = (n.Tag is ProjectFile);
                var name = (isProj ? ((ProjectFile)n.Tag).Name : ((ProjectFileItem)n.Tag).Name);
                var path = (isProj ? ((ProjectFile)n.Tag).FilePath : ((ProjectFileItem)n.Tag).FilePath);
                var format = "Remove " + (isProj ? "project {0}?" : "{0} from the project?");
                var question = String.Format(format, name);

                if (is_delete || MessageBox.Show(question, cap, btns) == DialogResult.Yes)
                {
                    if (is_delete)
                    {
                        if (!_RemoveNodeFromDisk(n))
                        {
                            question = "Could not remove " + path + " from disk." + Environment.NewLine + " Continue with removal "
                                + (isProj ? "of" : "from") + " project?";
                            goforth = (MessageBox.Show(question, cap, btns) == DialogResult.Yes);
                        }
                    }

                    if (goforth)
                        _RemoveNode(n, true, !isProj, is_delete);
                }
            }

            // Once the last project is gone, the toolbar drops back to the project-only buttons.
            if (c_Tree.Nodes.Count == 0)
                _PopulateButtonsAfterNodeSelect(null);
        }

        /// <summary>
        /// LabelEdit is switched on only for this edit. c_Tree_AfterLabelEdit switches it off
        /// again, so clicking a label never starts an edit by itself.
        /// </summary>
        private void _RenameSelectedNode()
        {
            TreeNode t = c_Tree.SelectedNode;

            if (t != null)
            {
                t.TreeView.Focus();
                c_Tree.LabelEdit = true;
                t.BeginEdit();
            }
        }

        /// <summary>
        /// Applies newName to t. A project gets a new Name and is saved. A real file or folder is
        /// renamed on disk in its own parent folder. A virtual folder changes only its name. The
        /// project is saved only if no rename error occurred, and the tree is re-sorted either way.
        /// </summary>
        private void _RenameNode(TreeNode t, string newName)
        {
            if (t == null)
                return;

            if (t.Tag is ProjectFile)
            {
                var pf = (ProjectFile)t.Tag;
                pf.Name = newName;
                t.Text = pf.Name;

                // m_mod surrounds the save, so the watcher does not treat this write as an outside
                // change. The tooltip is refreshed from FilePath only when Save reports success.
                m_mod = true;
                if (pf.Save())
                    t.ToolTipText = pf.FilePath;
                m_mod = false;
            }
            else
            {
                var pf = (ProjectFileItem)t.Tag;
                var stat = true;

                switch (pf.FileType)
                {
                    case ProjectFileType.File:
                    case ProjectFileType.Directory:
                        try
                        {
                            var parentFolder = new FileInfo(pf.FilePath).DirectoryName;
                            // The new name replaces the last path segment. For example,
                            // "C:\p\old.txt" renamed to "new.txt" becomes "C:\p\new.txt", and the
                            // same holds for directories.
                            var nfp = Path.Combine(parentFolder, newName);
                            var ofp = pf.FilePath;
                            if (pf.FileType == ProjectFileType.Directory)
                                System.IO.Directory.Move(pf.FilePath, nfp);
                            else
                                System.IO.File.Move(pf.FilePath, nfp);

                            // After a directory move, Util.RenameNodesRecursive is given the old
                            // and the new prefix for the child nodes.
                            Util.SetNodePath(t, pf, nfp, newName);
                            if (pf.FileType == ProjectFileType.Directory)
                                Util.RenameNodesRecursive(t, ofp, nfp, false, c_Tree.BackColor);
                        }
                        catch (Exception e)
                        {
                            stat = false;
                            MessageBox.Show(String.Format("Could not rename path {0}: {1}", pf.FilePath, e.Message), "Rename error", MessageBoxButtons.OK);
                        }
                        break;
                    case ProjectFileType.Virtual:
                        pf.Name = newName;
                        t.Text = newName;
                        t.ToolTipText = t.FullPath;
                        // A virtual folder's children are handed to Util.RenameNodesRecursive with
                        // no paths, since only tree paths changed.
                        Util.RenameNodesRecursive(t, null, null, false, c_Tree.BackColor);
                        break;
                }

                if (stat)
                    _SaveProjectFile(t);
            }

            _Sort();
        }

        /// <summary>
        /// Points a real item at a new path that the user picks. A file gets a file dialog and a
        /// directory gets a folder browser. The node's invalid color is cleared and the project
        /// saved. Virtual items and null nodes are ignored.
        /// </summary>
        private void _RelinkItem(TreeNode n)
        {
            if (n != null && n.Tag != null && n.Tag is ProjectFileItem && ((ProjectFileItem)n.Tag).FileType != ProjectFileType.Virtual)
            {
                var pf = (ProjectFileItem)n.Tag;

                if (pf.FileType == ProjectFileType.File)
                {
                    var ofd = new OpenFileDialog();
                    ofd.CheckFileExists = true;
                    ofd.Filter = "*|*";
                    ofd.Multiselect = false;
                    ofd.RestoreDirectory = true;
                    ofd.Title = "Select the new path of the file";

                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        Util.SetNodePath(n, pf, ofd.FileName, new FileInfo(ofd.FileName).Name);
                        n.BackColor = c_Tree.BackColor;

                        _SaveProjectFile(n);
                    }
                }
                else
                {
                    var fbd = new FolderBrowserDialog();
                    fbd.Description = "Select the path of the new folder";
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    fbd.ShowNewFolderButton = true;

                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        var oldp = pf.FilePath;
                        Util.SetNodePath(n, pf, fbd.SelectedPath, new DirectoryInfo(fbd.SelectedPath).Name);
                        n.BackColor = c_Tree.BackColor;
                        // The old path is kept before SetNodePath, so the descendants can be given
                        // both the old and the new prefix.
                        Util.RenameNodesRecursive(n, oldp, pf.FilePath, true, c_Tree.BackColor);

                        _SaveProjectFile(n);
                    }
                }
            }
        }

        /// <summary>
        /// Selects which nodes _RefreshItem reloads. The save flag is false for project roots,
        /// because those are reloaded from disk rather than written.
        /// </summary>
        private void _Refresh(RefreshType rt)
        {
            switch (rt)
            {
                case RefreshType.AllProjects:
                    foreach (TreeNode n in c_Tree.Nodes)
                        _RefreshItem(n, false);
                    break;

                case RefreshType.Current:
                    // With nothing selected, the first project is refreshed.
                    var c = (c_Tree.SelectedNode == null ? c_Tree.Nodes[0] : c_Tree.SelectedNode);
                    _RefreshItem(c, !(c.Tag is ProjectFile));
                    break;

                case RefreshType.Project:
                    if (c_Tree.SelectedNode != null && c_Tree.SelectedNode.Tag != null && c_Tree.SelectedNode.Tag is ProjectFile)
                    {
                        _RefreshItem(c_Tree.SelectedNode, false);
                        break;
                    }

                    // Walks up to the enclosing project root. If there is no selection, the first
                    // root is used.
                    TreeNode p = c_Tree.SelectedNode;
                    for (; p != null; p = p.Parent)
                        if (p.Tag is ProjectFile)
                            break;

                    if (p == null)
                        p = c_Tree.Nodes[0];

                    if (p.Tag is ProjectFile)
                        _RefreshItem(p, false);
                    else
                        MessageBox.Show(String.Format("Could not refresh {0}", p.Name), "Refresh Error", MessageBoxButtons.OK);
                    break;

                case RefreshType.Selected:
                    if (m_selected.Count > 0)
                    {
                        foreach (var s in m_selected)
                            _RefreshItem(s, !(s.Tag is ProjectFile));
                    }
                    else
                    {
                        var n = (c_Tree.SelectedNode == null ? c_Tree.Nodes[0] : c_Tree.SelectedNode);
                        _RefreshItem(n, !(n.Tag is ProjectFile));
                    }
                    break;

            }
        }

        /// <summary>
        /// Rebuilds n from its source and puts back whether it was expanded and selected. A project
        /// is reloaded from its file and its children rebuilt from the model. A directory is
        /// re-read from disk. A virtual folder refreshes each child. File items are left as they
        /// are.
        /// </summary>
        private void _RefreshItem(TreeNode n, bool save)
        {
            if (n != null && n.Tag != null)
            {
                var exp = n.IsExpanded;
                var sel = n.IsSelected;

                if (n.Tag is ProjectFile)
                {
                    ProjectFile pf = (ProjectFile)n.Tag;
                    var err = pf.Load();
                    if (err == null)
                    {
                        // Children are cleared only after Load succeeded, so a failed reload
                        // leaves the old tree in place.
                        n.Nodes.Clear();

                        foreach (ProjectFileItem pi in pf.ProjectFileItems)
                            _AddProjectItem(n, pi);

                        _Sort();

                        if (exp)
                            if (!n.IsExpanded)
                                n.Expand();

                        if (sel)
                            if (!n.IsSelected)
                                c_Tree.SelectedNode = n;
                    }
                    else
                        MessageBox.Show(String.Format("There was an error refreshing the project {0}{1}{2}", pf.Name, Environment.NewLine, err), "Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else if (n.Tag is ProjectFileItem)
                {
                    ProjectFileItem pf = (ProjectFileItem)n.Tag;

                    switch (pf.FileType)
                    {
                        case ProjectFileType.Directory:
                            TreeNode p = n.Parent;
                            if (p != null && p.Tag != null)
                            {
                                if (p.Tag is ProjectFile)
                                    ((ProjectFile)p.Tag).ProjectFileItems.Remove(pf);
                                else
                                    ((ProjectFileItem)p.Tag).Items.Remove(pf);

                                // The directory node is removed and rebuilt from disk. The rebuilt
                                // node is appended at the end, then moved back to the old index.
                                // For example, a node at index 2 of 5 is rebuilt at index 4 and
                                // reinserted at 2. In the model list the directory now comes last.
                                int index = n.Index;
                                p.Nodes.RemoveAt(index);
                                var nt = _AddFolder(p, pf.FilePath, false);
                                p.Nodes.RemoveAt(nt.Index);
                                p.Nodes.Insert(index, nt);

                                if (exp)
                                    if (!nt.IsExpanded)
                                        nt.Expand();

                                if (sel)
                                    if (!nt.IsSelected)
                                        c_Tree.SelectedNode = nt;

                                // The rebuild passed save=false, so the project is written once
                                // here if the caller asked for it.
                                if (save)
                                    _SaveProjectFile(nt);
                            }
                            else
                            {
                                // A directory with no usable parent only refreshes its children.
                                foreach (TreeNode t in n.Nodes)
                                    _RefreshItem(t, save);
                            }
                            break;

                        case ProjectFileType.Virtual:
                            foreach (TreeNode t in n.Nodes)
                                _RefreshItem(t, save);

                            if (exp)
                                if (!n.IsExpanded)
                                    n.Expand();

                            if (sel)
                                if (!n.IsSelected)
                                    c_Tree.SelectedNode = n;
                            break;
                    }
                }
            }
            else
                MessageBox.Show("Refresh error: cannot refresh null item.", "Refresh Error", MessageBoxButtons.OK);
        }

        /// <summary>
        /// Sorts the whole tree and scrolls the selection back into view. m_issort is raised while
        /// this runs, so the expand/collapse handler leaves icons alone.
        /// </summary>
        private void _Sort()
        {
            m_issort = true;
            c_Tree.Sort();
            if (c_Tree.SelectedNode != null)
                c_Tree.SelectedNode.EnsureVisible();
            m_issort = false;
        }

        /// <summary>
        /// Saves the project that n belongs to, found by walking up to the first ProjectFile tag.
        /// It returns false for a null node, a node with no project root, or a failed save. m_mod
        /// is raised around the write so the project's own watcher ignores it.
        /// </summary>
        private bool _SaveProjectFile(TreeNode n)
        {
            if (n == null) return false;
            ProjectFile pf = null;

            if (n.Tag is ProjectFile)
            {
                pf = (ProjectFile)n.Tag;
            }
            else
            {
                TreeNode p = n.Parent;
                for (; p != null; p = p.Parent)
                    if (p.Tag is ProjectFile)
                    {
                        pf = (ProjectFile)p.Tag;
                        break;
                    }
            }

            var ok = false;
            m_mod = true;
            if (pf != null)
                ok = pf.Save();
            m_mod = false;

            return ok;
        }

        /// <summary>
        /// Asks for a name and location and creates and saves a new project file. If the location
        /// is an existing directory, the file goes inside it, and ".nppproj" is added when the name
        /// has no extension. For example, "demo" in "C:\proj" gives "C:\proj\demo.nppproj".
        /// Otherwise the location is used as the full path.
        /// </summary>
        private void _ShowCreateProject()
        {
            _ClearSelected();
            var spf = new SaveProjectFileForm();

            //Show the form and resume processing results if user clicks okay
            if (spf.ShowDialog() == DialogResult.OK)
            {
                string name = spf.ProjectName;
                string path = spf.ProjectFileLocation;

                if (Directory.Exists(path))
                {
                    path = Path.Combine(path, name);
                    if (String.IsNullOrEmpty(Path.GetExtension(name).Replace(".", String.Empty).Trim()))
                        path += ".nppproj";
                }

                var pf = new ProjectFile(name, path);
                pf.Save();
                // true also adds the new project to the recent list.
                _AddProject(pf, true);
            }
        }

        /// <summary>
        /// Runs one add command against the container chosen by _GetValidatedNode. With no project
        /// loaded, it first offers to create one. The old multi-selection is cleared, because these
        /// commands act on a single target.
        /// </summary>
        private void _TreeAction(TreeAction ac)
        {
            _ClearSelected();
            TreeNode tn = _GetValidatedNode(c_Tree.SelectedNode, true);

            if (tn == null)
                return;

            switch (ac)
            {
                case TreeAction.AddFile:
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.CheckFileExists = true;
                    ofd.Filter = "All Files|*.*";
                    ofd.Multiselect = true;
                    ofd.RestoreDirectory = true;
                    ofd.Title = "Select a file to add";

                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        foreach (var f in ofd.FileNames)
                            _AddFile(tn, f, true);

                        _Sort();
                    }
                    break;

                case TreeAction.AddFileFS:
                    var ofdfs = new SaveFileDialog();
                    ofdfs.AddExtension = false;
                    ofdfs.CheckPathExists = true;
                    ofdfs.Filter = "All Files|*.*";
                    ofdfs.OverwritePrompt = true;
                    ofdfs.RestoreDirectory = true;
                    ofdfs.SupportMultiDottedExtensions = true;
                    ofdfs.Title = "Select a file to create";
                    ofdfs.ValidateNames = true;

                    // The dialog starts in the target folder only when that target is a real
                    // directory.
                    if (Util.IsNodeDirectory(tn))
                        ofdfs.InitialDirectory = ((ProjectFileItem)tn.Tag).FilePath;

                    if (ofdfs.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            // FileMode.Create makes an empty file, truncating an existing one. The
                            // save dialog's OverwritePrompt asked about that beforehand.
                            var f = new FileStream(ofdfs.FileName, FileMode.Create);
                            f.SetLength(0);
                            f.Close();
                            System.Threading.Thread.Sleep(250);
                            if (File.Exists(ofdfs.FileName))
                            {
                                _AddFile(tn, ofdfs.FileName, true);
                                _Sort();
                            }
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(String.Format("Could not create the file {0}: {1}", ofdfs.FileName, e.Message), "Create error", MessageBoxButtons.OK);
                        }
                    }
                    break;

                case TreeAction.AddFolder:
                    var fbd = new FolderBrowserDialog();
                    fbd.Description = "Select a folder to add";
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;
                    fbd.ShowNewFolderButton = false;

                    if (fbd.ShowDialog() == DialogResult.OK)
                    {
                        _AddFolder(tn, fbd.SelectedPath, true);
                        _Sort();
                    }
                    break;

                case TreeAction.AddFolderFS:
                    // The folder form gets a default name and starts in the target directory, or
                    // the root of drive C when the target is not a real directory. The path it
                    // returns is then added like any existing folder.
                    var afsf = new AddFolderFSForm("New Folder", (Util.IsNodeDirectory(tn) ? ((ProjectFileItem)tn.Tag).FilePath : "C:\\"));

                    if (afsf.ShowDialog() == DialogResult.OK)
                    {
                        _AddFolder(tn, afsf.FullPath, true);
                        _Sort();
                    }
                    break;

                case TreeAction.AddVFolder:
                    var vff = new VFolderForm();

                    if (vff.ShowDialog() == DialogResult.OK)
                    {
                        // The virtual folder's name is also passed as its path, so it becomes the
                        // node key. A second virtual folder with the same name under the same
                        // parent returns the existing node.
                        _AddItem(tn, vff.VFolderName, ProjectFileType.Virtual, ImgKey.Folder.Closed, ImgKey.Folder.Closed, true);
                        _Sort();
                    }
                    break;
            }
        }

        #endregion

        #region Event Handlers
        delegate void FileSystemWatcherThreadDelegate(TreeNode t, WatcherChangeTypes type, string path, string opath);

        /// <summary>
        /// Handles one watcher event on the UI thread. Control.Invoke blocks the watcher thread
        /// until this finishes. m_mod stays true throughout, so saves and reloads done here raise
        /// no further prompts.
        /// </summary>
        private void FileSystemWatcher_Event(TreeNode t, WatcherChangeTypes type, string path, string opath)
        {
            if (this.InvokeRequired)
            {
                var dl = new FileSystemWatcherThreadDelegate(FileSystemWatcher_Event);
                this.Invoke(dl, new object[] { t, type, path, opath });
                return;
            }

            m_mod = true;
            switch (type)
            {
                case WatcherChangeTypes.Changed:
                    // During a drag, a change is not offered for reload.
                    if (!m_isdrag)
                    {
                        var cont = String.Format("The project '{0}' has been modified.{1}Would you like to reload it?",
                            ((ProjectFile)t.Tag).Name, Environment.NewLine);

                        if (MessageBox.Show(cont, "Project Modifed", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                            _RefreshItem(t, false);
                    }
                    break;

                case WatcherChangeTypes.Deleted:
                    var cont1 = String.Format("The project '{0}' at '{1}' has been deleted.{2}Would you like to remove it?",
                        ((ProjectFile)t.Tag).Name, path, Environment.NewLine);

                    if (MessageBox.Show(cont1, "Project Deleted", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                        _RemoveNode(t, true, false, true);
                    break;

                case WatcherChangeTypes.Renamed:
                    var cont2 = String.Format("The project file {0} has been renamed to {1}.{2}Would you like to reload it?",
                        opath, path, Environment.NewLine);

                    if (MessageBox.Show(cont2, "Project Renamed", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
                    {
                        // A rename removes the old root, and with it its watcher. The project is
                        // then loaded from the new path and added back, with a new watcher and a
                        // recent entry.
                        _RemoveNode(t, true, false, false);
                        var pf = new ProjectFile(path);
                        var fail = pf.Load();
                        if (fail == null)
                            _AddProject(pf, true);
                        else
                            MessageBox.Show(String.Format("{0}:{1}", pf.FilePath, fail), "Load Error", MessageBoxButtons.OK);
                    }
                    break;
            }
            m_mod = false;
        }

        /// <summary>
        /// Watcher events arrive on a worker thread, since no SynchronizingObject is set. The root
        /// is found by tooltip, which holds the project file path.
        /// </summary>
        private void FileSystemWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            TreeNode t = null;

            for (int i = 0; i < c_Tree.Nodes.Count; ++i)
            {
                if (c_Tree.Nodes[i].ToolTipText == e.FullPath)
                {
                    t = c_Tree.Nodes[i];
                    break;
                }
            }

            if (t != null)
                FileSystemWatcher_Event(t, WatcherChangeTypes.Deleted, e.FullPath, null);
        }

        /// <summary>
        /// Matches the root by the old path. m_mod is set before marshalling, so events from the
        /// same rename that arrive before the handler finishes are ignored.
        /// </summary>
        private void FileSystemWatcher_Renamed(object sender, RenamedEventArgs e)
        {
            TreeNode t = null;

            for (int i = 0; i < c_Tree.Nodes.Count; ++i)
            {
                if (c_Tree.Nodes[i].ToolTipText == e.OldFullPath)
                {
                    t = c_Tree.Nodes[i];
                    break;
                }
            }

            if (t != null && !m_mod)
            {
                m_mod = true;
                FileSystemWatcher_Event(t, WatcherChangeTypes.Renamed, e.FullPath, e.OldFullPath);
            }
        }

        /// <summary>
        /// The failed watcher stops raising events but stays in m_watchers, so it is still disabled
        /// on close and disposed with its project.
        /// </summary>
        private void FileSystemWatcher_Error(object sender, ErrorEventArgs e)
        {
            FileSystemWatcher fs = (FileSystemWatcher)sender;
            // Format arguments: {0} is the line break, {1} is the watched path rebuilt from Path
            // and Filter, and {2} is the exception's message.
            string m = "There was an internal error while monitoring {1} for changes.{0}Error: {2}{0}Monitoring of file disabled.";
            fs.EnableRaisingEvents = false;

            MessageBox.Show(String.Format(m, Environment.NewLine, Path.Combine(fs.Path, fs.Filter), e.GetException().Message));
        }

        /// <summary>
        /// Only Changed events count. The match is by full path against root tooltips, and the
        /// prompt is skipped while m_mod shows the form is writing or already handling an event.
        /// </summary>
        private void FileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Changed)
            {
                TreeNode t = null;

                for (int i = 0; i < c_Tree.Nodes.Count; ++i)
                {
                    if (c_Tree.Nodes[i].ToolTipText == e.FullPath)
                    {
                        t = c_Tree.Nodes[i];
                        break;
                    }
                }

                if (t != null && !m_mod)
                {
                    m_mod = true;
                    FileSystemWatcher_Event(t, WatcherChangeTypes.Changed, e.FullPath, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// A null Label means the edit ended without a new label, and nothing is renamed then. A
        /// blank label is refused and CancelEdit puts the old text back. LabelEdit is switched off
        /// in every case.
        /// </summary>
        private void c_Tree_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Label != null)
            {
                var newLbl = e.Label.Trim();

                if (String.IsNullOrEmpty(newLbl))
                {
                    e.CancelEdit = true;
                    MessageBox.Show("Name cannot be empty", "Empty Text", MessageBoxButtons.OK);
                }
                else
                {
                    _RenameNode(e.Node, newLbl);
                }
            }
            c_Tree.LabelEdit = false;
        }

        /// <summary>
        /// Marks that an expand is under way, so MouseDown does not also change the selection for
        /// this click.
        /// </summary>
        private void c_Tree_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            m_isexpand = true;
        }

        /// <summary>
        /// Swaps whichever folder icon the node has for the other one. It is driven by the current
        /// key, not by the expand or collapse direction, so a node that is out of step stays out of
        /// step. Project and file icons have other keys and are left unchanged.
        /// </summary>
        private void c_Tree_AfterExpandCollapse(object sender, TreeViewEventArgs e)
        {
            if (m_issort)
                return;

            m_isexpand = false;
            if (e.Node.SelectedImageKey == ImgKey.Folder.Open)
            {
                e.Node.ImageKey = ImgKey.Folder.Closed;
                e.Node.SelectedImageKey = ImgKey.Folder.Closed;
            }
            else if (e.Node.SelectedImageKey == ImgKey.Folder.Closed)
            {
                e.Node.ImageKey = ImgKey.Folder.Open;
                e.Node.SelectedImageKey = ImgKey.Folder.Open;
            }
        }

        /// <summary>
        /// With Ctrl held, the node about to be selected is highlighted and added to m_selected. If
        /// Ctrl is found released, m_ctrl is cleared. Project roots (level 0) never join a
        /// multi-selection.
        /// </summary>
        private void c_Tree_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (m_isdrag)
                return;

            if (m_ctrl && e.Node.Level > 0)
            {
                if ((ModifierKeys & Keys.Control) == Keys.Control)
                {
                    e.Node.BackColor = SystemColors.Highlight;

                    if (!m_selected.Contains(e.Node))
                        m_selected.Add(e.Node);
                }
                else
                    m_ctrl = false;
            }
        }

        /// <summary>
        /// Adds the previously selected node as well, so the node clicked before the first
        /// Ctrl-click joins the set. The toolbar and info pane follow the selection only when Ctrl
        /// is not held.
        /// </summary>
        private void c_Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_isdrag)
                return;

            if (m_old != null && m_ctrl && m_old.Level > 0)
            {
                m_old.BackColor = SystemColors.Highlight;

                if (!m_selected.Contains(m_old))
                    m_selected.Add(m_old);
            }
            m_old = e.Node;

            if ((ModifierKeys & Keys.Control) != Keys.Control)
            {
                _PopulateButtonsAfterNodeSelect(e.Node);
                _PopulateFileInfoView(e.Node);
            }
        }

        private void c_Tree_KeyDown(object sender, KeyEventArgs e)
        {
            m_ctrl = e.Control;
        }

        /// <summary>
        /// Delete removes from the project, and Shift+Delete also deletes from disk. F2 starts a
        /// rename.
        /// </summary>
        private void c_Tree_KeyUp(object sender, KeyEventArgs e)
        {
            m_ctrl = false;

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    _RemoveSelectedNode(e.Shift);
                    break;

                case Keys.F2:
                    _RenameSelectedNode();
                    break;
            }
        }

        /// <summary>
        /// A plain left click clears the multi-selection. So does any click where the selected node
        /// is not part of it. A right click on a member keeps the set, so the context menu acts on
        /// all of it.
        /// </summary>
        private void c_Tree_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode n = c_Tree.SelectedNode;
            if (((ModifierKeys & Keys.Control) != Keys.Control && e.Button != MouseButtons.Right) ||
                !m_selected.Contains(n))
            {
                _ClearSelected();
                m_ctrl = false;
            }
        }

        /// <summary>
        /// Selects the node under the pointer on any button press. Without this, a right click
        /// would open the menu for the previously selected node. Skipped during an expand or a
        /// drag.
        /// </summary>
        private void c_Tree_MouseDown(object sender, MouseEventArgs e)
        {
            if (!m_isexpand && !m_isdrag)
            {
                TreeNode node = c_Tree.GetNodeAt(e.X, e.Y);
                if (node != null)
                    c_Tree.SelectedNode = node;
            }
        }

        /// <summary>
        /// Only file items open on double-click. The Level test keeps project roots from being cast
        /// to ProjectFileItem.
        /// </summary>
        private void c_Tree_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Level > 0 && ((ProjectFileItem)e.Node.Tag).FileType == ProjectFileType.File)
                Util.OpenItem(e.Node, Util.InvalidColor, c_Tree.BackColor);
        }

        /// <summary>
        /// A node dragged inside the tree copies when Ctrl is held and moves otherwise. Anything
        /// from outside, such as dropped files, gets Link.
        /// </summary>
        private void c_Tree_DragEnter(object sender, DragEventArgs e)
        {
            m_isdrag = true;
            if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
            {
                e.Effect = ((e.KeyState & Util.CTRL_KEY) == Util.CTRL_KEY) ? DragDropEffects.Copy : DragDropEffects.Move;
                return;
            }
            e.Effect = DragDropEffects.Link;
        }

        /// <summary>
        /// A node from this tree is copied or moved onto the container under the pointer, and every
        /// node of a multi-selection is handled. Files from outside are loaded as projects or added
        /// under that container. m_isdrag is cleared at the end.
        /// </summary>
        private void c_Tree_DragDrop(object sender, DragEventArgs e)
        {
            TreeNode mnode = _GetMouseNode();
            string err = null;

            if (e.Data.GetDataPresent("System.Windows.Forms.TreeNode", false))
            {
                var node_to = _GetValidatedNode(mnode, false);
                // Any effect other than Copy counts as a move, including the Link shown for
                // outside drops.
                bool move = e.Effect != DragDropEffects.Copy;

                if (m_selected.Count > 0)
                {
                    var p = new List<string>();

                    foreach (TreeNode s in m_selected)
                    {
                        err = _AddNodeToOtherNode(node_to, s, move);
                        if (err != null)
                            p.Add(err);
                    }

                    _ClearSelected();
                    _Sort();

                    // Per-node errors are gathered into one message, so a partly failed multi-drop
                    // reports every failure at once.
                    err = null;
                    if (p.Count > 0)
                    {
                        err = "The following errors occured:" + Environment.NewLine;
                        foreach (var i in p)
                            err += i + Environment.NewLine;
                    }
                }
                else
                {
                    var o = (TreeNode)e.Data.GetData("System.Windows.Forms.TreeNode");
                    err = _AddNodeToOtherNode(node_to, o, move);
                    _Sort();
                }

                if (err != null)
                    MessageBox.Show(err, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                // m_mod is raised so the saves made while adding dropped files raise no watcher
                // prompts.
                m_mod = true;
                var arrFiles = new List<string>((string[])e.Data.GetData(DataFormats.FileDrop));
                string ftype = null;
                var isprojfile = false;

                //Check for project file loads
                for (int i = 0; i < arrFiles.Count; ++i)
                {
                    ftype = Path.GetExtension(arrFiles[i]).ToLower();
                    if (ftype == ".nppproj" && File.Exists(arrFiles[i]))
                    {
                        isprojfile = true;
                        var pf = new ProjectFile(arrFiles[i]);
                        string fail = pf.Load();

                        if (fail == null)
                            _AddProject(pf, true);
                        else
                            MessageBox.Show(String.Format("{0}:{1}", pf.FilePath, fail), "Load Error", MessageBoxButtons.OK);
                        
                        // Removing at i and stepping i back keeps the loop on the item that moved
                        // into slot i. For example, [a.nppproj, b.txt] removes a.nppproj at 0,
                        // then checks b.txt at 0.
                        arrFiles.RemoveAt(i);
                        --i;
                    }
                }

                //Add items to same parent as handled node
                if (arrFiles.Count > 0)
                {
                    // A drop that included a project file adds none of the other dropped paths. It
                    // only reports how many were skipped.
                    if (isprojfile)
                    {
                        _Sort();
                        MessageBox.Show(String.Format("Project file loaded with additional files: {0} additional items not loaded.", arrFiles.Count), "Files not loaded", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    else
                    {
                        var node_to = _GetValidatedNode(mnode, true);
                        if (node_to != null)
                        {
                            // Dropping onto a real directory moves the dropped paths into it on
                            // disk, after one confirmation. Other targets only add references to
                            // the paths where they are.
                            var dmove = node_to.Tag is ProjectFileItem && ((ProjectFileItem)node_to.Tag).FileType == ProjectFileType.Directory;
                            var result = true;

                            if (dmove)
                            {
                                var cont = "You are dropping items into a non-virtual directory.{0}{0}Selecting YES will move the items to {1} and then add them to the project.{0}{0}Selecting NO will cancel this operation.";
                                result = MessageBox.Show(String.Format(cont, Environment.NewLine, ((ProjectFileItem)node_to.Tag).FilePath),
                                    "Confirm move?", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes;
                            }

                            if (result)
                            {
                                var errors = new List<string>();

                                foreach (var t in arrFiles)
                                {
                                    if (File.Exists(t))
                                    {
                                        if (dmove)
                                        {
                                            var dpath = Path.Combine(((ProjectFileItem)node_to.Tag).FilePath, Path.GetFileName(t));

                                            // Dropping a file from this very directory would move
                                            // it onto itself, so it is recorded as an error
                                            // instead.
                                            if (dpath == t)
                                            {
                                                errors.Add(String.Format("Cannot move file onto itself: {0}", t));
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    Microsoft.VisualBasic.FileIO.FileSystem.MoveFile(t, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                                    System.Threading.Thread.Sleep(50);
                                                    if (File.Exists(dpath))
                                                        c_Tree.SelectedNode = _AddFile(node_to, dpath, true);
                                                }
                                                catch (Exception er)
                                                {
                                                    if (!er.Message.Contains("cancel"))
                                                        errors.Add(String.Format("Error moving path {0}: {1}", t, er.Message));
                                                }
                                            }
                                        }
                                        else
                                            c_Tree.SelectedNode = _AddFile(node_to, t, true);
                                    }
                                    else if (Directory.Exists(t))
                                    {
                                        if (dmove)
                                        {
                                            var dpath = Path.Combine(((ProjectFileItem)node_to.Tag).FilePath, Path.GetFileName(t));

                                            if (dpath == t)
                                            {
                                                errors.Add(String.Format("Cannot move file onto itself: {0}", t));
                                            }
                                            else
                                            {
                                                try
                                                {
                                                    Microsoft.VisualBasic.FileIO.FileSystem.MoveDirectory(t, dpath, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                                    System.Threading.Thread.Sleep(50);
                                                    if (Directory.Exists(dpath))
                                                            c_Tree.SelectedNode = _AddFolder(node_to, dpath, true);
                                                }
                                                catch (Exception er)
                                                {
                                                    if (!er.Message.Contains("cancel"))
                                                        errors.Add(String.Format("Error moving path {0}: {1}", t, er.Message));
                                                }
                                            }
                                        }
                                        else
                                            c_Tree.SelectedNode = _AddFolder(node_to, t, true);
                                    }
                                }
                                _Sort();
                            }
                        }
                    }
                }
                m_mod = false;
            }

            m_isdrag = false;
        }

        /// <summary>
        /// Marks a drag in progress before DoDragDrop. DoDragDrop blocks until the drop ends, and
        /// selection changes in between are ignored. The mark is cleared when it returns, also
        /// for a drag released outside the tree or cancelled.
        /// </summary>
        private void c_Tree_ItemDrag(object sender, ItemDragEventArgs e)
        {
            m_isdrag = true;
            DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move);
            m_isdrag = false;
        }

        /// <summary>
        /// Recomputed on every pointer move. It sets the effect, highlights the node under the
        /// pointer, expands it after a hover of more than 750 ms, and hands the pointer to
        /// Util.ScrollTreeView.
        /// </summary>
        private void c_Tree_DragOver(object sender, DragEventArgs e)
        {
            m_drag_dragging = null;
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                m_drag_dragging = (TreeNode)e.Data.GetData(typeof(TreeNode));
                e.Effect = ((e.KeyState & Util.CTRL_KEY) == Util.CTRL_KEY) ? DragDropEffects.Copy : DragDropEffects.Move;
            }

            m_drag_pt = c_Tree.PointToClient(Control.MousePosition);
            if (m_drag_dragging != null)
            {
                m_drag_to = c_Tree.GetNodeAt(m_drag_pt);
                if (m_drag_to == null)
                    return;

                // Dragging out of a real directory onto a project or virtual folder is shown as
                // Copy, because _AddNodeToOtherNode only adds a reference in that case.
                if (m_drag_dragging.Parent != null && m_drag_dragging.Parent.Tag is ProjectFileItem && ((ProjectFileItem)m_drag_dragging.Parent.Tag).FileType == ProjectFileType.Directory)
                {
                    if (m_drag_to.Tag is ProjectFile || ((ProjectFileItem)m_drag_to.Tag).FileType == ProjectFileType.Virtual)
                        e.Effect = DragDropEffects.Copy;
                }

                if (c_Tree.Nodes.Count > 0)
                    c_Tree.SelectedNode = m_drag_to;

                // A new hover target restarts the timer. Staying on the same node past 750 ms
                // expands it, so deeper targets can be reached while dragging.
                if (!ReferenceEquals(m_drag_to, m_lnode))
                {
                    m_lnode = m_drag_to;
                    m_ldrag = DateTime.Now;
                }
                else if (DateTime.Now.Subtract(m_ldrag).TotalMilliseconds > 750)
                {
                    m_drag_to.Expand();
                }
            }

            Util.ScrollTreeView(c_Tree, m_drag_pt);
        }

        /// <summary>
        /// Before every opening, all variable items are stripped and then re-added for one of three
        /// states: a multi-selection, a single selected node, or no selection. c_MenuRefresh.Text
        /// doubles as a flag, and an empty text means Refresh is not offered.
        /// </summary>
        private void c_ContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //Populate context menu strip
            TreeNode n = c_Tree.SelectedNode;
            var hasSelectedNode = (n != null);
            var selectedIsItem = (hasSelectedNode && n.Tag != null);

            c_ContextMenuStrip.Items.Remove(c_MenuProjects);
            // The Projects submenu appears only when nothing is selected or a project root is.
            if (n == null || (hasSelectedNode && n.Level == 0))
                c_ContextMenuStrip.Items.Add(c_MenuProjects);

            //Shell
            c_MenuShell.DropDownItems.Remove(c_MenuShellOpenEx);
            c_MenuShell.DropDownItems.Remove(c_MenuShellOpenShell);
            c_MenuShell.DropDownItems.Remove(c_MenuShellOpenCmd);
            c_MenuShell.DropDownItems.Remove(c_MenuShellOpenCmdPath);
            c_MenuShell.DropDownItems.Remove(c_MenuShellCopy);
            c_MenuShell.DropDownItems.Remove(c_MenuShellPaste);
            c_MenuShell.DropDownItems.Remove(c_MenuShellDelete);
            c_ContextMenuStrip.Items.Remove(c_MenuShell);

            //Add
            c_MenuAdd.DropDownItems.Remove(c_MenuAddVFldr);
            c_MenuAdd.DropDownItems.Remove(c_MenuAddFile);
            c_MenuAdd.DropDownItems.Remove(c_MenuAddFolder);
            c_MenuAdd.DropDownItems.Remove(c_MenuAddNewFSFile);
            c_MenuAdd.DropDownItems.Remove(c_MenuAddNewFSFolder);

            c_ContextMenuStrip.Items.Remove(c_MenuAdd);
            c_ContextMenuStrip.Items.Remove(c_MenuSort);

            //Refresh
            c_ContextMenuStrip.Items.Remove(c_MenuRefresh);
            c_MenuRefresh.Text = String.Empty;
            c_MenuRefresh.Tag = null;
            c_MenuRefresh.ToolTipText = String.Empty;

            //Others
            c_ContextMenuStrip.Items.Remove(c_MenuRename);
            c_ContextMenuStrip.Items.Remove(c_MenuExCol);
            c_ContextMenuStrip.Items.Remove(c_MenuOpenItem);
            c_ContextMenuStrip.Items.Remove(c_MenuOpenInNewInstance);
            c_ContextMenuStrip.Items.Remove(c_MenuSearch);
            c_ContextMenuStrip.Items.Remove(c_MenuProperties);
            c_ContextMenuStrip.Items.Remove(c_MenuRelink);
            c_ContextMenuStrip.Items.Remove(c_MenuRemove);

            if (m_selected.Count > 0)
            {
                c_MenuShell.DropDownItems.Add(c_MenuShellOpenEx);
                c_MenuShell.DropDownItems.Add(c_MenuShellCopy);
                c_MenuShell.DropDownItems.Add(c_MenuShellDelete);
                c_ContextMenuStrip.Items.Add(c_MenuShell);

                c_ContextMenuStrip.Items.Add(c_MenuOpenItem);
                c_ContextMenuStrip.Items.Add(c_MenuSearch);
                c_ContextMenuStrip.Items.Add(c_MenuRelink);
                c_ContextMenuStrip.Items.Add(c_MenuRemove);

                c_MenuRefresh.Text = "Refresh Selected";
                c_MenuRefresh.Tag = RefreshType.Selected;
                c_MenuRefresh.ToolTipText = ToolTips.RefreshSelected;
            }
            else if (selectedIsItem)
            {
                var dirExists = false;
                var selectedIsFileItem = false;
                ProjectFileItem selectedItem = null;

                if (n.Tag is ProjectFile)
                {
                    // For a project, "exists" means its project file is on disk. A missing project
                    // file offers no Shell, Add or Rename entries.
                    dirExists = File.Exists(((ProjectFile)n.Tag).FilePath);

                    if (dirExists)
                    {
                        c_MenuRefresh.Text = "Refresh Project";
                        c_MenuRefresh.Tag = RefreshType.Project;
                        c_MenuRefresh.ToolTipText = ToolTips.RefreshProj;

                        c_MenuShell.DropDownItems.AddRange(m_menuShellItemsPF);
                        c_ContextMenuStrip.Items.Add(c_MenuShell);

                        c_MenuAdd.DropDownItems.AddRange(m_menuAddItems);
                        c_ContextMenuStrip.Items.Add(c_MenuAdd);

                        c_ContextMenuStrip.Items.Add(c_MenuRename);
                    }
                }
                else
                {
                    selectedItem = ((ProjectFileItem)n.Tag);
                    selectedIsFileItem = true;

                    if (selectedItem.FileType == ProjectFileType.File)
                    {
                        dirExists = File.Exists(selectedItem.FilePath);

                        if (dirExists)
                        {
                            c_MenuShell.DropDownItems.AddRange(m_menuShellItemsPFIF);
                            c_ContextMenuStrip.Items.Add(c_MenuShell);
                            c_ContextMenuStrip.Items.Add(c_MenuRename);
                        }
                    }
                    else
                    {
                        dirExists = Directory.Exists(selectedItem.FilePath);
                        c_MenuRefresh.Text = String.Format("Refresh {0}Folder", (selectedItem.FileType == ProjectFileType.Virtual ? "Virtual " : ""));
                        c_MenuRefresh.Tag = RefreshType.Current;
                        c_MenuRefresh.ToolTipText = ToolTips.RefreshCur;

                        if (dirExists)
                        {
                            c_MenuShell.DropDownItems.AddRange(m_menuShellItemsPFID);

                            // Paste goes right after Copy, and only for an existing directory
                            // while m_copy holds nodes.
                            if (m_copy.Count > 0)
                                c_MenuShell.DropDownItems.Insert(c_MenuShell.DropDownItems.IndexOf(c_MenuShellCopy) + 1, c_MenuShellPaste);

                            c_ContextMenuStrip.Items.Add(c_MenuShell);
                        }

                        c_MenuAdd.DropDownItems.AddRange(m_menuAddItems);

                        //Virtual folders cannot be added to real directories
                        if (selectedItem.FileType == ProjectFileType.Directory)
                        {
                            // The Virtual Folder entry is taken out for real directories. This
                            // matches the refusal in _AddNodeToOtherNode.
                            c_MenuAdd.DropDownItems.Remove(c_MenuAddVFldr);
                        }

                        c_ContextMenuStrip.Items.Add(c_MenuAdd);

                        if (dirExists || selectedItem.FileType == ProjectFileType.Virtual)
                            c_ContextMenuStrip.Items.Add(c_MenuRename);
                    }
                }

                if (n.Nodes.Count > 0)
                    c_ContextMenuStrip.Items.Add(c_MenuExCol);

                if (selectedIsFileItem)
                {
                    //Disable open item when no files exist
                    if ((selectedItem.FileType == ProjectFileType.Virtual && selectedItem.Items.Count > 0) ||
                        (selectedItem.FileType != ProjectFileType.Virtual && dirExists))
                    {
                        c_ContextMenuStrip.Items.Add(c_MenuOpenItem);

                        if (selectedItem.FileType == ProjectFileType.File)
                            if (dirExists)
                                c_ContextMenuStrip.Items.Add(c_MenuOpenInNewInstance);
                    }
                }

                if (dirExists || (selectedIsFileItem && selectedItem.FileType == ProjectFileType.Virtual))
                {
                    c_ContextMenuStrip.Items.Add(c_MenuSearch);
                    c_ContextMenuStrip.Items.Add(c_MenuProperties);
                }

                // Re-link appears only for real items whose path is missing.
                if (!dirExists)
                    if (selectedIsFileItem && selectedItem.FileType != ProjectFileType.Virtual)
                        c_ContextMenuStrip.Items.Add(c_MenuRelink);

                c_ContextMenuStrip.Items.Add(c_MenuRemove);
            }

            // Sort and Refresh go right after the last of Projects, Shell and Add, and IndexOf
            // gives -1 for an absent one. For example, with Shell at 0 and Add at 1, ii is 1, Sort
            // goes to 2 and Refresh to 3. With none of them, Sort goes to 0 and Refresh to 1.
            if (c_MenuRefresh.Text != String.Empty || (c_Tree.Nodes.Count > 0 && m_selected.Count == 0))
            {
                int ii = c_ContextMenuStrip.Items.IndexOf(c_MenuProjects);
                int jj = c_ContextMenuStrip.Items.IndexOf(c_MenuShell);
                int kk = c_ContextMenuStrip.Items.IndexOf(c_MenuAdd);

                if (jj > ii) ii = jj;
                if (kk > ii) ii = kk;

                if (c_Tree.Nodes.Count > 0 && m_selected.Count == 0)
                {
                    ii++;
                    c_ContextMenuStrip.Items.Insert(ii, c_MenuSort);
                }

                if (c_MenuRefresh.Text != String.Empty)
                    c_ContextMenuStrip.Items.Insert(ii + 1, c_MenuRefresh);
            }
        }

        private void c_MenuProjectsNew_Click(object sender, EventArgs e)
        {
            _ShowCreateProject();
        }

        private void c_MenuProjectsAddExisting_Click(object sender, EventArgs e)
        {
            AddExistingProjectFile();
        }

        /// <summary>
        /// More than 20 selected items need a confirmation first, since each one is opened
        /// separately.
        /// </summary>
        private void c_MenuShellOpenEx_Click(object sender, EventArgs e)
        {
            if (m_selected.Count > 0)
            {
                if (m_selected.Count > 20)
                {
                    var msg = String.Format("This operation might take some time, continue opening these {0} items?", m_selected.Count);
                    if (MessageBox.Show(msg, "Confirm?", MessageBoxButtons.YesNo) != DialogResult.Yes)
                        return;
                }

                foreach (var t in m_selected)
                    Util.OpenInExplorer(t);
            }
            else
            {
                Util.OpenInExplorer(c_Tree.SelectedNode);
            }
        }

        private void c_MenuShellOpenShell_Click(object sender, EventArgs e)
        {
            Util.OpenWithShell(c_Tree.SelectedNode);
        }

        private void c_MenuShellOpenCmd_Click(object sender, EventArgs e)
        {
            Util.OpenInCommandPrompt(c_Tree.SelectedNode, false);
        }

        private void c_MenuShellOpenCmdPath_Click(object sender, EventArgs e)
        {
            Util.OpenInCommandPrompt(c_Tree.SelectedNode, true);
        }

        private void c_MenuAddVFldr_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddVFolder);
        }

        private void c_MenuAddFile_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddFile);
        }

        private void c_MenuAddFolder_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddFolder);
        }

        private void c_MenuAddNewFSFile_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddFileFS);
        }

        private void c_MenuAddNewFSFolder_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddFolderFS);
        }

        private void c_MenuRefresh_Click(object sender, EventArgs e)
        {
            if (c_MenuRefresh.Tag != null && c_MenuRefresh.Tag is RefreshType)
                _Refresh((RefreshType)c_MenuRefresh.Tag);
        }

        private void c_MenuRename_Click(object sender, EventArgs e)
        {
            _RenameSelectedNode();
        }

        /// <summary>
        /// Makes the four sort keys, and separately the two sort orders, behave as radio groups,
        /// then re-sorts. The Checked assignments raise CheckedChanged again, and m_checksort makes
        /// those nested calls return. Clicking the already checked key unchecks it through
        /// CheckOnClick, which lands here and checks it again.
        /// </summary>
        private void c_MenuSort_Click(object sender, EventArgs e)
        {
            if (m_checksort)
                return;

            m_checksort = true;
            if (sender == c_MenuSortName)
            {
                c_MenuSortName.Checked = true;
                c_MenuSortType.Checked = false;
                c_MenuSortDate.Checked = false;
                c_MenuSortSize.Checked = false;
                Util.NodeSorter.NodeSortType = Util.NodeSorter.SortType.Name;
            }
            else if (sender == c_MenuSortType)
            {
                c_MenuSortName.Checked = false;
                c_MenuSortType.Checked = true;
                c_MenuSortDate.Checked = false;
                c_MenuSortSize.Checked = false;
                Util.NodeSorter.NodeSortType = Util.NodeSorter.SortType.Extension;
            }
            else if (sender == c_MenuSortDate)
            {
                c_MenuSortName.Checked = false;
                c_MenuSortType.Checked = false;
                c_MenuSortDate.Checked = true;
                c_MenuSortSize.Checked = false;
                Util.NodeSorter.NodeSortType = Util.NodeSorter.SortType.DateModified;
            }
            else if (sender == c_MenuSortSize)
            {
                c_MenuSortName.Checked = false;
                c_MenuSortType.Checked = false;
                c_MenuSortDate.Checked = false;
                c_MenuSortSize.Checked = true;
                Util.NodeSorter.NodeSortType = Util.NodeSorter.SortType.Size;
            }
            else if (sender == c_MenuSortOrdNorm)
            {
                c_MenuSortOrdNorm.Checked = true;
                c_MenuSortOrdRev.Checked = false;
                Util.NodeSorter.NodeSortOrder = Util.NodeSorter.SortOrder.Normal;
            }
            else if (sender == c_MenuSortOrdRev)
            {
                c_MenuSortOrdNorm.Checked = false;
                c_MenuSortOrdRev.Checked = true;
                Util.NodeSorter.NodeSortOrder = Util.NodeSorter.SortOrder.Reverse;
            }
            m_checksort = false;

            _Sort();
        }

        private void c_MenuExColExAll_Click(object sender, EventArgs e)
        {
            _ExpandCollapseSelectedNode(true, false);
        }

        private void c_MenuExColExChildren_Click(object sender, EventArgs e)
        {
            _ExpandCollapseSelectedNode(true, true);
        }

        private void c_MenuExColColAll_Click(object sender, EventArgs e)
        {
            _ExpandCollapseSelectedNode(false, false);
        }

        private void c_MenuExColColChildren_Click(object sender, EventArgs e)
        {
            _ExpandCollapseSelectedNode(false, true);
        }

        private void c_MenuOpenItem_Click(object sender, EventArgs e)
        {
            _OpenItem();
        }

        private void c_MenuOpenInNewInstance_Click(object sender, EventArgs e)
        {
            _OpenNewInstance();
        }

        private void c_MenuSearch_Click(object sender, EventArgs e)
        {
            _SearchNodes();
        }

        private void c_MenuProperties_Click(object sender, EventArgs e)
        {
            Util.GetProperties(c_Tree.SelectedNode);
        }

        private void c_MenuRelink_Click(object sender, EventArgs e)
        {
            if (m_selected.Count > 0)
            {
                foreach (var t in m_selected)
                    _RelinkItem(t);
            }
            else if (c_Tree.SelectedNode != null)
            {
                _RelinkItem(c_Tree.SelectedNode);
            }
            else
            {
                MessageBox.Show("Nothing selected.", "Nothing selected", MessageBoxButtons.OK);
            }
        }

        private void c_MenuRemove_Click(object sender, EventArgs e)
        {
            _RemoveSelectedNode(false);
        }

        private void c_MenuShellDelete_Click(object sender, EventArgs e)
        {
            _RemoveSelectedNode(true);
        }

        /// <summary>
        /// From a multi-selection only real files and directories are kept. Without one, the
        /// selected node is taken as is, since the menu offers Copy only for those item types.
        /// </summary>
        private void c_MenuShellCopy_Click(object sender, EventArgs e)
        {
            m_copy.Clear();
            m_copy.TrimExcess();

            if (m_selected.Count > 0)
            {
                foreach (var t in m_selected)
                {
                    if (t.Tag != null && t.Tag is ProjectFileItem && (((ProjectFileItem)t.Tag).FileType == ProjectFileType.File || ((ProjectFileItem)t.Tag).FileType == ProjectFileType.Directory))
                        m_copy.Add(t);
                }
            }
            else
            {
                m_copy.Add(c_Tree.SelectedNode);
            }
        }

        /// <summary>
        /// Copies each node in m_copy into the selected directory on disk and adds the copies under
        /// it, saving the project. The destination is the node's tooltip, which for a real
        /// directory is its path. Failures are collected and shown together.
        /// </summary>
        private void c_MenuShellPaste_Click(object sender, EventArgs e)
        {
            if (m_copy.Count > 0)
            {
                TreeNode t = c_Tree.SelectedNode;
                string dest = t.ToolTipText;

                // A single copied item equal to the destination is refused up front. With several
                // items, such an item is instead listed as an error and skipped.
                if (m_copy.Count == 1 && dest == ((ProjectFileItem)m_copy[0].Tag).FilePath)
                {
                    MessageBox.Show("Cannot copy item onto itself.", String.Empty, MessageBoxButtons.OK);
                    return;
                }

                ProjectFileItem c = null;
                DirectoryInfo sdir = null;
                FileInfo sfile = null;
                var errors = new List<string>();
                string path = String.Empty;

                foreach (TreeNode n in m_copy)
                {
                    c = (ProjectFileItem)n.Tag;

                    if (c.FilePath == dest)
                    {
                        errors.Add(String.Format("Cannot copy {0} onto itself.", c.FilePath));
                        continue;
                    }

                    try
                    {
                        if (c.FileType == ProjectFileType.File)
                        {
                            if (File.Exists(c.FilePath))
                            {
                                sfile = new FileInfo(c.FilePath);
                                // The copy keeps the source name. For example, "C:\a\x.txt" pasted
                                // into "C:\b" becomes "C:\b\x.txt".
                                path = Path.Combine(dest, sfile.Name);

                                try
                                {
                                    Microsoft.VisualBasic.FileIO.FileSystem.CopyFile(sfile.FullName, path, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                    if (t != null && File.Exists(path))
                                        _AddFile(t, path, true);
                                }
                                catch (Exception e1)
                                {
                                    if (!e1.Message.Contains("cancel"))
                                        errors.Add(String.Format("Error copying path {0}: {1}", c.FilePath, e1.Message));
                                    continue;
                                }
                            }
                            else
                            {
                                errors.Add(String.Format("Path not found: {0}", c.FilePath));
                            }
                        }
                        else if (c.FileType == ProjectFileType.Directory)
                        {
                            if (Directory.Exists(c.FilePath))
                            {
                                sdir = new DirectoryInfo(c.FilePath);
                                path = Path.Combine(dest, sdir.Name);

                                try
                                {
                                    Microsoft.VisualBasic.FileIO.FileSystem.CopyDirectory(sdir.FullName, path, Microsoft.VisualBasic.FileIO.UIOption.AllDialogs, Microsoft.VisualBasic.FileIO.UICancelOption.ThrowException);
                                    if (Directory.Exists(path))
                                        _AddFolder(t, path, true);
                                }
                                catch (Exception e1)
                                {
                                    if (!e1.Message.Contains("cancel"))
                                        errors.Add(String.Format("Error copying path {0}: {1}", c.FilePath, e1.Message));
                                    continue;
                                }
                            }
                            else
                            {
                                errors.Add(String.Format("Path not found: {0}", c.FilePath));
                            }
                        }
                    }
                    catch (Exception e2)
                    {
                        errors.Add(String.Format("Error copying path {0}: {1}", c.FilePath, e2.Message));
                    }
                }

                if (errors.Count > 0)
                {
                    string msg = "The following errors occurred during copy:" + Environment.NewLine;

                    foreach (var er in errors)
                    {
                        msg += er + Environment.NewLine;
                    }

                    MessageBox.Show(msg, "Errors", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Copies one row as "Label: value", using Name because Text may have been blanked.
        /// </summary>
        private void c_MenuCopy_Click(object sender, EventArgs e)
        {
            if (c_ListViewInfo.SelectedItems.Count > 0)
                Clipboard.SetText(c_ListViewInfo.SelectedItems[0].Name + ": " + c_ListViewInfo.SelectedItems[0].SubItems[1].Text);
        }

        private void c_MenuCopyAll_Click(object sender, EventArgs e)
        {
            // The name stands on its own first line, and every non-empty row, including the name
            // again, is then added as "Label: value".
            string text = m_infoName + Environment.NewLine;

            for (int i = 0; i < c_ListViewInfo.Items.Count; ++i)
            {
                if (!String.IsNullOrEmpty(c_ListViewInfo.Items[i].Text))
                    text += (c_ListViewInfo.Items[i].Name + ": " + c_ListViewInfo.Items[i].SubItems[1].Text + Environment.NewLine);
            }

            Clipboard.SetText(text);
        }

        /// <summary>
        /// Removes every context-dependent button and appends the set for the current state: the
        /// multi-selection set, or a set chosen by the node's type. New Project, Recent Projects
        /// and Add Existing Project are never removed. With no node, only those three remain.
        /// </summary>
        private void _PopulateButtonsAfterNodeSelect(TreeNode t)
        {
            c_ToolStripMain.Items.Remove(c_SeperatorProj);
            c_ToolStripMain.Items.Remove(c_ButtonAddVFldr);
            c_ToolStripMain.Items.Remove(c_ButtonAddExistingFiles);
            c_ToolStripMain.Items.Remove(c_ButtonAddExistingDirs);
            c_ToolStripMain.Items.Remove(c_SeperatorAdd);
            c_ToolStripMain.Items.Remove(c_ButtonRefreshCurrent);
            c_ToolStripMain.Items.Remove(c_ButtonRefreshProject);
            c_ToolStripMain.Items.Remove(c_ButtonSearch);
            c_ToolStripMain.Items.Remove(c_SeperatorRefresh);
            c_ToolStripMain.Items.Remove(c_ButtonOpen);
            c_ToolStripMain.Items.Remove(c_ButtonOpenNewInstance);
            c_ToolStripMain.Items.Remove(c_SeperatorOpen);
            c_ToolStripMain.Items.Remove(c_ButtonExpandSelected);
            c_ToolStripMain.Items.Remove(c_ButtonCollapseSelected);
            c_ToolStripMain.Items.Remove(c_SeperatorExCol);
            c_ToolStripMain.Items.Remove(c_ButtonRemove);

            if (m_selected.Count > 0)
            {
                c_ToolStripMain.Items.AddRange(m_btnMultiSelect);
            }
            else if (t != null)
            {
                c_ToolStripMain.Items.Add(c_SeperatorProj);

                // Projects get the project set and file items the file set. Directories and
                // virtual folders share the remaining set.
                if (t.Tag is ProjectFile)
                    c_ToolStripMain.Items.AddRange(m_btnPF);
                else if (((ProjectFileItem)t.Tag).FileType == ProjectFileType.File)
                    c_ToolStripMain.Items.AddRange(m_btnPFF);
                else
                    c_ToolStripMain.Items.AddRange(m_btnPFD);
            }
        }

        private void c_ButtonNewProject_Click(object sender, EventArgs e)
        {
            _ShowCreateProject();
        }

        private void c_ButtonAddExistingProject_Click(object sender, EventArgs e)
        {
            AddExistingProjectFile();
        }

        private void c_ButtonRecentProject_Click(object sender, EventArgs e)
        {
            ShowRecentProjects();
        }

        private void c_ButtonAddVFldr_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddVFolder);
        }

        private void c_ButtonAddExistingFiles_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddFile);
        }

        private void c_ButtonAddExistingDirs_Click(object sender, EventArgs e)
        {
            _TreeAction(TreeAction.AddFolder);
        }

        /// <summary>
        /// The refresh button refreshes the multi-selection when there is one, otherwise the
        /// selected node, falling back to the first project.
        /// </summary>
        private void c_ButtonRefresh_Click(object sender, EventArgs e)
        {
            if (m_selected.Count > 0)
            {
                _Refresh(RefreshType.Selected);
            }
            else
            {
                _Refresh(RefreshType.Current);
            }
        }

        private void c_ButtonRefreshProject_Click(object sender, EventArgs e)
        {
            _Refresh(RefreshType.Project);
        }

        private void c_ButtonExpandSelected_Click(object sender, EventArgs e)
        {
            _ExpandCollapseSelectedNode(true, false);
        }

        private void c_ButtonCollapseSelected_Click(object sender, EventArgs e)
        {
            _ExpandCollapseSelectedNode(false, false);
        }

        private void c_ButtonOpen_Click(object sender, EventArgs e)
        {
            _OpenItem();
        }

        private void c_ButtonOpenNewInstance_Click(object sender, EventArgs e)
        {
            _OpenNewInstance();
        }

        private void c_ButtonSearch_Click(object sender, EventArgs e)
        {
            _SearchNodes();
        }

        private void c_ButtonRemove_Click(object sender, EventArgs e)
        {
            _RemoveSelectedNode(false);
        }
    }
}
