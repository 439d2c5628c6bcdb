using System.Windows.Forms;
using System.Diagnostics;

using NppPluginNET.Properties;

namespace NppPluginNET
{
	/// <summary>
	/// Class inherits form class for about form dialog.
	/// </summary>
	public partial class AboutForm : Form
	{
		/// <summary>
		/// default constructor
		/// </summary>
		public AboutForm()
		{
			InitializeComponent();
			// Must follow InitializeComponent, which creates the text box.
			c_TextBoxAbout.Text = Resources.About;
		}

		//  event handler for the link on the dialog clicked
		private void c_LinkLabelWWW_LinkClicked(object sender,
			LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("http://www.quaderex.example/");
		}

		private void c_LinkLabelEmail_LinkClicked(object sender,
			LinkLabelLinkClickedEventArgs e)
		{
			Process.Start("mailto:bugs@quaderex.example");
		}

		//  event handler for the escape keyup event
		private void c_TextBoxAbout_KeyUp(object sender, KeyEventArgs e)
		{
			// Only the text box's KeyUp is wired, so Escape closes the dialog only while it has
			// focus.
			if (e.KeyCode == Keys.Escape)
			{
				this.Close();
			}
		}
	}
}
