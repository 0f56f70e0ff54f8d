namespace BriteLio.SmallBasicCompiler
{
	using System.Globalization;
	using System.Resources;

	/// <summary>
	/// The texts of this assembly's string resources.
	/// </summary>
	public static class ResourceHelper
	{
		private static readonly ResourceManager Resources = new ResourceManager("BriteLio.SmallBasicCompiler.Strings", typeof(ResourceHelper).Assembly);

		public static string GetString(string name)
		{
			return Resources.GetString(name, CultureInfo.CurrentUICulture);
		}
	}
}
