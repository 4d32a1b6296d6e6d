using System;
using System.ComponentModel;
using System.Drawing;
using CyveDex.Channels;

namespace CyveDex.Controls
{
	///<summary>The pointer of a Dial: it follows its source channel and tells the dial when the value changes.</summary>
	public class Needle
	{
		private IChannel sourceChannel;
		private ValueChangedEventHandler srcHdlr;

		public event PropertyChangedEventHandler PropertyChanged;

		public Needle()
		{
			srcHdlr = new ValueChangedEventHandler(OnValueChanged);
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

		private void OnValueChanged(IChannel sender, Values.Value v)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs("Value"));
			}
		}
	}

	public class Dial : Control
	{
		private Scale scale = new Scale();
		private Needle needle = new Needle();
		private string topText = "";
		private string bottomText = "";

		public Dial()
		{
			scale.PropertyChanged += new PropertyChangedEventHandler(OnChildPropertyChanged);
			needle.PropertyChanged += new PropertyChangedEventHandler(OnChildPropertyChanged);
		}

		public Scale Scale
		{
			get
			{
				return scale;
			}
		}

		public Needle Needle
		{
			get
			{
				return needle;
			}
		}

		public string TopText
		{
			get
			{
				return topText;
			}
			set
			{
				topText = value;
				AddToQueue(true);
			}
		}

		public string BottomText
		{
			get
			{
				return bottomText;
			}
			set
			{
				bottomText = value;
				AddToQueue(true);
			}
		}

		protected override void Repaint(bool FullRedraw, Graphics g)
		{
			base.Repaint(FullRedraw, g);
			SetDisplayRegion(g);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			scale.Draw(g, DisplayRectangle, ScaleOrientations.Circular, Font, 1);
			using(SolidBrush b = new SolidBrush(ForeColor))
			using(StringFormat sf = new StringFormat())
			{
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				g.DrawString(topText, Font, b, ScaleX(0.5), ScaleY(0.3), sf);
				g.DrawString(bottomText, Font, b, ScaleX(0.5), ScaleY(0.7), sf);
			}
			IChannel c = needle.SourceChannel;
			if(c != null && c.Value is Values.Double)
			{
				double fraction = Math.Max(0, Math.Min(1, scale.ValueToFraction(c.Value.ToDouble())));
				double angle = (scale.ZeroAngle + (scale.AntiClockwise ? -scale.SweepAngle : scale.SweepAngle) * fraction) * Math.PI / 180;
				using(Pen p = new Pen(Color.Red, 2))
				{
					g.DrawLine(p, ScaleX(0.5), ScaleY(0.5), ScaleX(0.5 + Math.Sin(angle) * 0.33), ScaleY(0.5 - Math.Cos(angle) * 0.33));
				}
			}
		}
	}
}
