/*
 * Tests the compiler for the import language in two ways: one program that uses every statement
 * form must compile with no errors and export to an exact Visual Basic module, and each of several
 * broken programs must give a single error at a known zero-based line and column. The Compile
 * helper prepares the compiler before every compile, and the exporter reads the compiler's Parser
 * only after compiling has succeeded.
 */
namespace SmallProgram.Tests
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using BriteLio.SmallBasicCompiler;
	using Xunit;

	public class CompilerTests
	{
		/// <summary>
		/// Initialize comes before every Compile, and the lines are joined with "\n" into one
		/// reader, so an error's Line is the zero-based index into lines.
		/// </summary>
		private static List<Error> Compile(Compiler compiler, params string[] lines)
		{
			compiler.Initialize();
			return compiler.Compile(new StringReader(string.Join("\n", lines)));
		}

		[Fact]
		public void EveryStatementFormExportsAsVisualBasic()
		{
			// The same compiler is kept for the export, which reads its Parser after the compile.
			Compiler compiler = new Compiler();
			Assert.Empty(Compile(compiler,
				"' every form",
				"n = 3",
				"a[1][2] = \"x\" + n",
				"textwindow.writeLine(-N * (2 + a[1][2]))",
				"If n = 1 And N <> 2 Then",
				"  Show()",
				"ElseIf n >= 2 Or n < 0 Then",
				"  Goto done",
				"Else",
				"  While n > 0",
				"    n = n - 1",
				"  EndWhile",
				"EndIf",
				"For i = 10 To 1 Step -1",
				"EndFor",
				"done:",
				"Sub show",
				"  TextWindow.Write(n / 2)",
				"EndSub"));
			// Top-level statements land in Sub Main, the comment line is dropped, and variables
			// become module-level Primitive fields in order of first use (n, a, i). N exports as
			// n, and show and Show become one Show. And and Or become AndAlso and OrElse, and a
			// nested array assignment is rebuilt by nested SetArrayValue calls that write the
			// outer array back.
			Assert.Equal(new[]
			{
				"Module SmallProgram",
				"    Dim n As Primitive",
				"    Dim a As Primitive",
				"    Dim i As Primitive",
				"    Sub Main()",
				"        n = 3",
				"        a = Primitive.SetArrayValue(Primitive.SetArrayValue(\"x\" + n, Primitive.GetArrayValue(a, 1), 2), a, 1)",
				"        TextWindow.WriteLine(-n * (2 + Primitive.GetArrayValue(Primitive.GetArrayValue(a, 1), 2)))",
				"        If n = 1 AndAlso n <> 2 Then",
				"            Show()",
				"        ElseIf n >= 2 OrElse n < 0 Then",
				"            GoTo done",
				"        Else",
				"            While n > 0",
				"                n = n - 1",
				"            End While",
				"        End If",
				"        For i = 10 To 1 Step -1",
				"        Next",
				"        done:",
				"    End Sub",
				"    Sub Show()",
				"        TextWindow.Write(n / 2)",
				"    End Sub",
				"End Module",
			}, new VisualBasicExporter(compiler).GetProgramCode(compiler.Parser, "SmallProgram").TrimEnd().Split('\n').Select(l => l.TrimEnd('\r')));
		}

		[Theory]
		[InlineData("x = 1\nIf x = 1 Then\n  x = 2", 1, 0)]
		[InlineData("While x < 3\nEndFor\nEndWhile", 1, 0)]
		[InlineData("x = Foo.Bar()", 0, 4)]
		[InlineData("TextWindow.Draw(1)", 0, 11)]
		[InlineData("Goto nowhere", 0, 5)]
		[InlineData("missing()", 0, 0)]
		[InlineData("x = (1 + ", 0, 9)]
		[InlineData("x = \"open", 0, 4)]
		public void ErrorsStandAtTheirLineAndColumn(string program, int line, int column)
		{
			// Assert.Single fails on zero errors or on several, so each broken program must give
			// exactly one error.
			Error error = Assert.Single(Compile(new Compiler(), program));

			Assert.Equal(line, error.Line);
			Assert.Equal(column, error.Column);
		}
	}
}
