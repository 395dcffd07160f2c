/*
 * Shows the schedule list and keeps its sort order in step with the RecordingControllerViewModel
 * it is given. When that property changes, the control unsubscribes from the old view model and
 * subscribes to the new one. From then on, changes to SelectedScheduleSort or
 * FilteredScheduleDictations rebuild the list's SortDescriptions, and loading the control does the
 * same. Clicks on a text block or an ellipse run the view model's ToggleScheduleView command, and
 * exceptions in these handlers are swallowed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using Solridex.InSync.Windows.Recording.ViewModels;
using Solridex.InSync.Common;

namespace Solridex.InSync.Windows.Recording.Controls
{
	/// <summary>
	/// Interaction logic for ScheduleControl.xaml
	/// </summary>
	public partial class ScheduleControl : UserControl
	{
		public ScheduleControl()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty RecordingControllerProperty = DependencyProperty.Register("RecordingController", typeof(RecordingControllerViewModel), typeof(ScheduleControl), new PropertyMetadata(null));
		public RecordingControllerViewModel RecordingController
		{
			get { return (RecordingControllerViewModel)GetValue(RecordingControllerProperty); }
			set { SetValue(RecordingControllerProperty, value); }
		}

		/// <summary>
		/// Base is called first so normal dependency property handling still happens. Swapping
		/// subscriptions here keeps only the current view model wired, so a replaced one can no
		/// longer trigger sorting.
		/// </summary>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == RecordingControllerProperty)
			{
				var oldValue = e.OldValue as INotifyPropertyChanged;
				if (oldValue != null) { oldValue.PropertyChanged -= RecordingControllerViewModel_PropertyChanged; }

				var newValue = e.NewValue as INotifyPropertyChanged;
				if (newValue != null) { newValue.PropertyChanged += RecordingControllerViewModel_PropertyChanged; }
			}
		}

		private void RecordingControllerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				// Only these two property names lead to re-sorting; any other change on the view
				// model is ignored.
				if (e.PropertyName == "SelectedScheduleSort" || e.PropertyName == "FilteredScheduleDictations")
				{
					UpdateScheduleSort();
				}
			}
			catch { }
		}
		/// <summary>
		/// Clearing first keeps descriptions from piling up across calls. Without a view model it
		/// falls back to StartTime, which has no case of its own and so lands in default, sorting
		/// by Appointment.AppointmentDate.
		/// </summary>
		private void UpdateScheduleSort()
		{
			ScheduleListBox.Items.SortDescriptions.Clear();
			switch (RecordingController == null ? ScheduleSort.StartTime : RecordingController.SelectedScheduleSort)
			{
				// Two keys give a tie-break. Entries with equal first names are ordered by last
				// name, so "A B" comes before "A C".
				case ScheduleSort.PatientName_FirstName:
					ScheduleListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Patient.Name.First", System.ComponentModel.ListSortDirection.Ascending));
					ScheduleListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Patient.Name.Last", System.ComponentModel.ListSortDirection.Ascending));
					break;
				case ScheduleSort.PatientName_LastName:
					ScheduleListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Patient.Name.Last", System.ComponentModel.ListSortDirection.Ascending));
					ScheduleListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Patient.Name.First", System.ComponentModel.ListSortDirection.Ascending));
					break;
				// A single key on the full name string, with no tie-break.
				case ScheduleSort.PatientName_FullName:
					ScheduleListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Patient.Name.FullName", System.ComponentModel.ListSortDirection.Ascending));
					break;
				default:
					ScheduleListBox.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Appointment.AppointmentDate", System.ComponentModel.ListSortDirection.Ascending));
					break;
			}
		}

		/// <summary>
		/// If RecordingController is null, the resulting exception is caught and the click does
		/// nothing.
		/// </summary>
		private void TextBlock_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
		{
			try { RecordingController.ToggleScheduleView.Execute(null); }
			catch { }
		}

		private void Ellipse_MouseLeftButtonUp_1(object sender, MouseButtonEventArgs e)
		{
			try { RecordingController.ToggleScheduleView.Execute(null); }
			catch { }
		}

		/// <summary>
		/// Applies the sort once the list exists, which covers a view model whose sort was already
		/// chosen before this control subscribed.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			try { UpdateScheduleSort(); }
			catch (Exception) { }
		}
	}
}
