namespace NppPluginNET
{
    /// <summary>
    /// Image list keys of the fixed images. Other images are keyed by file extension (".txt",
    /// "._" for none), so these keys never start with a dot.
    /// </summary>
    public static class ImgKey
    {
        public static class Folder
        {
            public const string Open = "folder-open";
            public const string Closed = "folder-closed";
        }

        public const string Project = "project";
    }
}
