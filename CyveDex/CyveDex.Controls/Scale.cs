using System;
using System.ComponentModel;
using System.Drawing;

namespace CyveDex.Controls
{
	public enum ScaleMarkPositions { Inside, Outside, Both }

	public enum ScaleOrientations { Circular }

	public class Threshold
	{
		private double minimum;
		private double maximum;
		private Color color;

		public Threshold(double minimum, double maximum, Color color)
		{
			this.minimum = minimum;
			this.maximum = maximum;
			this.color = color;
		}

		public double Minimum
		{
			get
			{
				return minimum;
			}
		}

		public double Maximum
		{
			get
			{
				return maximum;
			}
		}

		public Color Color
		{
			get
			{
				return color;
			}
		}
	}

	///<summary>A circular scale: its angles are in degrees clockwise from the top, its radius a proportion of the half-size.</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Scale
	{
		/// <summary>
		/// There are 5 major by 5 minor divisions, which gives 25 intervals, 26 marks and labels at
		/// i = 0, 5, ..., 25 (six labels).
		/// </summary>
		private const int majorDivisions = 5;
		private const int minorDivisions = 5;
		private double radius;
		private ScaleMarkPositions majorMarks;
		private ScaleMarkPositions minorMarks;
		private double minimum = 0;
		private double maximum = 100;
		private double zeroAngle = 225;
		private double sweepAngle = 270;
		private bool antiClockwise = false;
		private Threshold[] thresholds = new Threshold[0];

		public event PropertyChangedEventHandler PropertyChanged;
		public event ObjectSearchEventHandler ObjectSearch;

		public Scale() : this(0.7, ScaleMarkPositions.Inside, ScaleMarkPositions.Inside)
		{
		}

		public Scale(double radius, ScaleMarkPositions major, ScaleMarkPositions minor)
		{
			this.radius = radius;
			majorMarks = major;
			minorMarks = minor;
		}

		public double Minimum
		{
			get
			{
				return minimum;
			}
			set
			{
				minimum = value;
				OnPropertyChanged("Minimum");
			}
		}

		public double Maximum
		{
			get
			{
				return maximum;
			}
			set
			{
				maximum = value;
				OnPropertyChanged("Maximum");
			}
		}

		[DefaultValue(225.0)]
		public double ZeroAngle
		{
			get
			{
				return zeroAngle;
			}
			set
			{
				zeroAngle = value;
				OnPropertyChanged("ZeroAngle");
			}
		}

		[DefaultValue(270.0)]
		public double SweepAngle
		{
			get
			{
				return sweepAngle;
			}
			set
			{
				sweepAngle = value;
				OnPropertyChanged("SweepAngle");
			}
		}

		[DefaultValue(false)]
		public bool AntiClockwise
		{
			get
			{
				return antiClockwise;
			}
			set
			{
				antiClockwise = value;
				OnPropertyChanged("AntiClockwise");
			}
		}

		public Threshold[] Thresholds
		{
			get
			{
				return thresholds;
			}
			set
			{
				thresholds = value;
				OnPropertyChanged("Thresholds");
			}
		}

		public double ValueToFraction(double value)
		{
			// With a range of 0..100, a value of 25 gives 0.25. Values outside the range give
			// fractions outside 0..1. Equal Minimum and Maximum divide by zero, giving infinity or
			// NaN.
			return (value - minimum) / (maximum - minimum);
		}

		public double FractionToValue(double fraction)
		{
			return minimum + fraction * (maximum - minimum);
		}

		public void Draw(Graphics g, Rectangle r, ScaleOrientations orientation, Font font, int penWidth)
		{
			// The band is 6% of half the smaller side, at least 2 px. A 200x150 rectangle gives
			// 0.06 * 150 / 2 = 4.5.
			float band = Math.Max(2, 0.06f * Math.Min(r.Width, r.Height) / 2);
			foreach(Threshold t in thresholds)
			{
				using(Pen p = new Pen(t.Color, band))
				{
					// Thresholds are drawn before the black arc so the arc lies on top. They sit
					// just outside the radius, and Clip keeps them within the sweep.
					DrawArc(g, p, r, Clip(ValueToFraction(t.Minimum)), Clip(ValueToFraction(t.Maximum)), radius + 0.03);
				}
			}
			using(Pen p = new Pen(Color.Black, penWidth))
			using(StringFormat sf = new StringFormat())
			{
				DrawArc(g, p, r, 0, 1, radius);
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				for(int i = 0; i <= majorDivisions * minorDivisions; i++)
				{
					double fraction = (double)i / (majorDivisions * minorDivisions);
					// Every fifth mark is major; major marks are twice as long and carry a label.
					bool major = i % minorDivisions == 0;
					double length = major ? 0.08 : 0.04;
					ScaleMarkPositions position = major ? majorMarks : minorMarks;
					// Inside marks run from radius - length to radius, Outside from radius to
					// radius + length, and Both spans the two.
					g.DrawLine(p, Point(r, fraction, position == ScaleMarkPositions.Outside ? radius : radius - length),
						Point(r, fraction, position == ScaleMarkPositions.Inside ? radius : radius + length));
					if(major)
					{
						g.DrawString(FractionToValue(fraction).ToString("G4"), font, Brushes.Black, Point(r, fraction, radius + 0.2), sf);
					}
				}
			}
		}

		private static double Clip(double fraction)
		{
			return Math.Max(0, Math.Min(1, fraction));
		}

		private void DrawArc(Graphics g, Pen p, Rectangle r, double from, double to, double distance)
		{
			// 41 points make 40 segments. A 270-degree sweep gives 6.75 degrees per segment.
			PointF[] points = new PointF[41];
			for(int i = 0; i < points.Length; i++)
			{
				points[i] = Point(r, from + (to - from) * i / (points.Length - 1), distance);
			}
			g.DrawLines(p, points);
		}

		private PointF Point(Rectangle r, double fraction, double distance)
		{
			// With the defaults, fraction 0 is 225 degrees (lower left), 0.5 is 360 (top) and 1 is
			// 495, which is 135 (lower right). AntiClockwise turns the sweep the other way from
			// ZeroAngle.
			double angle = (zeroAngle + (antiClockwise ? -sweepAngle : sweepAngle) * fraction) * Math.PI / 180;
			// Sine gives x and minus cosine gives y because screen y grows downward. At distance 1
			// the point reaches the rectangle's edge.
			return new PointF(r.X + r.Width * (float)(0.5 + Math.Sin(angle) * distance / 2),
				r.Y + r.Height * (float)(0.5 - Math.Cos(angle) * distance / 2));
		}

		private void OnPropertyChanged(string name)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		///<summary>Nothing of the scale is bound by name yet: kept so that its owner connects it with itself.</summary>
		public void Connect()
		{
		}

		public void Disconnect()
		{
		}
	}
}
