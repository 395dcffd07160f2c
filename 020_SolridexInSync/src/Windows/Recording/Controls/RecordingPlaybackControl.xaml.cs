/*
 * Tracks whether the user is currently moving the playback position slider, by setting
 * RecordingController.DragStarted to true when mouse or navigation-key input starts and false when
 * it ends. The preview handlers are attached in code so they run even when the slider has already
 * handled the event. Every handler swallows exceptions, including those from a RecordingController
 * that is not yet set, so input processing carries on.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Recording.Controls
{
    /// <summary>
    /// Interaction logic for RecordingPlaybackControl.xaml
    /// </summary>
    public partial class RecordingPlaybackControl : UserControl
    {
        /// <summary>
        /// Registered without default metadata, so the value is null until it is bound or assigned.
        /// </summary>
        public static readonly DependencyProperty RecordingControllerProperty =
            DependencyProperty.Register("RecordingController",
            typeof(RecordingControllerViewModel),
            typeof(RecordingPlaybackControl));

        public RecordingControllerViewModel RecordingController
        {
            get { return (RecordingControllerViewModel)this.GetValue(RecordingControllerProperty); }
            set { this.SetValue(RecordingControllerProperty, value); }
        }

        public RecordingPlaybackControl()
        {
            this.InitializeComponent();

            // The final true argument makes WPF invoke these handlers even for events another
            // handler has already marked as handled.
            this.recordingPositionSlider.AddHandler(Slider.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(recordingPositionSlider_PreviewMouseLeftButtonDown), true);
            this.recordingPositionSlider.AddHandler(Slider.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(recordingPositionSlider_PreviewMouseLeftButtonUp), true);
            this.recordingPositionSlider.AddHandler(Slider.PreviewKeyUpEvent, new KeyEventHandler(recordingPositionSlider_PreviewKeyUp), true);
            this.recordingPositionSlider.AddHandler(Slider.PreviewKeyDownEvent, new KeyEventHandler(recordingPositionSlider_PreviewKeyDown), true);            
        }

        /// <summary>
        /// Only sets a flag, so repeated calls from both the mouse and the thumb drag events are
        /// harmless.
        /// </summary>
        void StartDrag()
        {
            this.RecordingController.DragStarted = true;
        }

        void StopDrag()
        {
            this.RecordingController.DragStarted = false;
        }

        /// <summary>
        /// Thumb drags and the preview mouse handlers may both fire for one gesture; both paths
        /// write the same flag value.
        /// </summary>
        private void recordingPositionSlider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            try
            {
                StartDrag();
            }
            catch
            {              
            }
        }

        private void recordingPositionSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                StopDrag();
            }
            catch
            {               
            }
        }

        private void recordingPositionSlider_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Only keys that move a slider's value start a drag; Tab, letters and similar keys
                // leave the flag unchanged.
                switch (e.Key)
                {
                    case Key.Up:
                    case Key.Down:
                    case Key.Left:
                    case Key.Right:
                    case Key.PageUp:
                    case Key.PageDown:
                    case Key.End:
                    case Key.Home:

                        StartDrag();
                        break;
                }
            }
            catch
            {     
            }
        }

        private void recordingPositionSlider_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Runs for any key, not just navigation keys, so releasing Tab also sets
                // DragStarted to false.
                StopDrag();
            }
            catch
            {    
            }
        }

        private void recordingPositionSlider_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Fires for a press anywhere on the slider, including the track, not just the
                // thumb.
                StartDrag();
            }
            catch
            {    
            }
        }

        private void recordingPositionSlider_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Clears the flag on release whether or not the position changed.
                StopDrag();
            }
            catch
            {    
            }
        }
    }
}
