/*
 * Hosts the PDF reader control in a window that restores its last position and state from
 * application settings, opens the file named by PdfFileName once loaded, and saves bounds and
 * state again when closing. Keyboard input goes through one preview handler. F1, Escape and Space
 * work in every view. Paging, zooming, scrolling, bookmarks and typed page numbers work only after
 * the reader control reports the read view. Digits typed in that view collect in a list until G
 * jumps to the page they form or Return discards them.
 */
namespace WpfPdfReader {
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : System.Windows.Window {
		private string fileName = "";
		/// <summary>
		/// Set true when the reader control switches to the read view and false on the catalog
		/// view; other view types leave it as it was. It starts false, so the navigation keys do
		/// nothing until the first ViewTypeChanged.
		/// </summary>
		private bool EnableKeyDown = false;


		public MainWindow() {
			this.InitializeComponent();
			//绑定事件
			this.Closing += new System.ComponentModel.CancelEventHandler(MainWindow_Closing);
			this.Loaded += new System.Windows.RoutedEventHandler(MainWindow_Loaded);
			this.pdfReaderControl.ViewTypeChanged += new System.EventHandler<ViewTypeChangedEventArgs>(pdfReaderControl_ViewTypeChanged);

			#region 恢复上一次运行的窗口状态
			// These are the normal-state bounds saved by MainWindow_Closing; they are applied
			// before WindowState, so a window that starts maximized still has them to return to.
			System.Windows.Rect restoreBounds = WpfPdfReader.Properties.Settings.Default.MainRestoreBounds;
			this.Left = restoreBounds.Left;
			this.Top = restoreBounds.Top;
			this.Width = restoreBounds.Width;
			this.Height = restoreBounds.Height;
			this.WindowState = WpfPdfReader.Properties.Settings.Default.MainWindowState;
			#endregion

			WindowFullScreenHelper.RegisterFullScreen(this, System.Windows.Input.Key.F11);
		}

		/// <summary>
		/// Digits typed for a page jump, in typing order, each 0 to 9; cleared by Return and after
		/// every G.
		/// </summary>
		private System.Collections.Generic.List<int> InputKeys = new System.Collections.Generic.List<int>();
		private void MainWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
			// Opening waits for Loaded, so a PdfFileName assigned after the constructor but before
			// the window is shown is still used.
			this.pdfReaderControl.Open(this.PdfFileName);
		}

		/// <summary>
		/// 要打开的PDF文件路径
		/// </summary>
		public string PdfFileName {
			get { return this.fileName; }
			set { this.fileName = value; }
		}

		private void pdfReaderControl_ViewTypeChanged(object sender, ViewTypeChangedEventArgs e) {
			if (e.View == ViewType.ReadView)
				this.EnableKeyDown = true;
			else if (e.View == ViewType.Catalog)
				this.EnableKeyDown = false;
		}

