// Stand-in for the C# printer of the library ICSharpCode.NRefactory (see Parser.cs).
namespace ICSharpCode.NRefactory.PrettyPrinter
{
	using System;
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Just two styles here; NRefactory's BraceStyle also has shifted next-line styles.
	/// </summary>
	public enum BraceStyle
	{
		EndOfLine,
		NextLine,
	}

	/// <summary>
	/// Only brace styles in this stub; NRefactory's options also set indentation and spacing.
	/// </summary>
	public class PrettyPrintOptions
	{
		public BraceStyle NamespaceBraceStyle { get; set; }
		public BraceStyle ClassBraceStyle { get; set; }
		public BraceStyle InterfaceBraceStyle { get; set; }
		public BraceStyle StructBraceStyle { get; set; }
		public BraceStyle EnumBraceStyle { get; set; }
		public BraceStyle ConstructorBraceStyle { get; set; }
		public BraceStyle DestructorBraceStyle { get; set; }
		public BraceStyle MethodBraceStyle { get; set; }
		public BraceStyle PropertyBraceStyle { get; set; }
		public BraceStyle PropertyGetBraceStyle { get; set; }
		public BraceStyle PropertySetBraceStyle { get; set; }
		public BraceStyle EventBraceStyle { get; set; }
		public BraceStyle EventAddBraceStyle { get; set; }
		public BraceStyle EventRemoveBraceStyle { get; set; }
		public BraceStyle StatementBraceStyle { get; set; }
		public BraceStyle AnonymousMethodBraceStyle { get; set; }
	}

	/// <summary>
	/// Reprints the unit a line at a time, indented by a tab for each open brace. A brace
	/// that opens a block goes on its own line (NextLine) or at the end of the line before it
	/// (EndOfLine), as the style of that kind of block says; the kind is read from the words
	/// before the brace. Lines inside a verbatim string stay as they are.
	/// </summary>
	public class CSharpOutputVisitor
	{
		private static readonly string[] Modifiers = { "public", "private", "protected", "internal", "static", "extern", "unsafe" };
		private static readonly string[] Statements = { "if", "else", "for", "foreach", "while", "do", "switch", "try", "catch", "finally", "using", "lock", "checked", "unchecked", "fixed", "unsafe" };

		private readonly StringBuilder output = new StringBuilder();
		private int depth;

		public CSharpOutputVisitor()
		{
			this.Options = new PrettyPrintOptions();
		}

		public PrettyPrintOptions Options { get; private set; }

		public string Text
		{
			get { return this.output.ToString(); }
		}

		/// <summary>
		/// Works on the source text and keeps each line's own tokens and spacing, where NRefactory
		/// writes the code anew from the parsed tree.
		/// </summary>
		internal void Print(CompilationUnit unit)
		{
			string header = string.Empty;
			for (int start = 0; start < unit.Text.Length; )
			{
				int end = unit.Text.IndexOf('\n', start) + 1;
				end = end == 0 ? unit.Text.Length : end;
				string raw = unit.Text.Substring(start, end - start);
				int first = start + raw.Length - raw.TrimStart().Length;
				string line = raw.Trim();
				if (start > 0 && unit.Kinds[start - 1] == 's')
					this.output.Append(raw);
				else if (line == "{" && this.StyleOf(header) == BraceStyle.EndOfLine && this.output.Length > 0)
				{
					this.output.Length -= Environment.NewLine.Length;
					this.output.AppendLine(" {");
				}
				else
				{
					int leading = line.TakeWhile(c => c == '}').Count();
					this.depth -= leading;
					string rest = line.Substring(leading).TrimStart();
					if (leading > 0 && rest.Length > 0 && char.IsLetter(rest[0]) && this.Options.StatementBraceStyle == BraceStyle.NextLine)
					{
						this.WriteLine(line.Substring(0, leading));
						line = rest;
					}

					string before = line.TrimEnd('{').TrimEnd();
					if (line.EndsWith("{") && unit.Kinds[first + raw.Trim().Length - 1] == 'c' && before.Length > 0 && this.StyleOf(before) == BraceStyle.NextLine)
					{
						this.WriteLine(before);
						line = "{";
					}
					this.WriteLine(line);
					this.depth += leading;
				}

				for (int i = first; i < end; i++)
				{
					if (unit.Kinds[i] == 'c')
						this.depth += unit.Text[i] == '{' ? 1 : unit.Text[i] == '}' ? -1 : 0;
				}
				header = raw.Trim().Length > 0 && raw.Trim() != "{" ? raw.Trim() : header;
				start = end;
			}
		}

		private void WriteLine(string line)
		{
			this.output.Append('\t', line.Length == 0 ? 0 : Math.Max(this.depth, 0)).AppendLine(line);
		}

		/// <summary>
		/// The style of the block that the words before its brace open.
		/// </summary>
		private BraceStyle StyleOf(string header)
		{
			string[] words = header.Split(new[] { ' ', '\t', '(', '{' }, StringSplitOptions.RemoveEmptyEntries);
			string first = words.FirstOrDefault() ?? string.Empty;
			if (words.Contains("namespace"))
				return this.Options.NamespaceBraceStyle;
			if (words.Contains("class"))
				return this.Options.ClassBraceStyle;
			if (words.Contains("interface"))
				return this.Options.InterfaceBraceStyle;
			if (words.Contains("struct"))
				return this.Options.StructBraceStyle;
			if (words.Contains("enum"))
				return this.Options.EnumBraceStyle;
			if (words.Contains("delegate") || header.Contains("=>"))
				return this.Options.AnonymousMethodBraceStyle;
			if (Statements.Contains(first) || header.EndsWith(";") || header.EndsWith("}"))
				return this.Options.StatementBraceStyle;
			if (header.Contains("=") || words.Contains("new"))
				return BraceStyle.EndOfLine;
			if (first == "get")
				return this.Options.PropertyGetBraceStyle;
			if (first == "set")
				return this.Options.PropertySetBraceStyle;
			if (first == "add")
				return this.Options.EventAddBraceStyle;
			if (first == "remove")
				return this.Options.EventRemoveBraceStyle;
			if (words.Contains("event"))
				return this.Options.EventBraceStyle;
			if (!header.Contains("("))
				return this.Options.PropertyBraceStyle;
			if (first.StartsWith("~"))
				return this.Options.DestructorBraceStyle;
			int names = header.Substring(0, header.IndexOf('(')).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Count(w => !Modifiers.Contains(w));
			return names == 1 ? this.Options.ConstructorBraceStyle : this.Options.MethodBraceStyle;
		}
	}
}
