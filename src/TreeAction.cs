namespace NppPluginNET
{
    /// <summary>
    /// The Add commands: existing files, a new file on disk, existing folders, a new folder on
    /// disk, and a virtual folder.
    /// </summary>
    public enum TreeAction
    {
        AddFile,
        AddFileFS,
        AddFolder,
        AddFolderFS,
        AddVFolder
    }
}
