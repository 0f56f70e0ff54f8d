namespace SmallProgram.Controls
{
	using System;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// The errors of the last compile, "line,column: text" each. A double-click, or Enter, on
	/// an entry that starts with a line and a column hands them to SetCaret.
	/// </summary>
	public class ErrorListControl : ListBox
	{
		public Action<int, int> SetCaret { get; set; }

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			this.GoToSelectedError();
			base.OnMouseDoubleClick(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
				this.GoToSelectedError();
			base.OnKeyDown(e);
		}

		private void GoToSelectedError()
		{
			string[] position = (this.SelectedItem as string ?? string.Empty).Split(':')[0].Split(',');
			int line, column;
			if (position.Length == 2 && int.TryParse(position[0], out line) && int.TryParse(position[1], out column) && this.SetCaret != null)
				this.SetCaret(line, column);
		}
	}
}
