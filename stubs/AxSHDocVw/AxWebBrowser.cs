// Stand-in for Internet Explorer's ActiveX browser control (AxSHDocVw.AxWebBrowser), which Mono cannot host:
// Navigate shows the text of a local page, its tags left out, in a read-only text box.
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
	public class AxWebBrowser : TextBox
	{
		public AxWebBrowser()
		{
			this.Multiline = true;
			this.ReadOnly = true;
			this.ScrollBars = ScrollBars.Vertical;
		}

		public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
		{
			try
			{
				string html = File.ReadAllText(URL.Replace('\\', Path.DirectorySeparatorChar));
				this.Text = WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim();
			}
			catch(IOException)
			{
				this.Text = "The page cannot be displayed: " + URL;
			}
		}
	}
}
