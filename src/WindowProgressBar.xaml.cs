using System;
using System.Windows;
using System.Windows.Threading;

namespace WpfPdfReader
{
    /// <summary>
    /// WindowProgressBar.xaml 的交互逻辑
    /// </summary>
    public partial class WindowProgressBar : Window
    {
        private int count;
        private Action<int, Action<string>> step;

        public WindowProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// step is called with 0 to count - 1 and a function that sets the status text.
        /// </summary>
        public void Init(int count, Action<int, Action<string>> step)
        {
            this.count = count;
            this.step = step;
            progressBar.Maximum = count;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            RunStep(0);
        }

        /// <summary>
        /// Each step is posted at background priority, so the window repaints between steps.
        /// </summary>
        private void RunStep(int index)
        {
            if (index >= count)
            {
                Close();
                return;
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                step(index, text => status.Text = text);
                progressBar.Value = index + 1;
                RunStep(index + 1);
            }));
        }
    }
}
