/*
 * Checks the .nppproj file format. A project saved and loaded back keeps its name and whole tree,
 * and a failed load returns a reason and leaves the object as it was. Load returns null on success
 * and a non-empty message on failure. Save returns false when it cannot write.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NppPluginNET.Tests
{
    /// <summary>
    /// The .nppproj file every project job reads and writes.
    /// </summary>
    public class ProjectFileTests
    {
        /// <summary>
        /// Flattens the items to type:name:path[children] joined by semicolons. It recurses, so
        /// both nesting and order are compared.
        /// </summary>
        static string Describe(List<ProjectFileItem> items)
        {
            return string.Join(";", items.Select(i => i.FileType + ":" + i.Name + ":" + i.FilePath + "[" + Describe(i.Items) + "]"));
        }

        [Fact]
        public void SaveThenLoadGivesBackTheSameProject()
        {
            using (var dir = new TempDir())
            {
                var pf = new ProjectFile("Demo", Path.Combine(dir.Path, "demo.nppproj"));
                pf.ProjectFileItems.Add(PanelTest.Item("Src", ProjectFileType.Virtual, PanelTest.Item(dir.File("a.txt"), ProjectFileType.File)));
                pf.ProjectFileItems.Add(PanelTest.Item(dir.Dir("lib"), ProjectFileType.Directory, PanelTest.Item(dir.File("lib/b.txt"), ProjectFileType.File)));
                pf.ProjectFileItems.Add(PanelTest.Item(dir.File("c.txt"), ProjectFileType.File));
                Assert.True(pf.Save());

                var back = new ProjectFile(pf.FilePath);
                Assert.Null(back.Load());

                Assert.Equal("Demo", back.Name);
                Assert.Equal(Describe(pf.ProjectFileItems), Describe(back.ProjectFileItems));
            }
        }

        [Fact]
        public void LoadFailuresSayWhyAndLeaveTheProjectAsItWas()
        {
            using (var dir = new TempDir())
            {
                var pf = new ProjectFile("Kept", Path.Combine(dir.Path, "kept.nppproj"));
                pf.ProjectFileItems.Add(new ProjectFileItem("V", ProjectFileType.Virtual));

                // The cases in order: no file yet, text that is not XML, a root other than
                // Project, and an item of an unknown type.
                foreach (string text in new[] { null, "not xml", "<Other/>", "<Project name='X'><Item type='Bogus' name='a' path='a'/></Project>" })
                {
                    if (text != null)
                        File.WriteAllText(pf.FilePath, text);

                    Assert.False(string.IsNullOrEmpty(pf.Load()));
                    Assert.Equal("Kept", pf.Name);
                    Assert.Equal("V", pf.ProjectFileItems.Single().Name);
                }

                // The path given is a folder, so writing the file fails.
                Assert.False(new ProjectFile("X", dir.Path).Save());
            }
        }
    }
}
