/*
 * Starter program: writes a greeting line to the TextWindow, then calls its Read.
 */
using BriteLio.SmallProgram.Library;

static class Program
{
	public static void Main()
	{
		TextWindow.WriteLine("Hello World!");
		TextWindow.Read();
	}
}
