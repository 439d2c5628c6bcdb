using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace NppPluginNET
{
    /// <summary>
    /// A project and its .nppproj file: plain XML with a Project root element that carries the
    /// project's name, and one Item element per item, nested as the items are, each with its type,
    /// name and path.
    /// </summary>
    public class ProjectFile
    {
        #region " Data "
        private const string ProjectElement = "Project";
        private const string ItemElement = "Item";
        private const string NameAttribute = "name";
        private const string TypeAttribute = "type";
        private const string PathAttribute = "path";
        #endregion

        #region " Properties "
        public string Name
        {
            get;
            set;
        }

        public string FilePath
        {
            get;
            private set;
        }

        public List<ProjectFileItem> ProjectFileItems
        {
            get;
            private set;
        }
        #endregion

        #region " Methods "
        /// <summary>
        /// A project that is read from path afterwards with Load.
        /// </summary>
        public ProjectFile(string path)
            : this(Path.GetFileNameWithoutExtension(path), path)
        {
        }

        /// <summary>
        /// A new, empty project that is written to path afterwards with Save.
        /// </summary>
        public ProjectFile(string name, string path)
        {
            Name = name;
            FilePath = path;
            ProjectFileItems = new List<ProjectFileItem>();
        }

        /// <summary>
        /// Replaces the name and the items with what the file holds. Returns null on success, or
        /// why the file could not be read; the project is then left as it was.
        /// </summary>
        public string Load()
        {
            if (!File.Exists(FilePath))
                return "The project file does not exist.";

            try
            {
                var doc = new XmlDocument();
                doc.Load(FilePath);

                if (doc.DocumentElement.Name != ProjectElement)
                    return "Not a project file.";

                var items = new List<ProjectFileItem>();
                _LoadItems(doc.DocumentElement, items);

                Name = doc.DocumentElement.GetAttribute(NameAttribute);
                ProjectFileItems = items;
                return null;
            }
            catch (XmlException)
            {
                return "Not a project file.";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Writes the project to FilePath; false when the file can't be written.
        /// </summary>
        public bool Save()
        {
            try
            {
                var settings = new XmlWriterSettings();
                settings.Indent = true;

                using (var w = XmlWriter.Create(FilePath, settings))
                {
                    w.WriteStartElement(ProjectElement);
                    w.WriteAttributeString(NameAttribute, Name);
                    _SaveItems(w, ProjectFileItems);
                    w.WriteEndElement();
                }

                return true;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return false;
            }
        }
        #endregion

        #region " Private "
        /// <summary>
        /// An unknown type throws, so a damaged file fails as a whole.
        /// </summary>
        private static void _LoadItems(XmlElement parent, List<ProjectFileItem> items)
        {
            foreach (XmlElement e in parent.SelectNodes(ItemElement))
            {
                var type = (ProjectFileType)Enum.Parse(typeof(ProjectFileType), e.GetAttribute(TypeAttribute));
                var pi = new ProjectFileItem(e.GetAttribute(PathAttribute), type);
                pi.Name = e.GetAttribute(NameAttribute);
                _LoadItems(e, pi.Items);
                items.Add(pi);
            }
        }

        private static void _SaveItems(XmlWriter w, List<ProjectFileItem> items)
        {
            foreach (ProjectFileItem pi in items)
            {
                w.WriteStartElement(ItemElement);
                w.WriteAttributeString(TypeAttribute, pi.FileType.ToString());
                w.WriteAttributeString(NameAttribute, pi.Name);
                w.WriteAttributeString(PathAttribute, pi.FilePath);
                _SaveItems(w, pi.Items);
                w.WriteEndElement();
            }
        }
        #endregion
    }
}
