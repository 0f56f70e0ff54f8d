namespace SmallProgram.Tests
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using ProgramService;

	/// <summary>
	/// The program service stand-in on a free port of this machine, over a new folder.
	/// </summary>
	public sealed class ServerFixture : IDisposable
	{
		public readonly string Url;
		public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		private readonly ProgramServer server;

		public ServerFixture()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			this.Url = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)probe.LocalEndpoint).Port);
			probe.Stop();
			this.server = new ProgramServer(this.Url, this.Folder);
			this.server.Start();
		}

		public void Dispose()
		{
			this.server.Stop();
			Directory.Delete(this.Folder, true);
		}
	}
}
