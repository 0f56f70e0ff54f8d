// Stand-in for the library ICSharpCode.SharpDevelop.Dom, which no package registry here
// serves: the contents that a conversion refers to, found by their assembly's file.
namespace ICSharpCode.SharpDevelop.Dom
{
	using System.IO;

	public interface IProjectContent
	{
	}

	public class ProjectContentRegistry
	{
		public IProjectContent Mscorlib
		{
			get { return new AssemblyContent(); }
		}

		/// <summary>
		/// Null when the assembly's file is missing.
		/// </summary>
		public IProjectContent GetProjectContentForReference(string itemInclude, string itemFileName)
		{
			return File.Exists(itemFileName) ? new AssemblyContent() : null;
		}

		private class AssemblyContent : IProjectContent
		{
		}
	}
}
