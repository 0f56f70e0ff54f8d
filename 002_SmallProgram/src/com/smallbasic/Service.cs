namespace SmallProgram.com.smallbasic
{
	using System.Web.Services;
	using System.Web.Services.Protocols;

	/// <summary>
	/// SOAP client of the service of programs in the import language, at the URL of the
	/// settings.
	/// </summary>
	[WebServiceBinding(Name = "ServiceSoap", Namespace = "http://tempuri.org/")]
	public class Service : SoapHttpClientProtocol
	{
		public Service()
		{
			this.Url = SmallProgram.Properties.Settings.Default.SmallProgram_com_smallbasic_Service;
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

	public class GetCurrentVersionCompletedEventArgs : System.EventArgs
	{
	}

	public class GetProgramDetailsCompletedEventArgs : System.EventArgs
	{
	}

	public class LoadProgramCompletedEventArgs : System.EventArgs
	{
	}

	public class PublishProgramDetailsCompletedEventArgs : System.EventArgs
	{
	}

	public class SaveProgramCompletedEventArgs : System.EventArgs
	{
	}

	public class SubmitRatingCompletedEventArgs : System.EventArgs
	{
	}
}
