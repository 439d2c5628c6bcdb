using System;
using System.Windows.Forms;

namespace NppPluginNET
{
	/// <summary>
	/// Class inherits form class for virtual folder add form dialog.
	/// </summary>
	public partial class VFolderForm : Form
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public VFolderForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Returned name supplied by the user from the text box
		/// </summary>
		public string VFolderName
		{
			get
			{
				return this.c_TextBoxName.Text;
			}
		}

		/// <summary>
		/// Perform validtion and return bool if valid folder value
		/// </summary>
		private bool _Validate()
		{
			// Only an empty name fails; whitespace-only passes.
			return !String.IsNullOrEmpty(this.VFolderName);
		}

		/// <summary>
		/// Help detect "return" key on the keyboard and set the dialog result accordingly
		/// </summary>
		private void VFolderForm_KeyUp(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					// None keeps the modal dialog open on an empty name.
					this.DialogResult = this._Validate() ?
						DialogResult.OK :
						DialogResult.None;
					break;
				case Keys.Escape:
					this.DialogResult = DialogResult.Cancel;
					break;
			}
		}

		/// <summary>
		/// Validation handler when clicking OK button
		/// </summary>
		private void c_ButtonOK_Click(object sender, EventArgs e)
		{
			// The button already returns OK, so resetting to None is what keeps an empty name from
			// closing the dialog.
			if (!this._Validate())
			{
				this.DialogResult = DialogResult.None;
			}
		}
	}
}
