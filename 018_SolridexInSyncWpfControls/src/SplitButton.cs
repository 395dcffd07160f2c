using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// A button with a menu: the template's SplitElement carries a ContextMenu over
	/// ButtonMenuItemsSource, and pressing that part opens the menu below the button instead of
	/// clicking it.
	/// </summary>
	[TemplatePart(Name = SplitElementName, Type = typeof(UIElement))]
	public class SplitButton : Button
	{
		public static readonly DependencyProperty ButtonMenuItemsSourceProperty =
			DependencyProperty.Register("ButtonMenuItemsSource", typeof(IEnumerable), typeof(SplitButton), new PropertyMetadata(null));

		private const string SplitElementName = "SplitElement";

		private UIElement _splitElement;
		private ContextMenu _contextMenu;

		public IEnumerable ButtonMenuItemsSource
		{
			get
			{
				return (IEnumerable)GetValue(ButtonMenuItemsSourceProperty);
			}
			set
			{
				SetValue(ButtonMenuItemsSourceProperty, value);
			}
		}

		public SplitButton()
			: base()
		{
			DefaultStyleKey = typeof(SplitButton);
		}

		public override void OnApplyTemplate()
		{
			// The template can be applied more than once; unhook the old part first.
			if (_splitElement != null)
			{
				_splitElement.PreviewMouseLeftButtonDown -= SplitElement_PreviewMouseLeftButtonDown;
				_splitElement = null;
			}
			_contextMenu = null;

			base.OnApplyTemplate();

			_splitElement = GetTemplateChild(SplitElementName) as UIElement;
			if (_splitElement != null)
			{
				_splitElement.PreviewMouseLeftButtonDown += SplitElement_PreviewMouseLeftButtonDown;
				_contextMenu = ContextMenuService.GetContextMenu(_splitElement);
			}
		}

		private void SplitElement_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Handled, so the press does not reach the button and no click follows.
			e.Handled = true;
			this.OpenButtonMenu();
		}

		protected void OpenButtonMenu()
		{
			// An empty source opens no menu.
			if (ButtonMenuItemsSource == null || !ButtonMenuItemsSource.GetEnumerator().MoveNext())
			{
				return;
			}

			if (_contextMenu == null) { return; }

			// The template binds the menu's items through PlacementTarget, so it is set first.
			_contextMenu.DataContext = DataContext;
			_contextMenu.PlacementTarget = this;
			_contextMenu.Placement = PlacementMode.Bottom;
			_contextMenu.IsOpen = true;
		}
	}
}
