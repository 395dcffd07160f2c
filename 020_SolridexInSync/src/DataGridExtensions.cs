/*
 * Saves and restores a DataGrid's column order, widths and sort. Columns are matched by the id
 * that Tag.GetText returns, and columns without one are left out. Store writes the columns in
 * display order and the first sort description into the settings object. Restore reads those back,
 * applying the sort first and then the widths and positions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

using Solridex.InSync.Subsystems.Preferences;
using Solridex.WpfPatterns.AttachedProperties;

namespace Solridex.InSync
{
    static public class DataGridExtensions
    {
        static public void RestoreDataGridSettings(this DataGrid dataGrid, DataGridSettings dataGridSettings)
        {
            string sortColumnId = dataGridSettings.SortColumnId;
            ListSortDirection sortColumnListSortDirection = ListSortDirection.Ascending;

            if (!String.IsNullOrEmpty(sortColumnId))
            {
                sortColumnListSortDirection = dataGridSettings.IsSortDescending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                // The sort is applied to the items only when an id was saved; otherwise the
                // direction stays Ascending and no column is marked.
                dataGrid.Items.SortDescriptions.Add(new SortDescription(sortColumnId, sortColumnListSortDirection));
            }

            Dictionary<string, DataGridColumn> map = new Dictionary<string, DataGridColumn>();
            foreach (DataGridColumn column in dataGrid.Columns)
            {
                string id = Tag.GetText(column);
                if (String.IsNullOrEmpty(id))
                    continue;

                // A later column with the same id replaces an earlier one in the map.
                map[id] = column;

                if (String.Equals(id, sortColumnId))
                {
                    // Setting the column's SortDirection shows the sort arrow in its header, which
                    // adding the SortDescription alone does not set.
                    column.SortMemberPath = sortColumnId;
                    column.SortDirection = sortColumnListSortDirection;
                    dataGrid.Items.Refresh();
                }

            }

            int insertIndex = -1;
            foreach (DataGridColumnSettings columnSettings in dataGridSettings.Columns)
            {
                string columnSettingId = columnSettings.Id;
                // insertIndex advances for every saved entry, skipped ones included, so it is the
                // saved position. Example: saved [B, A] against columns [A, B, C]: B moves from 1
                // to 0, giving [B, A, C], and A is then already at 1 and stays.
                insertIndex++;

                DataGridColumn column;
                if (String.IsNullOrEmpty(columnSettingId) || !map.TryGetValue(columnSettingId, out column))
                    continue;

                var columnIndex = dataGrid.Columns.IndexOf(column);
                if (columnIndex == -1)
                    continue;

                column.Width = columnSettings.Length;

                // The Count check keeps Move in range when more entries are saved than the grid
                // has columns.
                if (columnIndex != insertIndex && insertIndex < dataGrid.Columns.Count)
                {
                    dataGrid.Columns.Move(columnIndex, insertIndex);
                    dataGrid.Columns[insertIndex].DisplayIndex = insertIndex;
                }
            }
        }

        static public void StoreDataGridSettings(this DataGrid dataGrid, DataGridSettings dataGridSettings)
        {
            List<DataGridColumnSettings> dataGridColumnSettings = dataGridSettings.Columns;
            // The settings' own list is cleared and refilled in place, so previously saved columns
            // do not survive.
            dataGridColumnSettings.Clear();

            foreach (DataGridColumn column in dataGrid.Columns.OrderBy(i => i.DisplayIndex))
            {
                string id = Tag.GetText(column);
                if (String.IsNullOrEmpty(id))
                    continue;

                dataGridColumnSettings.Add(new DataGridColumnSettings() { Id = id, Length = column.Width });
            }

            var sortDescriptions = dataGrid.Items.SortDescriptions;
            // Only the first sort description is kept; with none, SortColumnId and
            // IsSortDescending keep their previous values.
            if (sortDescriptions != null && sortDescriptions.Count > 0)
            {
                SortDescription sortDescription = sortDescriptions[0];

                string sortColumnId = sortDescription.PropertyName;
                dataGridSettings.SortColumnId = sortColumnId;
                dataGridSettings.IsSortDescending = sortDescription.Direction == ListSortDirection.Descending;
            }
        }
    }
}
