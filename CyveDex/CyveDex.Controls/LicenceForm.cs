using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CyveDex.Controls
{
	///<summary>Asks for the licence key of a control at design time, and stores what is typed where the control's licence provider reads it.</summary>
	public class LicenceForm : Form
	{
		private string typeName;
		private TextBox txtKey = new TextBox();

		public LicenceForm(string typeName)
		{
			this.typeName = typeName;
			Label label = new Label();
			Button cmdOK = new Button();
			label.SetBounds(8, 8, 280, 32);
			label.Text = "Enter the licence key for " + typeName + ":";
			txtKey.SetBounds(8, 44, 280, 20);
			cmdOK.SetBounds(213, 72, 75, 23);
			cmdOK.Text = "OK";
			cmdOK.Click += new EventHandler(cmdOK_Click);
			this.Text = "Licence";
			this.ClientSize = new System.Drawing.Size(296, 104);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.AcceptButton = cmdOK;
			this.Controls.AddRange(new System.Windows.Forms.Control[] { label, txtKey, cmdOK });
		}

		private void cmdOK_Click(object sender, EventArgs e)
		{
			// CreateSubKey opens the key if it already exists, so entering a key again overwrites
			// RegKey. Writing under LocalMachine needs write access to that hive.
			using(RegistryKey r = Registry.LocalMachine.CreateSubKey("SOFTWARE\\ZENLETRA Dordano\\" + typeName))
			{
				r.SetValue("RegKey", txtKey.Text);
			}
			// The form closes only after the value is written. If SetValue throws, the dialog
			// stays open.
			Close();
		}
	}
}
