// Stand-in for the VB to C# converter of the library ICSharpCode.SharpDevelop.Dom: it reads
// the Visual Basic that BriteLio.SmallBasicCompiler.VisualBasicExporter writes, one statement
// a line, and writes the same program in C#.
namespace ICSharpCode.SharpDevelop.Dom.NRefactoryResolver
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;
	using System.Text.RegularExpressions;

	public class CodeSnippetConverter
	{
		private static readonly Regex Operators = new Regex("\"(?:\"\"|[^\"])*\"|<>|<=|>=|=|\\bAndAlso\\b|\\bOrElse\\b");

		private readonly StringBuilder code = new StringBuilder();
		private int depth;

		public CodeSnippetConverter()
		{
			this.ReferencedContents = new List<IProjectContent>();
			this.DefaultImportsToAdd = new List<string>();
		}

		/// <summary>
		/// Nothing here reads these; SharpDevelop's converter resolves names against them.
		/// </summary>
		public List<IProjectContent> ReferencedContents { get; private set; }

		public List<string> DefaultImportsToAdd { get; set; }

		/// <summary>
		/// Returns the C# of the program; each line that it cannot read is named in errors.
		/// </summary>
		public string VBToCSharp(string input, out string errors)
		{
			List<string> usings = new List<string>();
			StringBuilder problems = new StringBuilder();
			this.code.Clear();
			this.depth = 0;
			// Only the line shapes matched below convert; SharpDevelop's converter parses full
			// Visual Basic with NRefactory.
			string[] lines = input.Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i].Trim();
				Match match;
				if (line.Length == 0)
					continue;
				else if (line.StartsWith("Imports "))
					usings.Add(line.Substring(8).Trim());
				else if ((match = Regex.Match(line, @"^Module (\w+)$")).Success)
					this.Write("static class " + match.Groups[1].Value, "{");
				else if ((match = Regex.Match(line, @"^Dim (\w+) As ([\w.]+)$")).Success)
					this.Write("static " + match.Groups[2].Value + " " + match.Groups[1].Value + ";");
				else if ((match = Regex.Match(line, @"^Sub (\w+)\(\)$")).Success)
					this.Write((match.Groups[1].Value == "Main" ? "public static void " : "static void ") + match.Groups[1].Value + "()", "{");
				else if (line == "End Module" || line == "End Sub" || line == "End If" || line == "End While" || line == "Next")
					this.Write("}");
				else if ((match = Regex.Match(line, @"^(If|ElseIf|While) (.+?)( Then)?$")).Success)
				{
					string keyword = match.Groups[1].Value == "ElseIf" ? "else if" : match.Groups[1].Value.ToLowerInvariant();
					if (keyword == "else if")
						this.Write("}");
					this.Write(keyword + " (" + Expression(match.Groups[2].Value) + ")", "{");
				}
				else if (line == "Else")
					this.Write("}", "else", "{");
				else if ((match = Regex.Match(line, @"^For (\w+) = (.+) To (.+?)(?: Step (.+))?$")).Success)
				{
					string variable = match.Groups[1].Value;
					string step = match.Groups[4].Success ? match.Groups[4].Value : "1";
					this.Write(string.Format("for ({0} = {1}; {0} {2} {3}; {0} = {0} + {4})", variable, Expression(match.Groups[2].Value),
						Regex.IsMatch(step, @"^-[\d.]+$") ? ">=" : "<=", Expression(match.Groups[3].Value), Expression(step)), "{");
				}
				else if ((match = Regex.Match(line, @"^GoTo (\w+)$")).Success)
					this.Write("goto " + match.Groups[1].Value + ";");
				else if ((match = Regex.Match(line, @"^(\w+):$")).Success)
					this.Write(match.Groups[1].Value + ": ;");
				else if ((match = Regex.Match(line, @"^([\w.]+) = (.+)$")).Success)
					this.Write(match.Groups[1].Value + " = " + Expression(match.Groups[2].Value) + ";");
				else if (Regex.IsMatch(line, @"^[\w.]+\(.*\)$"))
					this.Write(Expression(line) + ";");
				else
					problems.AppendFormat("-- line {0}: cannot convert: {1}", i + 1, line).AppendLine();
			}

			errors = problems.ToString();
			string header = string.Concat(usings.Concat(this.DefaultImportsToAdd).Distinct().Select(u => "using " + u + ";\r\n"));
			return header + "\r\n" + this.code;
		}

		/// <summary>
		/// VB operators and strings as C# writes them.
		/// </summary>
		private static string Expression(string vb)
		{
			return Operators.Replace(vb, match =>
			{
				string token = match.Value;
				if (token.StartsWith("\""))
					return "\"" + token.Substring(1, token.Length - 2).Replace("\"\"", "\"").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
				return token == "<>" ? "!=" : token == "=" ? "==" : token == "AndAlso" ? "&&" : token == "OrElse" ? "||" : token;
			});
		}

		private void Write(params string[] lines)
		{
			foreach (string line in lines)
			{
				if (line == "}")
					this.depth--;
				this.code.Append('\t', this.depth).Append(line).Append("\r\n");
				if (line == "{")
					this.depth++;
			}
		}
	}
}
