namespace SmallProgram.britelio.smallprogram
{
	using System.Web.Services;
	using System.Web.Services.Protocols;

	/// <summary>
	/// SOAP client of the program web service, at the URL of the settings.
	/// </summary>
	[WebServiceBinding(Name = "ServiceSoap", Namespace = "http://tempuri.org/")]
	public class Service : SoapHttpClientProtocol
	{
		public Service()
		{
			this.Url = SmallProgram.Properties.Settings.Default.SmallProgram_britelio_smallprogram_Service;
		}

		/// <summary>
		/// Returns the ID of the stored program, or "error".
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/SaveProgram")]
		public string SaveProgram(string email, string program, string baseline)
		{
			return (string)this.Invoke("SaveProgram", new object[] { email, program, baseline })[0];
		}

		/// <summary>
		/// Returns the program's text, or "error".
		/// </summary>
		[SoapDocumentMethod("http://tempuri.org/LoadProgram")]
		public string LoadProgram(string programId)
		{
			return (string)this.Invoke("LoadProgram", new object[] { programId })[0];
		}
	}

	public class LoadProgramCompletedEventArgs : System.EventArgs
	{
	}

	public class SaveProgramCompletedEventArgs : System.EventArgs
	{
	}
}
