// Stand-in for the library ICSharpCode.AvalonEdit (see TextEditor.cs): its document and
// folding types, which hold no WPF type.
namespace ICSharpCode.AvalonEdit.Document
{
	using System;

	public interface ISegment
	{
		int Offset { get; }

		int Length { get; }
	}

	internal class TextSegment : ISegment
	{
		public int Offset { get; set; }

		public int Length { get; set; }
	}

	/// <summary>
	/// The text of an editor, or a text of its own when it is made alone.
	/// </summary>
	public class TextDocument
	{
		private readonly Func<string> read;
		private readonly Action<int, int, string> write;
		private string text = string.Empty;

		public TextDocument()
		{
			this.read = () => this.text;
			this.write = (offset, length, value) => this.text = this.text.Remove(offset, length).Insert(offset, value);
		}

		internal TextDocument(Func<string> read, Action<int, int, string> write)
		{
			this.read = read;
			this.write = write;
		}

		public string Text
		{
			get { return this.read(); }
			set { this.write(0, this.read().Length, value ?? string.Empty); }
		}

		public void Replace(ISegment segment, string text)
		{
			this.write(segment.Offset, segment.Length, text);
		}
	}
}

namespace ICSharpCode.AvalonEdit.Folding
{
	using System.Collections.Generic;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.AvalonEdit.Editing;

	public class NewFolding
	{
		public NewFolding(int startOffset, int endOffset)
		{
			this.StartOffset = startOffset;
			this.EndOffset = endOffset;
		}

		public int StartOffset { get; private set; }

		public int EndOffset { get; private set; }
	}

	/// <summary>
	/// Holds the folds of one text area; the plain text box shows none of them.
	/// </summary>
	public class FoldingManager
	{
		private List<NewFolding> foldings = new List<NewFolding>();

		public static FoldingManager Install(TextArea textArea)
		{
			return new FoldingManager();
		}

		internal void UpdateFoldings(IEnumerable<NewFolding> newFoldings)
		{
			this.foldings = new List<NewFolding>(newFoldings);
		}
	}

	public abstract class AbstractFoldingStrategy
	{
		public void UpdateFoldings(FoldingManager manager, TextDocument document)
		{
			int firstErrorOffset;
			manager.UpdateFoldings(this.CreateNewFoldings(document, out firstErrorOffset));
		}

		/// <summary>
		/// The folds of the document sorted by their start; firstErrorOffset is -1, or where
		/// the text stops making sense.
		/// </summary>
		public abstract IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset);
	}
}
