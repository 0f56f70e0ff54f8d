/*
 * Hosts a C# code editor built on AvalonEdit, with brace folding refreshed every two seconds, a
 * completion list built once by reflection over library assemblies, and commands for files, the
 * web and project export. Any text change sets documentModified. That flag drives the title
 * asterisk and the save prompt that AcceptDocumentChanges shows before a document is closed,
 * replaced or imported. Running compiles the editor text with the CodeDom C# provider into an exe,
 * either next to the saved file or in a temp file. It then copies the library assemblies beside
 * the exe, starts it, and shows an overlay until the process exits or is ended. DLLs found in a
 * "lib" folder beside the executable feed completion, compiler references, the run folder and
 * exported project files. Web import either fetches C# text directly, or compiles fetched code
 * with the compiler library, exports it as Visual Basic and converts that to C#.
 */
namespace SmallProgram
{
	using System;
	using System.Collections.Generic;
	using System.CodeDom.Compiler;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.IO;
	using System.Reflection;
	using System.Runtime;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	using System.Text;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Documents;
	using System.Windows.Ink;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Media.Animation;
	using System.Windows.Media.Imaging;
	using System.Windows.Shell;
	using System.Windows.Threading;
    
	using ICSharpCode.AvalonEdit.CodeCompletion;
	using ICSharpCode.AvalonEdit.Editing;
	using ICSharpCode.AvalonEdit.Folding;
	using ICSharpCode.AvalonEdit.Indentation.CSharp;
	using ICSharpCode.AvalonEdit.Rendering;
	using ICSharpCode.SharpDevelop.Dom;
	using ICSharpCode.SharpDevelop.Dom.NRefactoryResolver;
	using ICSharpCode.NRefactory.PrettyPrinter;

	using BriteLio.SmallProgram.Library;

	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : Window
	{
		/// <summary>
		/// Installed once in the constructor on the editor's text area; both the constructor and
		/// the timer tick pass it to the folding strategy with the current document.
		/// </summary>
		private FoldingManager foldingManager;
		private AbstractFoldingStrategy foldingStrategy;

		/// <summary>
		/// Built once at construction and never rebuilt. Every completion window receives all
		/// entries, whatever the caret context, and is only narrowed by selecting the best match.
		/// </summary>
		private List<ProgramCompletionData> completionData;

		/// <summary>
		/// Loaded by LoadCompletionImages before the list is built; each completion entry shares
		/// one of these four images according to whether it is a type, property, method or event.
		/// </summary>
		private ImageSource typeImage;
		private ImageSource propertyImage;
		private ImageSource methodImage;
		private ImageSource eventImage;

		/// <summary>
		/// Set by every TextChanged event, including those raised by loading text. Each load and
		/// save path clears it afterwards, so loading alone never leaves the document marked
		/// modified.
		/// </summary>
		private bool documentModified = false;
		/// <summary>
		/// Null or empty means the document has never been saved or opened. That decides the title,
		/// where the compiled exe goes, and whether the exe is deleted after the run.
		/// </summary>
		private string currentFileName;

		/// <summary>
		/// Non-null only while a completion window exists; its Closed handler resets it, and
		/// TextEntering and FilterByEditingWord test it before use.
		/// </summary>
		private CompletionWindow completionWindow;
		private ProgramInsightWindow insightWindow;

		/// <summary>
		/// Set when a compiled program starts, and cleared either by the Exited handler on a pool
		/// thread or by the end button.
		/// </summary>
		private Process currentProgramProcess;
		/// <summary>
		/// Holds the library assembly of Primitive plus each DLL that loaded from the lib folder.
		/// LoadCompletionData reflects over it, and AddReferenceAssemblies passes each one's
		/// location to the compiler.
		/// </summary>
		private List<System.Reflection.Assembly> _referenceAssemblies;
		/// <summary>
		/// Paths of lib DLLs that Assembly.LoadFile accepted. They are copied beside each run and
		/// export, and written as references into exported project files.
		/// </summary>
		private List<string> _libraryFiles = new List<string>();

		/// <summary>
		/// Folder chosen in the last export, offered again next time; while null the dialog starts
		/// in the user's documents folder.
		/// </summary>
		private string previousLocation;

		public MainWindow()
		{
			InitializeComponent();

			this.textEditor.ShowLineNumbers = true;

			// The editor starts with the template embedded as a manifest resource. It is loaded
			// before the TextChanged handler is attached, so a fresh window is not marked
			// modified.
			var stream = typeof(MainWindow).Assembly.GetManifestResourceStream("SmallProgram.Template.cs");
			this.textEditor.Load(stream);

			this.textEditor.Focus();

			// References must load before completion data, because LoadCompletionData walks
			// _referenceAssemblies. A library that fails to load throws from PopulateReferences
			// and aborts the window's construction.
			this.LoadReferences();
			this.LoadCompletionData();

			this.textEditor.TextArea.TextEntering += textEditor_TextArea_TextEntering;
			this.textEditor.TextArea.TextEntered += textEditor_TextArea_TextEntered;
			this.textEditor.TextInput += textEditor_TextInput;
			this.textEditor.TextChanged += textEditor_TextChanged;

			// The error list calls this back with a line and column when an error is picked,
			// moving the caret there.
			this.errorListControl.SetCaret = SetCaret;
			this.KeyDown += this.MainWindow_KeyDown;

			// Create our indentation strategy
			this.textEditor.TextArea.IndentationStrategy = new CSharpIndentationStrategy(this.textEditor.Options);

			// Create folding strategy
			this.foldingStrategy = new BraceFoldingStrategy();

			// Create folding manager
			if (this.foldingStrategy != null)
			{
				// The field is still null at this point in the constructor, so the manager is
				// installed exactly once.
				if (this.foldingManager == null)
					this.foldingManager = FoldingManager.Install(this.textEditor.TextArea);
				this.foldingStrategy.UpdateFoldings(this.foldingManager, this.textEditor.Document);
			}

			// Folds are recomputed every two seconds instead of on each keystroke, so edits show
			// their new folds after a short delay.
			DispatcherTimer foldingUpdateTimer = new DispatcherTimer();
			foldingUpdateTimer.Interval = TimeSpan.FromSeconds(2);
			foldingUpdateTimer.Tick += foldingUpdateTimer_Tick;
			foldingUpdateTimer.Start();
		}

		/// <summary>
		/// DispatcherTimer ticks on the UI thread, so the document can be read here directly.
		/// </summary>
		void foldingUpdateTimer_Tick(object sender, EventArgs e)
		{
			// Update code folds
			if (this.foldingStrategy != null)
			{
				this.foldingStrategy.UpdateFoldings(this.foldingManager, this.textEditor.Document);
			}
		}

		protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
		{
			// Only with either Ctrl key held does the wheel change the font size. The event is not
			// marked handled, so it still continues to the base class and the editor.
			if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
			{
				// A standard wheel notch reports a delta of MouseWheelDeltaForOneLine (120), so each notch
				// changes the size by one point. For example, 14 + 120/120 = 15, and 14 - 120/120 = 13.
				double fontSize = this.textEditor.FontSize + (double)e.Delta / Mouse.MouseWheelDeltaForOneLine;
				// Sizes below 1 are refused, so zooming out stops at the last valid size; at 1.5 a
				// notch down would give 0.5 and is ignored.
				if (fontSize >= 1)
					this.textEditor.FontSize = fontSize;
			}

			base.OnPreviewMouseWheel(e); // call base
		}

		/// <summary>
		/// Also fires when Load or Text replaces the document, which is why every load path resets
		/// documentModified after loading.
		/// </summary>
		void textEditor_TextChanged(object sender, EventArgs e)
		{
			this.documentModified = true;
			this.UpdateDocumentTitle();
		}

		private void textEditor_TextInput(object sender, TextCompositionEventArgs e)
		{
			// Do not set e.Handled=true.
			// We still want to insert the character that was typed.
		}

		/// <summary>
		/// Handles F5 and Alt+Right for the whole window. While Alt is held WPF reports the key in
		/// SystemKey rather than Key, so Right is checked there together with the Alt modifier.
		/// </summary>
		private void MainWindow_KeyDown(object sender, KeyEventArgs e)
		{
			System.Console.WriteLine(e.Key);

			if (e.Key == Key.F5)
			{
				this.RunProgram();
			}
			else if ((e.SystemKey == Key.Right) && ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt))
			{
				this.ShowCompletionWindow();
			}
		}

