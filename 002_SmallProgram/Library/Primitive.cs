namespace BriteLio.SmallProgram.Library
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Text;

	/// <summary>
	/// The one value type of a program: a text, which may read as a number, or an array of
	/// values by their index. A variable that was never set is empty.
	/// </summary>
	public struct Primitive
	{
		private readonly string text;
		private readonly Dictionary<string, Primitive> array;

		public Primitive(string text)
		{
			this.text = text;
			this.array = null;
		}

		private Primitive(Dictionary<string, Primitive> array)
		{
			this.text = null;
			this.array = array;
		}

		public static implicit operator Primitive(string value)
		{
			return new Primitive(value);
		}

		public static implicit operator Primitive(int value)
		{
			return new Primitive(value.ToString(CultureInfo.InvariantCulture));
		}

		public static implicit operator Primitive(double value)
		{
			return new Primitive(value.ToString(CultureInfo.InvariantCulture));
		}

		public static implicit operator Primitive(bool value)
		{
			return new Primitive(value ? "True" : "False");
		}

		public static implicit operator bool(Primitive value)
		{
			return string.Equals(value.ToString(), "True", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Reads the value as a number in the invariant culture.
		/// </summary>
		private bool TryGetNumber(out double number)
		{
			return double.TryParse(this.text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
		}

		private double GetNumber()
		{
			double number;
			return this.TryGetNumber(out number) ? number : 0;
		}

		public static Primitive operator +(Primitive left, Primitive right)
		{
			double a, b;
			if (left.TryGetNumber(out a) && right.TryGetNumber(out b))
				return a + b;
			return left.ToString() + right.ToString();
		}

		public static Primitive operator -(Primitive left, Primitive right)
		{
			return left.GetNumber() - right.GetNumber();
		}

		public static Primitive operator *(Primitive left, Primitive right)
		{
			return left.GetNumber() * right.GetNumber();
		}

		public static Primitive operator /(Primitive left, Primitive right)
		{
			return left.GetNumber() / right.GetNumber();
		}

		public static Primitive operator -(Primitive value)
		{
			return -value.GetNumber();
		}

		/// <summary>
		/// Compares as numbers when both sides are numbers, else as text.
		/// </summary>
		private static int Compare(Primitive left, Primitive right)
		{
			double a, b;
			if (left.TryGetNumber(out a) && right.TryGetNumber(out b))
				return a.CompareTo(b);
			return string.CompareOrdinal(left.ToString(), right.ToString());
		}

		public static bool operator ==(Primitive left, Primitive right)
		{
			return Compare(left, right) == 0;
		}

		public static bool operator !=(Primitive left, Primitive right)
		{
			return Compare(left, right) != 0;
		}

		public static bool operator <(Primitive left, Primitive right)
		{
			return Compare(left, right) < 0;
		}

		public static bool operator >(Primitive left, Primitive right)
		{
			return Compare(left, right) > 0;
		}

		public static bool operator <=(Primitive left, Primitive right)
		{
			return Compare(left, right) <= 0;
		}

		public static bool operator >=(Primitive left, Primitive right)
		{
			return Compare(left, right) >= 0;
		}

		public override bool Equals(object obj)
		{
			return obj is Primitive && this == (Primitive)obj;
		}

		public override int GetHashCode()
		{
			return this.ToString().GetHashCode();
		}

		/// <summary>
		/// The value at the index, or an empty value when the array has none there.
		/// </summary>
		public static Primitive GetArrayValue(Primitive array, Primitive index)
		{
			Primitive value;
			if (array.array != null && array.array.TryGetValue(index.ToString(), out value))
				return value;
			return new Primitive();
		}

		/// <summary>
		/// Returns a copy of the array with the value set at the index; the array itself stays.
		/// </summary>
		public static Primitive SetArrayValue(Primitive value, Primitive array, Primitive index)
		{
			var copy = array.array == null ? new Dictionary<string, Primitive>() : new Dictionary<string, Primitive>(array.array);
			copy[index.ToString()] = value;
			return new Primitive(copy);
		}

		public override string ToString()
		{
			if (this.array == null)
				return this.text ?? string.Empty;

			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, Primitive> item in this.array)
				sb.AppendFormat("{0}={1};", item.Key, item.Value);
			return sb.ToString();
		}
	}
}
