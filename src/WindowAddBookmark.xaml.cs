/*
 * Dialog that asks for a bookmark name and an optional note. The OK button is enabled only when
 * the trimmed name is non-empty. Both buttons set DialogResult and close, so the caller reads
 * BookMarkName and Note after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace WpfPdfReader
{
    /// <summary>
    /// WindowAddBookmark.xaml 的交互逻辑
    /// </summary>
    public partial class WindowAddBookmark : Window
    {
        public WindowAddBookmark()
        {
            InitializeComponent();
            bookMarkName.Focus();
        }

        private void btnOk_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public string BookMarkName
        { get { return bookMarkName.Text.Trim(); } }

        public string Note
        { get { return note.Text.Trim(); } }

        private void bookMarkName_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only input counts as empty, which matches the trimmed value that
            // BookMarkName returns.
            btnOk.IsEnabled = !string.IsNullOrEmpty(bookMarkName.Text.Trim());
        }
    }
}
