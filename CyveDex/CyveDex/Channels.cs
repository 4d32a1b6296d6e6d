using System.ComponentModel;
using CyveDex.Values;

namespace CyveDex.Channels
{
	/// <summary>
	/// Sends the new value, which is also the channel's current Value.
	/// </summary>
	public delegate void ValueChangedEventHandler(IChannel sender, Value v);

	public interface IChannel
	{
		Value Value { get; set; }
		event ValueChangedEventHandler ValueChanged;
	}

	public interface IInfoChannel : IChannel
	{
		string ToolTip { get; }
	}

	public interface INumericChannel : IInfoChannel
	{
		double Minimum { get; }
		double Maximum { get; }
	}

	public class NumericChannel : INumericChannel, IConnectable
	{
		private Value value = Values.Values.Zero;
		private string description = "";
		private string units = "";
		private double minimum = 0;
		private double maximum = 100;

		public event ValueChangedEventHandler ValueChanged;
		public event PropertyChangedEventHandler PropertyChanged;
		public event ObjectSearchEventHandler ObjectSearch;

		public Value Value
		{
			get
			{
				return value;
			}
			set
			{
				// Only a value that compares unequal raises ValueChanged, so setting a repeated
				// mismatch fires nothing. The new value must not be null.
				if(value.CompareTo(this.value) != 0)
				{
					this.value = value;
					if(ValueChanged != null)
					{
						ValueChanged(this, value);
					}
				}
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
				OnPropertyChanged("Description");
			}
		}

		public string Units
		{
			get
			{
				return units;
			}
			set
			{
				units = value;
				OnPropertyChanged("Units");
			}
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

		public string ToolTip
		{
			get
			{
				// Example: "Speed (rpm)". Without units it is the description alone.
				return units == "" ? description : description + " (" + units + ")";
			}
		}

		protected void OnPropertyChanged(string name)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		protected object OnObjectSearch(string name)
		{
			// Returns null when no handler is attached. With several handlers, the last one's
			// result is returned.
			return ObjectSearch == null ? null : ObjectSearch(name);
		}

		/// <summary>
		/// This channel has nothing to bind; subclasses override Connect and Disconnect to look up
		/// inputs or start updating.
		/// </summary>
		public virtual void Connect()
		{
		}

		public virtual void Disconnect()
		{
		}
	}
}