		private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			// RestoreBounds gives the normal-state bounds even while maximized or minimized, so
			// the next start gets a usable size; a minimized window comes back as normal.
			Properties.Settings.Default.MainRestoreBounds = this.RestoreBounds;
			Properties.Settings.Default.MainWindowState = this.WindowState == System.Windows.WindowState.Minimized ?
				System.Windows.WindowState.Normal : this.WindowState;
			// Persists both values so the constructor can read them on the next start.
			Properties.Settings.Default.Save();
		}

		/// <summary>
		/// 文件打开完成
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void pdfReaderControl_OpenCompleted(object sender, OpenCompletedEventArgs e) {
			// The title shows the reader control's FileName as reported after opening, not the
			// PdfFileName that was requested.
			this.Title = this.pdfReaderControl.FileName;
		}
		/// <summary>
		/// 处理按键
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Window_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			//显示帮助信息
			if (e.Key == System.Windows.Input.Key.F1) {
				// The about dialog is modal and is shown only while the window is not topmost.
				if (this.Topmost == false) {
					WindowAbout about = new WindowAbout();
					about.ShowDialog();
				}
			}

			//退出
			else if (e.Key == System.Windows.Input.Key.Escape) {
				// Close raises Closing, so the window settings are saved on this path too.
				if (System.Windows.MessageBox.Show("是否关闭程序?", "提示",
					System.Windows.MessageBoxButton.YesNo,
					System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
					this.Close();
			}

			//后退
			else if (e.Key == System.Windows.Input.Key.Space) {
				this.pdfReaderControl.GoBack();
			}

			// This check runs after the three keys above, not instead of them; none of those keys
			// matches a case below, so they do nothing more here. The navigation chain and the
			// bookmark/digit chain below are separate ifs, so each key is tested by both; no key
			// matches in both.
			if (this.EnableKeyDown) {

				//下一页
				#region

				if (e.Key == System.Windows.Input.Key.Next ||
					e.Key == System.Windows.Input.Key.L ||
					e.Key == System.Windows.Input.Key.K ||
					e.Key == System.Windows.Input.Key.S) {
					this.pdfReaderControl.GotoNextPage();
				}

				//上一页
				else if (e.Key == System.Windows.Input.Key.Prior ||
					e.Key == System.Windows.Input.Key.J ||
					e.Key == System.Windows.Input.Key.I ||
					e.Key == System.Windows.Input.Key.A) {
					this.pdfReaderControl.GotoPreviousPage();
				}

				//到第一页
				else if (e.Key == System.Windows.Input.Key.Home) {
					this.pdfReaderControl.GotoFirstPage();
				}

				//到最后一页
				else if (e.Key == System.Windows.Input.Key.End) {
					this.pdfReaderControl.GotoLastPage();
				}

				//↑↓←→,F放大，D缩小
				else if (e.Key == System.Windows.Input.Key.F ||
					e.Key == System.Windows.Input.Key.OemPlus) {
					this.pdfReaderControl.ZoomIn();
				}
				else if (e.Key == System.Windows.Input.Key.D ||
					e.Key == System.Windows.Input.Key.OemMinus) {
					this.pdfReaderControl.ZoomOut();
				}
				else if (e.Key == System.Windows.Input.Key.Up) {
					this.pdfReaderControl.ScrollToHome();
				}
				else if (e.Key == System.Windows.Input.Key.Down) {
					this.pdfReaderControl.ScrollToBottom();
				}
				else if (e.Key == System.Windows.Input.Key.Right) {
					this.pdfReaderControl.ScrollToRight();
				}
				else if (e.Key == System.Windows.Input.Key.Left) {
					this.pdfReaderControl.ScrollToLeft();
				}
				#endregion

				//添加书签
				if (e.Key == System.Windows.Input.Key.B) {
					this.pdfReaderControl.AddBookMark();
				}
				//编辑书签
				else if (e.Key == System.Windows.Input.Key.M) {
					this.pdfReaderControl.ShowBookManager();
				}
				else {
					//跳转到某一页
					int key = (int)e.Key;
					//检查输入的是否为数字
					if (key >= (int)System.Windows.Input.Key.D0 && key <= (int)System.Windows.Input.Key.D9)
						this.InputKeys.Add(key - (int)System.Windows.Input.Key.D0);
					else if (key >= (int)System.Windows.Input.Key.NumPad0 && key <= (int)System.Windows.Input.Key.NumPad9)
						this.InputKeys.Add(key - (int)System.Windows.Input.Key.NumPad0);
					else if (e.Key == System.Windows.Input.Key.Return) {
						this.InputKeys.Clear();
					}
					//输入完毕，按G跳转
					else if (e.Key == System.Windows.Input.Key.G) {
						// Joins the digits in typing order, so [4, 2] becomes 42 and [0, 7] parses
						// as 7.
						string str = "";
						foreach (int item in this.InputKeys) {
							str += item;
						}
						int page = 0;
						// If parsing fails, page is 0: for example when no digits were typed or
						// the number is too large for an int.
						int.TryParse(str, out page);
						// Cleared before the jump so the next digits start a new number.
						this.InputKeys.Clear();
						this.pdfReaderControl.GoToPage(page);
					}
				}
			}
		}
	}
}
