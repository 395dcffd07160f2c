/*
 * Hosts the settings view model as a dependency property, so it can be assigned or bound. The
 * code-behind adds no logic beyond loading the markup in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class PowerMicSettingsControl : UserControl
  {
    /// <summary>
    /// Empty metadata means the view model is null until it is set.
    /// </summary>
    public static readonly DependencyProperty PowerMicSettingsViewModelProperty = DependencyProperty.Register(nameof(PowerMicSettingsViewModel), typeof(PowerMicSettingsViewModel), typeof(PowerMicSettingsControl), new PropertyMetadata());

    public PowerMicSettingsViewModel PowerMicSettingsViewModel
    {
      get
      {
        return (PowerMicSettingsViewModel)GetValue(PowerMicSettingsViewModelProperty);
      }

      set
      {
        SetValue(PowerMicSettingsViewModelProperty, value);
      }
    }

    public PowerMicSettingsControl()
    {
      InitializeComponent();
    }
  }
}
