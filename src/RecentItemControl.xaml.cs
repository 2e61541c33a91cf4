/*
 * Shows the recent-file list by binding to a FileItemViewModelCollection that the control creates
 * itself. Adding files and bookmarks, looking them up and saving are all passed straight to that
 * collection. Picking an entry raises ItemSelectionChanged with that entry, and releasing the open
 * button raises Open.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WpfPdfReader
{
    /// <summary>
    /// RecentItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class RecentItemControl : UserControl
    {
        public event EventHandler<FileItemSelectionChangedEventArgs> ItemSelectionChanged;
        public event RoutedEventHandler Open;

        /// <summary>
        /// Created with the control and set as its DataContext, so the XAML bindings and these
        /// methods work on the same list.
        /// </summary>
        private FileItemViewModelCollection collection = new FileItemViewModelCollection();

        public RecentItemControl()
        {
            InitializeComponent();
            this.DataContext = collection;
        }

        public bool HasItem
        {
            get { return collection.ItemCollection.Count > 0; }
        }

        /// <summary>
        /// A freshly opened file is recorded at page 0, with its title image and no last-page
        /// image.
        /// </summary>
        public void AddFileItem(string fileName, Bitmap titlePage)
        {
            collection.Add(fileName, 0, titlePage, null);
        }

        /// <summary>
        /// Records the page reached, with an image of that page and no title image.
        /// </summary>
        public void AddFileItem(string fileName, int page, Bitmap lastPage)
        {
            collection.Add(fileName, page, null, lastPage);
        }

        public void Serialize()
        {
            collection.Serialize();
        }

        public FileItemViewModel FindItem(string fileName)
        {
            return collection.FindItem(fileName);
        }

        public void AddBookMark(string fileName, string bookMarkName, int page, Bitmap pageBmp, string note)
        {
            collection.AddBookMark(fileName, bookMarkName, page, pageBmp, note);
        }

        public List<BookMark> GetBookMarks(string fileName)
        {
            return collection.GetBookMarks(fileName);
        }

        /// <summary>
        /// The selection is cleared after each pick, so the same item can be picked again.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FileItemViewModel item = listBox.SelectedItem as FileItemViewModel;
            // Setting SelectedIndex to -1 at the end raises this handler again with no selected
            // item; this return ends that second call.
            if (item == null)
                return;
            // Raising an event that has no handlers attached would throw NullReferenceException,
            // so the event is checked first.
            if (ItemSelectionChanged != null)
                ItemSelectionChanged(this, new FileItemSelectionChangedEventArgs(item));
            listBox.SelectedIndex = -1;
        }

        private void btnOpen_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (Open != null)
                Open(this, e);
        }

        /// <summary>
        /// 选中的文件
        /// </summary>
        public class FileItemSelectionChangedEventArgs : EventArgs
        {
            public FileItemViewModel Item { get; private set; }

            public FileItemSelectionChangedEventArgs(FileItemViewModel item)
            {
                this.Item = item;
            }
        }
    }
}
