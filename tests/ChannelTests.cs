/*
 * NUnit tests for channels and the objects that feed them: named variables and expressions kept in
 * one Configuration, and waveform and noise sources. Helpers add named children to that
 * configuration. Knobs find those children through their ObjectSearch event, which is wired to
 * Children.GetObject, so setting a knob's Source or Destination to a name links it to that child.
 * The timed tests pump the message loop while they wait, so updates to a connected knob can arrive
 * between samples.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NUnit.Framework;
using CyveDex.Controls;
using CyveDex.Logic.Channels;
using CyveDex.Servers.Simulate;
using Double = CyveDex.Values.Double;

namespace CyveDex.Tests
{
	public class ChannelTests
	{
		private Configuration configuration = new Configuration();

		/// <summary>
		/// Adds a numeric variable under the given name with a starting value, so knobs and
		/// expressions can find it by that name.
		/// </summary>
		private NumericVariable Variable(string name, double value)
		{
			NumericVariable v = new NumericVariable();
			v.Value = new Double(value);
			configuration.Children.Add(name, v);
			return v;
		}

		/// <summary>
		/// The expression's own text is also its child name. Connect runs after the add so the new
		/// expression resolves the names it uses and has a value when it is read.
		/// </summary>
		private NumericExpression Expression(string text)
		{
			NumericExpression e = new NumericExpression();
			e.Text = text;
			configuration.Children.Add(text, e);
			configuration.Connect();
			return e;
		}

		/// <summary>
		/// Busy-waits by TickCount milliseconds while calling DoEvents every 10 ms. This lets timer
		/// ticks and posted updates reach the controls during the wait.
		/// </summary>
		private static void Wait(int milliseconds)
		{
			int end = System.Environment.TickCount + milliseconds;
			while(System.Environment.TickCount < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Test]
		public void VariableHoldsWhatAKnobWrites()
		{
			// Checks that a value written to a knob reaches its destination variable once: one
			// write raises exactly one ValueChanged.
			NumericVariable setpoint = Variable("Setpoint", 0);
			int changes = 0;
			setpoint.ValueChanged += delegate { changes++; };
			Knob knob = new Knob();
			knob.ObjectSearch += new ObjectSearchEventHandler(configuration.Children.GetObject);
			knob.Destination = "Setpoint";
			knob.Value = 40.0;
			Assert.AreEqual(40, setpoint.Value.ToDouble());
			Assert.AreEqual(1, changes);
		}

		[Test]
		public void ExpressionFollowsItsInputs()
		{
			NumericVariable a = Variable("A", 2);
			Variable("Fuel Flow", 3);
			// With A = 2 and Fuel Flow = 3, the result is 2 + 3 * 3 / 2 - (-1) = 2 + 4.5 + 1 =
			// 7.5. A name containing a space, such as Fuel Flow, counts as one name.
			NumericExpression e = Expression("A + Fuel Flow * (4 - 1) / 2 - -1");
			Assert.AreEqual(7.5, e.Value.ToDouble());
			// Raising A to 4 gives 4 + 4.5 + 1 = 9.5 without another Connect, so the expression
			// follows changes to its inputs.
			a.Value = new Double(4);
			Assert.AreEqual(9.5, e.Value.ToDouble());
			e.Value = new Double(1);
			Assert.AreEqual(1, e.Value.ToDouble());
		}

		[Test]
		public void ExpressionRules()
		{
			Variable("Bad", 0).Value = Values.Values.TypeMismatch;
			// The cases cover precedence, parentheses and left-to-right grouping: 10 - 4 - 3 is 3,
			// not 9, and 8 / 2 / 2 is 2, not 8. They also cover an unknown name, a trailing
			// operator, unbalanced parentheses and a Type Mismatch input. The test expects each of
			// these last cases to give Type Mismatch rather than throw.
			string[] texts = { "2 + 3 * 4", "(2 + 3) * 4", "10 - 4 - 3", "8 / 2 / 2", "Missing + 1", "2 +", "(2", "2)", "Bad * 2" };
			List<string> results = new List<string>();
			foreach(string text in texts)
			{
				results.Add(Expression(text).Value.ToString());
			}
			Assert.AreEqual(new string[] { "14", "20", "3", "2", "Type Mismatch", "Type Mismatch", "Type Mismatch", "Type Mismatch", "Type Mismatch" }, results);
		}

		[Test]
		public void KnobFollowsAConnectedSineWave()
		{
			SineWave sine = new SineWave();
			sine.Period = 1;
			configuration.Children.Add("Sinewave", sine);
			Knob knob = new Knob();
			knob.ObjectSearch += new ObjectSearchEventHandler(configuration.Children.GetObject);
			knob.Source = "Sinewave";
			configuration.Connect();
			HashSet<double> seen = new HashSet<double>();
			// Takes ten samples 60 ms apart and expects more than four distinct values, so the
			// knob must keep following the wave.
			for(int i = 0; i < 10; i++)
			{
				Wait(60);
				seen.Add(((Values.Value)knob.Value).ToDouble());
			}
			Assert.Greater(seen.Count, 4);
			sine.Disconnect();
			object last = knob.Value;
			Wait(300);
			// After Disconnect the knob keeps the very same value object, so no further updates
			// arrive.
			Assert.AreSame(last, knob.Value);
		}

		/// <summary>
		/// Shape is not public, so it is called by reflection through KnobTests.Call.
		/// </summary>
		private static double Shape(Waveform wave, double fraction)
		{
			return (double)KnobTests.Call(wave, "Shape", fraction);
		}

		[Test]
		public void WaveShapes()
		{
			Waveform[] waves = { new SineWave(), new SawToothWave(), new TriangleWave() };
			double[] fractions = { 0, 0.25, 0.5, 0.75 };
			// One row per wave, read at fractions 0, 0.25, 0.5 and 0.75. All three shapes span 0
			// to 1: the sine starts at its midpoint 0.5, and the triangle peaks at half a period.
			double[,] expected = { { 0.5, 1, 0.5, 0 }, { 0, 0.25, 0.5, 0.75 }, { 0, 0.5, 1, 0.5 } };
			for(int w = 0; w < waves.Length; w++)
				for(int f = 0; f < fractions.Length; f++)
					Assert.AreEqual(expected[w, f], Shape(waves[w], fractions[f]), 1e-9, waves[w] + " at " + fractions[f]);

			Noise noise = new Noise();
			noise.Minimum = 2;
			noise.Maximum = 3;
			HashSet<double> seen = new HashSet<double>();
			// The test expects each Connect to yield a fresh value. Of 100 draws, more than 50
			// must be distinct, and all must lie between Minimum 2 and Maximum 3.
			for(int i = 0; i < 100; i++)
			{
				noise.Connect();
				seen.Add(noise.Value.ToDouble());
			}
			noise.Disconnect();
			Assert.Greater(seen.Count, 50);
			Assert.That(seen, Is.All.InRange(2.0, 3.0));
		}
	}
}
