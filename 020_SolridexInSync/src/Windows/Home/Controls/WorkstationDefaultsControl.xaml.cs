/*
 * Carries the workstation defaults view model in a dependency property, so it can be assigned
 * directly or supplied through a binding. The constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class WorkstationDefaultsControl : UserControl
  {
    /// <summary>
    /// Registered without a default or a change callback, so setting it runs no code in this class.
    /// </summary>
    public static readonly DependencyProperty WorkstationDefaultsViewModelProperty = DependencyProperty.Register(nameof(WorkstationDefaultsViewModel), typeof(WorkstationDefaultsViewModel), typeof(WorkstationDefaultsControl), new PropertyMetadata());

    public WorkstationDefaultsViewModel WorkstationDefaultsViewModel
    {
      get
      {
        return (WorkstationDefaultsViewModel)GetValue(WorkstationDefaultsViewModelProperty);
      }

      set
      {
        SetValue(WorkstationDefaultsViewModelProperty, value);
      }
    }

    public WorkstationDefaultsControl()
    {
      InitializeComponent();
    }
  }

}
