/*
 * A centred 520 by 400 window filled by one browser control. Title reads and writes the window
 * caption, and LoadHTMLDoc navigates the browser to a path with zero flags and empty frame, post
 * data and headers.
 */
using System.Windows.Forms;

namespace CyveDex.Demonstration
{
	public class InfoForm : Form
	{
		private AxSHDocVw.AxWebBrowser browser = new AxSHDocVw.AxWebBrowser();

		public InfoForm()
		{
			browser.Dock = DockStyle.Fill;
			this.Controls.Add(browser);
			this.ClientSize = new System.Drawing.Size(520, 400);
			this.StartPosition = FormStartPosition.CenterScreen;
		}

		public string Title
		{
			get
			{
				return this.Text;
			}
			set
			{
				this.Text = value;
			}
		}

		public void LoadHTMLDoc(string path)
		{
			object zero = 0;
			object empty = "";
			browser.Navigate(path, ref zero, ref empty, ref empty, ref empty);
		}
	}
}
