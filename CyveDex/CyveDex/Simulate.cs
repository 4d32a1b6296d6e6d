using System;
using System.Windows.Forms;
using CyveDex.Channels;

namespace CyveDex.Servers.Simulate
{
	///<summary>A channel whose value follows a periodic shape over Minimum..Maximum while it is connected.</summary>
	public abstract class Waveform : NumericChannel
	{
		private double period = 10;
		private double phase = 0;
		private Timer timer;

		///<summary>Seconds.</summary>
		public double Period
		{
			get
			{
				return period;
			}
			set
			{
				period = value;
				OnPropertyChanged("Period");
			}
		}

		///<summary>Seconds.</summary>
		public double Phase
		{
			get
			{
				return phase;
			}
			set
			{
				phase = value;
				OnPropertyChanged("Phase");
			}
		}

		///<summary>The wave at a fraction (0..1) of its period, as a fraction (0..1) of its range.</summary>
		protected abstract double Shape(double fraction);

		public override void Connect()
		{
			// The timer is made once and reused across Connect and Disconnect.
			if(timer == null)
			{
				timer = new Timer();
				timer.Interval = 100;
				timer.Tick += new EventHandler(OnTick);
			}
			timer.Start();
			// An immediate tick sets the value without waiting the first 100 ms.
			OnTick(null, null);
		}

		public override void Disconnect()
		{
			if(timer != null)
			{
				timer.Stop();
			}
		}

		private void OnTick(object sender, EventArgs e)
		{
			// Seconds on the DateTime tick scale, shifted by phase, so phase moves the wave along
			// by that many seconds.
			double t = DateTime.Now.Ticks / (double)TimeSpan.TicksPerSecond + phase;
			// The fractional part of t / period: t = 23 and period = 10 give 0.3. A zero period
			// gives NaN.
			double fraction = t / period - Math.Floor(t / period);
			// Shape gives 0..1, which is scaled to Minimum..Maximum.
			Value = new Values.Double(Minimum + (Maximum - Minimum) * Shape(fraction));
		}
	}

	public class SineWave : Waveform
	{
		protected override double Shape(double fraction)
		{
			return 0.5 + 0.5 * Math.Sin(2 * Math.PI * fraction);
		}
	}

	public class SawToothWave : Waveform
	{
		protected override double Shape(double fraction)
		{
			return fraction;
		}
	}

	public class TriangleWave : Waveform
	{
		protected override double Shape(double fraction)
		{
			// Rises from 0 to 1 over the first half and falls back to 0 over the second.
			return fraction < 0.5 ? 2 * fraction : 2 - 2 * fraction;
		}
	}

	public class Noise : Waveform
	{
		private Random random = new Random();

		protected override double Shape(double fraction)
		{
			return random.NextDouble();
		}
	}
}
