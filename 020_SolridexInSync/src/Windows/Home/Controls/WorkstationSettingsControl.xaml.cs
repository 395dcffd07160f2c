/*
 * A user control whose workstation settings view model is a dependency property, so a parent
 * window can bind it. The registration sets no default and no change callback, so a new value only
 * flows to the bindings inside the control's markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class WorkstationSettingsControl : UserControl
  {
    public static readonly DependencyProperty WorkstationSettingsViewModelProperty = DependencyProperty.Register(nameof(WorkstationSettingsViewModel), typeof(WorkstationSettingsViewModel), typeof(WorkstationSettingsControl), new PropertyMetadata());

    public WorkstationSettingsViewModel WorkstationSettingsViewModel
    {
      get
      {
        return (WorkstationSettingsViewModel)GetValue(WorkstationSettingsViewModelProperty);
      }

      set
      {
        SetValue(WorkstationSettingsViewModelProperty, value);
      }
    }

    public WorkstationSettingsControl()
    {
      InitializeComponent();
    }
  }
}
