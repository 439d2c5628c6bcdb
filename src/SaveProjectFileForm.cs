/*
 * A modal dialog that asks for a project name and a project file path. After it closes, callers
 * read both values back, trimmed, through ProjectFileLocation and ProjectName. The OK button and
 * the Return key close it only when both trimmed values are non-empty; otherwise DialogResult is
 * reset to None and the dialog stays open. The file-location link opens a save-file picker that
 * starts in the folder of the path already typed. Escape cancels from either text field or from
 * the form itself.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace NppPluginNET
{
    public class SaveProjectFileForm : Form
    {
        #region " Data "
        private System.ComponentModel.IContainer components = null;
        private Label c_LabelPName;
        private LinkLabel c_LinkLabelFile;
        private TextBox c_TextBoxName;
        private Button c_ButtonOK;
        private Button c_ButtonCancel;
        private ComboBox c_TextBoxFile;
        #endregion

        #region " Properties "
        public string ProjectFileLocation
        {
            get
            {
                return c_TextBoxFile.Text.Trim();
            }
        }

        public string ProjectName
        {
            get
            {
                return c_TextBoxName.Text.Trim();
            }
        }
        #endregion

        #region " Methods "
        public SaveProjectFileForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fills both fields before the dialog is shown so it opens with the current name and path.
        /// The fields show these values as given, while the properties return them trimmed.
        /// </summary>
        public SaveProjectFileForm(string name, string file)
        {
            InitializeComponent();

            c_TextBoxFile.Text = file;
            c_TextBoxName.Text = name;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveProjectFileForm));
            this.c_LabelPName = new System.Windows.Forms.Label();
            this.c_LinkLabelFile = new System.Windows.Forms.LinkLabel();
            this.c_TextBoxName = new System.Windows.Forms.TextBox();
            this.c_ButtonOK = new System.Windows.Forms.Button();
            this.c_ButtonCancel = new System.Windows.Forms.Button();
            this.c_TextBoxFile = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // c_LabelPName
            // 
            this.c_LabelPName.AutoSize = true;
            this.c_LabelPName.Location = new System.Drawing.Point(1, 3);
            this.c_LabelPName.Margin = new System.Windows.Forms.Padding(0);
            this.c_LabelPName.Name = "c_LabelPName";
            this.c_LabelPName.Size = new System.Drawing.Size(85, 15);
            this.c_LabelPName.TabIndex = 0;
            this.c_LabelPName.Text = "Project Name:";
            // 
            // c_LinkLabelFile
            // 
            this.c_LinkLabelFile.AutoSize = true;
            this.c_LinkLabelFile.Location = new System.Drawing.Point(1, 46);
            this.c_LinkLabelFile.Name = "c_LinkLabelFile";
            this.c_LinkLabelFile.Size = new System.Drawing.Size(80, 15);
            this.c_LinkLabelFile.TabIndex = 2;
            this.c_LinkLabelFile.TabStop = true;
            this.c_LinkLabelFile.Text = "File Location:";
            this.c_LinkLabelFile.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.c_LinkLabelFile_LinkClicked);
            // 
            // c_TextBoxName
            // 
            this.c_TextBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.c_TextBoxName.Location = new System.Drawing.Point(4, 22);
            this.c_TextBoxName.Name = "c_TextBoxName";
            this.c_TextBoxName.Size = new System.Drawing.Size(324, 21);
            this.c_TextBoxName.TabIndex = 1;
            this.c_TextBoxName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SaveProjectFileForm_KeyUp);
            // 
            // c_ButtonOK
            // 
            this.c_ButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.c_ButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_ButtonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c_ButtonOK.Location = new System.Drawing.Point(253, 97);
            this.c_ButtonOK.Name = "c_ButtonOK";
            this.c_ButtonOK.Size = new System.Drawing.Size(75, 23);
            this.c_ButtonOK.TabIndex = 4;
            this.c_ButtonOK.Text = "OK";
            this.c_ButtonOK.UseVisualStyleBackColor = true;
            this.c_ButtonOK.Click += new System.EventHandler(this.c_ButtonOK_Click);
            // 
            // c_ButtonCancel
            // 
            this.c_ButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.c_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.c_ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.c_ButtonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.c_ButtonCancel.Location = new System.Drawing.Point(4, 97);
            this.c_ButtonCancel.Name = "c_ButtonCancel";
            this.c_ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.c_ButtonCancel.TabIndex = 5;
            this.c_ButtonCancel.Text = "Cancel";
            this.c_ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // c_TextBoxFile
            // 
            this.c_TextBoxFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.c_TextBoxFile.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.c_TextBoxFile.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.c_TextBoxFile.Location = new System.Drawing.Point(4, 66);
            this.c_TextBoxFile.Name = "c_TextBoxFile";
            this.c_TextBoxFile.Size = new System.Drawing.Size(324, 23);
            this.c_TextBoxFile.TabIndex = 3;
            this.c_TextBoxFile.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SaveProjectFileForm_KeyUp);
            // 
            // SaveProjectFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(333, 127);
            this.Controls.Add(this.c_ButtonCancel);
            this.Controls.Add(this.c_ButtonOK);
            this.Controls.Add(this.c_TextBoxName);
            this.Controls.Add(this.c_LinkLabelFile);
            this.Controls.Add(this.c_LabelPName);
            this.Controls.Add(this.c_TextBoxFile);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SaveProjectFileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select a project name and location";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SaveProjectFileForm_KeyUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Returns true only when both values are non-empty. Because the properties trim first,
        /// input made only of spaces counts as empty.
        /// </summary>
        private bool _Validate()
        {
            return !(string.IsNullOrEmpty(ProjectFileLocation) ||
                    string.IsNullOrEmpty(ProjectName));
        }
        #endregion

        #region " Events "
        private void c_LinkLabelFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            // Fill the Save dialog box
            sfd.AddExtension = true;
            sfd.CheckPathExists = true;
            sfd.DefaultExt = "nppproj";
            sfd.Filter = Util.ProjectFileFilter;
            sfd.OverwritePrompt = true;
            sfd.RestoreDirectory = true;
            sfd.SupportMultiDottedExtensions = true;
            sfd.Title = "Select a project file name and location";

            // A bare file name such as "p.nppproj" gives an empty directory, and an empty
            // directory fails the Exists check, so the picker then opens at its own default
            // folder.
            if (!string.IsNullOrEmpty(c_TextBoxFile.Text))
            {
                string tpath = Path.GetDirectoryName(c_TextBoxFile.Text.Trim());

                if (Directory.Exists(tpath))
                    sfd.InitialDirectory = tpath;
            }

            if(sfd.ShowDialog() == DialogResult.OK)
            {
                c_TextBoxFile.Text = sfd.FileName;
            }
            sfd.Dispose();
        }

        /// <summary>
        /// The button's DialogResult is OK, so a click closes the form unless this handler resets
        /// the result to None when the input is invalid.
        /// </summary>
        private void c_ButtonOK_Click(object sender, EventArgs e)
        {
            if (!_Validate())
                DialogResult = DialogResult.None;
        }

        private void SaveProjectFileForm_KeyUp(object sender, KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                // On invalid input this sets None, which keeps the dialog open while the user
                // corrects the fields.
                case Keys.Return:
                    if(_Validate())
                        DialogResult = DialogResult.OK;
                    else
                        DialogResult = DialogResult.None;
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
