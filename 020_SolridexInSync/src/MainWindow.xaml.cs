/*
 * Hides the WPF window and removes it from the taskbar as soon as its native window handle is
 * created, so the window exists without being shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // This runs after the native window exists, which is why hiding happens here and not
            // in the constructor.
            this.Hide();
            this.ShowInTaskbar = false;
        }
    }
}
