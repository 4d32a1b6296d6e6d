using System.Collections.Generic;
using System.Globalization;
using CyveDex.Channels;
using CyveDex.Values;

namespace CyveDex.Logic.Channels
{
	public class NumericVariable : NumericChannel
	{
		private string format = "N";
		private int decimalDigits = 2;

		///<summary>The standard numeric format (such as "N") in which a Display shows the value.</summary>
		public string Format
		{
			get
			{
				return format;
			}
			set
			{
				format = value;
				OnPropertyChanged("Format");
			}
		}

		public int DecimalDigits
		{
			get
			{
				return decimalDigits;
			}
			set
			{
				decimalDigits = value;
				OnPropertyChanged("DecimalDigits");
			}
		}
	}

	///<summary>A channel computed from a formula of numbers, channel names, + - * / and brackets.</summary>
	public class NumericExpression : NumericChannel
	{
		private string text = "";
		private Dictionary<string, IChannel> inputs = new Dictionary<string, IChannel>();
		private ValueChangedEventHandler inputHdlr;
		private int pos;

		public NumericExpression()
		{
			inputHdlr = new ValueChangedEventHandler(OnInputChanged);
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
				OnPropertyChanged("Text");
			}
		}

		public override void Connect()
		{
			// Unsubscribes and forgets the old inputs so that names are resolved again against the
			// current Text.
			Disconnect();
			Calculate();
		}

		public override void Disconnect()
		{
			foreach(IChannel c in inputs.Values)
			{
				c.ValueChanged -= inputHdlr;
			}
			inputs.Clear();
		}

		private void OnInputChanged(IChannel sender, Value v)
		{
			Calculate();
		}

		private void Calculate()
		{
			try
			{
				pos = 0;
				double result = Sum();
				// Text left over after a whole sum, such as "1 2", counts as a format error.
				if(Next() != '\0')
				{
					throw new System.FormatException();
				}
				Value = new Values.Double(result);
			}
			catch(System.FormatException)
			{
				// Any parse error, unknown name or non-numeric input makes the whole result a
				// mismatch. Division by zero gives infinity instead.
				Value = Values.Values.TypeMismatch;
			}
		}

		// The next character that is not a space, or '\0' at the end.
		private char Next()
		{
			while(pos < text.Length && char.IsWhiteSpace(text[pos])) pos++;
			return pos < text.Length ? text[pos] : '\0';
		}

		private double Sum()
		{
			double result = Product();
			for(char op = Next(); op == '+' || op == '-'; op = Next())
			{
				pos++;
				// Left to right, so "10 - 2 - 3" gives 5.
				result = op == '+' ? result + Product() : result - Product();
			}
			return result;
		}

		private double Product()
		{
			double result = Operand();
			for(char op = Next(); op == '*' || op == '/'; op = Next())
			{
				pos++;
				result = op == '*' ? result * Operand() : result / Operand();
			}
			return result;
		}

		private double Operand()
		{
			char c = Next();
			// The character is consumed before it is known. Names and numbers step back at the
			// line that sets start.
			pos++;
			if(c == '-')
			{
				// Unary minus applies to one operand only, so "-2*3" is (-2)*3.
				return -Operand();
			}
			if(c == '(')
			{
				double result = Sum();
				if(Next() != ')')
				{
					throw new System.FormatException();
				}
				pos++;
				return result;
			}
			int start = --pos;
			while(pos < text.Length && "+-*/()".IndexOf(text[pos]) < 0) pos++;
			string name = text.Substring(start, pos - start).Trim();
			double number;
			if(double.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			IChannel input;
			if(!inputs.TryGetValue(name, out input))
			{
				input = OnObjectSearch(name) as IChannel;
				if(input == null)
				{
					throw new System.FormatException();
				}
				// Inputs are subscribed while parsing, so any later change of one recalculates the
				// expression.
				inputs.Add(name, input);
				input.ValueChanged += inputHdlr;
			}
			if(!(input.Value is Values.Double))
			{
				throw new System.FormatException();
			}
			return input.Value.ToDouble();
		}
	}
}
