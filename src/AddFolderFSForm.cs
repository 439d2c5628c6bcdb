/*
 * A modal dialog that takes a folder name and a parent location, both filled in by the
 * constructor, and creates that folder on disk. The OK click, and Enter in either text box or on
 * the form, all go through _CreateFolder. It first requires both trimmed fields to have text, then
 * creates FullPath and shows any error in a message box. When creation fails or a field is blank,
 * the handlers set DialogResult to None so the dialog stays open. The location link opens a folder
 * browser that fills the location box.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace NppPluginNET
{
    /// <summary>
    /// Asks for a folder name and location and creates the folder on disk.
    /// </summary>
    public class AddFolderFSForm : Form
    {
        #region " Data "
        private System.ComponentModel.IContainer components = null;
        private Label c_LabelName;
        private LinkLabel c_LinkLabelLocation;
        private TextBox c_TextBoxName;
        private TextBox c_TextBoxLocation;
        private Button c_ButtonOK;
        private Button c_ButtonCancel;
        #endregion

        #region " Properties "
        /// <summary>
        /// The location joined with the name: the folder that OK creates.
        /// </summary>
        public string FullPath
        {
            get
            {
                // Both fields are trimmed before joining: location " C:\Work " and name "src "
                // give "C:\Work\src". If the name is itself a rooted path, Path.Combine returns
                // the name alone.
                return Path.Combine(c_TextBoxLocation.Text.Trim(), c_TextBoxName.Text.Trim());
            }
        }
        #endregion

        #region " Methods "
        public AddFolderFSForm(string name, string path)
        {
            // The text boxes are created in InitializeComponent, so it has to run before their
            // Text is set.
            InitializeComponent();

            c_TextBoxName.Text = name;
            c_TextBoxLocation.Text = path;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddFolderFSForm));
            this.c_LabelName = new System.Windows.Forms.Label();
            this.c_LinkLabelLocation = new System.Windows.Forms.LinkLabel();
            this.c_TextBoxName = new System.Windows.Forms.TextBox();
            this.c_TextBoxLocation = new System.Windows.Forms.TextBox();
            this.c_ButtonOK = new System.Windows.Forms.Button();
            this.c_ButtonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // c_LabelName
            // 
            this.c_LabelName.AutoSize = true;
            this.c_LabelName.Location = new System.Drawing.Point(1, 3);
            this.c_LabelName.Margin = new System.Windows.Forms.Padding(0);
            this.c_LabelName.Name = "c_LabelName";
            this.c_LabelName.Size = new System.Drawing.Size(80, 15);
            this.c_LabelName.TabIndex = 0;
            this.c_LabelName.Text = "Folder Name:";
            // 
            // c_LinkLabelLocation
            // 
            this.c_LinkLabelLocation.AutoSize = true;
            this.c_LinkLabelLocation.Location = new System.Drawing.Point(1, 46);
            this.c_LinkLabelLocation.Name = "c_LinkLabelLocation";
            this.c_LinkLabelLocation.Size = new System.Drawing.Size(56, 15);
            this.c_LinkLabelLocation.TabIndex = 2;
            this.c_LinkLabelLocation.TabStop = true;
            this.c_LinkLabelLocation.Text = "Location:";
            this.c_LinkLabelLocation.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.c_LinkLabelLocation_LinkClicked);
            // 
            // c_TextBoxName
            // 
            this.c_TextBoxName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.c_TextBoxName.Location = new System.Drawing.Point(4, 22);
            this.c_TextBoxName.Name = "c_TextBoxName";
            this.c_TextBoxName.Size = new System.Drawing.Size(324, 21);
            this.c_TextBoxName.TabIndex = 1;
            this.c_TextBoxName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AddFolderFSForm_KeyUp);
            // 
            // c_TextBoxLocation
            // 
            this.c_TextBoxLocation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.c_TextBoxLocation.Location = new System.Drawing.Point(4, 66);
            this.c_TextBoxLocation.Name = "c_TextBoxLocation";
            this.c_TextBoxLocation.Size = new System.Drawing.Size(324, 21);
            this.c_TextBoxLocation.TabIndex = 3;
            this.c_TextBoxLocation.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AddFolderFSForm_KeyUp);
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
            // AddFolderFSForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(333, 127);
            this.Controls.Add(this.c_ButtonCancel);
            this.Controls.Add(this.c_ButtonOK);
            this.Controls.Add(this.c_TextBoxName);
            this.Controls.Add(this.c_LinkLabelLocation);
            this.Controls.Add(this.c_LabelName);
            this.Controls.Add(this.c_TextBoxLocation);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AddFolderFSForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Create a new folder on disk";
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.AddFolderFSForm_KeyUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private bool _Validate()
        {
            // True only when both trimmed fields have text, so whitespace alone counts as empty.
            // The location is not checked here, because CreateDirectory also creates any missing
            // parent folders.
            return !(string.IsNullOrEmpty(c_TextBoxLocation.Text.Trim()) ||
                    string.IsNullOrEmpty(c_TextBoxName.Text.Trim()));
        }

        /// <summary>
        /// Creates the folder when both fields are filled; when it can't be created the user is
        /// told why and false keeps the dialog open.
        /// </summary>
        private bool _CreateFolder()
        {
            // A blank field returns false without showing any message.
            if (!_Validate())
                return false;

            try
            {
                // CreateDirectory does not throw when the folder already exists, so an existing
                // folder counts as created and the dialog closes.
                Directory.CreateDirectory(FullPath);
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format("Could not create the folder {0}: {1}", FullPath, e.Message), "Create error", MessageBoxButtons.OK);
                return false;
            }
        }
        #endregion

        #region " Events "
        private void c_LinkLabelLocation_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Select the location of the new folder";
            fbd.ShowNewFolderButton = true;

            // Only an existing directory becomes the browser's starting selection; otherwise the
            // browser opens at its default.
            if (Directory.Exists(c_TextBoxLocation.Text.Trim()))
                fbd.SelectedPath = c_TextBoxLocation.Text.Trim();

            if (fbd.ShowDialog() == DialogResult.OK)
            {
                c_TextBoxLocation.Text = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// The OK button's DialogResult closes the dialog once this handler returns; resetting it
        /// to None keeps the dialog open until the folder exists.
        /// </summary>
        private void c_ButtonOK_Click(object sender, EventArgs e)
        {
            if (!_CreateFolder())
                DialogResult = DialogResult.None;
        }

        /// <summary>
        /// Attached to the form and to both input boxes so Enter and Escape work while typing.
        /// </summary>
        private void AddFolderFSForm_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Return:
                    // Enter does not pass through the OK button, so the folder is created here.
                    // Setting OK closes the modal dialog, and None leaves it open.
                    DialogResult = (_CreateFolder() ? DialogResult.OK : DialogResult.None);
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
