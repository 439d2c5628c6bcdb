namespace NppPluginNET
{
	partial class AboutForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
			this.c_ButtonOk = new System.Windows.Forms.Button();
			this.c_LabelName = new System.Windows.Forms.Label();
			this.c_TextBoxAbout = new System.Windows.Forms.TextBox();
			this.c_LabelCreated = new System.Windows.Forms.Label();
			this.c_LinkLabelWWW = new System.Windows.Forms.LinkLabel();
			this.c_LinkLabelEmail = new System.Windows.Forms.LinkLabel();
			this.c_LabelBugs = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// c_ButtonOk
			// 
			this.c_ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.c_ButtonOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.c_ButtonOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.c_ButtonOk.Location = new System.Drawing.Point(385, 331);
			this.c_ButtonOk.Name = "c_ButtonOk";
			this.c_ButtonOk.Size = new System.Drawing.Size(75, 23);
			this.c_ButtonOk.TabIndex = 0;
			this.c_ButtonOk.Text = "OK";
			this.c_ButtonOk.UseVisualStyleBackColor = true;
			// 
			// c_LabelName
			// 
			this.c_LabelName.AutoSize = true;
			this.c_LabelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.c_LabelName.Location = new System.Drawing.Point(2, 4);
			this.c_LabelName.Name = "c_LabelName";
			this.c_LabelName.Size = new System.Drawing.Size(86, 15);
			this.c_LabelName.TabIndex = 7;
			this.c_LabelName.Text = "Project View";
			// 
			// c_TextBoxAbout
			// 
			this.c_TextBoxAbout.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.c_TextBoxAbout.Location = new System.Drawing.Point(5, 22);
			this.c_TextBoxAbout.Multiline = true;
			this.c_TextBoxAbout.Name = "c_TextBoxAbout";
			this.c_TextBoxAbout.ReadOnly = true;
			this.c_TextBoxAbout.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.c_TextBoxAbout.Size = new System.Drawing.Size(455, 296);
			this.c_TextBoxAbout.TabIndex = 8;
			this.c_TextBoxAbout.KeyUp += new System.Windows.Forms.KeyEventHandler(this.c_TextBoxAbout_KeyUp);
			// 
			// c_LabelCreated
			// 
			this.c_LabelCreated.AutoSize = true;
			this.c_LabelCreated.Location = new System.Drawing.Point(2, 322);
			this.c_LabelCreated.Name = "c_LabelCreated";
			this.c_LabelCreated.Size = new System.Drawing.Size(65, 15);
			this.c_LabelCreated.TabIndex = 9;
			this.c_LabelCreated.Text = "Created by";
			// 
			// c_LinkLabelWWW
			// 
			this.c_LinkLabelWWW.AutoSize = true;
			this.c_LinkLabelWWW.Location = new System.Drawing.Point(64, 321);
			this.c_LinkLabelWWW.Name = "c_LinkLabelWWW";
			this.c_LinkLabelWWW.Size = new System.Drawing.Size(107, 15);
			this.c_LinkLabelWWW.TabIndex = 10;
			this.c_LinkLabelWWW.TabStop = true;
			this.c_LinkLabelWWW.Text = "Quaderex Enterprises";
			this.c_LinkLabelWWW.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.c_LinkLabelWWW_LinkClicked);
			// 
			// c_LinkLabelEmail
			// 
			this.c_LinkLabelEmail.AutoSize = true;
			this.c_LinkLabelEmail.Location = new System.Drawing.Point(88, 338);
			this.c_LinkLabelEmail.Name = "c_LinkLabelEmail";
			this.c_LinkLabelEmail.Size = new System.Drawing.Size(107, 15);
			this.c_LinkLabelEmail.TabIndex = 12;
			this.c_LinkLabelEmail.TabStop = true;
			this.c_LinkLabelEmail.Text = "bugs@quaderex.example";
			this.c_LinkLabelEmail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.c_LinkLabelEmail_LinkClicked);
			// 
			// c_LabelBugs
			// 
			this.c_LabelBugs.AutoSize = true;
			this.c_LabelBugs.Location = new System.Drawing.Point(2, 339);
			this.c_LabelBugs.Name = "c_LabelBugs";
			this.c_LabelBugs.Size = new System.Drawing.Size(89, 15);
			this.c_LabelBugs.TabIndex = 11;
			this.c_LabelBugs.Text = "For bugs email";
			// 
			// AboutForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(468, 361);
			this.Controls.Add(this.c_LinkLabelEmail);
			this.Controls.Add(this.c_LabelBugs);
			this.Controls.Add(this.c_LinkLabelWWW);
			this.Controls.Add(this.c_LabelCreated);
			this.Controls.Add(this.c_TextBoxAbout);
			this.Controls.Add(this.c_LabelName);
			this.Controls.Add(this.c_ButtonOk);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "AboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "About";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.Button c_ButtonOk;
		private System.Windows.Forms.Label c_LabelName;
		private System.Windows.Forms.TextBox c_TextBoxAbout;
		private System.Windows.Forms.Label c_LabelCreated;
		private System.Windows.Forms.LinkLabel c_LinkLabelWWW;
		private System.Windows.Forms.LinkLabel c_LinkLabelEmail;
		private System.Windows.Forms.Label c_LabelBugs;
	}
}
