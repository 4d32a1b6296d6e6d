/*
 * NUnit tests for the Knob control on a shown 200 by 200 form. They check how it paints its value,
 * turns mouse positions into values, follows and writes channels and finds channels by name. They
 * also check how values compare and when a channel raises ValueChanged. The static helpers here
 * are shared with the other test classes: they call non-public methods and read private fields by
 * reflection, and they look for red pixels in rendered bitmaps. Mouse input is sent by calling the
 * knob's protected mouse handlers with computed coordinates, without real pointer events.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using CyveDex.Channels;
using CyveDex.Controls;

namespace CyveDex.Tests
{
	public class KnobTests
	{
		private Form form;
		private Knob knob;

		[SetUp]
		public void ShowKnob()
		{
			form = new Form();
			knob = new Knob();
			knob.SetBounds(0, 0, 200, 200);
			form.Controls.Add(knob);
			form.Show();
			Application.DoEvents();
		}

		[TearDown]
		public void Close()
		{
			form.Dispose();
		}

		/// <summary>
		/// Walks from the target's type up through its base types. DeclaredOnly makes each lookup
		/// see only that type's own members, so a protected handler declared on a base class is
		/// found there. Throws MissingMethodException when no type declares the method.
		/// </summary>
		internal static object Call(object target, string method, params object[] args)
		{
			for(System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if(m != null) return m.Invoke(target, args);
			}
			throw new System.MissingMethodException(method);
		}

		/// <summary>
		/// Walks up the type chain, like Call, until a type declares a non-public instance field
		/// with this name, and returns that field's value.
		/// </summary>
		internal static object Field(object target, string name)
		{
			for(System.Type t = target.GetType(); ; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if(f != null) return f.GetValue(target);
			}
		}

		// Presses the mouse at an angle (degrees clockwise from the top) at a distance from the knob's centre.
		private void Mouse(string what, double angle, double distance = 50)
		{
			// The centre is (100, 100) on the 200 by 200 knob. For example, 270 degrees at
			// distance 50 gives sin = -1 and cos ≈ 0, so the point is (50, 100). 45 degrees gives
			// (135, 65).
			double a = angle * System.Math.PI / 180;
			Call(knob, what, new MouseEventArgs(MouseButtons.Left, 1, 100 + (int)System.Math.Round(System.Math.Sin(a) * distance),
				100 - (int)System.Math.Round(System.Math.Cos(a) * distance), 0));
		}

		private double KnobValue
		{
			get { return ((Values.Value)knob.Value).ToDouble(); }
		}

		/// <summary>
		/// Scans a 7 by 7 pixel square around the point for a strongly red pixel: R above 180, and
		/// G and B below 120.
		/// </summary>
		internal static bool RedNear(Bitmap b, double x, double y)
		{
			for(int i = (int)x - 3; i <= x + 3; i++)
				for(int j = (int)y - 3; j <= y + 3; j++)
				{
					Color c = b.GetPixel(i, j);
					if(c.R > 180 && c.G < 120 && c.B < 120) return true;
				}
			return false;
		}

		[Test]
		public void ShowsItsValueInDemoMode()
		{
			Assert.IsTrue((bool)Field(knob, "demoMode"));
			knob.IndicatorColor = Color.Red;
			knob.Value = 25.0;
			using(Bitmap b = new Bitmap(200, 200))
			{
				knob.DrawToBitmap(b, new Rectangle(0, 0, 200, 200));
				Assert.AreEqual(Color.LightSteelBlue.ToArgb(), b.GetPixel(100, 80).ToArgb());
				// 25 of 0..100 should be drawn 45 px from the centre, 22.5 degrees above the left
				// horizontal, at about (58.4, 82.8). With Maximum 50 the same value is half the
				// range, so the indicator points straight up to (100, 55).
				Assert.IsTrue(RedNear(b, 100 - 45 * 0.924, 100 - 45 * 0.383), "indicator at 25 of 100");
				knob.Scale.Maximum = 50;
				knob.DrawToBitmap(b, new Rectangle(0, 0, 200, 200));
				Assert.IsTrue(RedNear(b, 100, 55), "indicator at 25 of 50");
				Assert.IsFalse(RedNear(b, 100 - 45 * 0.924, 100 - 45 * 0.383));

				knob.KnobColor = Color.Green;
				knob.ResetKnobColor();
				knob.ResetScale();
				knob.DrawToBitmap(b, new Rectangle(0, 0, 200, 200));
				Assert.AreEqual(Color.LightSteelBlue.ToArgb(), b.GetPixel(100, 80).ToArgb(), "reset colour");
				// After ResetScale, the scale's radius field must be 0.63 again.
				Assert.AreEqual(0.63, Field(knob.Scale, "radius"));
				bool painted = false;
				// The handler is attached after one DoEvents and the flag is reset, so only a
				// paint caused by the next change to the reset scale sets it.
				knob.Paint += delegate { painted = true; };
				Application.DoEvents();
				painted = false;
				knob.Scale.Maximum = 50;
				Application.DoEvents();
				Assert.IsTrue(painted, "a change to the reset scale is drawn");
			}
		}

		[Test]
		public void ValueToAngle()
		{
			double[] angles = new double[3];
			knob.Value = 25.0;
			// Each read of currentAngle follows a draw, so the test reads the angle after the knob
			// has been drawn with the new value. 150 is beyond the range and is expected to give
			// 135, the same as Maximum would.
			knob.DrawToBitmap(new Bitmap(200, 200), knob.ClientRectangle);
			angles[0] = (double)Field(knob, "currentAngle");
			knob.Value = 150.0;
			knob.DrawToBitmap(new Bitmap(200, 200), knob.ClientRectangle);
			angles[1] = (double)Field(knob, "currentAngle");
			knob.Scale.AntiClockwise = true;
			knob.Value = 25.0;
			knob.DrawToBitmap(new Bitmap(200, 200), knob.ClientRectangle);
			angles[2] = (double)Field(knob, "currentAngle");
			Assert.AreEqual(new double[] { 292.5, 135, 157.5 }, angles);
		}

		[Test]
		public void MouseSetsValue()
		{
			Mouse("OnMouseDown", 0);
			// The expected values fit a 270 degree sweep centred on the top. The top is 50, and 90
			// degrees to the left is 50 - 90 / 270 * 100 ≈ 16.7.
			Assert.AreEqual(50, KnobValue, 1);
			Mouse("OnMouseMove", 270);
			Assert.AreEqual(16.7, KnobValue, 1);
			Mouse("OnMouseUp", 270);
			Mouse("OnMouseMove", 0);
			Assert.AreEqual(16.7, KnobValue, 1, "no drag without a press");

			// With UpdateOnDrag off, the move to 45 degrees does not change the value. Only the
			// release applies it: 50 + 45 / 270 * 100 ≈ 66.7.
			knob.UpdateOnDrag = false;
			Mouse("OnMouseDown", 90);
			Mouse("OnMouseMove", 45);
			Assert.AreEqual(16.7, KnobValue, 1);
			Mouse("OnMouseUp", 45);
			Assert.AreEqual(66.7, KnobValue, 1);

			// With AutoReturn on, a press and release ends at DefaultValue, wherever the mouse was
			// released.
			knob.AutoReturn = true;
			knob.DefaultValue = 10;
			Mouse("OnMouseDown", 90);
			Mouse("OnMouseUp", 90);
			Assert.AreEqual(10, KnobValue);

			knob.InputEnabled = false;
			Mouse("OnMouseDown", 0);
			Mouse("OnMouseUp", 0);
			Assert.AreEqual(10, KnobValue);
		}

		[Test]
		public void PositionToValueRules()
		{
			// 190 and 170 degrees fall in the gap at the bottom, outside the sweep. Each one snaps
			// to the nearer end: 190 to Minimum and 170 to Maximum.
			Mouse("OnMouseDown", 190);
			Assert.AreEqual(0, KnobValue, "dead zone nearer Minimum");
			Mouse("OnMouseMove", 170);
			Assert.AreEqual(100, KnobValue, "dead zone nearer Maximum");
			knob.Scale.AntiClockwise = true;
			Mouse("OnMouseMove", 90);
			Assert.AreEqual(50, KnobValue, 1);
			Mouse("OnMouseUp", 90);

			knob.Scale.AntiClockwise = false;
			knob.SetBounds(0, 0, 300, 100);
			// The centre is (150, 50). The point is 64 px to the right and 21 px up, and 64 / 3 ≈
			// 21 once the width is scaled to the height. That makes 45 degrees clockwise from the
			// top, or about 66.7.
			Call(knob, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 214, 29, 0));
			Assert.AreEqual(66.7, KnobValue, 1, "45 degrees on a knob three times as wide as it is high");
		}

		[Test]
		public void FollowsAndWritesChannels()
		{
			NumericChannel source = new NumericChannel();
			NumericChannel destination = new NumericChannel();
			source.Description = "Speed";
			source.Units = "rpm";
			source.Maximum = 200;
			knob.SourceChannel = source;
			knob.DestinationChannel = destination;
			// While UseSourceFormat is on, the knob takes its tooltip from the source's
			// description and units, and its scale from the source's Minimum and Maximum. The
			// source's values are also passed through to the destination.
			Assert.AreEqual("Speed (rpm)", knob.ToolTipText);
			Assert.AreEqual(200, knob.Scale.Maximum);
			source.Value = new Values.Double(120);
			Assert.AreEqual(120, KnobValue);
			Assert.AreEqual(120, destination.Value.ToDouble());
			source.Minimum = 20;
			Assert.AreEqual(20, knob.Scale.Minimum);

			knob.UseSourceFormat = false;
			source.Maximum = 300;
			Assert.AreEqual(200, knob.Scale.Maximum);

			// A value that is not a number reaches the destination as the shared TypeMismatch
			// instance.
			knob.Value = "not a number";
			Assert.AreSame(Values.Values.TypeMismatch, destination.Value);
		}

		[Test]
		public void FindsChannelsByName()
		{
			Configuration configuration = new Configuration();
			NumericChannel speed = new NumericChannel();
			NumericChannel setpoint = new NumericChannel();
			configuration.Children.Add("Speed", speed);
			configuration.Children.Add("Setpoint", setpoint);
			knob.ObjectSearch += new ObjectSearchEventHandler(configuration.Children.GetObject);
			knob.Source = "Speed";
			knob.Destination = "Setpoint";
			Assert.AreSame(speed, knob.SourceChannel);
			Assert.AreSame(setpoint, knob.DestinationChannel);

			// While disconnected, the knob misses the change to 5. Connect finds the channels
			// again, and the knob's current value then reaches the destination.
			knob.Disconnect();
			Assert.IsNull(knob.SourceChannel);
			speed.Value = new Values.Double(5);
			Assert.AreEqual(0, KnobValue);
			knob.Connect();
			Assert.AreEqual(5, setpoint.Value.ToDouble());

			// The dropped text names a channel. The drop is ignored until AllowDrop is set, and
			// after that the named channel becomes the source.
			DragEventArgs drop = new DragEventArgs(new DataObject(DataFormats.Text, "Setpoint"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			Call(knob, "OnDragDrop", drop);
			Assert.AreSame(speed, knob.SourceChannel, "AllowDrop is false");
			knob.AllowDrop = true;
			Call(knob, "OnDragDrop", drop);
			Assert.AreSame(setpoint, knob.SourceChannel);
		}

		[Test]
		public void ValueComparison()
		{
			Values.Value one = new Values.Double(1);
			Assert.AreEqual(0, one.CompareTo(new Values.Double(1)));
			Assert.AreNotEqual(0, one.CompareTo(new Values.Double(2)));
			// TypeMismatch compares unequal to a number in either order, and equal only to itself.
			Assert.AreNotEqual(0, one.CompareTo(Values.Values.TypeMismatch));
			Assert.AreNotEqual(0, Values.Values.TypeMismatch.CompareTo(one));
			Assert.AreEqual(0, Values.Values.TypeMismatch.CompareTo(Values.Values.TypeMismatch));
		}

		[Test]
		public void ChannelRaisesValueChangedOnlyOnAChange()
		{
			NumericChannel channel = new NumericChannel();
			int changes = 0;
			channel.ValueChanged += delegate { changes++; };
			channel.Value = new Values.Double(3);
			channel.Value = new Values.Double(3);
			channel.Value = Values.Values.TypeMismatch;
			channel.Value = Values.Values.TypeMismatch;
			// Four assignments give two events: setting an equal value again, or TypeMismatch
			// again, raises nothing.
			Assert.AreEqual(2, changes);
		}
	}
}
