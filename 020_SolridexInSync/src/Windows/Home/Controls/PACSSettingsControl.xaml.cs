/*
 * A user control that exposes its settings view model as a dependency property, so a parent can
 * bind it. The metadata has no default value and no change callback, so setting the property only
 * updates bindings inside the control's own markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class PACSSettingsControl : UserControl
  {
    public static readonly DependencyProperty PACSSettingsViewModelProperty = DependencyProperty.Register(nameof(PACSSettingsViewModel), typeof(PACSSettingsViewModel), typeof(PACSSettingsControl), new PropertyMetadata());

    public PACSSettingsViewModel PACSSettingsViewModel
    {
      get
      {
        return (PACSSettingsViewModel)GetValue(PACSSettingsViewModelProperty);
      }

      set
      {
        SetValue(PACSSettingsViewModelProperty, value);
      }
    }

    public PACSSettingsControl()
    {
      InitializeComponent();
    }
  }
}
