/*
 * NUnit tests that drive the demonstration window the way a user would. Reflection reads
 * KnobDemo's private instance fields, and through them its private statics and Main. Each test
 * opens a fresh window on one tab, works its controls and checks the linked knobs, displays,
 * labels and window size. The last one is disposed in TearDown. Tests that must wait for timers or
 * a real mouse drag pump the message loop until a condition holds or a time limit passes. The drag
 * test starts xdotool, so it needs that tool and a display it can drive.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using NUnit.Framework;
using CyveDex.Controls;
using KnobDemonstration;

namespace CyveDex.Tests
{
	public class DemoTests
	{
		private KnobDemo demo;

		/// <summary>
		/// Reads a private field of the current demo window by name and casts it to T.
		/// </summary>
		private T Get<T>(string name)
		{
			return (T)KnobTests.Field(demo, name);
		}

		/// <summary>
		/// Reads a private static field of KnobDemo, such as splashForm or context, that Main sets
		/// while it runs.
		/// </summary>
		private static object Static(string name)
		{
			return typeof(KnobDemo).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		}

		private double ValueOf(string knob)
		{
			return ((Values.Value)Get<Knob>(knob).Value).ToDouble();
		}

		/// <summary>
		/// The selected tab is set after Show, and DoEvents runs afterwards, so the tab-change
		/// handling has run before the test looks at the controls.
		/// </summary>
		private void Open(int tab)
		{
			demo = new KnobDemo();
			demo.Show();
			Get<TabControl>("tabControl").SelectedIndex = tab;
			Application.DoEvents();
		}

		[TearDown]
		public void Close()
		{
			if(demo != null) demo.Dispose();
		}

		/// <summary>
		/// Pumps messages every 20 ms until the condition returns true or the time runs out. It
		/// does not report which of the two ended it, so callers assert afterwards.
		/// </summary>
		private static void Wait(int milliseconds, Func<bool> until)
		{
			for(int end = Environment.TickCount + milliseconds; Environment.TickCount < end && !until(); )
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		[Test]
		public void StartShowsTheSplashThenTheMainWindowAndCloseEnds()
		{
			Rectangle splash = Rectangle.Empty;
			bool mainShown = false;
			EventHandler idle = null;
			// The handler unsubscribes itself on its first run, so it records the bounds only
			// once, at the first idle moment inside Main's message loop.
			idle = delegate { Application.Idle -= idle; splash = ((Form)Static("splashForm")).Bounds; };
			Application.Idle += idle;
			Timer timer = new Timer();
			// Main blocks until the application ends, so this timer does the checks from inside
			// that loop. It polls until a main form exists and splashForm has been cleared. It
			// then records whether the main window is visible and clicks Close, and that click
			// ends Main.
			timer.Tick += delegate
			{
				ApplicationContext context = (ApplicationContext)Static("context");
				if(context.MainForm != null && Static("splashForm") == null)
				{
					timer.Stop();
					demo = (KnobDemo)context.MainForm;
					mainShown = demo.Visible;
					Get<Button>("cmdClose").PerformClick();
				}
			};
			timer.Start();
			typeof(KnobDemo).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { new string[0] });
			Rectangle screen = Screen.PrimaryScreen.WorkingArea;
			Assert.AreEqual(new Size(400, 200), splash.Size);
			// The splash must be 400 by 200 and centred on the primary working area, to within one
			// pixel on each axis.
			Assert.AreEqual(screen.Width / 2, splash.X + splash.Width / 2, 1);
			Assert.AreEqual(screen.Height / 2, splash.Y + splash.Height / 2, 1);
			Assert.IsTrue(mainShown);
			Assert.IsTrue(demo.IsDisposed);
		}

		[Test]
		public void StandardKnobTab()
		{
			Open(0);
			Knob knob = Get<Knob>("knobStandard");
			// The standard knob starts at 0 and the test expects a connected sine wave to move it,
			// so the test waits up to a second for a non-zero value.
			Wait(1000, delegate { return ValueOf("knobStandard") != 0; });
			Assert.AreNotEqual(0, ValueOf("knobStandard"), "follows Sinewave");
			// The display shows the knob's value with two decimal places.
			Assert.AreEqual(ValueOf("knobStandard").ToString("N2"), Get<Display>("displayProperties").Text);

			Get<RadioButton>("optShapeRoundedRectangle").Checked = true;
			Get<RadioButton>("optBorderStyleShadedwithInset").Checked = true;
			Assert.AreEqual(Shapes.RoundedRectangle, knob.Shape);
			Assert.AreEqual(BorderStyles.ShadedWithInset, knob.BorderStyle);
			Get<CheckBox>("chkenableThresholds").Checked = true;
			Assert.AreEqual(2, knob.Scale.Thresholds.Length);
			Get<CheckBox>("chkenableThresholds").Checked = false;
			Assert.AreEqual(0, knob.Scale.Thresholds.Length);

			// Changes made on the knob itself must show up in the radio buttons, so the option
			// sync runs in both directions.
			Assert.AreSame(knob, Get<PropertyGrid>("propertiesGridKnob").SelectedObject);
			knob.Shape = Shapes.Ellipse;
			knob.BorderStyle = BorderStyles.EditBox;
			Assert.IsTrue(Get<RadioButton>("optShapeEllipse").Checked);
			Assert.IsTrue(Get<RadioButton>("optBorderStyleEditBox").Checked);
		}

		[Test]
		public void InformationAreaAndButtonLabels()
		{
			Open(0);
			Button properties = Get<Button>("cmdShowProperties");
			Button information = Get<Button>("cmdShowStdKnobInfo");
			Button connection = Get<Button>("cmdShowConnectionInfo");
			int narrow = demo.Width;
			properties.PerformClick();
			// The three labels are read together. The Information button on the Connection tab
			// mirrors the state of the one on this tab.
			Assert.AreEqual(new string[] { "Properties <<", "Information >>", "Information <<" }, new string[] { properties.Text, information.Text, connection.Text });
			// Opening a side panel widens the window. Closing it, two clicks later, must bring
			// back exactly the first width.
			Assert.Greater(demo.Width, narrow);
			Assert.IsTrue(Get<GroupBox>("groupKnobProperties").Visible);
			// Information replaces Properties: its label resets to >> while Information changes to
			// <<.
			information.PerformClick();
			Assert.AreEqual(new string[] { "Properties >>", "Information <<", "Information <<" }, new string[] { properties.Text, information.Text, connection.Text });
			Assert.IsTrue(Get<GroupBox>("groupStdKnobInfo").Visible);
			// The browser control here is read as a TextBox. Its Text holds the loaded page's
			// text, and that text must contain the page's marker.
			StringAssert.Contains("StandardKnobInfo", Get<TextBox>("browseStdKnobInfo").Text);
			information.PerformClick();
			Assert.AreEqual(new string[] { "Properties >>", "Information >>", "Information >>" }, new string[] { properties.Text, information.Text, connection.Text });
			Assert.AreEqual(narrow, demo.Width);
		}

		[Test]
		public void ConnectionTab()
		{
			Open(1);
			Get<Knob>("InputKnob").Value = 30.0;
			Assert.AreEqual(30, ValueOf("OutputKnob"));
			Display display = Get<Display>("displayInput");
			Assert.AreEqual(30.0.ToString("N3"), display.Text);
			// Key handlers are called by reflection, as if 7 and then Enter were typed into the
			// display. That sequence writes 7 through the input to the output knob.
			KnobTests.Call(display, "OnKeyPress", new KeyPressEventArgs('7'));
			KnobTests.Call(display, "OnKeyDown", new KeyEventArgs(Keys.Enter));
			Assert.AreEqual(7, ValueOf("OutputKnob"));

			Get<Button>("cmdShowConnectionInfo").PerformClick();
			StringAssert.Contains("InputKnobInfo", Get<TextBox>("browseConnectionInfo").Text);
			string code = null;
			Timer timer = new Timer();
			// The code window is opened by the click. This timer finds that window by its caption,
			// copies the text of its first control and closes it, so PerformClick returns with
			// code set.
			timer.Tick += delegate
			{
				foreach(Form f in Application.OpenForms)
				{
					if(f.Text == "View Code")
					{
						timer.Stop();
						code = f.Controls[0].Text;
						f.Close();
						return;
					}
				}
			};
			timer.Start();
			Get<Button>("cmdViewCode").PerformClick();
			StringAssert.Contains("InputKnobCode", code);
		}

		[Test]
		public void DragAChannelOntoTheKnob()
		{
			Open(2);
			ListView list = Get<ListView>("listViewChannels");
			Knob knob = Get<Knob>("DragDropKnob");
			Dial dial = Get<Dial>("dialDragDrop");
			Assert.AreEqual(7, list.Items.Count);
			// Row 2 holds Room Temperature: minimum 0, maximum 100, units °C and a matching
			// description.
			Assert.AreEqual(new string[] { "Room Temperature", "0", "100", "°C", "Room Temperature" },
				new string[] { list.Items[2].Text, list.Items[2].SubItems[1].Text, list.Items[2].SubItems[2].Text, list.Items[2].SubItems[3].Text, list.Items[2].SubItems[4].Text });
			// Sends a left press below the last row, where no item lies, straight to the list's
			// handler before the real drag starts.
			KnobTests.Call(demo, "listViewChannels_MouseDown", list, new MouseEventArgs(MouseButtons.Left, 1, 5, list.Items[6].Bounds.Bottom + 5, 0));

			Rectangle row = list.Items[2].Bounds;
			Point from = list.PointToScreen(new Point(row.X + 20, row.Y + row.Height / 2));
			Point to = knob.PointToScreen(new Point(knob.Width / 2, knob.Height / 2));
			// A real drag through xdotool, with screen coordinates taken from the row and the
			// knob. It presses on the row, moves 20 px down, then moves to the knob's centre and
			// releases, pausing 0.3 s between steps.
			Process.Start("xdotool", string.Format("mousemove {0} {1} mousedown 1 sleep 0.3 mousemove {0} {2} sleep 0.3 mousemove {3} {4} sleep 0.3 mouseup 1",
				from.X, from.Y, from.Y + 20, to.X, to.Y));
			// The drop arrives through the message loop, so the test waits up to 5 s for the knob
			// to get a Source.
			Wait(5000, delegate { return knob.Source != ""; });
			Assert.AreEqual("Room Temperature", knob.Source);
			Assert.AreEqual("Room Temperature", Get<Label>("lblDragDropDesc").Text);
			Assert.AreEqual("°C", Get<Label>("lbldialDragDropUnits").Text);
			// The knob and the dial must share the same scale after the drop, 19.5 to 35.5. The
			// dial's needle must also read the knob's value.
			Assert.AreEqual(new double[] { 19.5, 35.5, 19.5, 35.5 }, new double[] { knob.Scale.Minimum, knob.Scale.Maximum, dial.Scale.Minimum, dial.Scale.Maximum });
			Assert.AreEqual(ValueOf("DragDropKnob"), dial.Needle.SourceChannel.Value.ToDouble());
		}

		[Test]
		public void DropRefusesANameThatIsNotAChannel()
		{
			Open(2);
			Knob knob = Get<Knob>("DragDropKnob");
			// Manual Input is a row's text, not a channel's name, so DragOver must refuse it and
			// Drop must leave the description empty.
			DragEventArgs e = new DragEventArgs(new DataObject(DataFormats.Text, "Manual Input"), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			KnobTests.Call(knob, "OnDragOver", e);
			Assert.AreEqual(DragDropEffects.None, e.Effect, "a row's text, not a channel's name");
			KnobTests.Call(knob, "OnDragDrop", e);
			Assert.AreEqual("", Get<Label>("lblDragDropDesc").Text);
		}

		[Test]
		public void ManualInputDrivesTheDial()
		{
			Open(2);
			Knob knob = Get<Knob>("DragDropKnob");
			// Links the dial to the channel named dialDragDropLinkChannel, as a drop would, so
			// that knob writes reach the dial's needle.
			KnobTests.Call(demo, "connectDroppedChannel", "dialDragDropLinkChannel");
			knob.Value = 60.0;
			Assert.AreEqual(60, Get<Dial>("dialDragDrop").Needle.SourceChannel.Value.ToDouble());
			Assert.AreEqual("Manual Input", Get<Label>("lbldialDragDropDesc").Text);
		}

		[Test]
		public void PanelTab()
		{
			Open(0);
			Size before = demo.Size;
			Get<TabControl>("tabControl").SelectedIndex = 3;
			Assert.AreEqual(new Size(760, 480), demo.Size);
			Assert.AreEqual(FormBorderStyle.FixedSingle, demo.FormBorderStyle);
			// The condition is always false, so this always waits the full 500 ms for the panel
			// knobs to receive values.
			Wait(500, delegate { return false; });
			Assert.AreNotEqual(0, ValueOf("KnobEngineSpeed"));
			Get<Knob>("KnobSetFlow").Value = 70.0;
			// SetFlow writes 70 into the FuelFlowSetpoint channel, and FuelFlow reads it back.
			Assert.AreEqual(70, ValueOf("KnobFuelFlow"));
			Assert.AreEqual(70, ((Channels.IChannel)Get<Configuration>("configuration").Children.GetObject("FuelFlowSetpoint")).Value.ToDouble());

			Get<TabControl>("tabControl").SelectedIndex = 1;
			// Leaving the Panel tab disconnects its knobs and restores the size the window had
			// before.
			Assert.IsNull(Get<Knob>("KnobEngineSpeed").SourceChannel);
			Assert.AreEqual(before, demo.Size);
		}
	}
}
