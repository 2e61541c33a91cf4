/*
 * Shows a list of bookmarks with a page image and a note. The user can edit notes, delete
 * bookmarks, or go to one, which raises GoToBookMark and closes the window. The list passed in is
 * wrapped by BookMarkCollection and set as DataContext. Deleting removes the item both from the
 * observable copy shown in the list box and from the caller's list. The edit and save buttons are
 * switched by selection, clicks and note changes, and save is enabled only by a change to the note
 * text. DelegateCommand is a general ICommand built from an execute action and an optional
 * predicate.
 */
namespace WpfPdfReader {
	/// <summary>
	/// WindowBookManager.xaml 的交互逻辑
	/// </summary>
	public partial class WindowBookManager : System.Windows.Window {
		/// <summary>
		/// 进入书签事件
		/// </summary>
		public event System.EventHandler<BookMarkEventArgs> GoToBookMark;

		/// <summary>
		/// 构造函数
		/// </summary>
		public WindowBookManager() {
			InitializeComponent();
		}

		/// <summary>
		/// The list is kept by reference inside BookMarkCollection, so deletions here also shrink
		/// the caller's list; the parameterless constructor sets no DataContext.
		/// </summary>
		public WindowBookManager(System.Collections.Generic.List<BookMark> bookMarkList)
			: this() {
			this.DataContext = new BookMarkCollection(bookMarkList);
			this.Loaded += WindowBookManager_Loaded;
		}

		void WindowBookManager_Loaded(object sender, System.Windows.RoutedEventArgs e) {
			// Preselects the first bookmark when there is one; with an empty list there is nothing
			// to edit or save, so both buttons are disabled.
			if (listBox.Items.Count > 0)
				listBox.SelectedIndex = 0;
			else {
				this.btnModify.IsEnabled = false;
				this.btnSave.IsEnabled = false;
			}
		}

		/// <summary>
		/// Exposes BookMarks, an observable copy of the given list for binding, while keeping a
		/// reference to that list so removals reach both.
		/// </summary>
		class BookMarkCollection {
			private System.Collections.ObjectModel.ObservableCollection<BookMark> bookMarks =
				new System.Collections.ObjectModel.ObservableCollection<BookMark>();
			public System.Collections.ObjectModel.ObservableCollection<BookMark> BookMarks {
				get { return bookMarks; }
				set { bookMarks = value; }
			}
			private System.Collections.Generic.List<BookMark> bookMarkList =
				new System.Collections.Generic.List<BookMark>();

			public BookMarkCollection(System.Collections.Generic.List<BookMark> bookMarks) {
				this.bookMarkList = bookMarks;
				this.bookMarks = new System.Collections.ObjectModel.ObservableCollection<BookMark>(bookMarks);
			}

			/// <summary>
			/// Removes the item from the observable copy, which updates the bound list, and from
			/// the original list; the value returned reflects only the second removal.
			/// </summary>
			public bool Remove(BookMark item) {
				bool result = this.bookMarks.Remove(item);
				result = this.bookMarkList.Remove(item);

				return result;
			}
		}

		#region 事件

