/*
 * Attaches a free-form string to any DependencyObject. No change callback is registered, so
 * setting it only stores the value, and objects where it is unset return null.
 */
using System.Windows;

namespace Solridex.WpfPatterns.AttachedProperties
{
    public class Tag
    {
        #region Attached property
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.RegisterAttached("Text", typeof(string), typeof(Tag), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));


        public static void SetText(DependencyObject element, string value)
        {
            element.SetValue(TextProperty, value);
        }
        public static string GetText(DependencyObject obj)
        {
            return (string)obj.GetValue(TextProperty);
        }
        #endregion
    }
}
