namespace BriteLio.SmallBasicCompiler
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using BriteLio.SmallProgram.Library;

	/// <summary>
	/// Compiles a program of the import language into a parsed program, checked against the
	/// objects of BriteLio.SmallProgram.Library.
	/// </summary>
	public class Compiler
	{
		private readonly Dictionary<string, Type> types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The parser of the last Compile, holding its program.
		/// </summary>
		public Parser Parser { get; private set; }

		/// <summary>
		/// Reads the types that the library marks with SmallProgramTypeAttribute; they are the
		/// objects a program can use.
		/// </summary>
		public void Initialize()
		{
			foreach (Type type in typeof(Primitive).Assembly.GetTypes())
			{
				if (type.IsDefined(typeof(SmallProgramTypeAttribute), false))
					this.types[type.Name] = type;
			}
		}

		/// <summary>
		/// Returns the errors of the program, none when it is good.
		/// </summary>
		public List<Error> Compile(TextReader source)
		{
			this.Parser = new Parser(this.types);
			this.Parser.Parse(source);
			return this.Parser.Errors;
		}
	}
}