		private void listBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			if (listBox.SelectedIndex > -1) {
				if (listBox.SelectedItem == null) return;
				BookMark bm = listBox.SelectedItem as BookMark;
				// PageBmpPath must form an absolute URI, or the Uri constructor throws; the image
				// is loaded again on each selection.
				this.image.Source = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(bm.PageBmpPath, System.UriKind.Absolute));
				this.note.Text = bm.Note;
				this.btnModify.IsEnabled = true;
				// The menu text shows Page + 1, so a bookmark with Page 4 reads as page 5.
				menuGoto.Header = "转到第" + (bm.Page + 1) + "页";
			}
			else {
				// Reached when the selection is cleared, for example after the last bookmark has
				// been deleted.
				this.btnModify.IsEnabled = false;
				this.btnSave.IsEnabled = false;
				this.image.Source = null;
				this.note.Text = "";
			}
		}

		private void GotoImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e) {
			System.Windows.Controls.Image img = sender as System.Windows.Controls.Image;
			img.Source = BrushHelper.GetBitmapImage(
				new System.Uri("images/RightArrowLong_Orange.png", System.UriKind.Relative));
		}

		private void GotoImage_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e) {
			System.Windows.Controls.Image img = sender as System.Windows.Controls.Image;
			img.Source = BrushHelper.GetBitmapImage(
				new System.Uri("images/RightArrowLong_Green.png", System.UriKind.Relative));
		}

		private void btnModify_Click(object sender, System.Windows.RoutedEventArgs e) {
			// Unlocks the note and disables both buttons; save comes back only through
			// note_TextChanged once the text changes.
			this.note.IsReadOnly = false;
			this.note.Focus();
			this.btnModify.IsEnabled = false;
			this.btnSave.IsEnabled = false;
		}

		private void btnSave_Click(object sender, System.Windows.RoutedEventArgs e) {
			BookMark bm = listBox.SelectedItem as BookMark;
			if (bm != null) {
				// The trimmed note is stored on the BookMark object itself, which is the same
				// object held in the caller's list.
				bm.Note = this.note.Text.Trim();
			}
			else {
				System.Windows.MessageBox.Show("您还没有添加书签，无法保存", "提示", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
			}
			// The note is locked again whether or not a bookmark was selected.
			this.note.IsReadOnly = true;
			this.btnModify.IsEnabled = true;
			this.btnSave.IsEnabled = false;
		}

		private void menuGoto_Click(object sender, System.Windows.RoutedEventArgs e) {
			if (GoToBookMark != null) {
				// Passes the selected bookmark, whose Page is read at once by BookMarkEventArgs;
				// without a subscriber the window stays open.
				GoToBookMark(sender, new BookMarkEventArgs(listBox.SelectedItem as BookMark));
				this.Close();
			}
		}

		private void menuDelete_Click(object sender, System.Windows.RoutedEventArgs e) {
			BookMark bm = listBox.SelectedItem as BookMark;
			if (bm != null) {
				BookMarkCollection bmc = this.DataContext as BookMarkCollection;
				bmc.Remove(bm);

				// After a removal the selection moves to the first remaining bookmark, or to -1
				// when none are left.
				if (listBox.Items.Count > 0)
					listBox.SelectedIndex = 0;
				else listBox.SelectedIndex = -1;
			}
		}

		/// <summary>
		/// Does the same as menuGoto_Click when reached through a command.
		/// </summary>
		private void Goto(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
			if (GoToBookMark != null) {
				GoToBookMark(sender, new BookMarkEventArgs(listBox.SelectedItem as BookMark));
				this.Close();
			}
		}

		/// <summary>
		/// The command is available only while a bookmark is selected.
		/// </summary>
		private void CanGotoCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
			e.CanExecute = listBox.SelectedItem != null;
		}

		/// <summary>
		/// Does the same as menuDelete_Click when reached through a command.
		/// </summary>
		private void Delete(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
			BookMark bm = listBox.SelectedItem as BookMark;
			if (bm != null) {
				BookMarkCollection bmc = this.DataContext as BookMarkCollection;
				bmc.Remove(bm);

				if (listBox.Items.Count > 0)
					listBox.SelectedIndex = 0;
				else listBox.SelectedIndex = -1;
			}
		}
		private void CanDeleteCommand(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
			e.CanExecute = listBox.SelectedItem != null;
		}

		private void note_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e) {
			// Any real change to the note enables saving; this includes the text replaced by the
			// selection handler when the new note differs from the old one.
			this.btnSave.IsEnabled = e.Changes != null && e.Changes.Count > 0;
		}
		private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {

		}
		#endregion
	}

	/// <summary>
	/// 方法命令
	/// </summary>
	public class DelegateCommand : System.Windows.Input.ICommand {
		/// <summary>
		/// Optional; when null, CanExecute returns true for every parameter.
		/// </summary>
		private readonly System.Predicate<object> _canExecute;
		private readonly System.Action<object> _execute;

		/// <summary>
		/// Raised only through RaiseCanExecuteChanged.
		/// </summary>
		public event System.EventHandler CanExecuteChanged;

		public DelegateCommand(System.Action<object> execute)
			: this(execute, null) {
		}

		public DelegateCommand(System.Action<object> execute, System.Predicate<object> canExecute) {
			this._execute = execute;
			this._canExecute = canExecute;
		}

		public bool CanExecute(object parameter) {
			return _canExecute == null ? true : _canExecute(parameter);
		}

		public void Execute(object parameter) {
			// Runs the action without checking CanExecute first; WPF command sources make that
			// check themselves before calling Execute.
			_execute(parameter);
		}

		public void RaiseCanExecuteChanged() {
			if (CanExecuteChanged != null) {
				CanExecuteChanged(this, System.EventArgs.Empty);
			}
		}
	}
}
