/*
 * Drives the program server over real SOAP through the generated ServiceSoap contract and
 * BasicHttpBinding, at the URL of the shared ServerFixture. Each call pairs Begin and End at once,
 * so the helpers behave synchronously.
 */
namespace SmallProgram.Tests
{
	using System;
	using System.Linq;
	using System.Reflection;
	using System.ServiceModel;
	using BriteLio.SmallProgram.Web.Silverlight.britelio.smallprogram;
	using Xunit;

	public class ServiceContractTests : IClassFixture<ServerFixture>
	{
		private readonly ServiceSoap client;

		public ServiceContractTests(ServerFixture server)
		{
			this.client = new ChannelFactory<ServiceSoap>(new BasicHttpBinding(), server.Url).CreateChannel();
		}

		private string Save(string program)
		{
			// Begin takes no callback or state, and End, called straight after, blocks until the
			// reply arrives.
			return this.client.EndSaveProgram(this.client.BeginSaveProgram(new SaveProgramRequest("", program, ""), null, null)).SaveProgramResult;
		}

		private string Load(string id)
		{
			return this.client.EndLoadProgram(this.client.BeginLoadProgram(new LoadProgramRequest(id), null, null)).LoadProgramResult;
		}

		[Fact]
		public void SavedProgramsLoadBackByTheirIds()
		{
			string first = this.Save("class A { }");
			string second = this.Save("class B { }");

			// The server gives each save the highest numeric ID plus one, so two saves get
			// different IDs.
			Assert.NotEqual(first, second);
			Assert.Equal("class A { }", this.Load(first));
			Assert.Equal("class B { }", this.Load(second));
			// No save in this fixture's new folder reaches ID 999, so that ID loads as "error".
			Assert.Equal("error", this.Load("999"));
			Assert.Equal("error", this.Save(""));
		}

		[Fact]
		public void LoadProgramAssemblyGivesTheCompiledProgram()
		{
			string id = this.Save("using BriteLio.SmallProgram.Library; static class P { public static void Main() { TextWindow.WriteLine(1); } }");

			byte[] assembly = this.client.EndLoadProgramAssembly(this.client.BeginLoadProgramAssembly(new LoadProgramAssemblyRequest(id), null, null)).LoadProgramAssemblyResult;

			// The assembly travels as base64 text and loads here. Its entry point Main shows the
			// saved code was compiled as an executable.
			Assert.Equal("Main", Assembly.Load(assembly).EntryPoint.Name);
			// An unknown ID gives an empty byte array, not an error.
			Assert.Empty(this.client.EndLoadProgramAssembly(this.client.BeginLoadProgramAssembly(new LoadProgramAssemblyRequest("999"), null, null)).LoadProgramAssemblyResult);
		}
	}
}
