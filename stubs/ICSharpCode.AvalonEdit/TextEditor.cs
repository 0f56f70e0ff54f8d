// Stand-in for the library ICSharpCode.AvalonEdit, which no package registry here serves: a
// plain WPF TextBox with the members of the code editor that SmallProgram calls. Typed text
// passes through TextArea.TextEntering and TextEntered, and Enter indents the new line as the
// indentation strategy says; it draws no line numbers, folds or highlighting.
[assembly: System.Windows.Markup.XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
	using System;
	using System.IO;
	using System.Windows.Controls;
	using System.Windows.Input;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.AvalonEdit.Editing;

	public class TextEditorOptions
	{
	}

	public class TextEditor : TextBox
	{
		public TextEditor()
		{
			this.AcceptsReturn = true;
			this.AcceptsTab = true;
			this.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
			this.Options = new TextEditorOptions();
			this.Document = new TextDocument(() => this.Text, this.Replace);
			this.TextArea = new TextArea(this);
		}

		public bool ShowLineNumbers { get; set; }

		public TextEditorOptions Options { get; private set; }

		public TextDocument Document { get; private set; }

		public TextArea TextArea { get; private set; }

		public void Load(Stream stream)
		{
			using (StreamReader reader = new StreamReader(stream))
				this.Text = reader.ReadToEnd();
		}

		public void Load(string fileName)
		{
			this.Text = File.ReadAllText(fileName);
		}

		public void Save(string fileName)
		{
			File.WriteAllText(fileName, this.Text);
		}

		/// <summary>
		/// Lines count from 1.
		/// </summary>
		public void ScrollTo(int line, int column)
		{
			this.ScrollToLine(Math.Max(line - 1, 0));
		}

		/// <summary>
		/// Replaces the range with the text, as typing would, and leaves the caret after it.
		/// </summary>
		private void Replace(int offset, int length, string text)
		{
			this.Select(offset, length);
			this.SelectedText = text;
			this.Select(offset + text.Length, 0);
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			if (e.Text.Length > 0 && !char.IsControl(e.Text[0]))
			{
				this.TextArea.RaiseTextEvent(true, e);
				if (!e.Handled)
				{
					this.Replace(this.SelectionStart, this.SelectionLength, e.Text);
					e.Handled = true;
					this.TextArea.RaiseTextEvent(false, e);
				}
			}
			base.OnPreviewTextInput(e);
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			this.TextArea.RaisePreviewKeyDown(e);
			if (!e.Handled && e.Key == Key.Enter && this.TextArea.IndentationStrategy != null)
			{
				int lineStart = this.GetCharacterIndexFromLineIndex(this.GetLineIndexFromCharacterIndex(this.SelectionStart));
				string before = this.Text.Substring(lineStart, this.SelectionStart - lineStart);
				this.Replace(this.SelectionStart, this.SelectionLength, Environment.NewLine + this.TextArea.IndentationStrategy.GetIndentation(before));
				e.Handled = true;
			}
			base.OnPreviewKeyDown(e);
		}
	}
}

namespace ICSharpCode.AvalonEdit.Editing
{
	using System.Windows.Input;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.AvalonEdit.Indentation.CSharp;
	using ICSharpCode.AvalonEdit.Rendering;

	public class TextArea
	{
		internal TextArea(TextEditor editor)
		{
			this.Editor = editor;
			this.TextView = new TextView(editor);
		}

		public event TextCompositionEventHandler TextEntering;

		public event TextCompositionEventHandler TextEntered;

		/// <summary>
		/// Keys reach the completion window before the editor.
		/// </summary>
		internal event KeyEventHandler PreviewKeyDown;

		internal TextEditor Editor { get; private set; }

		public TextDocument Document
		{
			get { return this.Editor.Document; }
		}

		public TextView TextView { get; private set; }

		public CSharpIndentationStrategy IndentationStrategy { get; set; }

		internal void RaiseTextEvent(bool entering, TextCompositionEventArgs e)
		{
			TextCompositionEventHandler handler = entering ? this.TextEntering : this.TextEntered;
			if (handler != null)
				handler(this, e);
		}

		internal void RaisePreviewKeyDown(KeyEventArgs e)
		{
			if (this.PreviewKeyDown != null)
				this.PreviewKeyDown(this, e);
		}
	}
}

namespace ICSharpCode.AvalonEdit.Rendering
{
	using System.Windows.Controls;

	public class TextView
	{
		private readonly TextBox editor;

		internal TextView(TextBox editor)
		{
			this.editor = editor;
		}

		/// <summary>
		/// Lines count from 1.
		/// </summary>
		public VisualLine GetVisualLine(int documentLineNumber)
		{
			return new VisualLine { StartOffset = this.editor.GetCharacterIndexFromLineIndex(documentLineNumber - 1) };
		}
	}

	public class VisualLine
	{
		public int StartOffset { get; internal set; }
	}
}

namespace ICSharpCode.AvalonEdit.Indentation.CSharp
{
	/// <summary>
	/// A new line takes the indentation of the line before it, a tab more after an opening
	/// brace.
	/// </summary>
	public class CSharpIndentationStrategy
	{
		public CSharpIndentationStrategy(TextEditorOptions options)
		{
		}

		internal string GetIndentation(string lineBefore)
		{
			string indentation = lineBefore.Substring(0, lineBefore.Length - lineBefore.TrimStart().Length);
			return lineBefore.TrimEnd().EndsWith("{") ? indentation + "\t" : indentation;
		}
	}
}
