namespace NppPluginNET
{
    /// <summary>
    /// What a refresh reloads: every project, the focused node, the focused node's project, or
    /// the multi-selection.
    /// </summary>
    public enum RefreshType
    {
        AllProjects,
        Current,
        Project,
        Selected
    }
}
