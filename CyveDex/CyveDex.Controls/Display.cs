using System.Drawing;
using System.Windows.Forms;
using CyveDex.Channels;
using CyveDex.Logic.Channels;

namespace CyveDex.Controls
{
	///<summary>Shows its source channel's value as text; a number typed on it and Enter is written to its destination channel.</summary>
	public class Display : Control
	{
		private IChannel sourceChannel;
		private string source = "";
		private IChannel destinationChannel;
		private string input;
		private ValueChangedEventHandler srcHdlr;

		public Display()
		{
			srcHdlr = new ValueChangedEventHandler(OnValueChanged);
			this.BorderStyle = BorderStyles.EditBox;
		}

		public IChannel SourceChannel
		{
			get
			{
				return sourceChannel;
			}
			set
			{
				if(sourceChannel != null)
				{
					sourceChannel.ValueChanged -= srcHdlr;
				}
				sourceChannel = value;
				if(sourceChannel != null)
				{
					sourceChannel.ValueChanged += srcHdlr;
				}
				OnValueChanged(sourceChannel, null);
			}
		}

		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
				SourceChannel = OnObjectSearch(source) as IChannel;
			}
		}

		public IChannel DestinationChannel
		{
			get
			{
				return destinationChannel;
			}
			set
			{
				destinationChannel = value;
			}
		}

		public override void Connect()
		{
			if(source != "")
			{
				SourceChannel = OnObjectSearch(source) as IChannel;
			}
		}

		public override void Disconnect()
		{
			SourceChannel = null;
		}

		private void OnValueChanged(IChannel sender, Values.Value v)
		{
			NumericVariable variable = sender as NumericVariable;
			if(sender == null)
			{
				this.Text = "";
			}
			else if(variable != null && sender.Value is Values.Double)
			{
				this.Text = sender.Value.ToDouble().ToString(variable.Format + variable.DecimalDigits);
			}
			else
			{
				this.Text = sender.Value.ToString();
			}
			AddToQueue(true);
		}

		protected override void Repaint(bool FullRedraw, Graphics g)
		{
			base.Repaint(FullRedraw, g);
			SetDisplayRegion(g);
			using(SolidBrush b = new SolidBrush(ForeColor))
			using(StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Far;
				sf.LineAlignment = StringAlignment.Center;
				g.DrawString(input == null ? this.Text : input, Font, b, DisplayRectangle, sf);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			Focus();
			base.OnMouseDown(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			return keyData == Keys.Enter || keyData == Keys.Escape || base.IsInputKey(keyData);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if(!char.IsControl(e.KeyChar))
			{
				input += e.KeyChar;
				AddToQueue(true);
			}
			base.OnKeyPress(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			double number;
			if(e.KeyCode == Keys.Enter && destinationChannel != null && double.TryParse(input, out number))
			{
				destinationChannel.Value = new Values.Double(number);
			}
			if(e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
			{
				input = null;
				AddToQueue(true);
			}
			base.OnKeyDown(e);
		}
	}
}
