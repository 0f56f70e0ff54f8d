// Stand-in for the library ICSharpCode.NRefactory, which no package registry here serves:
// its parser only checks that brackets balance and that strings, characters and comments
// close, and its CSharpOutputVisitor reprints the text re-indented with each kind of brace
// placed as its BraceStyle says.
namespace ICSharpCode.NRefactory
{
	using System.Collections.Generic;
	using System.IO;

	public enum SupportedLanguage
	{
		CSharp,
	}

	public static class ParserFactory
	{
		public static Parser CreateParser(SupportedLanguage language, TextReader textReader)
		{
			return new Parser(textReader.ReadToEnd());
		}
	}

	public class Parser
	{
		private readonly string text;

		internal Parser(string text)
		{
			this.text = text;
			this.Errors = new List<string>();
		}

		public List<string> Errors { get; private set; }

		public CompilationUnit CompilationUnit { get; private set; }

		/// <summary>
		/// Marks each character as code ('c'), string or character literal ('s') or comment
		/// ('m').
		/// </summary>
		public void Parse()
		{
			string text = this.text;
			char[] kinds = new char[text.Length];
			Stack<char> brackets = new Stack<char>();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				char next = i + 1 < text.Length ? text[i + 1] : '\0';
				int end = i;
				if (c == '/' && next == '/')
				{
					end = text.IndexOf('\n', i);
					end = (end < 0 ? text.Length : end) - 1;
				}
				else if (c == '/' && next == '*')
					end = text.IndexOf("*/", i + 2) < 0 ? -1 : text.IndexOf("*/", i + 2) + 1;
				else if (c == '"' || c == '\'' || (c == '@' && next == '"'))
				{
					bool verbatim = c == '@';
					char quote = verbatim ? '"' : c;
					for (end = verbatim ? i + 2 : i + 1; end < text.Length && (verbatim || text[end] != '\n'); end++)
					{
						if (text[end] == quote && !(verbatim && end + 1 < text.Length && text[end + 1] == '"'))
							break;
						if (text[end] == '\\' && !verbatim || text[end] == '"' && verbatim)
							end++;
					}
					if (end >= text.Length || text[end] != quote)
						end = -1;
				}
				else if ("([{".IndexOf(c) >= 0)
					brackets.Push(c);
				else if (")]}".IndexOf(c) >= 0 && (brackets.Count == 0 || "([{"[")]}".IndexOf(c)] != brackets.Pop()))
					this.Errors.Add(string.Format("Unbalanced '{0}' at {1}.", c, i));

				if (end < i)
				{
					this.Errors.Add(string.Format("The literal or comment at {0} is not closed.", i));
					return;
				}
				for (int k = i; k <= end; k++)
					kinds[k] = end == i ? 'c' : c == '/' ? 'm' : 's';
				i = end;
			}

			if (brackets.Count > 0)
				this.Errors.Add(string.Format("'{0}' is not closed.", brackets.Peek()));
			this.CompilationUnit = new CompilationUnit(this.text, kinds);
		}
	}

	public class CompilationUnit
	{
		internal readonly string Text;
		internal readonly char[] Kinds;

		internal CompilationUnit(string text, char[] kinds)
		{
			this.Text = text;
			this.Kinds = kinds;
		}

		public object AcceptVisitor(PrettyPrinter.CSharpOutputVisitor visitor, object data)
		{
			visitor.Print(this);
			return null;
		}
	}
}
