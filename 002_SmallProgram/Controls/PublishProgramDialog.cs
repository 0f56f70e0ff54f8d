namespace SmallProgram.Controls
{
	using System;
	using System.Diagnostics;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Media;

	/// <summary>
	/// Tells that the program was published: its ID, to copy, and the link to it.
	/// </summary>
	public class PublishProgramDialog : Window
	{
		public PublishProgramDialog(string programId, string locationHRef)
		{
			this.Title = "Small Program";
			this.SizeToContent = SizeToContent.WidthAndHeight;
			this.ResizeMode = ResizeMode.NoResize;
			this.WindowStartupLocation = WindowStartupLocation.CenterOwner;

			Hyperlink link = new Hyperlink(new Run(locationHRef + programId)) { NavigateUri = new Uri(locationHRef + programId) };
			link.RequestNavigate += (sender, e) => Process.Start(e.Uri.AbsoluteUri);
			Button ok = new Button { Content = "OK", MinWidth = 75, IsDefault = true, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right };
			ok.Click += delegate { this.Close(); };

			StackPanel panel = new StackPanel { Margin = new Thickness(12) };
			panel.Children.Add(new TextBlock { Text = "Your program has been published. Its ID is:", FontSize = 16, Foreground = Brushes.Navy });
			panel.Children.Add(new TextBox { Text = programId, IsReadOnly = true, FontSize = 32, FontFamily = new FontFamily("Courier New"), Margin = new Thickness(0, 8, 0, 8) });
			panel.Children.Add(new TextBlock(link));
			panel.Children.Add(ok);
			this.Content = panel;
		}
	}
}
