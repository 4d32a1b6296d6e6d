using System.Drawing;
using System.Windows.Forms;

namespace KnobDemonstration
{
	public partial class SplashForm
	{
		private void InitializeComponent()
		{
			Label title = new Label();
			title.Size = new Size(400, 200);
			title.BackColor = Color.SteelBlue;
			title.ForeColor = Color.White;
			title.Font = new Font("Arial", 20, FontStyle.Bold);
			title.TextAlign = ContentAlignment.MiddleCenter;
			title.Text = "CyveDex Knob\nDemonstration";
			this.Controls.Add(title);
			this.Text = "Knob Demonstration";
		}
	}
}
