/*
 * Holds the security settings view model in a dependency property so it can be assigned or bound.
 * It adds no behavior beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class SecuritySettingsControl : UserControl
  {
    /// <summary>
    /// With empty metadata the property reads as null until a view model is set.
    /// </summary>
    public static readonly DependencyProperty SecuritySettingsViewModelProperty = DependencyProperty.Register(nameof(SecuritySettingsViewModel), typeof(SecuritySettingsViewModel), typeof(SecuritySettingsControl), new PropertyMetadata());

    public SecuritySettingsViewModel SecuritySettingsViewModel
    {
      get
      {
        return (SecuritySettingsViewModel)GetValue(SecuritySettingsViewModelProperty);
      }

      set
      {
        SetValue(SecuritySettingsViewModelProperty, value);
      }
    }

    public SecuritySettingsControl()
    {
      InitializeComponent();
    }
  }
}
