namespace BriteLio.SmallBasicCompiler
{
	/// <summary>
	/// A compile error; its line and column count from 0.
	/// </summary>
	public class Error
	{
		public Error(int line, int column, string description)
		{
			this.Line = line;
			this.Column = column;
			this.Description = description;
		}

		public int Line { get; private set; }

		public int Column { get; private set; }

		public string Description { get; private set; }
	}
}
