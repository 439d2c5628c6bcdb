/*
 * A dialog that lists recently opened project paths, read when it is constructed from a text file
 * in the Notepad++ plug-ins configuration folder. AddRecent moves a path to the top, or inserts it
 * there, and then rewrites the file from the list box items. This makes the list box the only
 * in-memory copy of the list. Open, a double-click or Enter pass the selected path to the panel's
 * AddExistingProject and close the dialog with OK. Escape or Cancel close it with Cancel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace NppPluginNET
{
    /// <summary>
    /// The recently opened projects, newest first. The list is kept in a text file, one path per
    /// line, in the plug-ins configuration folder that Notepad++ reports.
    /// </summary>
    public class RecentsForm : Form
    {
        #region " Data "
        private const string RecentFileName = "ProjectView.recent.txt";

        private System.ComponentModel.IContainer components = null;
        private ListBox c_ListBoxRecent;
        private Button c_ButtonOpen;
        private Button c_ButtonCancel;
        private string m_file;
        #endregion

        #region " Methods "
        public RecentsForm()
        {
            InitializeComponent();

            var dir = new StringBuilder(Win32.MAX_PATH);
            // The buffer's capacity goes in wParam so that Notepad++ is told how many characters
            // it may write.
            Win32.SendMessage(PluginBase.Npp, NppMsg.NPPM_GETPLUGINSCONFIGDIR, new IntPtr(dir.Capacity), dir);
            m_file = Path.Combine(dir.ToString(), RecentFileName);

            // When the file is missing the list stays empty. Otherwise every line becomes one
            // entry, blank lines included.
            if (File.Exists(m_file))
                c_ListBoxRecent.Items.AddRange(File.ReadAllLines(m_file));
        }

        /// <summary>
        /// Puts the path at the top of the list, once, and saves the list.
        /// </summary>
        public void AddRecent(string path)
        {
            // Remove does nothing when the path is not listed; when it is, the old entry is
            // dropped so the path appears only once. Matching is by exact string equality, so two
            // paths that differ only in letter case stay separate entries.
            c_ListBoxRecent.Items.Remove(path);
            c_ListBoxRecent.Items.Insert(0, path);

            var lines = new List<string>();
            // The file is rewritten from the list box contents, newest first, so the file's order
            // matches what the dialog shows.
            foreach (string p in c_ListBoxRecent.Items)
                lines.Add(p);

            // A list that can't be saved is still kept for this session.
            try
            {
                File.WriteAllLines(m_file, lines);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region " Private "
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecentsForm));
            this.c_ListBoxRecent = new System.Windows.Forms.ListBox();
            this.c_ButtonOpen = new System.Windows.Forms.Button();
            this.c_ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // c_ListBoxRecent
            // 
            this.c_ListBoxRecent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.c_ListBoxRecent.HorizontalScrollbar = true;
            this.c_ListBoxRecent.IntegralHeight = false;
            this.c_ListBoxRecent.Location = new System.Drawing.Point(4, 4);
            this.c_ListBoxRecent.Name = "c_ListBoxRecent";
            this.c_ListBoxRecent.Size = new System.Drawing.Size(424, 186);
            this.c_ListBoxRecent.TabIndex = 0;
            this.c_ListBoxRecent.DoubleClick += new System.EventHandler(this.c_ListBoxRecent_DoubleClick);
            this.c_ListBoxRecent.KeyUp += new System.Windows.Forms.KeyEventHandler(this.RecentsForm_KeyUp);
            // 
            // c_ButtonOpen
            // 
            this.c_ButtonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_ButtonOpen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_ButtonOpen.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c_ButtonOpen.Location = new System.Drawing.Point(353, 196);
            this.c_ButtonOpen.Name = "c_ButtonOpen";
            this.c_ButtonOpen.Size = new System.Drawing.Size(75, 23);
            this.c_ButtonOpen.TabIndex = 1;
            this.c_ButtonOpen.Text = "Open";
            this.c_ButtonOpen.UseVisualStyleBackColor = true;
            this.c_ButtonOpen.Click += new System.EventHandler(this.c_ButtonOpen_Click);
            // 
            // c_ButtonCancel
            // 
            this.c_ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.c_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.c_ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_ButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c_ButtonCancel.Location = new System.Drawing.Point(4, 196);
            this.c_ButtonCancel.Name = "c_ButtonCancel";
            this.c_ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.c_ButtonCancel.TabIndex = 2;
            this.c_ButtonCancel.Text = "Cancel";
            this.c_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // RecentsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.c_ButtonCancel;
            this.ClientSize = new System.Drawing.Size(433, 226);
            this.Controls.Add(this.c_ButtonCancel);
            this.Controls.Add(this.c_ButtonOpen);
            this.Controls.Add(this.c_ListBoxRecent);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RecentsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Recent Projects";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Opens the selected project in the plug-in's panel and closes; nothing selected keeps the
        /// dialog open.
        /// </summary>
        private void _OpenSelected()
        {
            if (c_ListBoxRecent.SelectedItem == null)
                return;

            Main.ProjectForm.AddExistingProject((string)c_ListBoxRecent.SelectedItem);
            // Setting DialogResult closes the modal dialog once the project has been added.
            DialogResult = DialogResult.OK;
        }
        #endregion

        #region " Events "
        private void c_ButtonOpen_Click(object sender, EventArgs e)
        {
            _OpenSelected();
        }

        private void c_ListBoxRecent_DoubleClick(object sender, EventArgs e)
        {
            _OpenSelected();
        }

        /// <summary>
        /// Enter opens the selected project; Escape cancels.
        /// </summary>
        private void RecentsForm_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    // Enter follows the same path as Open and a double-click, so nothing happens
                    // when no entry is selected.
                    _OpenSelected();
                    break;
                case Keys.Escape:
                    DialogResult = DialogResult.Cancel;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
