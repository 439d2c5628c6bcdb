namespace NppPluginNET
{
	partial class VFolderForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VFolderForm));
			this.c_ButtonCancel = new System.Windows.Forms.Button();
			this.c_ButtonOK = new System.Windows.Forms.Button();
			this.c_TextBoxName = new System.Windows.Forms.TextBox();
			this.c_LabelPName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// c_ButtonCancel
			// 
			this.c_ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.c_ButtonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.c_ButtonCancel.Location = new System.Drawing.Point(5, 52);
			this.c_ButtonCancel.Name = "c_ButtonCancel";
			this.c_ButtonCancel.Size = new System.Drawing.Size(87, 27);
			this.c_ButtonCancel.TabIndex = 11;
			this.c_ButtonCancel.Text = "Cancel";
			this.c_ButtonCancel.UseVisualStyleBackColor = true;
			// 
			// c_ButtonOK
			// 
			this.c_ButtonOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.c_ButtonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.c_ButtonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.c_ButtonOK.Location = new System.Drawing.Point(119, 52);
			this.c_ButtonOK.Name = "c_ButtonOK";
			this.c_ButtonOK.Size = new System.Drawing.Size(87, 27);
			this.c_ButtonOK.TabIndex = 10;
			this.c_ButtonOK.Text = "OK";
			this.c_ButtonOK.UseVisualStyleBackColor = true;
			this.c_ButtonOK.Click += new System.EventHandler(this.c_ButtonOK_Click);
			// 
			// c_TextBoxName
			// 
			this.c_TextBoxName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.c_TextBoxName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.c_TextBoxName.Location = new System.Drawing.Point(5, 25);
			this.c_TextBoxName.Name = "c_TextBoxName";
			this.c_TextBoxName.Size = new System.Drawing.Size(201, 21);
			this.c_TextBoxName.TabIndex = 7;
			this.c_TextBoxName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.VFolderForm_KeyUp);
			// 
			// c_LabelPName
			// 
			this.c_LabelPName.AutoSize = true;
			this.c_LabelPName.Location = new System.Drawing.Point(1, 3);
			this.c_LabelPName.Margin = new System.Windows.Forms.Padding(0);
			this.c_LabelPName.Name = "c_LabelPName";
			this.c_LabelPName.Size = new System.Drawing.Size(119, 15);
			this.c_LabelPName.TabIndex = 6;
			this.c_LabelPName.Text = "Virtual Folder Name:";
			// 
			// VFolderForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(213, 86);
			this.Controls.Add(this.c_ButtonCancel);
			this.Controls.Add(this.c_ButtonOK);
			this.Controls.Add(this.c_TextBoxName);
			this.Controls.Add(this.c_LabelPName);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "VFolderForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Create Virtual Folder";
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.VFolderForm_KeyUp);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button c_ButtonCancel;
		private System.Windows.Forms.Button c_ButtonOK;
		private System.Windows.Forms.TextBox c_TextBoxName;
		private System.Windows.Forms.Label c_LabelPName;
	}
}
