namespace BriteLio.SmallBasicCompiler
{
	using System.Linq;
	using System.Text;

	/// <summary>
	/// Writes a parsed program as a Visual Basic module over BriteLio.SmallProgram.Library: the
	/// variables as module fields, the statements outside any Sub as Main, each Sub as a Sub.
	/// </summary>
	public class VisualBasicExporter
	{
		public VisualBasicExporter(Compiler compiler)
		{
		}

		public string GetProgramCode(Parser parser, string moduleName)
		{
			StringBuilder main = new StringBuilder();
			StringBuilder subs = new StringBuilder();
			StringBuilder code = main;
			int depth = 2;
			foreach (Statement statement in parser.Statements)
			{
				if (statement.Kind == StatementKind.Sub)
				{
					code = subs;
					depth = 1;
				}
				if (statement.Kind == StatementKind.ElseIf || statement.Kind == StatementKind.Else || statement.Kind.ToString().StartsWith("End"))
					depth--;
				code.Append(' ', depth * 4).AppendLine(this.GetStatementCode(statement));
				if (statement.Kind <= StatementKind.Sub && !statement.Kind.ToString().StartsWith("End"))
					depth++;
				if (statement.Kind == StatementKind.EndSub)
				{
					code = main;
					depth = 2;
				}
			}

			StringBuilder program = new StringBuilder();
			program.AppendLine("Module " + moduleName);
			foreach (string variable in parser.Variables)
				program.AppendLine("    Dim " + variable + " As Primitive");
			program.AppendLine("    Sub Main()").Append(main).AppendLine("    End Sub").Append(subs);
			return program.AppendLine("End Module").ToString();
		}

		private string GetStatementCode(Statement statement)
		{
			switch (statement.Kind)
			{
				case StatementKind.If:
				case StatementKind.ElseIf:
					return statement.Kind + " " + this.GetExpressionCode(statement.Value) + " Then";
				case StatementKind.EndIf:
					return "End If";
				case StatementKind.For:
					return "For " + statement.Name + " = " + this.GetExpressionCode(statement.Value) + " To " + this.GetExpressionCode(statement.Limit) +
						(statement.Step == null ? string.Empty : " Step " + this.GetExpressionCode(statement.Step));
				case StatementKind.EndFor:
					return "Next";
				case StatementKind.While:
					return "While " + this.GetExpressionCode(statement.Value);
				case StatementKind.EndWhile:
					return "End While";
				case StatementKind.Sub:
					return "Sub " + statement.Name + "()";
				case StatementKind.EndSub:
					return "End Sub";
				case StatementKind.Goto:
					return "GoTo " + statement.Name;
				case StatementKind.Label:
					return statement.Name + ":";
				case StatementKind.SubCall:
					return statement.Name + "()";
				case StatementKind.Assign:
					return this.GetAssignmentCode(statement.Target, this.GetExpressionCode(statement.Value));
				case StatementKind.Call:
					return this.GetExpressionCode(statement.Value);
				default:
					return statement.Kind.ToString();
			}
		}

		/// <summary>
		/// Arrays are values: setting a[i][j] sets j in a copy of a[i], then that copy at i in
		/// a copy of a, and assigns the result to a.
		/// </summary>
		private string GetAssignmentCode(Expression target, string value)
		{
			if (target.Kind == ExpressionKind.Array)
			{
				return this.GetAssignmentCode(target.Left, string.Format("Primitive.SetArrayValue({0}, {1}, {2})",
					value, this.GetExpressionCode(target.Left), this.GetExpressionCode(target.Right)));
			}
			return this.GetExpressionCode(target) + " = " + value;
		}

		private string GetExpressionCode(Expression expression)
		{
			switch (expression.Kind)
			{
				case ExpressionKind.Array:
					return string.Format("Primitive.GetArrayValue({0}, {1})", this.GetExpressionCode(expression.Left), this.GetExpressionCode(expression.Right));
				case ExpressionKind.Call:
					return expression.Text + "(" + string.Join(", ", expression.Arguments.Select(this.GetExpressionCode)) + ")";
				case ExpressionKind.Negate:
					return "-" + this.GetExpressionCode(expression.Left);
				case ExpressionKind.Group:
					return "(" + this.GetExpressionCode(expression.Left) + ")";
				case ExpressionKind.Binary:
					string op = expression.Text == "And" ? "AndAlso" : expression.Text == "Or" ? "OrElse" : expression.Text;
					return this.GetExpressionCode(expression.Left) + " " + op + " " + this.GetExpressionCode(expression.Right);
				default:
					return expression.Text;
			}
		}
	}
}
