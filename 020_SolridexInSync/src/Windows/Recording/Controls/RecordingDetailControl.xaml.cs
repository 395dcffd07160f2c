/*
 * Code-behind that turns mouse and key input on the recording detail view into calls on the bound
 * recording controller and edits to its current dictation's appointment date. Every handler
 * swallows exceptions, so a missing controller or command fails silently.
 */
using System;
using System.Collections.Generic;

using System.Windows.Input;
using System.Windows.Controls;

using Solridex.InSync.ViewModels;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording.Controls
{
    /// <summary>
    /// Interaction logic for RecordingDetailControl.xaml
    /// </summary>
    public partial class RecordingDetailControl : UserControl
    {
        /// <summary>
        /// Defaults to null. Until it is set, each command call below throws and is silently
        /// caught.
        /// </summary>
        public static readonly System.Windows.DependencyProperty RecordingControllerProperty = System.Windows.DependencyProperty.Register(nameof(RecordingController), typeof(RecordingControllerViewModel), typeof(RecordingDetailControl), new System.Windows.PropertyMetadata(null));
        public RecordingControllerViewModel RecordingController
        {
            get => (RecordingControllerViewModel)this.GetValue(RecordingControllerProperty);
            set => this.SetValue(RecordingControllerProperty, value);
        }

        public RecordingDetailControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A double click on the list runs the controller's view-transcription command with no
        /// parameter.
        /// </summary>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.RecordingController.ViewTranscription.Execute(null);
            }
            catch
            { }
        }

        /// <summary>
        /// Plus or minus moves the appointment date one day from its current value, or from today
        /// when it is empty. For example, an empty date and plus gives tomorrow. T sets it to
        /// today. Handled keeps the key from reaching the date text box; other keys pass through
        /// unchanged.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (this.RecordingController?.CurrentDictation is RecordedDictationViewModel dictation)
                {
                    if (e.Key == Key.Add || e.Key == Key.OemPlus)
                    {
                        dictation.AppointmentDate = dictation.AppointmentDate.GetValueOrDefault(DateTime.Today).AddDays(1);
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
                    {
                        dictation.AppointmentDate = dictation.AppointmentDate.GetValueOrDefault(DateTime.Today).AddDays(-1);
                        e.Handled = true;
                    }
                    else if (e.Key == Key.T)
                    {
                        dictation.AppointmentDate = DateTime.Today;
                        e.Handled = true;
                    }
                }
                else
                {
                    // Without a current dictation the key is left to the date picker's normal
                    // handling.
                    e.Handled = false;
                }
            }
            catch
            { }
        }


        /// <summary>
        /// Handling the preview release also suppresses the bubbling MouseLeftButtonUp for ordinary
        /// handlers, so the item's usual release processing is skipped after the favorite toggle.
        /// </summary>
        private void ComboBoxItem_PreviewMouseLeftButtonUp_DocumentTypes(object? sender, MouseButtonEventArgs e)
        {
            try
            {
                this.RecordingController.ToggleFavoriteDocumentTypes.Execute(null);
                e.Handled = true;
            }
            catch
            { }
        }
        /// <summary>
        /// Same pattern as the document-types handler, but toggles favorite locations.
        /// </summary>
        private void ComboBoxItem_PreviewMouseLeftButtonUp_Locations(object? sender, MouseButtonEventArgs e)
        {
            try
            {
                this.RecordingController.ToggleFavoriteLocations.Execute(null);
                e.Handled = true;
            }
            catch
            { }
        }
    }
}
