/*
 * Shows the account-information view model through a dependency property. It also keeps the
 * send-verification-email element's visibility in step with the control's own, by overriding
 * OnPropertyChanged and reacting only to the Visibility property.
 */
using System.Windows;
using System.Windows.Controls;
using Solridex.InSync.Windows.Home.ViewModels;

namespace Solridex.InSync.Windows.Home.Controls
{
  public partial class MyAccountInformationControl : UserControl
  {
    public static readonly DependencyProperty MyAccountInformationViewModelProperty = DependencyProperty.Register(nameof(MyAccountInformationViewModel), typeof(MyAccountInformationViewModel), typeof(MyAccountInformationControl), new PropertyMetadata());

    public MyAccountInformationViewModel MyAccountInformationViewModel
    {
      get
      {
        return (MyAccountInformationViewModel)GetValue(MyAccountInformationViewModelProperty);
      }

      set
      {
        SetValue(MyAccountInformationViewModelProperty, value);
      }
    }

    public MyAccountInformationControl()
    {
      InitializeComponent();
    }

    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnPropertyChanged(e);

      // The send verification email button does not clean itself up
      // when the user control is hidden, so we hide it ourselves.
      if (e.Property == UIElement.VisibilityProperty)
      {
        // Collapsed is the fallback when the new value is not a Visibility, so in that case the
        // element is hidden rather than left as it was.
        var visibility = Visibility.Collapsed;
        if (e.NewValue is Visibility)
        {
          visibility = (Visibility)e.NewValue;
        }

        // Hidden is turned into Collapsed, so setting the control to Hidden gives the element
        // Collapsed, while Visible passes through unchanged.
        if (visibility == Visibility.Hidden)
        {
          visibility = Visibility.Collapsed;
        }

        this.sendVerificationEmail.Visibility = visibility;
      }
    }
  }
}
