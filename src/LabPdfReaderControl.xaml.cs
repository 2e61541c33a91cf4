/*
 * Shows a PDF one page at a time through a MupdfSharp renderer and switches between a reading view
 * (page image in a scroll viewer) and a catalog of recent files and bookmarks. Open builds a new
 * renderer and raises OpenCompleted, whose handler adds a context-menu entry, records the file in
 * the recent list and switches to the reading view; if the load fails, the previous renderer comes
 * back. Page moves, zooms and resizes all end in SetImage, which pushes the current bitmap, page
 * label and scroll position to the screen. Zoom multiplies a working scale that cannot drop below
 * the fit scale captured on the first SetImage after an open. Scrolling to the top or bottom of
 * the viewer stitches adjacent pages into one cached image. On process exit the open file and page
 * are saved to the recent list.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Microsoft.Win32;

namespace WpfPdfReader
{
    /// <summary>
    /// Interaction logic for LabPdfReaderControl.xaml
    /// </summary>
    public partial class LabPdfReaderControl : UserControl, IDisposable
    {
        /// <summary>
        /// Raised by Open both when a new file loads and when the already open file is opened
        /// again. The constructor subscribes this control's own handler first, so it runs before
        /// handlers that outside code adds later.
        /// </summary>
        public event EventHandler<OpenCompletedEventArgs> OpenCompleted;
        /// <summary>
        /// Raised only from the View setter, and only when the value actually changes.
        /// </summary>
        public event EventHandler<ViewTypeChangedEventArgs> ViewTypeChanged;
        /// <summary>
        /// Drag state: set on left-button down over the image and cleared on button up. The stored
        /// point is relative to MasterScrollViewer and is replaced on every move, so each move adds
        /// only the distance travelled since the previous event.
        /// </summary>
        private bool m_IsMouseLeftButtonDown;
        private System.Windows.Point m_PreviousMousePoint;
        /// <summary>
        /// Null until the first successful Open; a later failed Open puts the earlier renderer back
        /// rather than leaving this null.
        /// </summary>
        MupdfSharp.PdfRenderRealtime pdfrender = null;
        /// <summary>
        /// Holds the recent files and bookmarks; it becomes the child of imageBorder in Catalog
        /// view, and ProcessExit serializes it.
        /// </summary>
        RecentItemControl recentItemControl = new RecentItemControl();
        /// <summary>
        /// Empty until Open succeeds; Loaded treats an empty name as nothing open.
        /// </summary>
        private string fileName = "";
        #region string FileName
        /// <summary>
        /// The setter skips assigning an equal value and has no other effect.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                if (value != fileName)
                    fileName = value;
            }
        } 
        #endregion

        /// <summary>
        /// Starts as None, which neither view handler reacts to, so the XAML's initial content
        /// stays until the first change.
        /// </summary>
        ViewType viewType = ViewType.None;

        #region ViewType View
        public ViewType View
        {
            get { return viewType; }
            set
            {
                if (value != viewType)
                {
                    viewType = value;
                    this.OnViewTypeChanged(new ViewTypeChangedEventArgs(value));
                }
            }
        } 
        #endregion

        /// <summary>
        /// 1e-10. SetImage scrolls here after every page change, and the downward page merge adds
        /// it to its target offset. The upward merge fires only at an offset of exactly 0, which
        /// this value is not.
        /// </summary>
        double VerticalOffset = Math.Pow(10, -10);
        /// <summary>
        /// Fit scale: zeroed by Open, captured from the renderer's CurrentScale on the next
        /// SetImage, refreshed on resize, and used by ZoomOut as its lower bound.
        /// </summary>
        float HWPercent = 0;
        /// <summary>
        /// Working scale that ZoomIn, ZoomOut and pinch gestures multiply; SetImage resets it to
        /// the fit scale whenever it captures a new one.
        /// </summary>
        float currentPercent = 0;
        /// <summary>
        /// EnableGoBack becomes true after the first OpenCompleted. IsGoBack records which way the
        /// next GoBack call will switch, and each OpenCompleted resets it to false.
        /// </summary>
        bool EnableGoBack = false;
        bool IsGoBack = false;

        /// <summary>
        /// Cache for the merged two-page images built while scrolling, keyed by file, page pair and
        /// scale; Dispose releases it.
        /// </summary>
        CacheMapManager CacheBmps = CacheMapManager.Instance;

        /// <summary>
        /// Static, so the last active window found by Owner is remembered across calls and across
        /// instances.
        /// </summary>
        static Window owner = null;

        /// <summary>
        /// Gates the page-merge logic in MasterScrollViewer_ScrollChanged. It is true while the
        /// pointer is over the viewer. ZoomIn and ZoomOut clear it around SetImage so that its
        /// scroll reset cannot trigger a merge, then set it true again even if the pointer is
        /// elsewhere.
        /// </summary>
        bool enableScroll = false;

        #region 构造函数
        /// <summary>
        /// Hooks the control's own events and the recent list's events. The ProcessExit
        /// subscription is what saves the recent list when the application ends.
        /// </summary>
        public LabPdfReaderControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(LabPdfReaderControl_Loaded);
            OpenCompleted += new EventHandler<OpenCompletedEventArgs>(LabPdfReaderControl_OpenCompleted);
            ViewTypeChanged += new EventHandler<ViewTypeChangedEventArgs>(LabPdfReaderControl_ViewTypeChanged);
            this.recentItemControl.ItemSelectionChanged += new EventHandler<RecentItemControl.FileItemSelectionChangedEventArgs>(recentItemControl_ItemSelectionChanged);
            this.recentItemControl.Open += new RoutedEventHandler(recentItemControl_Open);
            AppDomain.CurrentDomain.ProcessExit += new EventHandler(CurrentDomain_ProcessExit);
        }

        /// <summary>
        /// Records the open file with its current page and bitmap, writes the recent list, closes
        /// the renderer, then clears the image cache. Dispose also runs when no file was ever
        /// opened.
        /// </summary>
        void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            if (this.pdfrender != null)
            {
                this.recentItemControl.AddFileItem(this.FileName,
                    this.pdfrender.CurrentPage, this.pdfrender.CurrentPageBitmap);
                this.recentItemControl.Serialize();
                this.pdfrender.Close();
            }
            Dispose();
        } 
        #endregion

        #region private void OnViewTypeChanged(ViewTypeChangedEventArgs e)
        /// <summary>
        /// Invokes subscribers in subscription order, so LabPdfReaderControl_ViewTypeChanged runs
        /// before any outside handler.
        /// </summary>
        private void OnViewTypeChanged(ViewTypeChangedEventArgs e)
        {
            if (this.ViewTypeChanged != null)
            {
                this.ViewTypeChanged(this, e);
            }
        } 
        #endregion

        #region void LabPdfReaderControl_ViewTypeChanged(object sender, ViewTypeChangedEventArgs e)
        /// <summary>
        /// ReadView puts the scroll viewer into imageBorder and enables navigation and zoom;
        /// Catalog puts the recent list there and disables them. Any other value changes nothing.
        /// </summary>
        void LabPdfReaderControl_ViewTypeChanged(object sender, ViewTypeChangedEventArgs e)
        {
            if (e.View == ViewType.ReadView)
            {
                imageBorder.Child = MasterScrollViewer;
                btnPrevious.IsEnabled = true;
                btnNext.IsEnabled = true;
                btnZoomIn.IsEnabled = true;
                btnZoomOut.IsEnabled = true;
                textPage.IsEnabled = true;
            }
            else if (e.View == ViewType.Catalog)
            {
                imageBorder.Child = this.recentItemControl;
                btnPrevious.IsEnabled = false;
                btnNext.IsEnabled = false;
                btnZoomIn.IsEnabled = false;
                btnZoomOut.IsEnabled = false;
                textPage.IsEnabled = false;
            }
        } 
        #endregion

        #region void LabPdfReaderControl_OpenCompleted(object sender, OpenCompletedEventArgs e)
        /// <summary>
        /// Runs after every successful Open, including the fast path for reopening the same file.
        /// Going back is allowed from now on, and the next GoBack shows the catalog.
        /// </summary>
        void LabPdfReaderControl_OpenCompleted(object sender, OpenCompletedEventArgs e)
        {
            this.btnGoBack.IsEnabled = true;
            EnableGoBack = true;
            IsGoBack = false;

            bool isFind = false;
            // Duplicates are found by an exact, case-sensitive match of the header text against
            // the full path.
            foreach (MenuItem item in contextMenu.Items)
            {
                if (item.Header.ToString() == this.FileName)
                {
                    isFind = true;
                    break;
                }
            }
            if (!isFind)
            {
                MenuItem menuItem = new MenuItem { Header = this.FileName };
                menuItem.Icon = new System.Windows.Controls.Image { Width = 16, Height = 16, Source = BrushHelper.GetBitmapImage(new Uri("images/PushPin.png", UriKind.Relative)) };
                // The click handler reads the path back from the clicked item's Header. Reopening
                // the current file that way takes Open's fast path and does not reload it.
                menuItem.Click += (menuItem1, args) =>
                {
                    string header = (menuItem1 as MenuItem).Header.ToString();
                    Open(header);
                };
                contextMenu.Items.Add(menuItem);
            }
            // Here the file is recorded without a page number, unlike the calls in Open and
            // ProcessExit, which pass CurrentPage.
            recentItemControl.AddFileItem(FileName, pdfrender.CurrentPageBitmap);

            // In Open's fast path View is already ReadView, so this raises no second
            // ViewTypeChanged.
            View = ViewType.ReadView;
        } 
        #endregion

        #region void LabPdfReaderControl_Loaded(object sender, RoutedEventArgs e)
        /// <summary>
        /// Starts on the catalog only when there are recent items and no file has been opened
        /// before the control loads.
        /// </summary>
        void LabPdfReaderControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (recentItemControl.HasItem && string.IsNullOrEmpty(FileName))
            {
                View = ViewType.Catalog;
            }
        } 
        #endregion

        #region void recentItemControl_Open(object sender, RoutedEventArgs e)
        /// <summary>
        /// The recent list's open request goes to the same file dialog as the open button.
        /// </summary>
        void recentItemControl_Open(object sender, RoutedEventArgs e)
        {
            OpenPdf_Click(sender, e);
        } 
        #endregion

        #region void recentItemControl_ItemSelectionChanged(object sender, RecentItemControl.FileItemSelectionChangedEventArgs e)
        /// <summary>
        /// Checks that the file exists before calling Open, so a missing file gets a message here
        /// instead of Open silently returning false.
        /// </summary>
        void recentItemControl_ItemSelectionChanged(object sender, RecentItemControl.FileItemSelectionChangedEventArgs e)
        {
            string fullName = e.Item.FullName;
            if (File.Exists(fullName))
            {
                Open(fullName);
            }
            else
            {
                MessageBox.Show(fullName + "\n不存在", "提示", MessageBoxButton.OK, MessageBoxImage.Question);
            }
        } 
        #endregion

        #region 打开PDF文件
        /// <summary>
        /// Returns true when the file loads or is already open, and false when it does not exist,
        /// the renderer cannot open it, or an exception is thrown. The path comparison with
        /// FileName is exact, so a differently cased path to the same file reloads it.
        /// </summary>
        public bool Open(string fileName)
        {
            if (this.FileName == fileName && !string.IsNullOrEmpty(fileName))
            {
                this.View = ViewType.ReadView;
                if (this.OpenCompleted != null)
                    this.OpenCompleted(this, new OpenCompletedEventArgs(this.FileName));
                return true;
            }
            else if (File.Exists(fileName))
            {
                // The previous renderer and fit scale come back if the new file fails to open,
                // and the renderer is closed once it succeeds.
                MupdfSharp.PdfRenderRealtime previousRender = this.pdfrender;
                float previousPercent = HWPercent;
                // A zero fit scale makes the next SetImage read the new document's fit scale from
                // the renderer.
                HWPercent = 0;
                // FileName still names the outgoing document here, so its current page and bitmap
                // are saved under the old name.
                if (this.pdfrender != null)
                {
                    this.recentItemControl.AddFileItem(this.FileName,
                        this.pdfrender.CurrentPage, this.pdfrender.CurrentPageBitmap);
                }
                this.pdfrender = new MupdfSharp.PdfRenderRealtime();

                try
                {
                    
                    // The viewer's current size is passed as the target page size, and the
                    // renderer picks its fit scale from that.
                    if (this.pdfrender.OpenFile(fileName,
                        new SizeF((float)this.MasterScrollViewer.ActualWidth,
                        (float)this.MasterScrollViewer.ActualHeight)))
                    {
                        // Stored pages are zero-based: a saved Page of 4 becomes GoToPage(5),
                        // which calls SetCurrentPage(4). A saved page of 0 means the first page,
                        // so no prompt is shown.
                        FileItemViewModel item = recentItemControl.FindItem(fileName);

                        if (item != null && item.Page > 0)
                        {
                            WindowPrompt win = new WindowPrompt(item);
                            // ShowDialog returns a nullable bool; only true resumes at the saved
                            // page, and anything else starts at page one.
                            if (win.ShowDialog().Value)
                            {
                                this.GoToPage(item.Page + 1);
                            }
                            else
                            {
                                GotoFirstPage();
                            }
                        }
                        else
                        {
                            GotoFirstPage();
                        }
                        // Set after navigation and before OpenCompleted, so the handler records
                        // and lists the new name.
                        this.FileName = fileName;
                        if (this.OpenCompleted != null)
                            this.OpenCompleted(this, new OpenCompletedEventArgs(this.FileName));
                        // The old renderer is closed only once the new one has loaded and been
                        // shown.
                        if (previousRender != null)
                            previousRender.Close();
                        return true;
                    }
                    else
                    {
                        // Failure discards the new renderer and restores both the old renderer and
                        // its fit scale, so the old document stays readable.
                        this.pdfrender.Close();
                        this.pdfrender = previousRender;
                        HWPercent = previousPercent;
                        return false;
                    }
                }
                catch
                {
                    // Exceptions take the same rollback as a failed OpenFile.
                    this.pdfrender.Close();
                    this.pdfrender = previousRender;
                    HWPercent = previousPercent;
                    return false;
                }
            }
            else
                return false;
        }
        #endregion

        #region 上一页下一页
        /// <summary>
        /// Each navigation method does nothing before a file is open and otherwise moves the
        /// renderer and then refreshes through SetImage.
        /// </summary>
        public void GotoFirstPage()
        {
            if (this.pdfrender != null)
            {
                this.pdfrender.GotoFirstPage();
                SetImage();
            }
        }

        /// <summary>
        /// Central screen refresh. The first call after Open stores the renderer's scale as both
        /// the fit scale and the working scale. The label is one-based: CurrentPage 0 of 12 shows
        /// "1/12". The scroll position goes back to the resting offset only when it differs from
        /// it.
        /// </summary>
        private void SetImage()
        {
            if (HWPercent == 0)
            {
                HWPercent = pdfrender.CurrentScale;
                currentPercent = HWPercent;
            }
            this.image.Source = ImageSourceHelper.ImageToSource(pdfrender.CurrentPageBitmap);
            
            this.textPage.Text = string.Format("{0}/{1}", this.pdfrender.CurrentPage + 1, this.pdfrender.PageCount);
            if (this.MasterScrollViewer.VerticalOffset != VerticalOffset)
                this.MasterScrollViewer.ScrollToVerticalOffset(VerticalOffset);
        }

        public void GotoLastPage()
        {
            if (this.pdfrender != null)
            {
                this.pdfrender.GotoLastPage();
                SetImage();
            }
        }

        public void GotoNextPage()
        {
            if (this.pdfrender != null)
            {
                this.pdfrender.GotoNextPage();
                SetImage();
            }
        }

        public void GotoPreviousPage()
        {
            if (this.pdfrender != null)
            {
                this.pdfrender.GotoPreviousPage();
                SetImage();
            }
        }

        /// <summary>
        /// Takes a one-based page number and converts it to the renderer's zero-based index; page 3
        /// becomes SetCurrentPage(2).
        /// </summary>
        public void GoToPage(int page)
        {
            if (this.pdfrender != null)
            {
                this.pdfrender.SetCurrentPage(page - 1);
                SetImage();
            }
        } 
        #endregion


        private void btnFirst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            GotoFirstPage();
        }

        private void btnPrevious_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GotoPreviousPage();
        }

        private void btnNext_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GotoNextPage();
        }

        /// <summary>
        /// Switches between the catalog and the reading view on alternate calls, and does nothing
        /// until a file has been opened.
        /// </summary>
        public void GoBack()
        {
            if (EnableGoBack)
            {
                if (!IsGoBack)
                {
                    IsGoBack = true;
                    View = ViewType.Catalog;
                }
                else
                {
                    IsGoBack = false;
                    View = ViewType.ReadView;
                }
            }
        }
        private void btnGoBack_MouseUp(object sender, MouseButtonEventArgs e)
        {
            GoBack();
        }


        #region image的上下左右边距
        /// <summary>
        /// Starts a drag, measured in MasterScrollViewer coordinates so that moves and the start
        /// point share one frame.
        /// </summary>
        private void MasterImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_IsMouseLeftButtonDown = true;
            m_PreviousMousePoint = e.GetPosition(MasterScrollViewer);
        }

        private void MasterImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            m_IsMouseLeftButtonDown = false;
        }


        private void MasterImage_MouseMove(object sender, MouseEventArgs e)
        {
            if (m_IsMouseLeftButtonDown)
                DoImageMove(MasterScrollViewer, e);
        }

        /// <summary>
        /// Moves the page by adding the pointer's movement to the TranslateTransform at index 1 of
        /// the "ImageTransformResource" group. For example, from (100,50) to (110,45) adds 10 to X
        /// and -5 to Y. It returns without moving if the button was released outside the button-up
        /// handler.
        /// </summary>
        private void DoImageMove(ContentControl relativeTo, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;
            TransformGroup transformGroup = imageBorder.FindResource("ImageTransformResource") as TransformGroup;
            TranslateTransform tNow = transformGroup.Children[1] as TranslateTransform;

            var currentPoint = e.GetPosition(relativeTo);
            tNow.X += currentPoint.X - m_PreviousMousePoint.X;
            tNow.Y += currentPoint.Y - m_PreviousMousePoint.Y;
            m_PreviousMousePoint = currentPoint;
        }
        #endregion


        private void MasterImage_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        #region 放大
        private void btnZoomIn_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZoomIn();
        }

        /// <summary>
        /// Touch manipulation is reported relative to touchPad, with translation, rotation and
        /// scaling all enabled.
        /// </summary>
        private void image_ManipulationStarting(object sender, ManipulationStartingEventArgs e)
        {
            e.ManipulationContainer = touchPad;
            e.Mode = ManipulationModes.All;
        }

        private void image_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // The page is dimmed while a manipulation runs; ManipulationCompleted restores full
            // opacity.
            FrameworkElement element = (FrameworkElement)e.Source;
            element.Opacity = 0.6;

            // 获得目标转换
            Matrix m = ((element.RenderTransform as TransformGroup).Children[2]
                as MatrixTransform).Matrix;
            ManipulationDelta md = e.DeltaManipulation;

            // 计算缩放中心
            System.Windows.Point center = new System.Windows.Point(element.ActualWidth / 2, element.ActualHeight / 2);
            // Scaling and rotation pivot on the element's centre, mapped through the current
            // matrix so that the pivot follows earlier moves.
            center = m.Transform(center);

            // The pinch delta is the mean of the X and Y deltas, e.g. 1.1 and 1.3 give 1.2. It
            // multiplies the current scale, which goes to the renderer before the matrix is updated.
            currentPercent *= (float)(md.Scale.X + md.Scale.Y) / 2f;
            // The page is rendered again at the new scale before the matrix transform is also
            // scaled below.
            pdfrender.ScalePage(currentPercent);
            SetImage();
            // 旋转、缩放、平移
            m.ScaleAt(md.Scale.X, md.Scale.Y, center.X, center.Y);
            m.RotateAt(e.DeltaManipulation.Rotation, center.X, center.Y);
            m.Translate(e.DeltaManipulation.Translation.X,
                e.DeltaManipulation.Translation.Y);

            // 对目标设置转换
            ((element.RenderTransform as TransformGroup).Children[2]
                as MatrixTransform).Matrix = m;
        }

        /// <summary>
        /// Ends the dimming started in ManipulationDelta.
        /// </summary>
        private void image_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)e.Source;
            element.Opacity = 1.0;
        }

        /// <summary>
        /// The values work out to 960 DIP/s² for translation, 9.6 DIP/s² for expansion and 720°/s²
        /// for rotation, each starting from the gesture's release velocity.
        /// </summary>
        private void image_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
            e.TranslationBehavior = new InertiaTranslationBehavior();
            e.TranslationBehavior.InitialVelocity = e.InitialVelocities.LinearVelocity;
            // WPF inertia decelerations are given per square millisecond, hence the division by
            // 1000 × 1000 here and for expansion and rotation.
            e.TranslationBehavior.DesiredDeceleration = 960.0 / (1000.0 * 1000.0);

            e.ExpansionBehavior = new InertiaExpansionBehavior();
            e.ExpansionBehavior.InitialVelocity = e.InitialVelocities.ExpansionVelocity;
            e.ExpansionBehavior.DesiredDeceleration = 0.1 * 96.0 / (1000.0 * 1000.0);

            e.RotationBehavior = new InertiaRotationBehavior();
            e.RotationBehavior.InitialVelocity = e.InitialVelocities.AngularVelocity;
            e.RotationBehavior.DesiredDeceleration = 720 / (1000.0 * 1000.0);
        }
        #endregion


        #region 缩小
        private void btnZoomOut_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ZoomOut();
        }
        #endregion


        /// <summary>
        /// Grows the working scale by 25% with no upper bound, e.g. 1.0 to 1.25 to 1.5625. The new
        /// scale goes to the renderer before SetImage shows the result.
        /// </summary>
        public void ZoomIn()
        {
            currentPercent += currentPercent * 0.25f;
            pdfrender.ScalePage(currentPercent);
            enableScroll = false;
            SetImage();
            enableScroll = true;
        }

        /// <summary>
        /// Shrinks the working scale by 25% but never below the fit scale. For example, with a fit
        /// of 1.0, 1.25 becomes 0.9375 and is raised back to 1.0. One ZoomOut does not undo one
        /// ZoomIn: 1.25 × 0.75 = 0.9375.
        /// </summary>
        public void ZoomOut()
        {
            currentPercent -= currentPercent * 0.25f;
            if (currentPercent < HWPercent)
                currentPercent = HWPercent;
            pdfrender.ScalePage(currentPercent);
            enableScroll = false;
            SetImage();
            enableScroll = true;
        }

        #region private void OpenPdf_Click(object sender, RoutedEventArgs e)
        /// <summary>
        /// The dialog is owned by the active window. Open's result is ignored, so a file that fails
        /// to load leaves the current document showing with no message.
        /// </summary>
        private void OpenPdf_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog opd = new OpenFileDialog();
            opd.Filter = "PDF File(*.pdf)|*.pdf";
            if (opd.ShowDialog(Owner).Value)
            {
                this.Open(opd.FileName);
            }
        }

        /// <summary>
        /// Scans the application's windows for the active one and caches it. If none is active, the
        /// window found on an earlier call is returned, or null if none was ever found.
        /// </summary>
        private static Window Owner
        {
            get
            {
                WindowCollection ws = Application.Current.Windows;
                foreach (var item in ws)
                {
                    Window win = item as Window;
                    if (win.IsActive)
                    {
                        owner = win;
                        break;
                    }
                }
                return owner;
            }
        } 
        #endregion

        #region private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ZoomIn();
        } 
        #endregion


        #region private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ZoomOut();
        } 
        #endregion

        /// <summary>
        /// Zoom commands are available once a renderer exists.
        /// </summary>
        private void CZoomIn_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pdfrender != null;
        }

        private void CZoomOut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pdfrender != null;
        }

        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
        }

        #region void ScrollToHome()
        /// <summary>
        /// Scrolls up by 20 units at a time rather than jumping to the top; ScrollToBottom likewise
        /// moves down by 20.
        /// </summary>
        public void ScrollToHome()
        {
            double offset = this.MasterScrollViewer.VerticalOffset - 20;
            this.MasterScrollViewer.ScrollToVerticalOffset(offset);
        } 
        #endregion

        #region void ScrollToBottom()
        public void ScrollToBottom()
        {
            double offset = this.MasterScrollViewer.VerticalOffset + 20;
            this.MasterScrollViewer.ScrollToVerticalOffset(offset);
        } 
        #endregion

        #region 向右滚
        /// <summary>
        /// 向右滚
        /// </summary>
        public void ScrollToRight()
        {
            // Horizontal scrolling moves by 10 units at a time.
            double offset = this.MasterScrollViewer.HorizontalOffset + 10;
            this.MasterScrollViewer.ScrollToHorizontalOffset(offset);
        } 
        #endregion

        #region 向左滚
        /// <summary>
        /// 向左滚
        /// </summary>
        public void ScrollToLeft()
        {
            double offset = this.MasterScrollViewer.HorizontalOffset - 10;
            this.MasterScrollViewer.ScrollToHorizontalOffset(offset);
        } 
        #endregion

        /// <summary>
        /// Saves a bookmark for the current file at the zero-based current page, with its bitmap
        /// and the name and note typed into the dialog.
        /// </summary>
        public void AddBookMark()
        {
            WindowAddBookmark win = new WindowAddBookmark();
            if(win.ShowDialog().Value)
            {
                recentItemControl.AddBookMark(FileName, win.BookMarkName,
                    pdfrender.CurrentPage, pdfrender.CurrentPageBitmap, win.Note);
            }
        }

        #region void ShowBookManager()
        /// <summary>
        /// Lists only the current file's bookmarks, and the dialog's jump request is handled by
        /// win_GoToBookMark.
        /// </summary>
        public void ShowBookManager()
        {
            WindowBookManager win = new WindowBookManager(recentItemControl.GetBookMarks(FileName));
            win.GoToBookMark += new EventHandler<BookMarkEventArgs>(win_GoToBookMark);
            win.ShowDialog();
        }

        void win_GoToBookMark(object sender, BookMarkEventArgs e)
        {
            // Bookmark pages are stored zero-based, so one is added before calling the one-based
            // GoToPage.
            GoToPage(e.Page + 1);
        } 
        #endregion

        /// <summary>
        /// Pressing Enter in the page box jumps to the typed one-based page and then moves focus
        /// back to the control. Text that does not parse leaves page at 0, which GoToPage passes to
        /// the renderer as -1.
        /// </summary>
        private void textPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (pdfrender != null)
            {
                if (e.Key == Key.Return)
                {
                    int page = 0;
                    int.TryParse(textPage.Text, out page);
                    GoToPage(page);
                    this.Focus();
                }
            }
        }

        /// <summary>
        /// Refits the page to the new size unless the current bitmap is larger than that size in
        /// either dimension. After re-rendering the same page, the fit scale is read again. The
        /// working scale is not reset here, because SetImage only resets it when the fit scale is
        /// 0.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (pdfrender != null)
            {
                if (pdfrender.CurrentPageBitmap.Width > e.NewSize.Width ||
                pdfrender.CurrentPageBitmap.Height > e.NewSize.Height)
                    return;
                pdfrender.SetPageSize(new SizeF((float)e.NewSize.Width,
                (float)e.NewSize.Height));
                pdfrender.SetCurrentPage(pdfrender.CurrentPage);
                SetImage();
                HWPercent = pdfrender.CurrentScale;
            }
        }

        /// <summary>
        /// Accepts a drag only when the first dropped file has a .pdf extension in any letter case;
        /// other files in the drop are ignored.
        /// </summary>
        private void UserControl_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (null != fileNames && fileNames.Length > 0)
                {
                    String fileName = fileNames[0];
                    if (Path.GetExtension(fileName).ToUpper() == ".PDF")
                    {
                        e.Effects = DragDropEffects.All;
                    }
                    else
                        e.Effects = DragDropEffects.None;
                }
                else
                    e.Effects = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Opens only the first dropped file, and only if it has a .pdf extension.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
                if (null != fileNames && fileNames.Length > 0)
                {
                    String fileName = fileNames[0];
                    if (Path.GetExtension(fileName).ToUpper() == ".PDF")
                    {
                        Open(fileName);
                    }
                }
            }
        }

        private void CExportImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string fileFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            string toolFolder = System.IO.Path.Combine(fileFolder, "WpfPdfReader");
            if (!Directory.Exists(toolFolder))
                Directory.CreateDirectory(toolFolder);

            string fileName = System.IO.Path.Combine(toolFolder,
                Path.GetFileNameWithoutExtension(FileName));
            if (!Directory.Exists(fileName))
                Directory.CreateDirectory(fileName);

            fileName = System.IO.Path.Combine(fileName, string.Format("{0}.png", pdfrender.CurrentPage + 1));
            pdfrender.CurrentPageBitmap.Save(fileName);

            MessageBox.Show("图片保存在\n" + fileName + "\n", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Export is available only in the reading view with a rendered page.
        /// </summary>
        private void CExportImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (View == ViewType.ReadView)
                e.CanExecute = !(pdfrender == null || pdfrender.CurrentPageBitmap == null);
            else
                e.CanExecute = false;
        }

        #region 垂直滚动效果
        /// <summary>
        /// Builds a continuous-scroll effect by showing two adjacent pages stitched into one image.
        /// Cache keys hold the file name, both zero-based page indices and the scale, so each zoom
        /// level gets its own entries.
        /// </summary>
        private void MasterScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (!enableScroll)
                return;
            // Top edge: the page above is stitched on top of the current one and the view is
            // scrolled down by the lower page's height, so with equal-height pages the page that
            // was showing stays in place. On the last page, e.g. index 9 of 10, the renderer first
            // steps back to 8, so the pair stitched is pages 7 and 8.
            if (e.VerticalOffset == 0)
            {
                if (pdfrender.CurrentPage > 0)
                {
                    if (pdfrender.CurrentPage == pdfrender.PageCount - 1)
                    {
                        pdfrender.SetCurrentPage(pdfrender.CurrentPage - 1);
                    }
                    BitmapImage bitmapImage = null;

                    string key = string.Format("{0}_{1}_{2}_{3}", Path.GetFileNameWithoutExtension(FileName),
                            pdfrender.CurrentPage - 1, pdfrender.CurrentPage, pdfrender.CurrentScale);
                    var preImage = pdfrender.CurrentPageBitmap;
                    int preHeight = preImage.Height;
                    pdfrender.SetCurrentPage(pdfrender.CurrentPage - 1);

                    if (!CacheBmps.ContainsKey(key))
                    {
                        var curImage = pdfrender.CurrentPageBitmap;
                        bitmapImage = BrushHelper.GetBitmapImageFromStream(ImageHelper.MergeImageVertical(curImage, preImage));
                        CacheBmps[key] = new CacheMapManager.CacheItem { Key = key, BitmapImage = bitmapImage };
                        preImage.Dispose();
                    }
                    else
                        bitmapImage = CacheBmps[key].BitmapImage;

                    image.Source = bitmapImage;
                    this.textPage.Text = string.Format("{0}/{1}", this.pdfrender.CurrentPage + 1, this.pdfrender.PageCount);
                    this.MasterScrollViewer.ScrollToVerticalOffset(preHeight);
                }
            }
            else
                if (e.VerticalOffset + e.ViewportHeight <= e.ExtentHeight && e.VerticalOffset + e.ViewportHeight > e.ExtentHeight - 0.0001)
                {
                    // The next page is stitched below the current one and becomes current. The
                    // view scrolls to preHeight minus the viewport height, e.g. 1100 - 800 = 300,
                    // so the viewport's bottom sits at the join, and adding the resting offset
                    // keeps it off 0.
                    if (pdfrender.CurrentPage < pdfrender.PageCount - 1)
                    {
                        BitmapImage bitmapImage = null;

                        var preImage = pdfrender.CurrentPageBitmap;
                        int preHeight = preImage.Height;

                        string key = string.Format("{0}_{1}_{2}_{3}", Path.GetFileNameWithoutExtension(FileName),
                            pdfrender.CurrentPage, pdfrender.CurrentPage + 1, pdfrender.CurrentScale);
                        pdfrender.SetCurrentPage(pdfrender.CurrentPage + 1);
                        // On a cache miss the stitched image is built and stored and the previous
                        // bitmap is disposed; on a hit the stored image is reused.
                        if (!CacheBmps.ContainsKey(key))
                        {
                            var curImage = pdfrender.CurrentPageBitmap;
                            bitmapImage = BrushHelper.GetBitmapImageFromStream(ImageHelper.MergeImageVertical(preImage, curImage));
                            CacheBmps[key] = new CacheMapManager.CacheItem { Key = key, BitmapImage = bitmapImage };
                            preImage.Dispose();
                        }
                        else
                            bitmapImage = CacheBmps[key].BitmapImage;
                        image.Source = bitmapImage;

                        this.textPage.Text = string.Format("{0}/{1}", this.pdfrender.CurrentPage + 1, this.pdfrender.PageCount);
                        this.MasterScrollViewer.ScrollToVerticalOffset(preHeight - e.ViewportHeight + VerticalOffset);
                    }
                }
        }

        /// <summary>
        /// Page stitching is only active while the pointer is over the viewer.
        /// </summary>
        private void MasterScrollViewer_MouseEnter(object sender, MouseEventArgs e)
        {
            enableScroll = true;
        }

        private void MasterScrollViewer_MouseLeave(object sender, MouseEventArgs e)
        {
            enableScroll = false;
        } 
        #endregion

        /// <summary>
        /// Releases only the image cache; the renderer is closed in ProcessExit or when Open
        /// replaces it.
        /// </summary>
        public void Dispose()
        {
            CacheBmps.Dispose();
        }

        #region 导出所有图片
        /// <summary>
        /// The progress window is given the page count and calls ExportAllImage step by step, owned
        /// by the active window.
        /// </summary>
        private void CExportAllImage_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            WindowProgressBar win = new WindowProgressBar();
            win.Init(this.pdfrender.PageCount, ExportAllImage);
            win.Owner = Owner;
            win.ShowDialog();
        }

        /// <summary>
        /// Creates Pictures\WpfPdfReader and the per-document subfolder if needed, and returns the
        /// subfolder.
        /// </summary>
        string GetSaveFileFolder()
        {
            string fileFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            string toolFolder = System.IO.Path.Combine(fileFolder, "WpfPdfReader");
            if (!Directory.Exists(toolFolder))
                Directory.CreateDirectory(toolFolder);

            string fileName = System.IO.Path.Combine(toolFolder,
                Path.GetFileNameWithoutExtension(FileName));
            if (!Directory.Exists(fileName))
                Directory.CreateDirectory(fileName);

            return fileName;
        }

        /// <summary>
        /// Expects state to count up from 0. State 0 rewinds to the first page, saves it and
        /// advances. Middle steps save the current page and advance, and the final step saves
        /// without advancing and reports the folder. With 3 pages, states 0, 1 and 2 write 1.png,
        /// 2.png and 3.png. SetImage is never called, so the renderer ends on the last page while
        /// the screen still shows the earlier image.
        /// </summary>
        private void ExportAllImage(int state, Action<string> updateStatusfunc)
        {
            updateStatusfunc(string.Format("正在导出第 {0} 页  {1}", state + 1, DateTime.Now.ToString()));
            string fileName;
            string filePath;
            if (state == 0)
            {
                pdfrender.GotoFirstPage();
                fileName = GetSaveFileFolder();
                filePath = System.IO.Path.Combine(fileName, string.Format("{0}.png", pdfrender.CurrentPage + 1));
                pdfrender.CurrentPageBitmap.Save(filePath);
                pdfrender.GotoNextPage();
            }
            else if (state < pdfrender.PageCount - 1)
            {
                fileName = GetSaveFileFolder();
                filePath = System.IO.Path.Combine(fileName, string.Format("{0}.png", pdfrender.CurrentPage + 1));
                pdfrender.CurrentPageBitmap.Save(filePath);
                pdfrender.GotoNextPage();
            }
            else
            {
                fileName = GetSaveFileFolder();
                filePath = System.IO.Path.Combine(fileName, string.Format("{0}.png", pdfrender.CurrentPage + 1));
                pdfrender.CurrentPageBitmap.Save(filePath);

                MessageBox.Show("图片保存在\n" + fileName + "\n", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Exporting all pages has the same availability rule as exporting one page.
        /// </summary>
        private void CExportAllImage_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (View == ViewType.ReadView)
                e.CanExecute = !(pdfrender == null || pdfrender.CurrentPageBitmap == null);
            else
                e.CanExecute = false;
        } 
        #endregion

    }
}
