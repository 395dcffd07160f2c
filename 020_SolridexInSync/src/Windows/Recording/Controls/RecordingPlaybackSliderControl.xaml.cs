/*
 * Wraps the playback position slider and raises the two-way DragStarted flag while the user moves
 * it by mouse or keyboard, so a bound view model can tell user seeking from ordinary position
 * updates. RecordingPosition also binds two-way by default, and RecordingDuration binds one-way.
 * Every handler funnels into StartDrag or StopDrag and swallows any exception.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Solridex.InSync.Windows.Recording.Controls
{
	/// <summary>
	/// Interaction logic for RecordingPlaybackSliderControl.xaml
	/// </summary>
	public partial class RecordingPlaybackSliderControl : UserControl
	{
		public RecordingPlaybackSliderControl()
		{
			InitializeComponent();

			// Passing true for handledEventsToo makes these handlers run even when the slider or
			// its thumb has already marked the event handled. A plain XAML handler would miss such
			// events.
			recordingPositionSlider.AddHandler(PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(recordingPositionSlider_PreviewMouseLeftButtonDown), true);
			recordingPositionSlider.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(recordingPositionSlider_PreviewMouseLeftButtonUp), true);
			recordingPositionSlider.AddHandler(PreviewKeyUpEvent, new KeyEventHandler(recordingPositionSlider_PreviewKeyUp), true);
			recordingPositionSlider.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(recordingPositionSlider_PreviewKeyDown), true);
		}

		#region Dependency Properties

		/// <summary>
		/// BindsTwoWayByDefault lets a XAML binding push the flag back to its source without
		/// stating a Mode.
		/// </summary>
		public static readonly DependencyProperty DragStartedProperty = DependencyProperty.Register("DragStarted", typeof(bool), typeof(RecordingPlaybackSliderControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public bool DragStarted
		{
			get { return (bool)GetValue(DragStartedProperty); }
			set { SetValue(DragStartedProperty, value); }
		}

		/// <summary>
		/// Two-way by default with TimeSpan.Zero as the start value, so dragging can write the new
		/// position back to the bound source.
		/// </summary>
		public static readonly DependencyProperty RecordingPositionProperty = DependencyProperty.Register("RecordingPosition", typeof(TimeSpan), typeof(RecordingPlaybackSliderControl), new FrameworkPropertyMetadata(TimeSpan.Zero, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public TimeSpan RecordingPosition
		{
			get { return (TimeSpan)GetValue(RecordingPositionProperty); }
			set { SetValue(RecordingPositionProperty, value); }
		}

		/// <summary>
		/// Registered without metadata, so the default is TimeSpan's zero and bindings are one-way
		/// unless a binding says otherwise.
		/// </summary>
		public static readonly DependencyProperty RecordingDurationProperty = DependencyProperty.Register("RecordingDuration", typeof(TimeSpan), typeof(RecordingPlaybackSliderControl));
		public TimeSpan RecordingDuration
		{
			get { return (TimeSpan)GetValue(RecordingDurationProperty); }
			set { SetValue(RecordingDurationProperty, value); }
		}

		#endregion

		#region Event Handlers

		private void StartDrag()
		{
			DragStarted = true;
		}

		private void StopDrag()
		{
			DragStarted = false;
		}

		/// <summary>
		/// Thumb drags can overlap the preview mouse handlers. Setting the flag to the value it
		/// already holds raises no property change in WPF, so the overlap is harmless.
		/// </summary>
		private void recordingPositionSlider_DragStarted(object sender, DragStartedEventArgs e)
		{
			try { StartDrag(); }
			catch { }
		}
		private void recordingPositionSlider_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			try { StopDrag(); }
			catch { }
		}
		/// <summary>
		/// Only keys that move a slider's value start a drag. Tab or letter keys leave the flag as
		/// it is.
		/// </summary>
		private void recordingPositionSlider_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				var tracked = false;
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
						tracked = true;
						break;
				}

				if (tracked) { StartDrag(); }
			}
			catch { }
		}
		/// <summary>
		/// Any key release clears the flag, whether or not that key was the one that set it.
		/// </summary>
		private void recordingPositionSlider_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			try { StopDrag(); }
			catch { }
		}
		private void recordingPositionSlider_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try { StartDrag(); }
			catch { }
		}
		private void recordingPositionSlider_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			try { StopDrag(); }
			catch { }
		}

		#endregion

	}
}
