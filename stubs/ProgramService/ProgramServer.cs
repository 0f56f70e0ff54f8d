// Stand-in for the program web service and the import service that the editor and the web
// client call: SOAP 1.1, document/literal, wrapped, in the XML namespace http://tempuri.org/,
// serving SaveProgram, LoadProgram and LoadProgramAssembly from a folder of program files
// named by their ID. A GET of /<ID> answers the program's text, for the published link.
namespace ProgramService
{
	using System;
	using System.CodeDom.Compiler;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Threading;
	using System.Xml.Linq;

	public class ProgramServer
	{
		private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
		private static readonly XNamespace Tempuri = "http://tempuri.org/";

		private readonly HttpListener listener = new HttpListener();
		private readonly string folder;

		public ProgramServer(string prefix, string folder)
		{
			this.listener.Prefixes.Add(prefix);
			this.folder = folder;
			Directory.CreateDirectory(folder);
		}

		public static void Main(string[] args)
		{
			string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
			string folder = args.Length > 1 ? args[1] : "programs";
			new ProgramServer(prefix, folder).Start();
			Console.WriteLine("Serving the programs in {0} at {1}", Path.GetFullPath(folder), prefix);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			this.listener.Start();
			new Thread(this.Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			this.listener.Close();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try
				{
					context = this.listener.GetContext();
				}
				catch (Exception)
				{
					return; // stopped
				}

				try
				{
					this.Answer(context);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine(ex);
					context.Response.StatusCode = 500;
				}
				context.Response.Close();
			}
		}

		private void Answer(HttpListenerContext context)
		{
			string text;
			if (context.Request.HttpMethod == "GET")
			{
				context.Response.ContentType = "text/plain; charset=utf-8";
				text = this.LoadProgram(context.Request.Url.AbsolutePath.Trim('/'));
			}
			else
			{
				XElement request = XDocument.Load(context.Request.InputStream).Descendants(Soap + "Body").Elements().First();
				string operation = request.Name.LocalName;
				Func<string, string> argument = name => (string)request.Element(Tempuri + name) ?? string.Empty;
				string result;
				if (operation == "SaveProgram")
					result = this.SaveProgram(argument("program"));
				else if (operation == "LoadProgram")
					result = this.LoadProgram(argument("programId"));
				else if (operation == "LoadProgramAssembly")
					result = Convert.ToBase64String(this.LoadProgramAssembly(argument("programId")));
				else
					throw new InvalidOperationException("Unknown operation " + operation);

				context.Response.ContentType = "text/xml; charset=utf-8";
				text = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
					new XElement(Soap + "Body",
						new XElement(Tempuri + (operation + "Response"),
							new XElement(Tempuri + (operation + "Result"), result)))).ToString(SaveOptions.DisableFormatting);
			}

			byte[] body = new UTF8Encoding(false).GetBytes(text);
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		/// <summary>
		/// Stores the program under the next free numeric ID and returns that ID, or "error" for
		/// an empty program.
		/// </summary>
		public string SaveProgram(string program)
		{
			if (string.IsNullOrWhiteSpace(program))
				return "error";

			int id;
			int last = Directory.GetFiles(this.folder).Select(f => int.TryParse(Path.GetFileName(f), out id) ? id : 0).DefaultIfEmpty(0).Max();
			File.WriteAllText(Path.Combine(this.folder, (last + 1).ToString()), program);
			return (last + 1).ToString();
		}

		/// <summary>
		/// The stored text, or "error" when there is no such program.
		/// </summary>
		public string LoadProgram(string programId)
		{
			if (!Regex.IsMatch(programId, "^[A-Za-z0-9]+$") || !File.Exists(Path.Combine(this.folder, programId)))
				return "error";
			return File.ReadAllText(Path.Combine(this.folder, programId));
		}

		/// <summary>
		/// The stored program compiled against the library, or nothing when there is no such
		/// program or it does not compile.
		/// </summary>
		public byte[] LoadProgramAssembly(string programId)
		{
			string program = this.LoadProgram(programId);
			if (program == "error")
				return new byte[0];

			string output = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".exe");
			CompilerParameters parameters = new CompilerParameters(new[] { typeof(BriteLio.SmallProgram.Library.Primitive).Assembly.Location }, output);
			parameters.GenerateExecutable = true;
			CompilerResults results = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(parameters, program);
			if (results.Errors.HasErrors)
				return new byte[0];

			byte[] assembly = File.ReadAllBytes(output);
			File.Delete(output);
			return assembly;
		}
	}
}
