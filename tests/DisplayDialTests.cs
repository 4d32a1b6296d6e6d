/*
 * NUnit tests for a numeric Display and a Dial. A display that finds its source by name shows that
 * source's value with three decimals, and shows text again after reconnecting. Keys typed into a
 * display and committed with Enter are written to its destination. Escape and input that is not a
 * number leave the destination unchanged. A dial's needle position is checked by looking for red
 * pixels in a drawn bitmap.
 */
using System.Drawing;
using System.Windows.Forms;
using NUnit.Framework;
using CyveDex.Channels;
using CyveDex.Controls;
using CyveDex.Logic.Channels;
using Double = CyveDex.Values.Double;

namespace CyveDex.Tests
{
	public class DisplayDialTests
	{
		private NumericVariable input = new NumericVariable();
		private Display display = new Display();

		[SetUp]
		public void JoinAsKnobDemo()
		{
			// Format N with 3 decimal digits is what the N3 text comparisons below rely on.
			input.Format = "N";
			input.DecimalDigits = 3;
		}

		/// <summary>
		/// Feeds each character through OnKeyPress, then sends one key down, Enter to commit or
		/// Escape to cancel, all by reflection.
		/// </summary>
		private void Type(string text, Keys key)
		{
			foreach(char c in text)
			{
				KnobTests.Call(display, "OnKeyPress", new KeyPressEventArgs(c));
			}
			KnobTests.Call(display, "OnKeyDown", new KeyEventArgs(key));
		}

		[Test]
		public void DisplayShowsItsSourceFoundByName()
		{
			Configuration configuration = new Configuration();
			configuration.Children.Add("InputKnob", input);
			display.ObjectSearch += new ObjectSearchEventHandler(configuration.Children.GetObject);
			display.Source = "InputKnob";
			input.Value = new Double(0.5);
			Assert.AreEqual(0.5.ToString("N3"), display.Text);
			// An error value is shown as the text Type Mismatch. Disconnect blanks the display,
			// and Connect shows the current value again.
			input.Value = Values.Values.TypeMismatch;
			Assert.AreEqual("Type Mismatch", display.Text);
			display.Disconnect();
			Assert.AreEqual("", display.Text);
			display.Connect();
			Assert.AreEqual("Type Mismatch", display.Text);
		}

		[Test]
		public void DisplayWritesWhatIsTyped()
		{
			// Display and knob share one variable as both source and destination, so a typed value
			// comes back to the display and to the knob.
			Knob output = new Knob();
			output.SourceChannel = input;
			display.DestinationChannel = input;
			display.SourceChannel = input;
			Type("42", Keys.Enter);
			Assert.AreEqual(42, input.Value.ToDouble());
			Assert.AreEqual(42, ((Values.Value)output.Value).ToDouble());
			Assert.AreEqual(42.0.ToString("N3"), display.Text);

			// Escape must discard the typed 7. Otherwise the empty Enter that follows would commit
			// it. Empty input and abc must also leave 42 in place.
			Type("7", Keys.Escape);
			Type("", Keys.Enter);
			Type("abc", Keys.Enter);
			Assert.AreEqual(42, input.Value.ToDouble());
		}

		[Test]
		public void DialShowsItsNeedlesChannel()
		{
			NumericChannel channel = new NumericChannel();
			Dial dial = new Dial();
			dial.SetBounds(0, 0, 200, 200);
			dial.Needle.SourceChannel = channel;
			dial.TopText = "Top";
			using(Bitmap b = new Bitmap(200, 200))
			{
				dial.DrawToBitmap(b, dial.ClientRectangle);
				// On a 200 by 200 dial, 0 lies lower left, about 28 px left of and 28 px below the
				// centre (100, 100). 50 of the default range lies straight above at (100, 60).
				Assert.IsTrue(KnobTests.RedNear(b, 72, 128), "needle at 0");
				channel.Value = new Double(50);
				dial.DrawToBitmap(b, dial.ClientRectangle);
				Assert.IsTrue(KnobTests.RedNear(b, 100, 60), "needle at 50");
				Assert.IsFalse(KnobTests.RedNear(b, 72, 128));
				dial.Scale.Maximum = 200;
				dial.DrawToBitmap(b, dial.ClientRectangle);
				// With Maximum 200, 50 is a quarter of the range. It is drawn about 40 px out,
				// 22.5 degrees above the left horizontal: (100 - 40 * 0.924, 100 - 40 * 0.383) ≈
				// (63, 85).
				Assert.IsTrue(KnobTests.RedNear(b, 63, 85), "needle at 50 of 200");
			}
		}
	}
}
