using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solridex.WpfPatterns.AttachedProperties.BehaviorData
{
    /// <summary>
    /// State for the row-click gesture. A press followed by a release on a row, with no drag in
    /// between, runs the grid's RowClick command.
    /// </summary>
    internal class DataGridBehaviorData
    {
        #region Properties
        public DataGrid dataGrid;
        public bool IsUsingRowClickBehavior;
        /// <summary>
        /// True only between a left-button press on a row and either the release or the detection
        /// of a drag.
        /// </summary>
        public bool IsRecognizingRowClickGesture;
        public Point RowClickMouseDownPoint;
        #endregion

        #region Event Handlers

        public void DataGridRow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any other button cancels a gesture that is in progress.
            if(e.ChangedButton != MouseButton.Left)
            {
                IsRecognizingRowClickGesture = false;
                return;
            }

            // MouseLeftButtonDown was raized on a DataGridRow, sender must be a DataGridRow.
            var dataGridRow = sender as FrameworkElement;
            if(dataGridRow == null)
            {
                IsRecognizingRowClickGesture = false;
                return;
            }

            // Start recognizing mouse behavior to launch row click command.
            IsRecognizingRowClickGesture = true;
            // Stored relative to the row, so scrolling does not shift the reference point.
            RowClickMouseDownPoint = e.GetPosition(dataGridRow);
        }
        public void DataGridRow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if(!IsRecognizingRowClickGesture)
                return;

            // MouseMove was raized on a DataGridRow, sender must be a DataGridRow.
            var dataGridRow = sender as FrameworkElement;
            if(dataGridRow == null)
            {
                IsRecognizingRowClickGesture = false;
                return;
            }

            // Distance used to determine if user is dragging the mouse.
            const double dragThreshold = 10.0;

            var vectorFromStartMouseDown = Point.Subtract(e.GetPosition(dataGridRow), RowClickMouseDownPoint);
            // Squared lengths avoid a square root. A threshold of 10 gives a limit of 100, so a
            // move of (6, 8) with squared length 100 is still a click, while (8, 8) with squared
            // length 128 counts as a drag.
            var mouseHasMoved = vectorFromStartMouseDown.LengthSquared > (dragThreshold * dragThreshold);

            // Stop recognizing mouse behavior to launch row click command.
            if(mouseHasMoved)
            {
                IsRecognizingRowClickGesture = false;
                return;
            }
        }
        public void DataGridRow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The flag is not reset here, so a release with no new press does nothing only because
            // a press always sets the flag again first.
            if(!IsRecognizingRowClickGesture)
                return;

            // MouseLeftButtonUp was raized on a DataGridRow, sender must be a DataGridRow.
            var dataGridRow = sender as FrameworkElement;
            if(dataGridRow == null)
            {
                IsRecognizingRowClickGesture = false;
                return;
            }

            // Fire the row click command with the item as parameter.
            var rowClickCommand = DataGridBehaviors.GetRowClick(dataGrid);
            if(rowClickCommand != null)
            {
                var selectedItem = dataGridRow.DataContext;

                {
                    // Use the routed version of the command if defined.
                    var routedCommand = rowClickCommand as RoutedCommand;
                    if(routedCommand != null)
                    {
                        // The row is the command target, so CommandBindings on the row and its
                        // ancestors handle the command.
                        routedCommand.Execute(selectedItem, dataGridRow);
                        return;
                    }
                }

                // Otherwise, expect it to be a normal command and call it directly.
                rowClickCommand.Execute(selectedItem);
            }
        }
        #endregion
    }
}
