/*
 * Turns a double-click into the document type view model's Apply command, the same way the client
 * prompt does. The view model is held in a dependency property so it can be assigned or bound.
 */
using System.Windows;
using System.Windows.Input;
using Solridex.InSync.Windows.DeviceDictation.ViewModels;

namespace Solridex.InSync.Windows.DeviceDictation
{
  public partial class PromptForDocumentTypeWindow : Window
  {
    /// <summary>
    /// Empty metadata leaves the default at null until a view model is set.
    /// </summary>
    public static readonly DependencyProperty PromptForDocumentTypeViewModelProperty = DependencyProperty.Register(nameof(PromptForDocumentTypeViewModel), typeof(PromptForDocumentTypeViewModel), typeof(PromptForDocumentTypeWindow), new PropertyMetadata());

    public PromptForDocumentTypeViewModel PromptForDocumentTypeViewModel
    {
      get
      {
        return (PromptForDocumentTypeViewModel)GetValue(PromptForDocumentTypeViewModelProperty);
      }

      set
      {
        SetValue(PromptForDocumentTypeViewModelProperty, value);
      }
    }

    public PromptForDocumentTypeWindow()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Guards against a missing view model and against CanExecute(null) being false, so a
    /// double-click while Apply is disabled is ignored.
    /// </summary>
    private void listDocumentType_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      if (this.PromptForDocumentTypeViewModel != null && this.PromptForDocumentTypeViewModel.Apply.CanExecute(null))
      {
        this.PromptForDocumentTypeViewModel.Apply.Execute(null);
      }
    }
  }
}
