/*
 * Adds row-click and cell-selection behavior to a DataGrid through two attached properties, both
 * of which install handlers by adding EventSetters to the grid's row or cell style. RowClick
 * routes row PreviewMouseLeftButtonDown, PreviewMouseMove and PreviewMouseLeftButtonUp to handlers
 * on a per-grid DataGridBehaviorData, which GetSubscription creates once and stores in a private
 * attached property. IsSelectionHackEnabled routes cell PreviewMouseLeftButtonDown to a static
 * handler that selects the clicked cell's row and focuses the cell when it is not being edited.
 * Setting either property back does not remove the setters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Solridex.WpfPatterns.AttachedProperties.BehaviorData;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class DataGridBehaviors
    {
        private static readonly DependencyProperty BehaviorDataProperty =
            DependencyProperty.RegisterAttached(
            "BehaviorData",
            typeof(DataGridBehaviorData),
            typeof(DataGridBehaviors)
            );

        private static void SetBehaviorData(DataGrid element, DataGridBehaviorData value)
        {
            element.SetValue(BehaviorDataProperty, value);
        }

        private static DataGridBehaviorData GetBehaviorData(DataGrid element)
        {
            var data = (DataGridBehaviorData)element.GetValue(BehaviorDataProperty);

            return data;
        }

        private static DataGridBehaviorData GetSubscription(DataGrid dataGrid)
        {
            var data = GetBehaviorData(dataGrid);

            if (data != null)
            {
                // if already attached
                return data;
            }

            data = new DataGridBehaviorData();
            // The row handlers are instance methods on this object, so each grid gets its own
            // handler targets together with a link back to its grid.
            data.dataGrid = dataGrid;

            SetBehaviorData(dataGrid, data);

            return data;
        }

        public static readonly DependencyProperty RowClickProperty =
            DependencyProperty.RegisterAttached(
            "RowClick",
            typeof(ICommand),
            typeof(DataGridBehaviors),
            new FrameworkPropertyMetadata(
                default(ICommand),
                OnRowClickPropertyChanged)
            );

        public static ICommand GetRowClick(DependencyObject obj)
        {
            return (ICommand)obj.GetValue(RowClickProperty);
        }

        public static void SetRowClick(DependencyObject obj, ICommand value)
        {
            obj.SetValue(RowClickProperty, value);
        }

        private static void OnRowClickPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A direct cast: attaching RowClick to anything but a DataGrid throws
            // InvalidCastException, even though the accessors accept any DependencyObject.
            var dataGrid = (DataGrid)d;
            var data = GetSubscription(dataGrid);

            // Setters are added only on the first change, so swapping or clearing the command
            // later leaves the single set of row handlers in place.
            if (!data.IsUsingRowClickBehavior)
            {
            var style = dataGrid.RowStyle;
            // With no row style, a new one is created so the setters have a place to go; an
            // existing style is kept as the base of a new style that gets the setters.
            if (style == null)
            {
                style = new Style(typeof(DataGridRow));
                dataGrid.RowStyle = style;
            }
            else
            {
                // A Style in use is sealed and cannot take new setters, so the existing style
                // becomes the base of a fresh one. For example, a row style that sets Background
                // keeps that setter and gains the three event setters.
                style = new Style(style.TargetType, style);
                dataGrid.RowStyle = style;
            }
            var setterCollection = style.Setters;

            // Preview events tunnel, so the row receives them before its cells and their content
            // do.
            setterCollection.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(data.DataGridRow_PreviewMouseLeftButtonDown)));
            setterCollection.Add(new EventSetter(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(data.DataGridRow_PreviewMouseMove)));
            setterCollection.Add(new EventSetter(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(data.DataGridRow_PreviewMouseLeftButtonUp)));

                data.IsUsingRowClickBehavior = true;
            }
        }

        public static readonly DependencyProperty IsSelectionHackEnabledProperty =
            DependencyProperty.RegisterAttached(
            "IsSelectionHackEnabled",
            typeof(bool),
            typeof(DataGridBehaviors),
            new FrameworkPropertyMetadata(
                default(bool),
                OnIsSelectionHackEnabledPropertyChanged)
            );

        public static bool GetIsSelectionHackEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsSelectionHackEnabledProperty);
        }

        public static void SetIsSelectionHackEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsSelectionHackEnabledProperty, value);
        }

        private static void OnIsSelectionHackEnabledPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dataGrid = (DataGrid)d;
            var data = GetSubscription(dataGrid);
            bool newValue = (bool)e.NewValue;
            bool oldValue = (bool)e.OldValue;

            // Acts only on a false-to-true change; setting false leaves the cell style as it is.
            if (newValue != oldValue && newValue == true)
            {
                var style = dataGrid.CellStyle;
                if (style == null)
                {
                    style = new Style(typeof(DataGridCell));
                    dataGrid.CellStyle = style;
                }
                else
                {
                    style = new Style(style.TargetType, style);
                    dataGrid.CellStyle = style;
                }

                style.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DataGridCell_PreviewMouseLeftButtonDownEvent)));
            }
        }

        private static void DataGridCell_PreviewMouseLeftButtonDownEvent(object sender, MouseButtonEventArgs e)
        {
                DataGridCell cell = sender as DataGridCell;
                // A cell in edit mode is skipped, so clicks inside its editor are left untouched
                // by this handler.
                if (!cell.IsEditing)
                {
                    DataGridRow dataGridRow;
                    // Walks up the visual tree, starting at the cell itself, to the first
                    // DataGridRow and selects it; if the root is reached first, nothing is
                    // selected.
                    for (DependencyObject i = cell; i != null; i = VisualTreeHelper.GetParent(i))
                    {
                        dataGridRow = i as DataGridRow;
                        if (dataGridRow != null)
                        {
                            dataGridRow.IsSelected = true;
                            break;
                        }
                    }

                    // Focus is given after the selection and only when the cell lacks it;
                    // e.Handled is not set, so the click still continues to the cell.
                    if (!cell.IsFocused)
                    {
                        cell.Focus();
                    }
                }
        }
    }
}
