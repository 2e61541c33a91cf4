/*
 * A window whose only code closes it when the OK button is released.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfPdfReader
{
    /// <summary>
    /// WindowAbout.xaml 的交互逻辑
    /// </summary>
    public partial class WindowAbout : Window
    {
        public WindowAbout()
        {
            InitializeComponent();
        }

        private void btnOk_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