		/// <summary>
		/// For each type carrying SmallProgramTypeAttribute and not HideFromIntellisenseAttribute,
		/// adds the type name, then its public static properties, events and methods. Entries hold
		/// only a name, so equal member names on different types, and every overload of a method,
		/// each give a separate entry.
		/// </summary>
		private void LoadCompletionData()
		{
			this.LoadCompletionImages();

			this.completionData = new List<ProgramCompletionData>();

			foreach (System.Reflection.Assembly assembly in _referenceAssemblies)
			{
				foreach (Type type in assembly.GetTypes())
				{
					// Passing false ignores attributes declared on base classes; only the type's
					// own attribute counts.
					object[] typeAttributes = type.GetCustomAttributes(typeof(SmallProgramTypeAttribute), false);
					if (typeAttributes != null && typeAttributes.Length > 0)
					{
						if (type.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false) == null ||
							type.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false).Length == 0)
						{
							ProgramCompletionData completionItem = new ProgramCompletionData() { Text = type.Name };
							completionItem.Image = this.typeImage;

							this.completionData.Add(completionItem);

							// Collects property and event accessors so the method pass below skips
							// names such as get_X or add_X. Accessors are collected even for
							// hidden properties and events, so hiding them hides their accessors
							// too. A property without a public setter contributes a null here,
							// which never matches a real method.
							List<MethodInfo> hiddenMethods = new List<MethodInfo>();

							// static properties
							foreach (PropertyInfo propertyInfo in type.GetProperties(BindingFlags.Public | BindingFlags.Static))
							{
								if (propertyInfo.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false) == null ||
									propertyInfo.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false).Length == 0)
								{
									ProgramCompletionData propertyItem = new ProgramCompletionData();
									propertyItem.Text = propertyInfo.Name;
									propertyItem.Image = this.propertyImage;

									this.completionData.Add(propertyItem);
								}

								hiddenMethods.Add(propertyInfo.GetGetMethod());
								hiddenMethods.Add(propertyInfo.GetSetMethod());
							}

							// static events
							foreach (EventInfo eventInfo in type.GetEvents(BindingFlags.Public | BindingFlags.Static))
							{
								if (eventInfo.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false) == null ||
									eventInfo.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false).Length == 0)
								{
									ProgramCompletionData eventItem = new ProgramCompletionData();
									eventItem.Text = eventInfo.Name;
									eventItem.Image = this.eventImage;

									this.completionData.Add(eventItem);
								}

