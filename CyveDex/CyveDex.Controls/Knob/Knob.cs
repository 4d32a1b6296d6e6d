/*
 * Implements a rotary knob control that shows a numeric value on a circular scale and lets the
 * user set it by clicking or dragging around the centre. Values arrive from a bound source
 * channel, from the Value property or from mouse input, and each path ends in the Value setter.
 * That setter converts the value, pushes it to the destination channel and calls AddToQueue.
 * Repaint caches a background bitmap holding the base drawing and the scale, then draws the knob
 * body and indicator on a copy at an angle derived from the scale's ZeroAngle, SweepAngle and
 * direction. A nested license provider decides at construction whether demo text is overlaid.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using CyveDex;
using CyveDex.Values;
using CyveDex.Channels;


namespace CyveDex.Controls
{
	/// <summary>
	/// Summary description for Knob.
	/// </summary>

	[LicenseProvider(typeof(Knob.LicenseProvider))]
	[DefaultProperty("Value")]
	[ToolboxBitmap(typeof(CyveDex.Controls.Knob))]
	public class Knob : Control
	{
		private License license = null;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True unless the license manager returns a valid license whose key is "Run"; when true,
		/// Repaint draws demo text over the knob.
		/// </summary>
		private bool demoMode;
		#region Restricted data
		private Scale scale;
		private double radius;
		/// <summary>
		/// Raw object last assigned to Value, kept apart from currentValue, the converted form used
		/// for drawing and for the destination channel.
		/// </summary>
		private object value;
		private Color knobColor;
		private Color indicatorColor;
		private IChannel sourceChannel;
		private String source;
		private IChannel destinationChannel;
		private String destination;
		private bool updateOnDrag;
		private double defaultValue;
		private bool autoReturn;
		private bool useSourceFormat;
		private bool inputEnabled;
		#endregion

		#region Design time data
		private Bitmap bmpBackground;
		#endregion

		#region Values used during repaint
		/// <summary>
		/// Indicator angle in degrees (0..360) set by CalculatePosition, or -1 when the value is
		/// not numeric.
		/// </summary>
		private double currentAngle;
		/// <summary>
		/// Angle at the last DrawKnob; starting at -1 makes the first numeric position count as a
		/// change.
		/// </summary>
		private double lastAngle;
		/// <summary>
		/// While UpdateOnDrag is false, the dragged position is held in tempValue and drawn instead
		/// of currentValue until the mouse is released.
		/// </summary>
		private bool useTempValue;
		private double tempValue;
		/// <summary>
		/// True while the mouse is over the control; DrawHandle then draws a wider indicator line.
		/// </summary>
		private bool active;
		#endregion

		#region Internal values
		private Value currentValue;
		private SolidBrush knobBrush;
		/// <summary>
		/// Created once so the same delegate instances can be removed from the old source channel
		/// when SourceChannel changes.
		/// </summary>
		private ValueChangedEventHandler srcHdlr;
		private PropertyChangedEventHandler propertyHdlr;
		#endregion

		#region Constructors
		public Knob()
		{
			InitializeComponent();
			// The || short-circuits, so license.LicenseKey is read only after IsValid succeeded.
			demoMode = !LicenseManager.IsValid( this.GetType(), this, out license) 
				|| license.LicenseKey != "Run";

			radius = 0.6;
			this.value = 0;
			knobColor = Color.LightSteelBlue;
			indicatorColor = Color.SteelBlue;
			sourceChannel = null;
			destinationChannel = null;
			source = "";
			destination = "";
			defaultValue = 0;
			updateOnDrag = true;
			autoReturn = false;
			useSourceFormat = true;
			inputEnabled = true;

			scale = new Scale(0.63, ScaleMarkPositions.Both, ScaleMarkPositions.Both);

			bmpBackground = null;
			lastAngle = -1;
			currentAngle = 0;
			useTempValue = false;
			tempValue = 0;
			active = false;

			currentValue = Values.Values.Zero;
			knobBrush = new SolidBrush(knobColor);
			srcHdlr = new ValueChangedEventHandler(OnValueChanged);
			propertyHdlr = new PropertyChangedEventHandler(OnSourcePropertyChanged);

			// ResetScale repeats these two subscriptions for each new Scale it creates.
			scale.PropertyChanged += new PropertyChangedEventHandler(OnChildPropertyChanged);
			scale.ObjectSearch += new ObjectSearchEventHandler(OnObjectSearch);
		}
		#endregion

		#region Destructor
		protected override void Dispose( bool disposing )
		{
			// The license is released whether or not disposing is true; the bitmap, brush and
			// container only when it is.
			if(license != null)
			{
				license.Dispose();
				license = null;
			}
			if( disposing )
			{
				if(bmpBackground != null)
				{
					bmpBackground.Dispose();
				}
				knobBrush.Dispose();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion 

		private void InitializeComponent()
		{
			// 
			// Knob
			// 
			this.Name = "Knob";
		}

		#region Properties methods

		#region Channel binding

		[Category("Knob"),
		Description("Gets or sets the object that is the Source of the knob's value")
		]
		public IChannel SourceChannel
		{
			get
			{
				return sourceChannel;
			}
			set
			{
				// The old channel is unsubscribed before the new one is subscribed, so a replaced
				// channel stops driving this knob. Both old and new channels must also implement
				// IConnectable, or the cast throws.
				if(sourceChannel != value)
				{
					if(sourceChannel != null)
					{
						sourceChannel.ValueChanged -= srcHdlr;
						((IConnectable)sourceChannel).PropertyChanged -= propertyHdlr;
					}
					sourceChannel = value;
					if(sourceChannel != null)
					{
						sourceChannel.ValueChanged += srcHdlr;
						((IConnectable)sourceChannel).PropertyChanged += propertyHdlr;

						// Takes the new channel's current value at once instead of waiting for its
						// next ValueChanged.
						this.Value = sourceChannel.Value;
					}

					SetFormat();

					OnPropertyChanged("SourceChannel");
				}
			}
		}

		
		/// <summary>
		/// Channel objects are not serialized; the Source name is, and Connect resolves it again.
		/// </summary>
		private bool ShouldSerializeSourceChannel()
		{
			return false;
		}
		

		[Category("Knob"),
		Description("Gets or sets the object that is the Destination for the knob's value")
		]
		public IChannel DestinationChannel
		{
			get
			{
				return destinationChannel;
			}
			set
			{
				if(destinationChannel != value)
				{
					destinationChannel = value;

					if(destinationChannel != null)
					{
						// A newly bound destination receives the knob's current value immediately.
						destinationChannel.Value = currentValue;
					}

					OnPropertyChanged("DestinationChannel");
				}
			}
		}

		private bool ShouldSerializeDestinationChannel()
		{
			return false;
		}


		[Category("Knob"),
		DefaultValue(""),
		Description("Gets or sets the name of the object to be the Source")
		]
		public string Source
		{
			get
			{
				return source;
			}
			set
			{
				if(source != value)
				{
					source = value;
					OnPropertyChanged("Source");
				}
				// The lookup runs even when the name is unchanged, so reassigning a name
				// re-resolves it; a name that finds nothing, or finds a non-channel object, sets
				// SourceChannel to null.
				SourceChannel = OnObjectSearch(source) as IChannel;
			}
		}

		[Category("Knob"),
		DefaultValue(""),
		Description("Gets or sets the name of the object to be the Destination")
		]
		public string Destination
		{
			get
			{
				return destination;
			}
			set
			{
				if(destination != value)
				{
					destination = value;
					OnPropertyChanged("Destination");
				}
				// As with Source, the lookup always runs, and an unresolved name clears the
				// destination.
				DestinationChannel = OnObjectSearch(destination) as IChannel;
			}
		}
		#endregion

		#region Value

		[Category("Knob"), 
		Description("Gets or sets the current Value"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public object Value
		{
			get
			{
				return value;
			}
			set
			{
				// This compares references, so a new boxed double or a new Values.Double equal to
				// the old number still gets through; the CompareTo test below filters out updates
				// with no real change.
				if(this.value != value)
				{
					this.value = value;

					// Only a Values.Double or a plain double is accepted; anything else, null
					// included, becomes Values.TypeMismatch. For example, assigning 3.5 yields new
					// Values.Double(3.5), while a string yields TypeMismatch, which hides the
					// indicator.
					Value v = value as Values.Double;
					if(v == null && value is double)
					{
						v = new Values.Double((double)value);
					}
					if(v == null) v = Values.Values.TypeMismatch;

					// The destination update and repaint happen only for a changed value, but
					// OnPropertyChanged still fires for any new reference.
					if(v.CompareTo(currentValue) != 0)
					{
						currentValue = v;
						if(destinationChannel != null)
						{
							destinationChannel.Value = currentValue;
						}

						AddToQueue(true);
					}

					OnPropertyChanged("Value");
				}
			}
		}

		#endregion

		
		#region Scale

		[Category("Knob"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Description("Gets the Scale object")
		]
		public Scale Scale
		{
			get
			{
				return scale;
			}
		}

		private bool ShouldSerializeScale()
		{
			return true;
		}

		public void ResetScale()
		{
			// Replaces the scale with a fresh one built as in the constructor, with the same
			// subscriptions.
			scale = new Scale(0.63, ScaleMarkPositions.Both, ScaleMarkPositions.Both);
			scale.PropertyChanged += new PropertyChangedEventHandler(OnChildPropertyChanged);
			scale.ObjectSearch += new ObjectSearchEventHandler(OnObjectSearch);
			AddToQueue(true);
		}

		#endregion
		

		#region Input options

		[Category("Knob"),
		DefaultValue(true),
		Description("Gets or sets whether the Value updates during a drag, or only when the drag is completed")
		]
		public bool UpdateOnDrag
		{
			get
			{
				return updateOnDrag;
			}
			set
			{
				if(updateOnDrag != value)
				{
					updateOnDrag = value;
					OnPropertyChanged("UpdateOnDrag");
				}
			}
		}

		[Category("Knob"),
		DefaultValue(false),
		Description("Gets or sets whether the knob reverts to its DefaultValue after a drag")
		]
		public bool AutoReturn
		{
			get
			{
				return autoReturn;
			}
			set
			{
				if(autoReturn != value)
				{
					autoReturn = value;
					OnPropertyChanged("AutoReturn");
				}
			}
		}

		[Category("Knob"),
		DefaultValue(0.0),
		Description("Gets or sets the Default Value")
		]
		public double DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				if(defaultValue != value)
				{
					defaultValue = value;
					OnPropertyChanged("DefaultValue");

					// Changing DefaultValue also moves the knob to it; assigning the same number
					// again does not.
					this.Value = new Values.Double(defaultValue);
				}
			}
		}

		#endregion

		#region Appearance

		[Category("Knob"),
		Description("Gets or sets the Color of the Knob")
		]
		public Color KnobColor
		{
			get
			{
				return knobColor;
			}
			set
			{
				if(knobColor != value)
				{
					knobColor = value;
					knobBrush.Color = knobColor;

					AddToQueue(true);

					OnPropertyChanged("KnobColor");
				}
			}
		}

		private bool ShouldSerializeKnobColor()
		{
			// Serialized only when different from the constructor's default, which ResetKnobColor
			// restores.
			return knobColor  != Color.LightSteelBlue;
		}

		public void ResetKnobColor()
		{
			KnobColor = Color.LightSteelBlue;
		}

		[Category("Knob"),
		Description("Gets or sets the Color of the Indicator mark")
		]
		public Color IndicatorColor
		{
			get
			{
				return indicatorColor;
			}
			set
			{
				if(indicatorColor != value)
				{
					indicatorColor = value;

					AddToQueue(true);

					OnPropertyChanged("IndicatorColor");
				}
			}
		}

		private bool ShouldSerializeIndicatorColor()
		{
			return indicatorColor  != Color.SteelBlue;
		}

		public void ResetIndicatorColor()
		{
			IndicatorColor = Color.SteelBlue;
		}

		[Category("Knob"),
		DefaultValue(0.6),
		Description("Gets or sets the radius of the Knob as a proportion of the radius of the control (0..1)")
		]
		public double Radius
		{
			get
			{
				return radius;
			}
			set
			{
				if(radius != value)
				{
					radius = value;

					AddToQueue(true);

					OnPropertyChanged("Radius");
				}
			}
		}

		[Category("Knob"),
		DefaultValue(true),
		Description("Gets or sets whether the Knob gets its ToolTip, Minimum and Maximum from its Source channel")
		]
		public bool UseSourceFormat
		{
			get
			{
				return useSourceFormat;
			}
			set
			{
				if(useSourceFormat != value)
				{
					useSourceFormat = value;
					// Turning this off keeps the tooltip and range already copied from the source;
					// turning it on copies them again.
					if(useSourceFormat)
					{
						SetFormat();
					}
					OnPropertyChanged("UseSourceFormat");
				}
			}
		}

		#endregion

		[Category("Knob"),
		DefaultValue(true),
		Description("Gets or sets whether user input is Enabled")
		]
		public bool InputEnabled
		{
			get
			{
				return inputEnabled;
			}
			set
			{
				if(inputEnabled != value)
				{
					inputEnabled = value;
					OnPropertyChanged("InputEnabled");
				}
			}
		}
		#endregion

		#region Paint methods

		protected override void Repaint(bool FullRedraw, Graphics g)
		{
			// CalculatePosition is evaluated first, so currentAngle and the movement test are
			// refreshed even when a full redraw is pending.
			CalculateDisplayRectangle();

			if(CalculatePosition() || FullRedraw || resized)
			{
				Graphics bitmapGraph;
				if(FullRedraw || resized)
				{
					// A resize replaces the cached bitmap with one the size of the client area and
					// forces a full redraw, since the old background no longer fits.
					if(resized)
					{
						if(bmpBackground != null) bmpBackground.Dispose();
						bmpBackground = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
						resized = false;
						FullRedraw = true;
					}

					bitmapGraph = Graphics.FromImage(bmpBackground);
					base.Repaint(true, bitmapGraph);
					SetDisplayRegion(bitmapGraph);
					scale.Draw(bitmapGraph,
						this.DisplayRectangle,
						ScaleOrientations.Circular,
						this.Font,
						1);
					bitmapGraph.Dispose();
				}

				// Drawing onto a clone keeps the cached background free of the knob, so a partial
				// redraw only repaints the knob over it.
				Bitmap bmpMain = (Bitmap)(bmpBackground.Clone());
				Graphics mainGraph = Graphics.FromImage(bmpMain);
				SetDisplayRegion(mainGraph);

				mainGraph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

				DrawKnob( mainGraph, FullRedraw );

				if(demoMode)
				{
					DrawDemoText(mainGraph, this.DisplayRectangle, knobColor);
				}
				mainGraph.Dispose();

				g.DrawImage(bmpMain, 0, 0);
				bmpMain.Dispose();

				g.Flush();
			}
		}

		/// <summary>
		/// Converts the value to an indicator angle and returns true only when the indicator tip
		/// would move by at least one pixel, or when the value is not numeric.
		/// </summary>
		private bool CalculatePosition()
		{
			double newFraction;
			bool result = false;

			if(useTempValue)
			{
				newFraction = scale.ValueToFraction(tempValue);
			}
			else if(currentValue is Values.Double)
			{
				newFraction = scale.ValueToFraction(currentValue.ToDouble());
			}
			else
			{
				currentAngle = -1;
				return true;
			}

			// Values outside the scale's range pin the indicator to the nearer end.
			if(newFraction > 1)
			{
				newFraction = 1;
			}
			else if(newFraction < 0)
			{
				newFraction = 0;
			}

			// With ZeroAngle 225, SweepAngle 270 and clockwise direction, a fraction of 0.6 gives
			// 225 + 162 = 387, which the wrap below turns into 27.
			if(!scale.AntiClockwise)
			{
				currentAngle = scale.ZeroAngle + scale.SweepAngle * newFraction;
			}
			else
			{
				currentAngle = scale.ZeroAngle - scale.SweepAngle * newFraction;
			}

			if(currentAngle < 0)
			{
				currentAngle += 360;
			}
			else if(currentAngle > 360)
			{
				currentAngle -= 360;
			}

			// Tip positions are taken at 0.45 of the knob radius in display units; sub-pixel moves
			// are treated as no change.
			if(currentAngle != lastAngle)
			{
				double newX;
				double newY;
				double lastX;
				double lastY;
				double deltaX;
				double deltaY;

				Rectangle r = this.DisplayRectangle;
				newX = r.Width * (0.5 - Math.Sin(currentAngle * Math.PI / 180) * radius * 0.45);
				newY = r.Height * (0.5 - Math.Cos(currentAngle * Math.PI / 180) * radius * 0.45);
				lastX = r.Width * (0.5 - Math.Sin(lastAngle * Math.PI / 180) * radius * 0.45);
				lastY = r.Height * (0.5 - Math.Cos(lastAngle * Math.PI / 180) * radius * 0.45);
				deltaX = Math.Abs(newX - lastX);
				deltaY = Math.Abs(newY - lastY);

				if(deltaX >= 1 || deltaY >= 1)
				{
					result = true;
				}
			}

			return result;

		}

		private void DrawKnob(Graphics g, bool FullRedraw)
		{

			Rectangle knobRect;
			knobRect = new Rectangle();

			// The knob rectangle is centred and sized as the fraction radius of the display
			// rectangle.
			knobRect.X = ScaleX(0.5 - radius * 0.5);
			knobRect.Y = ScaleY(0.5 - radius * 0.5);
			knobRect.Width = (int)(DisplayRectangle.Width * radius) + 1;
			knobRect.Height = (int)(DisplayRectangle.Height * radius) + 1;

			// A full redraw fills the knob and draws a raised border clipped to its ellipse; a
			// partial redraw only fills the area two pixels inside the edge. The clip is left set,
			// so the handle drawn next is also confined to the ellipse.
			if(FullRedraw)
			{
				g.FillEllipse(knobBrush, knobRect);

				System.Drawing.Drawing2D.GraphicsPath p = this.CalculateShapePath(knobRect, Shapes.Ellipse);
				Region r = new Region(p);
				g.Clip = r;
				DrawShapedBorder(g, knobRect, BorderStyles.Raised, knobColor, Shapes.Ellipse, 2);
				r.Dispose();
			}
			else
			{
				knobRect.Inflate(-2,-2);
				g.FillEllipse(knobBrush, knobRect);
			}

			DrawHandle(g);
			// Records the drawn angle for the next CalculatePosition comparison.
			lastAngle = currentAngle;
		}

		private void DrawHandle(Graphics g)
		{
			// Nothing is drawn for a non-numeric value, which also keeps the -1 angle out of the
			// shading calculation.
			if(currentValue is Values.Double)
			{
				Color doneSide;
				Color notDoneSide;

				double handleLength = 0.15;
				// Subtracting 90 degrees lets Cos and Sin, measured from the x axis with y
				// pointing down, put angle 0 at the top with angles increasing clockwise.
				double radAngle = (currentAngle - 90) * Math.PI / 180;
				double xOff;
				int penWidth;

				Point handle = new Point();
				Point vertAcw = new Point();
				Point vertCw = new Point();
				Point horizAcw = new Point();
				Point inner = new Point();
				Point outer = new Point();
				Pen p;

				// Integer division: a 200 by 150 display gives 3, so the indicator is 4 pixels
				// wide while active and 1 otherwise.
				penWidth = Math.Min(DisplayRectangle.Width/50,DisplayRectangle.Height/50);

				CalculateSoftShadingLine(currentAngle, out notDoneSide, out doneSide);

				// handle and horizAcw lie on opposite sides of the centre at the indicator angle
				// plus 0.15 radians; vertAcw and vertCw do the same at minus 0.15. The two lines
				// drawn between them run parallel on either side of the diameter through the
				// indicator.
				xOff = DisplayRectangle.Width * (Math.Cos(radAngle + handleLength) * radius * 0.45);
				handle.X = ScaleX(0.5) + (int)xOff;
				horizAcw.X = ScaleX(0.5) - (int)xOff;
				xOff = DisplayRectangle.Height * (Math.Sin(radAngle + handleLength) * radius * 0.45);
				handle.Y = ScaleY(0.5) + (int)xOff;
				horizAcw.Y = ScaleY(0.5) - (int)xOff;

				xOff = DisplayRectangle.Width * (Math.Cos(radAngle - handleLength) * radius * 0.45);
				vertAcw.X = ScaleX(0.5) + (int)xOff;
				vertCw.X = ScaleX(0.5) - (int)xOff;
				xOff = DisplayRectangle.Height * (Math.Sin(radAngle - handleLength) * radius * 0.45);
				vertAcw.Y = ScaleY(0.5) + (int)xOff;
				vertCw.Y = ScaleY(0.5) - (int)xOff;

				p = new Pen(doneSide, penWidth);

				g.DrawLine(p, handle, vertCw);

				p.Color = notDoneSide;
				g.DrawLine(p, vertAcw, horizAcw);

				// The indicator runs from 0.3 to 0.45 of the knob radius along the current angle.
				outer.X = ScaleX(0.5 + Math.Cos(radAngle) * radius * 0.45);
				outer.Y = ScaleY(0.5 + Math.Sin(radAngle) * radius * 0.45);
				inner.X = ScaleX(0.5 + Math.Cos(radAngle) * radius * 0.3);
				inner.Y = ScaleY(0.5 + Math.Sin(radAngle) * radius * 0.3);

				p.Color = indicatorColor;
				p.Width = active ? penWidth + 1 : penWidth / 2;
				g.DrawLine(p, outer, inner);

				p.Dispose();
			}
		}

		/// <summary>
		/// Chooses lighter and darker variants of knobColor for the two grip lines, with the lit
		/// side swapping at each 90 degree quadrant boundary. For example, at 90 degrees Light =
		/// 0.1 + 0.4 - 0.4 * 45/90 = 0.3 and Dark = -0.3 + 0.8 - 0.8 * 45/90 = 0.1.
		/// </summary>
		private void CalculateSoftShadingLine(double Angle, out Color cwSide, out Color acwSide)
		{
			double Light;
			double min = 0.1;
			double mod = 0.4;
			double Dark;
			double dark = -0.3;
			double dmod = 0.8;

			if(Angle > 45 && Angle <= 135)
			{
				//ACW side dark, CW side light
				Light = min + mod - mod*(Angle - 45)/90;
				Dark = dark + dmod - dmod*(Angle - 45)/90;
				acwSide = ControlPaint.Dark(knobColor, (float)Dark);
				cwSide = ControlPaint.Light(knobColor, (float)Light);
			}
			else if(Angle > 135 && Angle <= 225)
			{
				//CW side dark, ACW side light
				Light = min + mod*(Angle - 135)/90;
				Dark = dark + dmod*(Angle - 135)/90;
				cwSide = ControlPaint.Dark(knobColor, (float)Dark);
				acwSide = ControlPaint.Light(knobColor, (float)Light);
			}
			else if(Angle > 225 && Angle <= 315)
			{
				//ACW side light, CW side dark
				Light = min + mod - mod*(Angle - 225)/90;
				Dark = dark + dmod - dmod*(Angle - 225)/90;
				acwSide = ControlPaint.Light(knobColor, (float)Light);
				cwSide = ControlPaint.Dark(knobColor, (float)Dark);
			}
			else
			{
				//CW side light, ACW side dark
				Angle = Angle >= 315 ? Angle : Angle + 360;
				Light = min + mod*(Angle - 315)/90;
				Dark = dark + dmod*(Angle - 315)/90;
				cwSide = ControlPaint.Light(knobColor, (float)Light);
				acwSide = ControlPaint.Dark(knobColor, (float)Dark);
			}
		}

		#endregion

		#region Input event handlers

		private void SetFormat()
		{
			if(useSourceFormat)
			{
				// Nothing is copied without a source channel implementing IInfoChannel; a null
				// tooltip becomes an empty string, and the range is copied only from numeric
				// channels.
				if(sourceChannel != null && (sourceChannel as IInfoChannel) != null)
				{
					this.ToolTipText = (sourceChannel as IInfoChannel).ToolTip == null ? "" :  (sourceChannel as IInfoChannel).ToolTip;
					INumericChannel nc = (sourceChannel as INumericChannel);
					if(nc != null)
					{
						scale.Minimum = nc.Minimum;
						scale.Maximum = nc.Maximum;
					}
				}
			}
		}


		protected override void OnMouseDown(MouseEventArgs e)
		{
			if(inputEnabled)
			{
				double newVal = PositionToValue(e.X, e.Y);

				// Capturing the mouse lets the move and up handlers keep tracking the drag outside
				// the control's bounds.
				Capture = true;
				SetValueFromInput(newVal, false);
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			//Only process if the control has captured the mouse.
			if(inputEnabled && Capture)
			{
				double newVal = PositionToValue(e.X, e.Y);
				SetValueFromInput(newVal, false);
			}

			base.OnMouseMove (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			//Only process if the control has captured the mouse.
			if(inputEnabled && Capture)
			{
				double newVal = PositionToValue(e.X, e.Y);
				SetValueFromInput(newVal, true);
				// After the final value is committed, auto-return moves the knob back to
				// DefaultValue, so the destination sees both values.
				if(autoReturn)
				{
					this.Value = new Values.Double(defaultValue);
				}
			}
			// Capture is released even when input was disabled during the drag.
			if(Capture)
			{
				Capture = false;
			}

			base.OnMouseUp (e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			if(!active)
			{
				active = true;
				AddToQueue(true);
			}
			base.OnMouseEnter (e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			if(active)
			{
				active = false;
				AddToQueue(true);
			}
			base.OnMouseLeave (e);
		}


		private void SetValueFromInput(double newValue, bool Release)
		{
			if(Release)
			{
				useTempValue = false;
			}

			// Equivalent to updateOnDrag || Release. With UpdateOnDrag false, each move only
			// redraws from tempValue, and the release commits the final position.
			if(updateOnDrag || (!updateOnDrag && Release))
			{
				this.Value = new Values.Double(newValue);
			}
			else
			{
				tempValue = newValue;
				useTempValue = true;
				AddToQueue(false);
			}
		}


		/// <summary>
		/// Converts a mouse point to a scale value using the angle around the centre, with 0 at the
		/// top and angles increasing clockwise, before UnscaleAngle is applied.
		/// </summary>
		private double PositionToValue(long XPos, long YPos)
		{
			//Convert to newAngle
			double newAngle;
			double onlyRange;
			double newFraction;

			double deltaX = XPos - ScaleX(0.5);
			double deltaY = YPos - ScaleY(0.5);

			newAngle = Math.Atan2(deltaY, deltaX) * 180/Math.PI;
			newAngle += 90;
			if(newAngle < 0) newAngle += 360;

			newAngle = UnscaleAngle(newAngle);

			//Result of newAngle range should be 0..359
			onlyRange = 360 + newAngle - scale.ZeroAngle;
			if(onlyRange >= 360) onlyRange -= 360;
			if(onlyRange < 0) onlyRange += 360;

			//Adjust to onlyAngle by SweepAngle
			if(!scale.AntiClockwise && onlyRange > scale.SweepAngle ||
				scale.AntiClockwise && onlyRange < 360 - scale.SweepAngle)
			{
				//Onlyangle is in deadzone.  Must be min or max
				if(!scale.AntiClockwise)
				{
					// A click in the dead zone snaps to the nearer end of the scale. With
					// ZeroAngle 225 and SweepAngle 270 clockwise, a click at 180 gives 315, which
					// is not above 270 + 45, so it maps to fraction 1; a click at 200 gives 335
					// and maps to 0.
					newFraction = onlyRange > scale.SweepAngle + (360 - scale.SweepAngle) / 2 ? 0 : 1;
				}
				else
				{
					newFraction = onlyRange > (360 - scale.SweepAngle) / 2 ? 1 : 0;
				}
			}
			else if(!scale.AntiClockwise)
			{
				// In the same example, a click at the top gives 360 + 0 - 225 = 135, so 135 / 270
				// = 0.5.
				newFraction = onlyRange / scale.SweepAngle;
			}
			else
			{
				// Anticlockwise scales count the sweep backwards from the zero point.
				newFraction = (360 - onlyRange) / scale.SweepAngle;
			}

			return scale.FractionToValue(newFraction);
		}


		protected override void OnDragEnter(DragEventArgs e)
		{
			if(this.AllowDrop 
				&& e.Data.GetDataPresent(DataFormats.Text))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
			base.OnDragEnter (e);
		}

		protected override void OnDragDrop(DragEventArgs e)
		{
			if(this.AllowDrop 
				&& e.Data.GetDataPresent(DataFormats.Text))
			{
				// Dropped text is taken as a source name, which rebinds SourceChannel through the
				// Source setter.
				Source = (e.Data.GetData(DataFormats.Text)).ToString();
			}
			base.OnDragDrop (e);
		}

		private void OnValueChanged(IChannel sender, Values.Value v)
		{
			// Reads the channel's current Value rather than the event argument.
			this.Value = sender.Value;
		}

		private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetFormat();
		}

		#endregion

		#region Parsing methods
		
		///<summary>Used to parse string descriptions and resolve pointers to real objects.</summary>
		public override void Connect()
		{
			// Empty names leave any existing binding untouched.
			if(source != "")
			{
				SourceChannel = OnObjectSearch(source) as IChannel;
			}
			if(destination != "")
			{
				DestinationChannel = OnObjectSearch(destination) as IChannel;
			}
			if(scale != null)
			{
				scale.Connect();
			}
		}

		///<summary>Used to parse string descriptions and resolve pointers to real objects.</summary>
		public override void Disconnect()
		{
			if(sourceChannel != null)
			{
				// Unbinding goes through the properties, so event handlers are removed and
				// PropertyChanged is raised; the names are kept so Connect can bind again.
				SourceChannel = null;
			}
			if(destinationChannel != null)
			{
				DestinationChannel = null;
			}
			if(scale != null)
			{
				scale.Disconnect();
			}
		}
		#endregion

    /// <summary>
    /// At design time, reads a key from the registry under a subkey named after the control type.
    /// If the key is missing or not one of the two accepted strings, it shows LicenceForm and reads
    /// the registry again. An accepted key is saved in the context as a fixed marker string; at run
    /// time the saved key is read back. The marker yields a "Run" license, anything else a "None"
    /// license.
    /// </summary>
    public class LicenseProvider : System.ComponentModel.LicenseProvider
    {
	    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, 
		    object instance, bool allowExceptions)
	    {
		    License lic = null;
            
		    // With a null context, null is returned and the control runs in demo mode.
		    if(context != null)
		    {
			    // if the context is not null,
			    // we try to look for our license key stored in the context saved
			    // in the action string.
			    string licenseString = null;		
			    if (context.UsageMode == LicenseUsageMode.Designtime)
			    {
				    Microsoft.Win32.RegistryKey r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZENLETRA Dordano\\" + type.FullName);
				    if(r != null)
					    licenseString = r.GetValue("RegKey") as string;
				    if(licenseString == null || (licenseString != "LICENSE-KEY-A" && licenseString != "LICENSE-KEY-B"))
				    {
					    // load the licence form
					    (new LicenceForm(type.FullName)).ShowDialog();
					    // check the registry again
					    r = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\ZENLETRA Dordano\\" + type.FullName);
					    if(r != null)
						    licenseString = r.GetValue("RegKey") as string;
				    }
				    if(licenseString != null)
				    {
					    if(licenseString == "LICENSE-KEY-A" || licenseString == "LICENSE-KEY-B")
					    {
						    licenseString = "{00000000-0000-0000-0000-000000000000}";
					    }
				    }

				    // Whatever was found, including null, is saved so a later run-time context can
				    // return it through GetSavedLicenseKey.
				    context.SetSavedLicenseKey(typeof(Knob), licenseString);		
			    }
			    if(licenseString == null)
			    {
				    licenseString = context.GetSavedLicenseKey(typeof(Knob), null);
			    }
				if(licenseString == "{00000000-0000-0000-0000-000000000000}")
			    {
				    lic = new License("Run");
			    }
			    else
			    {
                    // At design time an invalid key does not throw; the "None" license lets the
                    // control load, and the constructor switches it to demo mode.
                    if(allowExceptions && context.UsageMode != LicenseUsageMode.Designtime)
				        throw new LicenseException(type, instance, type.FullName + ": Invalid Licence Key - Please contact www.CyveDex.co.uk");
    				
                    lic = new License("None");
			    }
		    }
            
		    return lic;
	    }

	    /// <summary>
	    /// Carries only the key string that the Knob constructor compares; Dispose has nothing to
	    /// release.
	    /// </summary>
	    class License : System.ComponentModel.License
	    {
		    private string key;
		    public License(string key)
		    {
			    this.key = key;
		    }

		    public override string LicenseKey 
		    {
			    get
			    {
				    return key;
			    }
		    }
            
		    public override void Dispose()
		    {
		    }
	    }
    }

	}

}
