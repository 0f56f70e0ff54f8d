/*
 * Makes one fold per brace pair that spans lines. A stack keeps the offsets of open braces, each
 * '}' pops the latest one, and a '}' with nothing open is skipped.
 */
namespace SmallProgram
{
	using System.Collections.Generic;
	using ICSharpCode.AvalonEdit.Document;
	using ICSharpCode.AvalonEdit.Folding;

	/// <summary>
	/// A fold for each pair of braces that spans lines.
	/// </summary>
	public class BraceFoldingStrategy : AbstractFoldingStrategy
	{
		public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
		{
			firstErrorOffset = -1;
			string text = document.Text;
			List<NewFolding> foldings = new List<NewFolding>();
			Stack<int> openings = new Stack<int>();
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '{')
					openings.Push(i);
				else if (text[i] == '}' && openings.Count > 0)
				{
					int start = openings.Pop();
					// For example, '{' at 5 and '}' at 9 with a newline between them give a fold
					// from 5 to 10.
					if (text.IndexOf('\n', start, i - start) >= 0)
						foldings.Add(new NewFolding(start, i + 1));
				}
			}

			// Inner pairs close first, so this puts the folds back in start order.
			foldings.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
			return foldings;
		}
	}
}
