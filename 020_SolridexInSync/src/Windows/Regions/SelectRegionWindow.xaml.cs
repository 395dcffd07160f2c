/*
 * Window for choosing a region, backed by a SelectRegionViewModel dependency property. When it
 * closes before the view model is done, it marks the selection as finished with no server. A
 * Ctrl+Alt left click on a text block runs the view model's command for hidden options.
 */
using Solridex.InSync.Windows.Regions.ViewModels;
using System;
using System.Windows;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Regions
{
    public partial class SelectRegionWindow : Window
    {
        /// <summary>
        /// The property is stored under the field SelectEndpointViewModelProperty, registered with
        /// the name "SelectRegionViewModel".
        /// </summary>
        public SelectRegionViewModel SelectRegionViewModel { get => (SelectRegionViewModel)GetValue(SelectEndpointViewModelProperty); set => SetValue(SelectEndpointViewModelProperty, value); }

        public static readonly DependencyProperty SelectEndpointViewModelProperty = DependencyProperty.Register("SelectRegionViewModel", typeof(SelectRegionViewModel), typeof(SelectRegionWindow), new PropertyMetadata(null));

        public SelectRegionWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Closing without a choice clears Server before setting IsDone, so anything waiting
            // for completion sees a null server.
            if (!SelectRegionViewModel.IsDone)
            {
                SelectRegionViewModel.Server = null;
                SelectRegionViewModel.IsDone = true;
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Both an Alt key and a Ctrl key must be held; otherwise the click is ignored.
            if (!Keyboard.IsKeyDown(Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt))
            {
                return;
            }

            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return;
            }

            ICommand command = SelectRegionViewModel?.ShowHiddenOptionsCommand;
            // The command is run only if the view model exists, exposes a command, and that
            // command allows execution with this window as the parameter.
            if (command == null || !command.CanExecute(this))
            {
                return;
            }

            command.Execute(this);
        }
    }
}
