/*
 * Holds a data grid's saved layout: a list of per-column settings plus the sort column Id and sort
 * direction.
 */
using System.Collections.Generic;

namespace Solridex.InSync.Subsystems.Preferences
{
    public class DataGridSettings
    {
        #region Constructors

        public DataGridSettings()
        {
            // Starts Columns as an empty list so callers can add to it at once; the public setter
            // can still replace it with null.
            Columns = new List<DataGridColumnSettings>();
        }

        #endregion Constructors

        #region Properties

        public List<DataGridColumnSettings> Columns { get; set; }
        
        public string SortColumnId { get; set; }

        public bool IsSortDescending { get; set; }

        #endregion Properties
    }
}
