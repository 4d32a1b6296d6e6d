using System;
using System.Windows.Forms;

namespace CyveDex.Demonstrations
{
	public class SplashForm : Form
	{
		public SplashForm()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
		}

		// The program goes on loading before Mono would paint the splash: paint it once it is in place.
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// BeginInvoke runs PaintNow after OnShown returns, once the form is on screen.
			BeginInvoke(new MethodInvoker(PaintNow));
		}

		private void PaintNow()
		{
			// DoEvents handles pending messages before Refresh paints synchronously.
			Application.DoEvents();
			Refresh();
		}
	}
}
