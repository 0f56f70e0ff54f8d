namespace SmallProgram
{
	using System;
	using System.Windows.Media;
	using ICSharpCode.AvalonEdit.CodeCompletion;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.AvalonEdit.Editing;

	/// <summary>
	/// An entry of the completion list: a library type or one of its static members.
	/// </summary>
	public class ProgramCompletionData : ICompletionData
	{
		public string Text { get; set; }

		public ImageSource Image { get; set; }

		public void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs)
		{
			textArea.Document.Replace(completionSegment, this.Text);
		}
	}

	public class ProgramInsightWindow : InsightWindow
	{
		public ProgramInsightWindow(TextArea textArea)
			: base(textArea)
		{
		}
	}
}
