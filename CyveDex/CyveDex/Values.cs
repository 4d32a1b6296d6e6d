namespace CyveDex.Values
{
	public abstract class Value
	{
		public abstract int CompareTo(Value v);
		public abstract double ToDouble();
	}

	public class Double : Value
	{
		private double value;

		public Double(double value)
		{
			this.value = value;
		}

		public override int CompareTo(Value v)
		{
			Double d = v as Double;
			// A Double ranks above any other kind of value, so changing from a mismatch to a
			// number always counts as a change.
			return d == null ? 1 : value.CompareTo(d.value);
		}

		public override double ToDouble()
		{
			return value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	public static class Values
	{
		public static readonly Value Zero = new Double(0);
		public static readonly Value TypeMismatch = new Mismatch();

		private class Mismatch : Value
		{
			public override int CompareTo(Value v)
			{
				// Equal to any other mismatch, so repeating a mismatch does not count as a change.
				// Below everything else.
				return v is Mismatch ? 0 : -1;
			}

			public override double ToDouble()
			{
				// No numeric value; NaN keeps arithmetic on it from looking valid.
				return double.NaN;
			}

			public override string ToString()
			{
				return "Type Mismatch";
			}
		}
	}
}
