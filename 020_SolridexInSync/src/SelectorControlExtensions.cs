using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Solridex.InSync;
namespace Solridex.InSync
{
    public static class SelectorControlExtensions
    {
        /// <summary>
        /// Sets the focus on the first item in the selector.
        /// </summary>
        /// <param name="selector">The selector.</param>
        /// <returns>Task.</returns>
        public static async Task SetFocusToFirstItemAsync(this Selector selector)
        {
            // A null item makes the lookup below fall through to ContainerFromIndex(0).
            await selector.SetFocusToItemAsync(null);
        }

        /// <summary>
        /// Sets the focus on the item in the selector.
        /// </summary>
        /// <param name="selector">The selector.</param>
        /// <param name="item">The item.</param>
        /// <returns>Task.</returns>
        public static async Task SetFocusToItemAsync(this Selector selector, object item)
        {
            // ScrollIntoView and UpdateLayout make the grid generate a row for the item first. A
            // virtualized row that is off screen has no container, and ContainerFromItem would
            // return null.
            if (selector is DataGrid)
            {
                var dataGrid = selector as DataGrid;
                if (item != null)
                {
                    dataGrid.ScrollIntoView(item);
                }
                else if (dataGrid.Items.Count > 0)
                {
                    dataGrid.ScrollIntoView(dataGrid.Items[0]);
                }
                dataGrid.UpdateLayout();
            }

            // Focus on the grid itself.
            await selector.Dispatcher.InvokeAsync(() =>
            {
                selector.Focus();
                Keyboard.Focus(selector);
            });

            // Focus on the first row or cell.
            await selector.Dispatcher.InvokeAsync(() =>
            {
                Control container;
                if (item != null)
                {
                    container = (Control)selector.ItemContainerGenerator.ContainerFromItem(item);
                    // If the item has no container, for example because it is not in the list,
                    // focus falls back to the first row.
                    if (container == null)
                    {
                        container = (Control)selector.ItemContainerGenerator.ContainerFromIndex(0);
                    }
                }
                else
                {
                    container = (Control)selector.ItemContainerGenerator.ContainerFromIndex(0);
                }

                // With an empty list, or no generated container, focus stays on the selector
                // itself.
                if (container == null)
                {
                    return;
                }

                if (container is DataGridRow)
                {
                    // The DataGrid throws an exception if the user tries to focus on DataGridRows.  So find the first
                    // cell and focus that.
                    var firstDataGridCell = (container as DataGridRow).GetChildrenOfType<DataGridCell>().FirstOrDefault();
                    if (firstDataGridCell != null)
                    {
                        firstDataGridCell.Focus();
                        Keyboard.Focus(firstDataGridCell);
                    }
                }
                else
                {
                    container.Focus();
                    Keyboard.Focus(container);
                }
            });

        }
    }
}
