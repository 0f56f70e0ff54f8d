namespace BriteLio.SmallBasicCompiler
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;

	/// <summary>
	/// Parses a program of the import language, one statement a line, and holds it. Names
	/// ignore case: each is kept in the case that the library or its first use gives it.
	/// </summary>
	public class Parser
	{
		/// <summary>
		/// The binary operators from the lowest precedence to the highest.
		/// </summary>
		private static readonly string[][] Operators =
		{
			new[] { "Or" },
			new[] { "And" },
			new[] { "=", "<>", "<", ">", "<=", ">=" },
			new[] { "+", "-" },
			new[] { "*", "/" },
		};

		private static readonly string[] Keywords = { "If", "Then", "ElseIf", "Else", "EndIf", "For", "To", "Step", "EndFor", "While", "EndWhile", "Sub", "EndSub", "Goto", "And", "Or" };

		private readonly Dictionary<string, Type> types;
		private readonly Dictionary<string, string> variables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> subs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> labels = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal readonly List<Statement> Statements = new List<Statement>();
		internal readonly List<Error> Errors = new List<Error>();

		private List<Token> tokens;
		private int position;
		private int line;
		private int lineLength;

		internal Parser(Dictionary<string, Type> types)
		{
			this.types = types;
		}

		/// <summary>
		/// The variables in the order of their first use.
		/// </summary>
		internal IEnumerable<string> Variables
		{
			get { return this.variables.Values; }
		}

		private class SyntaxException : Exception
		{
			public Error Error;
		}

		internal void Parse(TextReader reader)
		{
			Stack<Statement> blocks = new Stack<Statement>();
			string text;
			for (this.line = 0; (text = reader.ReadLine()) != null; this.line++)
			{
				try
				{
					this.lineLength = text.Length;
					this.tokens = this.Scan(text);
					if (this.tokens.Count == 0)
						continue;

					this.position = 0;
					Statement statement = this.ParseStatement();
					if (this.position < this.tokens.Count)
						throw this.Unexpected(this.tokens[this.position]);
					this.Nest(statement, blocks);
					this.Statements.Add(statement);
				}
				catch (SyntaxException ex)
				{
					this.Errors.Add(ex.Error);
				}
			}

			foreach (Statement block in blocks)
				this.Errors.Add(new Error(block.Line, block.At.Column, string.Format("This {0} is not closed.", block.Kind)));

			foreach (Statement statement in this.Statements)
			{
				StatementKind definition = statement.Kind == StatementKind.SubCall ? StatementKind.Sub : StatementKind.Label;
				if ((statement.Kind == StatementKind.SubCall || statement.Kind == StatementKind.Goto) &&
					!this.Statements.Any(s => s.Kind == definition && s.Name == statement.Name))
				{
					this.Errors.Add(new Error(statement.Line, statement.At.Column, string.Format("There is no {0} named {1}.", definition, statement.Name)));
				}
			}
		}

		private List<Token> Scan(string text)
		{
			List<Token> result = new List<Token>();
			int i = 0;
			while (i < text.Length && text[i] != '\'')
			{
				int start = i;
				TokenType type = TokenType.Operator;
				if (char.IsWhiteSpace(text[i]))
				{
					i++;
					continue;
				}
				else if (char.IsLetter(text[i]) || text[i] == '_')
				{
					type = TokenType.Identifier;
					while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_'))
						i++;
				}
				else if (char.IsDigit(text[i]) || (text[i] == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
				{
					type = TokenType.Number;
					while (i < text.Length && char.IsDigit(text[i]))
						i++;
					if (i < text.Length && text[i] == '.')
						i++;
					while (i < text.Length && char.IsDigit(text[i]))
						i++;
				}
				else if (text[i] == '"')
				{
					type = TokenType.String;
					i = text.IndexOf('"', i + 1) + 1;
					if (i == 0)
						throw this.Fail(start, "The text is not closed with a quote.");
				}
				else if (text.Substring(i).StartsWith("<=") || text.Substring(i).StartsWith(">=") || text.Substring(i).StartsWith("<>"))
					i += 2;
				else
					i++;
				result.Add(new Token { Type = type, Text = text.Substring(start, i - start), Column = start });
			}
			return result;
		}

		private Statement ParseStatement()
		{
			Token first = this.tokens[0];
			Statement statement = new Statement { Line = this.line, At = first };
			StatementKind kind;
			if (first.Type == TokenType.Identifier && Enum.TryParse(first.Text, true, out kind) && kind <= StatementKind.Goto)
			{
				statement.Kind = kind;
				this.position = 1;
				if (kind == StatementKind.If || kind == StatementKind.ElseIf || kind == StatementKind.While)
				{
					statement.Value = this.ParseExpression(0);
					if (kind != StatementKind.While)
						this.Expect("Then");
				}
				else if (kind == StatementKind.For)
				{
					statement.Name = this.Name(this.variables, this.ExpectName());
					this.Expect("=");
					statement.Value = this.ParseExpression(0);
					this.Expect("To");
					statement.Limit = this.ParseExpression(0);
					if (this.Accept("Step"))
						statement.Step = this.ParseExpression(0);
				}
				else if (kind == StatementKind.Sub)
					statement.Name = this.Name(this.subs, this.ExpectName());
				else if (kind == StatementKind.Goto)
				{
					statement.At = this.tokens[this.position];
					statement.Name = this.Name(this.labels, this.ExpectName());
				}
			}
			else if (this.tokens.Count == 2 && this.tokens[1].Text == ":")
			{
				statement.Kind = StatementKind.Label;
				statement.Name = this.Name(this.labels, this.ExpectName());
				this.position = 2;
			}
			else if (this.tokens.Count == 3 && this.tokens[1].Text == "(" && this.tokens[2].Text == ")")
			{
				statement.Kind = StatementKind.SubCall;
				statement.Name = this.Name(this.subs, this.ExpectName());
				this.position = 3;
			}
			else
			{
				Expression target = this.ParsePrimary();
				if (this.Accept("="))
				{
					if (target.Kind == ExpressionKind.Call)
						throw this.Fail(first.Column, "A method call cannot be assigned.");
					statement.Kind = StatementKind.Assign;
					statement.Target = target;
					statement.Value = this.ParseExpression(0);
				}
				else if (target.Kind == ExpressionKind.Call)
				{
					statement.Kind = StatementKind.Call;
					statement.Value = target;
				}
				else
					throw this.Fail(first.Column, "Expected an assignment or a call.");
			}
			return statement;
		}

		/// <summary>
		/// Checks that blocks open and close in order: If, ElseIf, Else, EndIf; For, EndFor;
		/// While, EndWhile; and Sub, EndSub outside any other block.
		/// </summary>
		private void Nest(Statement statement, Stack<Statement> blocks)
		{
			StatementKind kind = statement.Kind;
			StatementKind open = blocks.Count > 0 ? blocks.Peek().Kind : StatementKind.Label;
			bool inIf = open == StatementKind.If || open == StatementKind.ElseIf;
			if (kind == StatementKind.Sub && blocks.Count > 0)
				throw this.Fail(statement.At.Column, "A Sub cannot be inside another block.");
			if ((kind == StatementKind.ElseIf || kind == StatementKind.Else) && !inIf ||
				kind == StatementKind.EndIf && !inIf && open != StatementKind.Else ||
				kind == StatementKind.EndFor && open != StatementKind.For ||
				kind == StatementKind.EndWhile && open != StatementKind.While ||
				kind == StatementKind.EndSub && open != StatementKind.Sub)
			{
				throw this.Fail(statement.At.Column, string.Format("This {0} has no block to close.", kind));
			}

			if (kind == StatementKind.ElseIf || kind == StatementKind.Else || kind.ToString().StartsWith("End"))
				blocks.Pop();
			if (kind == StatementKind.If || kind == StatementKind.ElseIf || kind == StatementKind.Else || kind == StatementKind.For || kind == StatementKind.While || kind == StatementKind.Sub)
				blocks.Push(statement);
		}

		private Expression ParseExpression(int level)
		{
			if (level == Operators.Length)
			{
				if (this.Accept("-"))
					return new Expression { Kind = ExpressionKind.Negate, Left = this.ParseExpression(level) };
				return this.ParsePrimary();
			}

			Expression left = this.ParseExpression(level + 1);
			string op;
			while (this.position < this.tokens.Count && this.tokens[this.position].Type != TokenType.String &&
				(op = Operators[level].FirstOrDefault(o => string.Equals(o, this.tokens[this.position].Text, StringComparison.OrdinalIgnoreCase))) != null)
			{
				this.position++;
				left = new Expression { Kind = ExpressionKind.Binary, Text = op, Left = left, Right = this.ParseExpression(level + 1) };
			}
			return left;
		}

		/// <summary>
		/// A literal, a group, a variable with its indexes, or an object's property or method
		/// call.
		/// </summary>
		private Expression ParsePrimary()
		{
			Token token = this.Next("a value");
			if (token.Type == TokenType.Number || token.Type == TokenType.String)
				return new Expression { Kind = ExpressionKind.Literal, Text = token.Text };
			if (token.Text == "(")
			{
				Expression group = new Expression { Kind = ExpressionKind.Group, Left = this.ParseExpression(0) };
				this.Expect(")");
				return group;
			}

			this.position--;
			string name = this.ExpectName();
			if (this.Accept("."))
			{
				Type type;
				if (!this.types.TryGetValue(name, out type))
					throw this.Fail(token.Column, string.Format("There is no object named {0}.", name));
				Token memberToken = this.tokens[this.position];
				string memberName = this.ExpectName();
				bool call = this.Accept("(");
				MemberInfo member = type.GetMember(memberName, MemberTypes.Method | MemberTypes.Property, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)
					.FirstOrDefault(m => m is MethodInfo == call);
				if (member == null)
					throw this.Fail(memberToken.Column, string.Format("{0} has no {1} named {2}.", type.Name, call ? "method" : "property", memberName));

				Expression result = new Expression { Kind = call ? ExpressionKind.Call : ExpressionKind.Property, Text = type.Name + "." + member.Name };
				if (call)
				{
					result.Arguments = new List<Expression>();
					if (!this.Accept(")"))
					{
						do
							result.Arguments.Add(this.ParseExpression(0));
						while (this.Accept(","));
						this.Expect(")");
					}
				}
				return result;
			}

			Expression variable = new Expression { Kind = ExpressionKind.Variable, Text = this.Name(this.variables, name) };
			while (this.Accept("["))
			{
				variable = new Expression { Kind = ExpressionKind.Array, Left = variable, Right = this.ParseExpression(0) };
				this.Expect("]");
			}
			return variable;
		}

		private string Name(Dictionary<string, string> names, string name)
		{
			string known;
			if (!names.TryGetValue(name, out known))
				names[name] = known = name;
			return known;
		}

		private Token Next(string expected)
		{
			if (this.position >= this.tokens.Count)
				throw this.Fail(this.lineLength, string.Format("Expected {0}.", expected));
			return this.tokens[this.position++];
		}

		private string ExpectName()
		{
			Token token = this.Next("a name");
			if (token.Type != TokenType.Identifier || Keywords.Contains(token.Text, StringComparer.OrdinalIgnoreCase))
				throw this.Unexpected(token);
			return token.Text;
		}

		private void Expect(string text)
		{
			Token token = this.Next("'" + text + "'");
			if (!string.Equals(token.Text, text, StringComparison.OrdinalIgnoreCase))
				throw this.Fail(token.Column, string.Format("Expected '{0}' instead of '{1}'.", text, token.Text));
		}

		private bool Accept(string text)
		{
			bool accepted = this.position < this.tokens.Count && this.tokens[this.position].Type != TokenType.String &&
				string.Equals(this.tokens[this.position].Text, text, StringComparison.OrdinalIgnoreCase);
			if (accepted)
				this.position++;
			return accepted;
		}

		private SyntaxException Unexpected(Token token)
		{
			return this.Fail(token.Column, string.Format("Unexpected '{0}'.", token.Text));
		}

		private SyntaxException Fail(int column, string description)
		{
			return new SyntaxException { Error = new Error(this.line, column, description) };
		}
	}
}
