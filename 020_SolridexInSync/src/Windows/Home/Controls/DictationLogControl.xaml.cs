/*
 * Wraps a data grid in a WPF user control that exposes a DictationLogViewModel as a dependency
 * property. It forwards the saving and restoring of grid settings to that grid. Callers pass in a
 * DataGridSettings object, and the control only delegates, so the grid's own methods decide what
 * is stored.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Common;
using Solridex.InSync.Subsystems.Preferences;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
    /// <summary>
    /// Interaction logic for DictationLogControl.xaml
    /// </summary>
    public partial class DictationLogControl : UserControl
    {
        #region DictationLogViewModel
        public static readonly DependencyProperty DictationLogViewModelProperty =
            DependencyProperty.Register("DictationLogViewModel",
                typeof(DictationLogViewModel), typeof(DictationLogControl));
        public DictationLogViewModel DictationLogViewModel
        {
            get { return (DictationLogViewModel)GetValue(DictationLogViewModelProperty); }
            set { SetValue(DictationLogViewModelProperty, value); }
        }
        #endregion

        public DictationLogControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Relies on dataGrid having been assigned by InitializeComponent in the constructor, so it
        /// works on any constructed instance.
        /// </summary>
        public void RestoreDataGridSettings(DataGridSettings dataGridSettings)
        {
            this.dataGrid.RestoreDataGridSettings(dataGridSettings);
        }

        public void StoreDataGridSettings(DataGridSettings dataGridSettings)
        {
            this.dataGrid.StoreDataGridSettings(dataGridSettings);
        }
    }
}
