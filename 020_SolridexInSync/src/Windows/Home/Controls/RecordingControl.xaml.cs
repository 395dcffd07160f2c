/*
 * Exposes a recording controller view model as a dependency property, taken from the recording
 * namespace rather than the home one. The constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Recording.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class RecordingControl : UserControl
  {
    /// <summary>
    /// Default metadata leaves the property null until a view model is assigned or bound.
    /// </summary>
    public static readonly DependencyProperty RecordingControllerViewModelProperty = DependencyProperty.Register(nameof(RecordingControllerViewModel), typeof(RecordingControllerViewModel), typeof(RecordingControl), new PropertyMetadata());

    public RecordingControllerViewModel RecordingControllerViewModel
    {
      get
      {
        return (RecordingControllerViewModel)GetValue(RecordingControllerViewModelProperty);
      }

      set
      {
        SetValue(RecordingControllerViewModelProperty, value);
      }
    }

    public RecordingControl()
    {
      InitializeComponent();
    }
  }
}
