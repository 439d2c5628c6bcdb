using System.Collections.Generic;
using System.IO;

namespace NppPluginNET
{
    /// <summary>
    /// One entry of a project: a file, a real folder or a virtual folder, with what a folder
    /// holds in Items.
    /// </summary>
    public class ProjectFileItem
    {
        #region " Properties "
        /// <summary>
        /// The path on disk. A virtual folder is created with its name here, and holds its path in
        /// the tree once it has been renamed.
        /// </summary>
        public string FilePath
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public ProjectFileType FileType
        {
            get;
            private set;
        }

        public List<ProjectFileItem> Items
        {
            get;
            private set;
        }
        #endregion

        #region " Methods "
        /// <summary>
        /// A file's or folder's name is the last part of its path; a virtual folder's name is the
        /// text it is created with.
        /// </summary>
        public ProjectFileItem(string path, ProjectFileType type)
        {
            FilePath = path;
            FileType = type;
            Name = (type == ProjectFileType.Virtual ? path : Path.GetFileName(path));
            Items = new List<ProjectFileItem>();
        }
        #endregion
    }
}