								hiddenMethods.Add(eventInfo.GetAddMethod());
								hiddenMethods.Add(eventInfo.GetRemoveMethod());
							}

							// static methods
							foreach (MethodInfo methodInfo in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
							{
								if (methodInfo.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false) == null ||
									methodInfo.GetCustomAttributes(typeof(HideFromIntellisenseAttribute), false).Length == 0)
								{
									// The "op_" prefix drops operator overloads such as
									// op_Addition, which cannot be called by name from code.
									if (!hiddenMethods.Contains(methodInfo) && !methodInfo.Name.StartsWith("op_"))
									{
										ProgramCompletionData methodItem = new ProgramCompletionData();
										methodItem.Text = methodInfo.Name;
										methodItem.Image = this.methodImage;

										this.completionData.Add(methodItem);
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Relative URIs naming images under Resources; each BitmapImage is created once and shared
		/// by every entry of its kind.
		/// </summary>
		private void LoadCompletionImages()
		{
			this.typeImage = new BitmapImage(new Uri("/Resources/type.png", UriKind.RelativeOrAbsolute));
			this.propertyImage = new BitmapImage(new Uri("/Resources/property.png", UriKind.RelativeOrAbsolute));
			this.methodImage = new BitmapImage(new Uri("/Resources/method.png", UriKind.RelativeOrAbsolute));
			this.eventImage = new BitmapImage(new Uri("/Resources/event.png", UriKind.RelativeOrAbsolute));
		}

		/// <summary>
		/// Close raises Closed, whose handler set in ShowCompletionWindow sets the field back to
		/// null.
		/// </summary>
		private void CloseExistingCompletionWindow()
		{
			// If an old completion window is open, close it.
			if (this.completionWindow != null)
				this.completionWindow.Close();
		}

		private void CloseExistingInsightWindow()
		{
			if (this.insightWindow != null)
				this.insightWindow.Close();
		}

		/// <summary>
		/// Follows the same steps as ShowCompletionWindow, but for ProgramInsightWindow: close any
		/// old window, copy the editor font, reset the field on close and show it later.
		/// </summary>
		private void ShowInsightWindow()
		{
			CloseExistingInsightWindow();

			this.insightWindow = new ProgramInsightWindow(this.textEditor.TextArea);

			// To match the editor's default settings.
			this.insightWindow.FontFamily = this.textEditor.FontFamily;
			this.insightWindow.FontStretch = this.textEditor.FontStretch;
			this.insightWindow.FontWeight = this.textEditor.FontWeight;
			this.insightWindow.FontStyle = this.textEditor.FontStyle;
			this.insightWindow.FontSize = this.textEditor.FontSize;

			// Clearing the field on close lets CloseExistingInsightWindow and later checks see
			// that no window is open.
			this.insightWindow.Closed += delegate
			{
				this.insightWindow = null;
			};

			// Delay the show to prevent the user from being 
			// distracted by thrashing the completion window.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate() { this.insightWindow.Show(); }));
		}

		/// <summary>
		/// Reached on '.' and on Alt+Right. The whole completion list is copied in each time, and
		/// then an item is chosen by FilterByEditingWord.
		/// </summary>
		private void ShowCompletionWindow()
		{
			// If an old completion window is open, close it.
			this.CloseExistingCompletionWindow();

			// Create a new completion window.
			this.completionWindow = new CompletionWindow(this.textEditor.TextArea);

			// To match the editor's default settings.
			this.completionWindow.FontFamily = this.textEditor.FontFamily;
			this.completionWindow.FontStretch = this.textEditor.FontStretch;
			this.completionWindow.FontWeight = this.textEditor.FontWeight;
			this.completionWindow.FontStyle = this.textEditor.FontStyle;
			this.completionWindow.FontSize = this.textEditor.FontSize;

			// Get the list of methods for the recognized object.
			IList<ICSharpCode.AvalonEdit.CodeCompletion.ICompletionData> completionData = this.completionWindow.CompletionList.CompletionData;

			// The local completionData is the window's own list; the field with the same name is
			// the full list built at startup.
			foreach (ProgramCompletionData item in this.completionData)
				completionData.Add(item);

			this.completionWindow.Closed += delegate
			{
				this.completionWindow = null;
			};

			// Delay the show to prevent the user from being 
			// distracted by thrashing the completion window.
			Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate() { this.completionWindow.Show(); }));

			// Runs before the deferred Show, with no extra text, so the word comes only from
			// characters left of the caret. Right after a '.' that character is the dot, so
			// nothing is selected; after Alt+Right at "Tex" the word "Tex" is selected.
			this.FilterByEditingWord(string.Empty);
		}

		/// <summary>
		/// TextEntered fires after the character is inserted, so the '.' is already left of the
		/// caret when the window opens.
		/// </summary>
		private void textEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
		{
			if (e.Text == ".")
			{
				this.ShowCompletionWindow();
			}
		}

		/// <summary>
		/// TextEntering fires before insertion. A non-alphanumeric key such as space, '(' or ';'
		/// first commits the selected item, and the key itself is then inserted after it. For
		/// example, typing '(' with WriteLine selected gives "WriteLine(".
		/// </summary>
		private void textEditor_TextArea_TextEntering(object sender, TextCompositionEventArgs e)
		{
			if (e.Text.Length > 0 && this.completionWindow != null)
			{
				if (!char.IsLetterOrDigit(e.Text[0]))
				{
					// Whenever a non-letter is typed while the completion window is open,
					// insert the currently selected element.
					this.completionWindow.CompletionList.RequestInsertion(e);
				}
			}

			// Do not set e.Handled=true.
			// We still want to insert the character that was typed.
		}

		/// <summary>
		/// Builds the word being typed by walking left from SelectionStart over letters and digits,
		/// prepending each to editingText. For "x = Tex" with the caret at 7, indexes 6, 5 and 4
		/// give 'x', 'e', 'T', the space at 3 stops the walk, and the result is "Tex". Underscores
		/// also stop the walk.
		/// </summary>
		private void FilterByEditingWord(string editingText)
		{
			if (this.completionWindow != null)
			{
				// Get the editing string
				string editingWord = editingText;

				int index = this.textEditor.SelectionStart;
				// The pre-decrement makes the first read the character left of the caret. The loop
				// ends at index -1 when the word starts the document.
				while ((--index) >= 0 && char.IsLetterOrDigit(this.textEditor.Document.Text[index]))
				{
					editingWord = this.textEditor.Document.Text[index] + editingWord;
				}

				// Filter based on editing word
				if (editingWord.Length > 0)
				{
					System.Diagnostics.Debug.WriteLine(editingWord);
					this.completionWindow.CompletionList.SelectItem(editingWord);
				}
			}
		}

		/// <summary>
		/// Called through the error list with the line and column shown for an error. Both steps
		/// are wrapped in catches, so a bad position is only logged and never throws to the caller.
		/// </summary>
		private void SetCaret(int line, int column)
		{
			try
			{
				try
				{
					// ScrollTo failures are logged, and the caret placement below is still
					// attempted.
					this.textEditor.ScrollTo(line, column);
				}
				catch (Exception ex)
				{
					System.Diagnostics.Debug.WriteLine(ex);
				}

				// Only the upper bound is tested here; GetVisualLine returns null for a line that
				// has no visual line, and other failures reach the outer catch.
				if (line <= this.textEditor.LineCount)
				{
					VisualLine visualLine = this.textEditor.TextArea.TextView.GetVisualLine(line);
					if (visualLine != null)
					{
						// The offset is the visual line's start plus the column, which counts
						// from 1. A selection length of 0 places the caret without selecting text.
						int selectionIndex = visualLine.StartOffset + column - 1;
						this.textEditor.Select(selectionIndex, 0);
					}
				}

				// reset focus on root code editor
				this.textEditor.Focus();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex);
			}
		}

		#region Title
		/// <summary>
		/// A saved file shows its path with an asterisk while modified, for example "Small Program
		/// - C:\p\a.cs*". An unsaved document shows only the application name, edited or not.
		/// </summary>
		private void UpdateDocumentTitle()
		{
			if (!String.IsNullOrEmpty(this.currentFileName))
				this.Title = String.Format("Small Program - {0}{1}", this.currentFileName, this.documentModified ? "*" : "");
			else
				this.Title = "Small Program";
		}
		#endregion

		#region File
		/// <summary>
		/// Closing is cancelled whenever AcceptDocumentChanges returns false: on Cancel, or when
		/// the save is abandoned or fails.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			e.Cancel = !this.AcceptDocumentChanges();

			base.OnClosing(e);
		}

		/// <summary>
		/// Returns true when the current text may be replaced or dropped: it is unmodified, Yes led
		/// to a successful save, or No was chosen.
		/// </summary>
		private bool AcceptDocumentChanges()
		{
			if (this.documentModified)
			{
				string mainInstructions = "Would you like to save this document before closing?";
				string additionalContent = "\n\nThe program you are closing has been modified.\n" +
					"Choose Yes if you would like to save it; No to discard the " +
					"changes and Cancel to dismiss this dialog.";

				Controls.NotificationButtons result = Controls.MessageBox.Show(mainInstructions, "Small Program", this.Title + additionalContent, Controls.NotificationButtons.YesNoCancel, Controls.NotificationIcon.Warning);
				if (result == Controls.NotificationButtons.Yes)
					return this.SaveDocument();
				if (result == Controls.NotificationButtons.No)
					return true;

				// Any other result, including Cancel, keeps the window and its document as they
				// are.
				return false;
			}
			else
				return true;
		}

		/// <summary>
		/// Prompts for a path only when there is no file name yet. Cancelling that dialog returns
		/// false and leaves everything unchanged.
		/// </summary>
		private bool SaveDocument()
		{
			try
			{
				if (String.IsNullOrEmpty(this.currentFileName))
				{
					Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
					saveFileDialog.Filter = "C# Files|*.cs";
					saveFileDialog.DefaultExt = ".cs";
					saveFileDialog.FileName = "SmallProgram.cs";

					if (saveFileDialog.ShowDialog().GetValueOrDefault(false))
						this.currentFileName = saveFileDialog.FileName;
					else
						return false;
				}

				// Exceptions while saving are shown, logged and reported as false, so the close or
				// replace step that called this is abandoned.
				this.textEditor.Save(this.currentFileName);

				this.documentModified = false;
				this.UpdateDocumentTitle();
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex);
				System.Windows.MessageBox.Show(ex.Message, "Small Program", MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}

			return true;
		}

		/// <summary>
		/// After the user accepts, reloads the embedded template and clears the file name, so the
		/// next save asks for a path.
		/// </summary>
		private void FileNewClick(object sender, RoutedEventArgs e)
		{
			if (this.AcceptDocumentChanges())
			{
				this.currentFileName = null;

				var stream = typeof(MainWindow).Assembly.GetManifestResourceStream("SmallProgram.Template.cs");
				this.textEditor.Load(stream);

				// Load raised TextChanged, which set the flag; it is cleared here so the new
				// template does not count as an edit.
				this.documentModified = false;
				this.UpdateDocumentTitle();
			}
		}

		/// <summary>
		/// Cancelling the open dialog leaves the current document and file name untouched.
		/// </summary>
		private void FileOpenClick(object sender, RoutedEventArgs e)
		{
			if (this.AcceptDocumentChanges())
			{
				Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
				openFileDialog.CheckFileExists = true;
				bool? result = openFileDialog.ShowDialog();
				if (result.HasValue && result.Value)
				{
					this.currentFileName = openFileDialog.FileName;

					this.textEditor.Load(this.currentFileName);

					this.documentModified = false;
					this.UpdateDocumentTitle();
				}
			}
		}

		private void FileSaveClick(object sender, RoutedEventArgs e)
		{
			this.SaveDocument();
		}

		/// <summary>
		/// Always asks for a path, even when the document already has one. Cancelling returns
		/// before anything changes; write errors are shown but not logged.
		/// </summary>
		private void FileSaveasClick(object sender, RoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
			saveFileDialog.Filter = "C# Files|*.cs";
			saveFileDialog.DefaultExt = ".cs";
			saveFileDialog.FileName = "SmallProgram.cs";

			if (saveFileDialog.ShowDialog().GetValueOrDefault(false))
				this.currentFileName = saveFileDialog.FileName;
			else
				return;

			try
			{
				this.textEditor.Save(this.currentFileName);

				this.documentModified = false;
				this.UpdateDocumentTitle();
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message, "Small Program", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}
		#endregion

		/// <summary>
		/// Gets SharpDevelop project content for a framework assembly taken from the runtime
		/// directory, for example "System" gives System.dll there. A null result becomes an
		/// exception, which LoadSmallBasicProgram's catch reports.
		/// </summary>
		private static ICSharpCode.SharpDevelop.Dom.IProjectContent InternalGetRtDirPC(ProjectContentRegistry pcr, string name)
		{
			ICSharpCode.SharpDevelop.Dom.IProjectContent pc = pcr.GetProjectContentForReference(
				name,
				System.IO.Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), name + ".dll"));
			if (null == pc) throw new System.Exception("Assembly " + name + " was not found in Runtime directory.");
			return pc;
		}

		/// <summary>
		/// Asks for an ID in a custom message box. An ID that parses as Int32 goes to LoadProgram
		/// and any other ID to LoadSmallBasicProgram, so "12345" takes the first path while
		/// "ABC123" or "99999999999", which overflows int, takes the second.
		/// </summary>
		private void WebOpenClick(object sender, RoutedEventArgs e)
		{
			try
			{
				if (this.AcceptDocumentChanges())
				{
					// The file name is cleared before the ID dialog, so from here the document
					// counts as new whether or not the import goes ahead.
					this.currentFileName = null;

					SmallProgram.Controls.MessageBox messageBox = new Controls.MessageBox();
					messageBox.Description = "Import a program from the web.";
					messageBox.Title = "Small Program";

					TextBox textBox = new TextBox()
					{
						Name = "textBox",
						FontSize = 32,
						FontWeight = FontWeights.Bold,
						FontFamily = new FontFamily("Courier New"),
						Foreground = Brushes.DimGray,
						Margin = new Thickness(0, 4, 4, 4),
						MinWidth = 300,
					};

					StackPanel stackPanel = new StackPanel()
					{
						Orientation = Orientation.Vertical,
						Children =
						{
							new TextBlock()
							{
								Text = "Please enter the program ID.",
								Margin = new Thickness(0, 0, 4, 4),
							},
							textBox,
						}
					};

					messageBox.OptionalContent = stackPanel;
					messageBox.NotificationButtons = Controls.NotificationButtons.Cancel | Controls.NotificationButtons.OK;
					messageBox.NotificationIcon = Controls.NotificationIcon.Warning;

					textBox.Focus();

					if (messageBox.Display() == Controls.NotificationButtons.OK)
					{
						this.Cursor = Cursors.Wait;

						// Trimmed first, so surrounding spaces do not affect the numeric test; an
						// ID that is empty after trimming does nothing.
						string programID = textBox.Text.Trim();
						int id;
						if (!string.IsNullOrEmpty(programID))
						{
							if (int.TryParse(programID, out id))
							{
								this.LoadProgram(programID);
							}
							else
							{
								this.LoadSmallBasicProgram(programID);
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions from either loader, including web service call failures, end up in
				// this error box.
				SmallProgram.Controls.MessageBox.Show(
						"Failed to import program from the web.",
						"Small Program",
						string.Format(System.Globalization.CultureInfo.CurrentUICulture, "We encountered the following error.\n{0}", ex.Message),
						Controls.NotificationButtons.Cancel,
						Controls.NotificationIcon.Error);
			}
			finally
			{
				// Runs on every path, including a cancelled dialog, so the wait cursor never stays
				// set.
				this.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// The service returns the program text, or the literal "error" when the ID is not found.
		/// On success the editor text is replaced, and the modified flag that TextChanged set is
		/// then cleared.
		/// </summary>
		private void LoadProgram(string programID)
		{
			SmallProgram.britelio.smallprogram.Service service = new SmallProgram.britelio.smallprogram.Service();
			string code = service.LoadProgram(programID);

			if (code == "error")
			{
				SmallProgram.Controls.MessageBox.Show(
						"Failed to import program from the web.",
						"Small Program",
						string.Format("The specified file was not found on the server.  Please check the ID and try again."),
						Controls.NotificationButtons.Cancel,
						Controls.NotificationIcon.Error);
				return;
			}

			this.textEditor.Text = code;

			this.documentModified = false;
			this.UpdateDocumentTitle();
		}

		/// <summary>
		/// Fetches code by ID from a second web service, compiles it, and only when compilation
		/// produces no errors converts it into C# for the editor.
		/// </summary>
		private void LoadSmallBasicProgram(string programID)
		{
			SmallProgram.com.smallbasic.Service service = new SmallProgram.com.smallbasic.Service();
			string code = service.LoadProgram(programID);

			if (code == "error")
			{
				SmallProgram.Controls.MessageBox.Show(
						"Failed to import program from the web.",
						"Small Program",
						string.Format("The specified file was not found on the server.  Please check the ID and try again."),
						Controls.NotificationButtons.Cancel,
						Controls.NotificationIcon.Error);
				return;
			}

			// Line endings are turned into CRLF before the text is compiled.
			code = code.Replace("\n", "\r\n");
			List<string> errors = new List<string>();
			BriteLio.SmallBasicCompiler.Compiler compiler = new BriteLio.SmallBasicCompiler.Compiler();
			// Initialize runs before Compile on the same compiler instance, which the exporter
			// then reads.
			compiler.Initialize();
			foreach (BriteLio.SmallBasicCompiler.Error error in compiler.Compile(new System.IO.StringReader(code)))
			{
				errors.Add(string.Format("{0},{1}: {2}", error.Line + 1, error.Column + 1, error.Description));
			}

			// Any compile error stops the import, and the collected messages are shown.
			if (errors.Count == 0)
			{
				try
				{
					BriteLio.SmallBasicCompiler.VisualBasicExporter exporter = new BriteLio.SmallBasicCompiler.VisualBasicExporter(compiler);
					string result = exporter.GetProgramCode(compiler.Parser, "SmallProgram");

					// The Imports line lets library names in the exported Visual Basic code
					// resolve during conversion.
					result = "Imports BriteLio.SmallProgram.Library\r\n" + result;

					ProjectContentRegistry pcRegistry = new ProjectContentRegistry();
					CodeSnippetConverter converter = new CodeSnippetConverter();
					converter.ReferencedContents.Add(pcRegistry.Mscorlib);
					converter.ReferencedContents.Add(InternalGetRtDirPC(pcRegistry, "System"));
					converter.ReferencedContents.Add(InternalGetRtDirPC(pcRegistry, "System.Core"));
					converter.ReferencedContents.Add(InternalGetRtDirPC(pcRegistry, "Microsoft.VisualBasic"));
					converter.ReferencedContents.Add(pcRegistry.GetProjectContentForReference(System.IO.Path.GetFileName(typeof(BriteLio.SmallProgram.Library.Primitive).Assembly.Location), typeof(BriteLio.SmallProgram.Library.Primitive).Assembly.Location));
					converter.DefaultImportsToAdd = new List<string>(new string[] { typeof(BriteLio.SmallProgram.Library.Primitive).Namespace });
					// The converter resolves names against mscorlib, System, System.Core,
					// Microsoft.VisualBasic and the library assembly added above.
					// If the converted text does not parse, FormatCode returns it unchanged.
					string csharp = FormatCode(converter.VBToCSharp(result, out result));

					// Only the converted C# reaches the editor; when conversion throws, the catch
					// below shows the message and the editor keeps its text.
					this.textEditor.Text = csharp;

					this.documentModified = false;
					this.UpdateDocumentTitle();
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.Message);
				}
			}
			else
			{
				SmallProgram.Controls.MessageBox.Show(
						"Failed to import program from the web.",
						"Small Program",
						string.Join("\n", errors),
						Controls.NotificationButtons.Cancel,
						Controls.NotificationIcon.Error);
			}
		}

		/// <summary>
		/// Sends the current text with empty first and third arguments. The service returns "error"
		/// or a value that PublishProgramDialog shows together with the location setting.
		/// </summary>
		private void WebSaveClick(object sender, RoutedEventArgs e)
		{
			try
			{
				this.Cursor = Cursors.Wait;

				SmallProgram.britelio.smallprogram.Service service = new SmallProgram.britelio.smallprogram.Service();
				string result = service.SaveProgram(string.Empty, this.textEditor.Text, "");

				if (result == "error")
				{
					SmallProgram.Controls.MessageBox.Show(
						"Failed to publish program to the web.",
						"Small Program",
						string.Format("Your program was not published to the server.  It was either empty or too large."),
						Controls.NotificationButtons.Cancel,
						Controls.NotificationIcon.Error);
					return;
				}

				var dialog = new Controls.PublishProgramDialog(result, SmallProgram.Properties.Settings.Default.LocationOfProgramHRef);
				dialog.Owner = this;
				dialog.ShowDialog();
			}
			catch (Exception ex)
			{
				// The title and description come from the compiler library's string resources,
				// unlike the fixed texts used elsewhere.
				SmallProgram.Controls.MessageBox.Show(
						BriteLio.SmallBasicCompiler.ResourceHelper.GetString("FailedToPublishToWeb"),
						BriteLio.SmallBasicCompiler.ResourceHelper.GetString("Title"),
						string.Format(System.Globalization.CultureInfo.CurrentUICulture, "We encountered the following error.\n\n{0}", ex.Message),
						Controls.NotificationButtons.Cancel,
						Controls.NotificationIcon.Error);
			}
			finally
			{
				this.Cursor = Cursors.Arrow;
			}
		}

		#region Compile and Run
		/// <summary>
		/// Matches on the full display name, which includes name, version, culture and public key
		/// token; returns null when no loaded assembly matches.
		/// </summary>
		public static string GetAssemblyLocation(Assembly[] assemblies, string fullName)
		{
			foreach (Assembly assembly in assemblies)
			{
				if (assembly.FullName == fullName)
				{
					return assembly.Location;
				}
			}

			return null;
		}

		/// <summary>
		/// References each assembly named by the type's assembly that is already loaded in the app
		/// domain, plus that assembly itself. References not yet loaded have no location here and
		/// are skipped.
		/// </summary>
		private static void AddReferenceAssemblies(Type type, CompilerParameters compilerParameters)
		{
			Assembly executingAssembly = type.Assembly;

			AssemblyName[] assemblyNames = executingAssembly.GetReferencedAssemblies();

			Assembly[] allAssemblies = AppDomain.CurrentDomain.GetAssemblies();

			foreach (AssemblyName item in assemblyNames)
			{
				string location = GetAssemblyLocation(allAssemblies, item.FullName);
				if (location != null)
				{
					compilerParameters.ReferencedAssemblies.Add(location);
				}
			}

			compilerParameters.ReferencedAssemblies.Add(executingAssembly.Location);
		}

		/// <summary>
		/// The overload RunProgram uses: adds the file location of each assembly in
		/// _referenceAssemblies.
		/// </summary>
		private void AddReferenceAssemblies(CompilerParameters compilerParameters)
		{
			foreach (Assembly referenceAssembly in this._referenceAssemblies)
			{
				compilerParameters.ReferencedAssemblies.Add(referenceAssembly.Location);
			}
		}

		private void Run(object sender, RoutedEventArgs e)
		{
			this.RunProgram();
		}

		/// <summary>
		/// Gets the output path, compiles the editor text to a windowed exe, and runs it when there
		/// are no errors; otherwise fills the error list. A failure to create the output path is
		/// shown and stops here, before the error list is touched.
		/// </summary>
		private void RunProgram()
		{
			string outputFileName = null;

			try
			{
				outputFileName = this.GetOutputFileName();
			}
			catch (Exception exp)
			{
				System.Windows.MessageBox.Show(exp.Message, "Small Program", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			// Old entries are cleared only once a build actually starts.
			this.errorListControl.Items.Clear();
			try
			{
				string code = this.textEditor.Document.Text;

				CodeDomProvider compiler = new Microsoft.CSharp.CSharpCodeProvider();
				CompilerParameters compilerParameters = new CompilerParameters();
				this.AddReferenceAssemblies(compilerParameters);

				compilerParameters.OutputAssembly = outputFileName;
				compilerParameters.GenerateExecutable = true;
				// winexe builds a Windows-subsystem exe, so the program runs without a console
				// window.
				compilerParameters.CompilerOptions = "/target:winexe";
				
				CompilerResults compilerResults = compiler.CompileAssemblyFromSource(compilerParameters, code);
				// Warnings also appear in Errors. Only real errors prevent the run; they are then
				// listed together with any warnings.
				if (!compilerResults.Errors.HasErrors)
				{
					this.RunProgram(outputFileName);
				}
				else
				{
					foreach (CompilerError error in compilerResults.Errors)
					{
						// Line and column are passed on as CodeDom reports them, in the same
						// "line,column: text" form the imported code's errors use.
						this.errorListControl.Items.Add(
							string.Format("{0},{1}: {2}", error.Line, error.Column, error.ErrorText));
					}
				}
			}
			catch (Exception ex)
			{
				// Exceptions from compiling or from starting the process are listed as a single
				// entry.
				this.errorListControl.Items.Add(ex.Message);
			}
		}
		
		/// <summary>
		/// Handler for the overlay's end button; it ends the running program.
		/// </summary>
		private void OnProgramEnd(object sender, RoutedEventArgs e)
		{
			// Kill is attempted only while the process is still running. Otherwise the Exited
			// handler resets the overlay.
			// The Exited handler clears the field from another thread, so it is read once.
			Process process = this.currentProgramProcess;
			if (process != null && !process.HasExited)
			{
				process.Kill();
				this.currentProgramProcess = null;
				this.programRunningOverlay.Visibility = Visibility.Hidden;
			}
		}

		/// <summary>
		/// True when the document has never been saved or opened; the Exited handler then deletes
		/// the temporary exe.
		/// </summary>
		public bool IsNewDocument
		{
			get { return string.IsNullOrEmpty(this.currentFileName); }
		}

		/// <summary>
		/// Full path of the current file, or null for a new document; it appears in the running
		/// message.
		/// </summary>
		public string DocumentTitle
		{
			get { return this.currentFileName; }
		}

		/// <summary>
		/// For unsaved text, GetTempFileName creates an empty file, which is renamed with ".exe"
		/// appended, for example "tmp1A2B.tmp" to "tmp1A2B.tmp.exe", so the path is unique and the
		/// compiler overwrites it. For "C:\p\demo.cs" the result is "C:\p\demo.exe".
		/// </summary>
		private string GetOutputFileName()
		{
			if (string.IsNullOrEmpty(this.currentFileName))
			{
				string tempFileName = Path.GetTempFileName();
				File.Move(tempFileName, tempFileName + ".exe");
				return tempFileName + ".exe";
			}
			else
			{
				string name = Path.GetFileNameWithoutExtension(this.currentFileName);
				return Path.Combine(Path.GetDirectoryName(this.currentFileName), name + ".exe");
			}
		}

		/// <summary>
		/// Copies the libraries beside the exe before starting it, so the program finds them in its
		/// own folder.
		/// </summary>
		private void RunProgram(string outputFileName)
		{
			string directory = Path.GetDirectoryName(outputFileName);
			this.CopyLibraryAssemblies(directory);
			System.Threading.Thread.Sleep(500); // make sure lib .dll is load

			this.currentProgramProcess = Process.Start(outputFileName);
			// Exited is raised only when EnableRaisingEvents is true.
			this.currentProgramProcess.EnableRaisingEvents = true;
			// Exited runs on a pool thread. Only the field is cleared there; overlay, file and
			// focus work is marshalled to the UI thread through the Dispatcher.
			this.currentProgramProcess.Exited += delegate(object sender, EventArgs e)
			{
				this.currentProgramProcess = null;
				this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<object>((args) =>
				{
					// Disposed on the UI thread, so the end button never reads a released process.
					((Process)sender).Dispose();
					this.programRunningOverlay.Visibility = Visibility.Hidden;

					// delete the temp file
					if (this.IsNewDocument)
					{
						try
						{
							File.Delete(outputFileName);
						}
						catch (Exception exp)
						{
							System.Diagnostics.Debug.WriteLine(exp);
						}
					}

					// give it back our input focus
					this.textEditor.Focus();
				}), null);
			};

			// For an unsaved document DocumentTitle is null, so the message reads "Your program ()
			// has started and is running."
			this.processRunningMessage.Text = String.Format("Your program ({0}) has started and is running.", this.DocumentTitle);
			this.programRunningOverlay.Visibility = System.Windows.Visibility.Visible;
			this.endProgramButton.Focus();
		}

		/// <summary>
		/// Copies the Primitive library assembly and every lib DLL into the directory, overwriting
		/// existing files. Each copy has its own catch, so one locked or missing file is logged and
		/// the rest are still copied.
		/// </summary>
		private void CopyLibraryAssemblies(string directory)
		{
			string sourceFileName = typeof(BriteLio.SmallProgram.Library.Primitive).Assembly.Location;
			string destFileName = Path.GetFileName(sourceFileName);
			try
			{
				File.Copy(sourceFileName, Path.Combine(directory, destFileName), true);
			}
			catch (Exception exp)
			{
				System.Diagnostics.Debug.WriteLine(exp);
			}

			foreach (string library in this._libraryFiles)
			{
				try
				{
					destFileName = Path.GetFileName(library);
					File.Copy(library, Path.Combine(directory, destFileName), true);
				}
				catch (Exception exp)
				{
					System.Diagnostics.Debug.WriteLine(exp);
				}
			}
		}
		#endregion

		#region Assemblies Loading
		/// <summary>
		/// Returns the list instance itself, so changes made through it alter what later runs and
		/// exports copy and reference.
		/// </summary>
		public List<string> References
		{
			get { return this._libraryFiles; }
		}

		/// <summary>
		/// Order matters: PopulateReferences walks the list that PopulateLibraryFiles fills.
		/// </summary>
		private void LoadReferences()
		{
			this.PopulateLibraryFiles();
			this.PopulateReferences();
		}

		private void PopulateReferences()
		{
			this._referenceAssemblies = new List<Assembly>();
			this._referenceAssemblies.Add(typeof(BriteLio.SmallProgram.Library.Primitive).Assembly);
			// References returns _libraryFiles, which PopulateLibraryFiles fills first. Any load
			// failure here aborts construction.
			foreach (string reference in this.References)
			{
				try
				{
					Assembly asm = Assembly.LoadFile(reference);

					if (asm != null)
					{
						this._referenceAssemblies.Add(asm);
					}
				}
				catch
				{
					throw new InvalidOperationException(string.Format("Unable to load reference {0}.", reference));
				}
			}
		}

		/// <summary>
		/// Scans "lib" beside the executing assembly for *.dll files. A file is kept only if
		/// Assembly.LoadFile succeeds, so files it rejects are logged and left out of every later
		/// step.
		/// </summary>
		private void PopulateLibraryFiles()
		{
			var directory = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			var lib = Path.Combine(directory, "lib");

			if (Directory.Exists(lib))
			{
				foreach (string file in Directory.GetFiles(lib, "*.dll"))
				{
					try
					{
						Assembly asm = Assembly.LoadFile(file);

						if (asm != null)
						{
							this._libraryFiles.Add(file);
						}
					}
					catch (Exception ex)
					{
						System.Diagnostics.Debug.WriteLine(ex);
					}
				}
			}
		}

		/// <summary>
		/// For each type with a public static Main, invokes it with an empty argument array, so
		/// only a parameterless Main matches that call.
		/// </summary>
		private void RunAssembly(Assembly compiledAssembly)
		{
			foreach (Type type in compiledAssembly.GetTypes())
			{
				MethodInfo mainMethod = type.GetMethod("Main", BindingFlags.Static | BindingFlags.Public);
				if (mainMethod != null)
				{
					mainMethod.Invoke(null, new object[0]);
				}
			}
		}
		#endregion

		/// <summary>
		/// Fills the project template with a new GUID, asks for a folder, and writes
		/// Application.cs, SmallProgram.csproj and a lib folder of libraries there. It then opens
		/// the project with the shell. Any failure is logged and shown with the document path as
		/// caption.
		/// </summary>
		private void Export(object sender, RoutedEventArgs e)
		{
			try
			{
				var stream = typeof(MainWindow).Assembly.GetManifestResourceStream("SmallProgram.Template.csproj");
				using (StreamReader sr = new StreamReader(stream))
				{
					string content = sr.ReadToEnd();
					// Each export gets a fresh GUID for the template's $PROJECTGUID$ token, so
					// exported projects never share one.
					string newcontent = content.Replace("$PROJECTGUID$", System.Guid.NewGuid().ToString());

					var dialog = new System.Windows.Forms.FolderBrowserDialog();
					if (this.previousLocation == null)
					{
						dialog.SelectedPath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					}
					else
					{
						dialog.SelectedPath = this.previousLocation;
					}

					if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					{
						// Remembered before any file is written, so the next export offers this
						// folder even if this one fails.
						this.previousLocation = dialog.SelectedPath;

						string selectedPath = this.previousLocation;
						if (!Directory.Exists(selectedPath))
						{
							Directory.CreateDirectory(selectedPath);
						}

						string code = this.textEditor.Document.Text;
						File.WriteAllText(Path.Combine(selectedPath, "Application.cs"), code, Encoding.UTF8);

						string projectFilePath = Path.Combine(selectedPath, "SmallProgram.csproj");
						string references = GetProjectReferenceContent();
						// The reference block is built from _libraryFiles, and its HintPaths point
						// at the lib folder filled below.
						newcontent = newcontent.Replace("$PROJECTREFERENCE$", references);
						File.WriteAllText(projectFilePath, newcontent, Encoding.UTF8);

						string lib = Path.Combine(selectedPath, "lib");
						if (!Directory.Exists(lib))
						{
							Directory.CreateDirectory(lib);
						}
						this.CopyLibraryAssemblies(lib);
						System.Threading.Thread.Sleep(500); // make sure lib .dll is load

						// The project opens with whatever program the shell associates with
						// .csproj. WaitForInputIdle blocks until that program is ready; a shell that
						// hands the file to an already running program starts no process.
						var process = Process.Start(projectFilePath);
						if (process != null)
							process.WaitForInputIdle();
					}
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Debug.WriteLine(ex);
				System.Windows.MessageBox.Show(ex.Message, this.DocumentTitle, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Emits one Reference element per lib DLL, each on a new line. "Foo.dll" gives
		/// Include="Foo.dll" with HintPath lib\Foo.dll. With no libraries the result is empty, so
		/// the token is simply removed.
		/// </summary>
		private string GetProjectReferenceContent()
		{
			StringBuilder sb = new StringBuilder();
			string format = @"    <Reference Include=""{0}"">
      <HintPath>lib\{0}</HintPath>
    </Reference>";
			foreach (string library in this._libraryFiles)
			{
				try
				{
					string file = Path.GetFileName(library);
					sb.AppendLine();
					sb.AppendFormat(format, file);
				}
				catch (Exception exp)
				{
					System.Diagnostics.Debug.WriteLine(exp);
				}
			}
			return sb.ToString();
		}

		private void Find(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
		}

		/// <summary>
		/// Formats the editor text and replaces it only when the result differs; the replacement
		/// also raises TextChanged.
		/// </summary>
		private void FormatProgram()
		{
			string code = this.textEditor.Document.Text;
			code = FormatCode(code);
			if (code != this.textEditor.Document.Text)
			{
				this.textEditor.Document.Text = code;

				documentModified = true;
			}
		}

		private void HighlightProgram()
		{
		}

		/// <summary>
		/// Parses with NRefactory and returns the input unchanged on any parse error. Otherwise it
		/// prints the syntax tree back out, with every brace style set to NextLine so all opening
		/// braces go on their own line.
		/// </summary>
		private static string FormatCode(string code)
		{
			var parser = ICSharpCode.NRefactory.ParserFactory.CreateParser(ICSharpCode.NRefactory.SupportedLanguage.CSharp, new System.IO.StringReader(code));
			parser.Parse();
			if (parser.Errors.Count == 0)
			{
				var ast = parser.CompilationUnit;
				var visitor = new CSharpOutputVisitor();
				visitor.Options.MethodBraceStyle = BraceStyle.NextLine;
				visitor.Options.NamespaceBraceStyle = BraceStyle.NextLine;
				visitor.Options.InterfaceBraceStyle = BraceStyle.NextLine;
				visitor.Options.StatementBraceStyle = BraceStyle.NextLine;
				visitor.Options.StructBraceStyle = BraceStyle.NextLine;
				visitor.Options.PropertySetBraceStyle = BraceStyle.NextLine;
				visitor.Options.PropertyGetBraceStyle = BraceStyle.NextLine;
				visitor.Options.PropertyBraceStyle = BraceStyle.NextLine;
				visitor.Options.EventRemoveBraceStyle = BraceStyle.NextLine;
				visitor.Options.EventBraceStyle = BraceStyle.NextLine;
				visitor.Options.EventAddBraceStyle = BraceStyle.NextLine;
				visitor.Options.DestructorBraceStyle = BraceStyle.NextLine;
				visitor.Options.ConstructorBraceStyle = BraceStyle.NextLine;
				visitor.Options.ClassBraceStyle = BraceStyle.NextLine;
				visitor.Options.AnonymousMethodBraceStyle = BraceStyle.NextLine;
				visitor.Options.EnumBraceStyle = BraceStyle.NextLine;
				// The visitor writes while walking the tree, and its Text holds the full output
				// afterwards.
				ast.AcceptVisitor(visitor, null);
				return visitor.Text;
			}
			return code;
		}
	}
}
