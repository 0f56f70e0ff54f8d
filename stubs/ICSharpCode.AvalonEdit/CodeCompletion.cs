// Stand-in for the library ICSharpCode.AvalonEdit (see TextEditor.cs): its completion and
// insight windows.
namespace ICSharpCode.AvalonEdit.CodeCompletion
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.AvalonEdit.Editing;

	/// <summary>
	/// This stub's interface asks only for Text and Complete; AvalonEdit's ICompletionData also has
	/// Image, Content, Description and Priority.
	/// </summary>
	public interface ICompletionData
	{
		string Text { get; }

		void Complete(TextArea textArea, ISegment completionSegment, EventArgs insertionRequestEventArgs);
	}

	/// <summary>
	/// The entries, filtered by the word typed since the window opened.
	/// </summary>
	public class CompletionList : ListBox
	{
		internal CompletionWindow Window;

		public CompletionList()
		{
			this.CompletionData = new List<ICompletionData>();
			this.DisplayMemberPath = "Text";
		}

		public IList<ICompletionData> CompletionData { get; private set; }

		public void SelectItem(string text)
		{
			this.ItemsSource = this.CompletionData.Where(item => item.Text.StartsWith(text, StringComparison.OrdinalIgnoreCase)).ToList();
			this.SelectedIndex = 0;
		}

		/// <summary>
		/// The selected entry replaces the typed word; the window closes.
		/// </summary>
		public void RequestInsertion(EventArgs e)
		{
			this.Window.Insert(this.SelectedItem as ICompletionData, e);
		}

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			this.RequestInsertion(e);
		}
	}

	public class CompletionWindow : Window
	{
		private readonly TextArea textArea;
		private readonly int startOffset;

		public CompletionWindow(TextArea textArea)
		{
			this.textArea = textArea;
			TextBox editor = textArea.Editor;
			// Walks back over the letters and digits before the caret to find where the word
			// starts; AvalonEdit's window instead starts at the caret offset and lets the caller
			// set StartOffset.
			for (this.startOffset = editor.SelectionStart; this.startOffset > 0 && char.IsLetterOrDigit(editor.Text[this.startOffset - 1]); this.startOffset--)
			{
			}

			this.CompletionList = new CompletionList { Window = this, MaxHeight = 200 };
			this.Content = this.CompletionList;
			this.Owner = Window.GetWindow(editor);
			this.WindowStyle = WindowStyle.None;
			this.ResizeMode = ResizeMode.NoResize;
			this.SizeToContent = SizeToContent.WidthAndHeight;
			this.ShowActivated = false;
			this.ShowInTaskbar = false;
			Point point = editor.PointToScreen(editor.GetRectFromCharacterIndex(editor.SelectionStart).BottomLeft);
			this.Left = point.X;
			this.Top = point.Y;

			this.Loaded += this.Filter;
			editor.SelectionChanged += this.Filter;
			textArea.PreviewKeyDown += this.OnKeyDown;
			this.Closed += delegate
			{
				editor.SelectionChanged -= this.Filter;
				textArea.PreviewKeyDown -= this.OnKeyDown;
			};
		}

		public CompletionList CompletionList { get; private set; }

		internal void Insert(ICompletionData item, EventArgs e)
		{
			if (item != null)
				item.Complete(this.textArea, new TextSegment { Offset = this.startOffset, Length = this.textArea.Editor.SelectionStart - this.startOffset }, e);
			this.Close();
		}

		private void Filter(object sender, RoutedEventArgs e)
		{
			TextBox editor = this.textArea.Editor;
			if (editor.SelectionStart < this.startOffset)
				this.Close();
			else
				this.CompletionList.SelectItem(editor.Text.Substring(this.startOffset, editor.SelectionStart - this.startOffset));
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			int count = this.CompletionList.Items.Count;
			e.Handled = true;
			if (e.Key == Key.Escape)
				this.Close();
			else if (e.Key == Key.Enter || e.Key == Key.Tab)
				this.CompletionList.RequestInsertion(e);
			else if ((e.Key == Key.Down || e.Key == Key.Up) && count > 0)
			{
				this.CompletionList.SelectedIndex = Math.Max(0, Math.Min(count - 1, this.CompletionList.SelectedIndex + (e.Key == Key.Down ? 1 : -1)));
				this.CompletionList.ScrollIntoView(this.CompletionList.SelectedItem);
			}
			else
				e.Handled = false;
		}
	}

	public class InsightWindow : Window
	{
		/// <summary>
		/// Ignores textArea and does nothing, unlike AvalonEdit's insight window, which attaches to
		/// the text area.
		/// </summary>
		public InsightWindow(TextArea textArea)
		{
		}
	}
}
