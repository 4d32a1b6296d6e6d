using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CyveDex.Channels;
using CyveDex.Controls;

namespace CyveDex.Demonstrations
{
	///<summary>The base of a demonstration: tabs of controls, a Close button, and an information area shown by widening the form.</summary>
	public abstract class DemoForm : Form
	{
		protected Configuration configuration = new Configuration();
		protected TabControl tabControl = new TabControl();
		protected Button cmdClose = new Button();
		protected bool bDisplayInfo = false;
		protected int iBeforePanelWidth = 0;
		protected int iBeforePanelHeight = 0;

		public DemoForm()
		{
			tabControl.Location = new Point(8, 8);
			cmdClose.Text = "Close";
			this.Controls.Add(tabControl);
			this.Controls.Add(cmdClose);
			this.Resize += new EventHandler(Demo_Resize);
		}

		protected abstract void Demo_Resize(object sender, EventArgs e);

		protected abstract void UpdateInformationButtonLabels(string label, Button button);

		protected void MatchControlAspect(System.Windows.Forms.Control target, System.Windows.Forms.Control source)
		{
			target.Bounds = source.Bounds;
		}

		protected void HideShowInforArea(bool show)
		{
			HideShowInforArea(show, null);
		}

		protected void HideShowInforArea(bool show, Button button)
		{
			bDisplayInfo = show;
			// The information area is shown by doubling the width from MinimumSize.Width, and
			// hidden by going back to it.
			this.Width = show ? this.MinimumSize.Width * 2 : this.MinimumSize.Width;
			UpdateInformationButtonLabels(show ? "Information <<" : "Information >>", button);
		}

		protected void setShape(object radioButton, CyveDex.Controls.Control control)
		{
			RadioButton option = (RadioButton)radioButton;
			// CheckedChanged fires on both the button losing the check and the one gaining it;
			// only the checked one applies.
			if(option.Checked)
			{
				// The text without spaces is parsed as a member name, ignoring case: "Rounded
				// Rectangle" gives RoundedRectangle. Text with no matching member throws
				// ArgumentException.
				control.Shape = (Shapes)Enum.Parse(typeof(Shapes), option.Text.Replace(" ", ""), true);
			}
		}

		protected void setBorderStyle(object radioButton, CyveDex.Controls.Control control)
		{
			RadioButton option = (RadioButton)radioButton;
			if(option.Checked)
			{
				control.BorderStyle = (BorderStyles)Enum.Parse(typeof(BorderStyles), option.Text.Replace(" ", ""), true);
			}
		}

		protected void enableThresholds(bool enabled, Scale scale)
		{
			// Gold covers 0-20% of the range and red 80-100%: 0..20 and 80..100 on 0..100. The
			// bounds are taken from the current range, so changing it later does not move them.
			scale.Thresholds = !enabled ? new Threshold[0] : new Threshold[] {
				new Threshold(scale.Minimum, scale.FractionToValue(0.2), Color.Gold),
				new Threshold(scale.FractionToValue(0.8), scale.Maximum, Color.Red) };
		}

		protected void ConfigureChannelDetails(NumericChannel channel, string name, double minimum, double maximum, string description, string units, ListView list)
		{
			channel.Description = description;
			channel.Units = units;
			// The numbers are shown in the current culture.
			ListViewItem item = new ListViewItem(new string[] { name, minimum.ToString(), maximum.ToString(), units, description });
			foreach(KeyValuePair<string, object> child in configuration.Children)
			{
				// The item's Name becomes the channel's configuration key. A channel not in the
				// configuration leaves the Name empty.
				if(child.Value == channel)
				{
					item.Name = child.Key;
				}
			}
			list.Items.Add(item);
		}

		protected void configurePropertyGrid(PropertyGrid grid)
		{
			System.Windows.Forms.Control page = grid;
			// The grid must sit inside a TabPage; otherwise page becomes null and the loop throws.
			while(!(page is TabPage))
			{
				page = page.Parent;
			}
			foreach(System.Windows.Forms.Control c in page.Controls)
			{
				if(c is CyveDex.Controls.Control)
				{
					// Selects the first CyveDex control in the page's Controls order.
					grid.SelectedObject = c;
					return;
				}
			}
		}

		protected ListViewItem getSelectedListViewItem(ListView list, MouseEventArgs e)
		{
			return list.GetItemAt(e.X, e.Y);
		}

		protected bool isValidChannel(Configuration configuration, DragEventArgs e)
		{
			// Only string data naming a NumericChannel in the configuration is accepted.
			string name = e.Data.GetData(typeof(string)) as string;
			return name != null && configuration.Children.GetObject(name) is NumericChannel;
		}
	}
}
