/*
 * Pairs a column's Id with the DataGridLength that sets its width.
 */
using System.Windows.Controls;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class DataGridColumnSettings
    {
        public string Id { get; set; }
        public DataGridLength Length { get; set; }
    }
}
