/*
 * User control that swaps its Background between two brushes: PressedBackground while a mouse
 * button is down, and NormalBackground on release, when the pointer leaves and when the control
 * loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfPdfReader
{
    /// <summary>
    /// LabMainButtonControl.xaml 的交互逻辑
    /// </summary>
    public partial class LabMainButtonControl : UserControl
    {
        public static readonly DependencyProperty NormalBackgroundProperty;
        public static readonly DependencyProperty PressedBackgroundProperty;

        /// <summary>
        /// Both brushes are registered as dependency properties with no default value, so each is
        /// null until set.
        /// </summary>
        static LabMainButtonControl()
        {
            NormalBackgroundProperty = DependencyProperty.Register("NormalBackground", typeof(Brush), typeof(LabMainButtonControl));
            PressedBackgroundProperty = DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(LabMainButtonControl));
        }

        public LabMainButtonControl()
        {
            InitializeComponent();
        }

        public Brush NormalBackground
        {
            get { return this.GetValue(NormalBackgroundProperty) as Brush; }
            // Setting either brush in code also shows it at once; XAML and bindings set the
            // dependency property directly and skip this setter, which is why the Loaded handler
            // applies NormalBackground.
            set
            {
                this.SetValue(NormalBackgroundProperty, value);
                this.Background = value;
            }
        }

        public Brush PressedBackground
        {
            get { return this.GetValue(PressedBackgroundProperty) as Brush; }
            set
            {
                this.SetValue(PressedBackgroundProperty, value);
                this.Background = value;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            this.Background = PressedBackground;
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            this.Background = NormalBackground;
            base.OnMouseUp(e);
        }

        /// <summary>
        /// A button released outside gets no mouse-up, so the pressed brush goes when the pointer
        /// leaves.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            this.Background = NormalBackground;
            base.OnMouseLeave(e);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.Background = NormalBackground;
        }
    }
}
