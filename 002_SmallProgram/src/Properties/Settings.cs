/*
 * Holds three application-scoped URL settings, all read by key through one shared instance; the
 * two SOAP clients take their Url from the last two.
 */
namespace SmallProgram.Properties
{
	using System.Configuration;

	/// <summary>
	/// The editor's settings. Every default points at the program service on this machine.
	/// </summary>
	internal sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that its settings can be read from several threads.
		/// </summary>
		private static readonly Settings DefaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return DefaultInstance; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("http://localhost:8080/")]
		public string LocationOfProgramHRef
		{
			// Application-scoped with no setter, so the value comes from the config file or this
			// default and stays fixed at run time.
			get { return (string)this["LocationOfProgramHRef"]; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("http://localhost:8080/")]
		public string SmallProgram_britelio_smallprogram_Service
		{
			get { return (string)this["SmallProgram_britelio_smallprogram_Service"]; }
		}

		[ApplicationScopedSetting]
		[DefaultSettingValue("http://localhost:8080/")]
		public string SmallProgram_com_smallbasic_Service
		{
			get { return (string)this["SmallProgram_com_smallbasic_Service"]; }
		}
	}
}
