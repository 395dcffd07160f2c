/*
 * Turns a double-click into the view model's Apply command. The view model sits in a dependency
 * property, so it can be assigned directly or supplied by a binding.
 */
using System.Windows;
using System.Windows.Input;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;

namespace Solridex.InSync.Windows.DeviceDictation
{
  public partial class PromptForClientWindow : Window
  {
    /// <summary>
    /// Registered with empty metadata, so the property reads as null until a view model is
    /// assigned.
    /// </summary>
    public static readonly DependencyProperty PromptForClientViewModelProperty = DependencyProperty.Register(nameof(PromptForClientViewModel), typeof(PromptForClientViewModel), typeof(PromptForClientWindow), new PropertyMetadata());

    public PromptForClientViewModel PromptForClientViewModel
    {
      get
      {
        return (PromptForClientViewModel)GetValue(PromptForClientViewModelProperty);
      }

      set
      {
        SetValue(PromptForClientViewModelProperty, value);
      }
    }

    public PromptForClientWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Does nothing when no view model is set or when CanExecute(null) is false. Null is passed as
    /// the command parameter both times.
    /// </summary>
    private void listClients_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if(this.PromptForClientViewModel != null && this.PromptForClientViewModel.Apply.CanExecute(null))
      {
        this.PromptForClientViewModel.Apply.Execute(null);
      }
    }
  }
}
