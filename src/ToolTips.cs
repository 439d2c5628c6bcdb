namespace NppPluginNET
{
    /// <summary>
    /// Tool tips of the toolbar buttons and context menu items.
    /// </summary>
    public static class ToolTips
    {
        public const string ProjNew = "Create a new project file and add it to the view.";
        public const string ProjExisting = "Add one or more existing project files to the view.";
        public const string ShellOpenEx = "Show the item in Explorer.";
        public const string ShellRun = "Run the file with the program the shell opens it with.";
        public const string ShellCmd = "Open a command prompt in the folder, or run the file in one.";
        public const string ShellCmdPath = "Open a command prompt in the folder that holds the item.";
        public const string ShellDelete = "Delete the item from disk and remove it from the project.";
        public const string ExAll = "Expand the selected node and everything below it.";
        public const string ExChild = "Expand the selected node and its children.";
        public const string ColAll = "Collapse the selected node and everything below it.";
        public const string ColChild = "Collapse the children of the selected node.";
        public const string AddVFolder = "Add a virtual folder, which exists only in the project.";
        public const string AddFiles = "Add existing files to the project.";
        public const string AddFolders = "Add an existing folder and everything in it to the project.";
        public const string AddNewFSFile = "Create a new empty file on disk and add it to the project.";
        public const string AddNewFSFolder = "Create a new folder on disk and add it to the project.";
        public const string OpenItem = "Open the selected files, or the files a folder holds, in the editor.";
        public const string OpenNewInstance = "Open the file in a new instance of the editor.";
        public const string Properties = "Show the properties of the item.";
        public const string Search = "Search the text of the files in the selection.";
        public const string Rename = "Rename the item, on disk for files and folders.";
        public const string Relink = "Point the missing item at its new location.";
        public const string Remove = "Remove the selected items from the project; nothing is deleted from disk.";
        public const string RefreshSelected = "Reload the selected items from disk.";
        public const string RefreshProj = "Reload the project from its file.";
        public const string RefreshCur = "Reload the folder from disk.";
    }
}
