namespace NppPluginNET
{
    /// <summary>
    /// What a project item stands for: a file or a real folder on disk, or a virtual folder that
    /// exists only in the project. None marks a node that holds no item.
    /// </summary>
    public enum ProjectFileType
    {
        None,
        File,
        Directory,
        Virtual
    }
}
