/*
 * Tests the editor side. The built-in template must compile and print its greeting, and a program
 * saved through the web-service proxy must load back by its ID. A program in the import language,
 * fetched from the server, must convert through Visual Basic into C# that compiles and prints the
 * expected text. Brace folding is checked too. One ServerFixture, and so one program folder, is
 * shared by all tests in the class.
 */
namespace SmallProgram.Tests
{
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using BriteLio.SmallBasicCompiler;
	using BriteLio.SmallProgram.Library;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.NRefactory;
	using ICSharpCode.NRefactory.PrettyPrinter;
	using ICSharpCode.SharpDevelop.Dom.NRefactoryResolver;
	using Xunit;

	public class EditorTests : IClassFixture<ServerFixture>
	{
		private readonly ServerFixture server;

		public EditorTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// Compiles the program as MainWindow.RunProgram does and runs it with no input.
		/// </summary>
		private static string Run(string code)
		{
			// Each run gets a fresh temporary folder, with the library copied next to Program.exe
			// so the started process can load Primitive's assembly from its own folder.
			string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			string library = typeof(Primitive).Assembly.Location;
			Directory.CreateDirectory(directory);
			File.Copy(library, Path.Combine(directory, Path.GetFileName(library)));
			CompilerParameters parameters = new CompilerParameters(new[] { library }, Path.Combine(directory, "Program.exe"));
			parameters.GenerateExecutable = true;
			parameters.CompilerOptions = "/target:winexe";
			Assert.Empty(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, code).Errors);

			Process process = Process.Start(new ProcessStartInfo(parameters.OutputAssembly) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
			// Standard input is closed at once, so a program that reads input gets end of stream
			// instead of waiting. The output is read to its end and CRLF is turned into "\n".
			process.StandardInput.Close();
			return process.StandardOutput.ReadToEnd().Replace("\r\n", "\n");
		}

		[Fact]
		public void TemplateCompilesAndRuns()
		{
			using (StreamReader reader = new StreamReader(typeof(BraceFoldingStrategy).Assembly.GetManifestResourceStream("SmallProgram.Template.cs")))
				Assert.Equal("Hello World!\n", Run(reader.ReadToEnd()));
		}

		[Fact]
		public void PublishedProgramImportsByItsId()
		{
			britelio.smallprogram.Service service = new britelio.smallprogram.Service { Url = this.server.Url };

			string id = service.SaveProgram(string.Empty, "class A { }", "");

			Assert.Equal("class A { }", service.LoadProgram(id));
			// A program of only whitespace is answered with "error", because SaveProgram rejects
			// it with IsNullOrWhiteSpace.
			Assert.Equal("error", service.SaveProgram(string.Empty, " ", ""));
		}

		[Fact]
		public void ProgramOfTheImportLanguageImportsAsCSharpThatRuns()
		{
			// Written straight into the server's folder under the alphanumeric ID "Squares", which
			// LoadProgram accepts.
			File.WriteAllText(Path.Combine(this.server.Folder, "Squares"),
				"For i = 3 To 1 Step -1\n  s[i] = i * i\nEndFor\nIf s[3] = 9 And s[1] <> \"x\" Then\n  TextWindow.WriteLine(\"Sum\\ \" + (s[1] + s[2] + s[3]))\nEndIf\n");
			string code = new com.smallbasic.Service { Url = this.server.Url }.LoadProgram("Squares").Replace("\n", "\r\n");
			Compiler compiler = new Compiler();
			compiler.Initialize();
			Assert.Empty(compiler.Compile(new StringReader(code)));

			string vb = "Imports BriteLio.SmallProgram.Library\r\n" + new VisualBasicExporter(compiler).GetProgramCode(compiler.Parser, "SmallProgram");
			CodeSnippetConverter converter = new CodeSnippetConverter();
			converter.DefaultImportsToAdd = new List<string> { typeof(Primitive).Namespace };
			string errors;
			var parser = ParserFactory.CreateParser(SupportedLanguage.CSharp, new StringReader(converter.VBToCSharp(vb, out errors)));
			parser.Parse();
			CSharpOutputVisitor visitor = new CSharpOutputVisitor();
			// Every property of the options object is set to BraceStyle.NextLine by reflection.
			foreach (var option in visitor.Options.GetType().GetProperties())
				option.SetValue(visitor.Options, BraceStyle.NextLine);
			parser.CompilationUnit.AcceptVisitor(visitor, null);

			Assert.Empty(errors + string.Concat(parser.Errors));
			// The loop runs i = 3, 2, 1 and stores 9, 4, 1, so the sum is 14. The backslash-space
			// in the program's text comes out unchanged, giving "Sum\ 14".
			Assert.Equal("Sum\\ 14\n", Run(visitor.Text));
		}

		[Fact]
		public void FoldsBraceBlocksThatSpanLines()
		{
			int firstErrorOffset;
			IEnumerable<ICSharpCode.AvalonEdit.Folding.NewFolding> foldings = new BraceFoldingStrategy().CreateNewFoldings(new TextDocument { Text = "a {\n b { }\n c {\n }\n}" }, out firstErrorOffset);

			// In "a {\n b { }\n c {\n }\n}" the outer brace opens at offset 2 and closes at 19,
			// which gives 2-20, since the end lies after the brace. The brace after c runs from 14
			// to 17, giving 14-18. The braces after b stay on one line, so they make no folding.
			Assert.Equal(new[] { "2-20", "14-18" }, foldings.Select(f => f.StartOffset + "-" + f.EndOffset));
		}
	}
}
