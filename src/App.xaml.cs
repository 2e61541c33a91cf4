using System.Windows;

namespace WpfPdfReader
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The first argument is the PDF to open, as the installer's right-click entry passes it.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            MainWindow window = new MainWindow();
            if (e.Args.Length > 0)
                window.PdfFileName = e.Args[0];
            window.Show();
        }
    }
}
