/*
 * Asks whether to resume reading a file at its saved page, showing the file's name and the
 * one-based page number. Yes sets DialogResult to true and No sets it to false, and either then
 * closes the window. It has to be opened with ShowDialog, because setting DialogResult on a window
 * opened with Show throws InvalidOperationException.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfPdfReader
{
    /// <summary>
    /// WindowPrompt.xaml 的交互逻辑
    /// </summary>
    public partial class WindowPrompt : Window
    {
        /// <summary>
        /// item.Page is zero-based, so index 4 is shown as page 5.
        /// </summary>
        public WindowPrompt(FileItemViewModel item)
        {
            InitializeComponent();
            fileName.Text = item.Name;
            message.Text = string.Format("上次阅读到第 {0} 页，是否继续阅读？", item.Page + 1);
        }

        private void btnYes_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnNo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
