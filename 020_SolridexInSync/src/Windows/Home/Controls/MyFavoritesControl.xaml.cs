/*
 * Holds the favorites view model in a dependency property. It flags the view model as changed
 * whenever a checkbox wired to these handlers is checked or unchecked.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class MyFavoritesControl : UserControl
  {
    public static readonly DependencyProperty MyFavoritesViewModelProperty = DependencyProperty.Register(nameof(MyFavoritesViewModel), typeof(MyFavoritesViewModel), typeof(MyFavoritesControl), new PropertyMetadata());

    public MyFavoritesViewModel MyFavoritesViewModel
    {
      get
      {
        return (MyFavoritesViewModel)GetValue(MyFavoritesViewModelProperty);
      }

      set
      {
        SetValue(MyFavoritesViewModelProperty, value);
      }
    }

    public MyFavoritesControl()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Sets HasChanged without comparing against the earlier state, so checking and then unchecking
    /// the same box still leaves the flag true.
    /// </summary>
    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
      this.MyFavoritesViewModel.HasChanged = true;
    }

    private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
    {
      this.MyFavoritesViewModel.HasChanged = true;
    }
  }
}
