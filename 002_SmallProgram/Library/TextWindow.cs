namespace BriteLio.SmallProgram.Library
{
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Text in and out through the program's console.
	/// </summary>
	[SmallProgramType]
	public static class TextWindow
	{
		[DllImport("kernel32.dll")]
		private static extern IntPtr GetConsoleWindow();

		[DllImport("kernel32.dll")]
		private static extern bool AllocConsole();

		/// <summary>
		/// Programs are compiled as winexe, which on Windows starts without a console, so one is
		/// opened before the first use.
		/// </summary>
		private static void EnsureConsole()
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && GetConsoleWindow() == IntPtr.Zero)
				AllocConsole();
		}

		public static void WriteLine(Primitive data)
		{
			EnsureConsole();
			Console.WriteLine(data.ToString());
		}

		public static void Write(Primitive data)
		{
			EnsureConsole();
			Console.Write(data.ToString());
		}

		public static Primitive Read()
		{
			EnsureConsole();
			return Console.ReadLine();
		}
	}
}
