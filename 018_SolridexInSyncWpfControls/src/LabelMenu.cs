using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections;

namespace Solridex.InSync.Wpf.Controls
{
	[TemplatePart(Name = SplitElementName, Type = typeof(UIElement))]
	public class LabelMenu : Label
	{
		public static readonly DependencyProperty LabelMenuItemsSourceProperty =
			DependencyProperty.Register("LabelMenuItemsSource", typeof(IEnumerable), typeof(LabelMenu), new PropertyMetadata(null));

		public static readonly DependencyProperty ArrowBrushProperty =
			DependencyProperty.Register("ArrowBrush", typeof(Brush), typeof(LabelMenu), new PropertyMetadata(null));

		private const string SplitElementName = "SplitElement";

		private UIElement _splitElement;
		private ContextMenu _contextMenu;
		/// <summary>
		/// Topmost logical parent of the context menu, added as our logical child so its routed
		/// events reach this control.
		/// </summary>
		private DependencyObject _logicalChild;
		private Point _contextMenuInitialOffset;

		public IEnumerable LabelMenuItemsSource
		{
			get
			{
				return (IEnumerable)GetValue(LabelMenuItemsSourceProperty);
			}
			set
			{
				SetValue(LabelMenuItemsSourceProperty, value);
			}
		}

		public Brush ArrowBrush
		{
			get
			{
				return (Brush)GetValue(ArrowBrushProperty);
			}

			set
			{
				SetValue(ArrowBrushProperty, value);
			}
		}

		public LabelMenu()
			: base()
		{
			DefaultStyleKey = typeof(LabelMenu);
			// An empty default keeps OpenButtonMenu returning early until a non-empty source is
			// set.
			LabelMenuItemsSource = new Collection<Object>();
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == FrameworkElement.DataContextProperty)
			{
				if (_contextMenu != null)
				{
					// Prop down
					// DataContext is propagated only on Visual or LogicalTree so use our logical child
					_contextMenu.DataContext = DataContext;
				}
			}
		}

		// Unhooks from everything that you might have been hooked into
		public override void OnApplyTemplate()
		{
			// The template can be applied more than once; unhook the old parts first so handlers
			// are not doubled and the old menu root is not left in the logical tree.
			if (_splitElement != null)
			{
				_splitElement.MouseLeftButtonUp -= _splitElement_MouseLeftButtonUp;
				_splitElement = null;
			}
			if (_contextMenu != null)
			{
				_contextMenu.Opened -= ContextMenu_Opened;
				_contextMenu.Closed -= ContextMenu_Closed;
				_contextMenu = null;

			}
			if (_logicalChild != null)
			{
				RemoveLogicalChild(_logicalChild);
				_logicalChild = null;
			}

			base.OnApplyTemplate();

			_splitElement = GetTemplateChild(SplitElementName) as UIElement;
			if (_splitElement != null)
			{
				// Split button template was matched
				_splitElement.MouseLeftButtonUp += new MouseButtonEventHandler(_splitElement_MouseLeftButtonUp);

				_contextMenu = ContextMenuService.GetContextMenu(_splitElement);

				if (_contextMenu != null)
				{
					// Copy the DataContext down to the ContextMenu so it can bind
					// Use context menu as the DataContext is propagated only on Visual or LogicalTree
					_contextMenu.DataContext = DataContext;

					// Workaround to hook ContextMenu routed events with – add the context menu to logical tree so it can propagate events
					// According to WPF documentation - Modifications to the logical tree do not cause invalidation of the layout. 
					// This means that top level menus have to be added to layout if you wish to add them to the logical tree, otherwise
					// the layout of the context menu will not be updated.
					// Include the following workaround (add the context to the "TemporaryTree") to ensure correct layout calculation:
					// http://support.microsoft.com/kb/974344
					// To open the context menu you need to set IsOpen to true. We will only see this in the Opened event inside
					// Context_Opened we will reset the IsOpen to False. So you will not actually see it.

					_contextMenu.IsOpen = true;

					// Find the CM root (logical tree scan)
					var parent = _contextMenu as DependencyObject;
					// The loop body runs at least once, so _logicalChild is never null after it.
					do
					{
						_logicalChild = parent;
						parent = LogicalTreeHelper.GetParent(parent);
					} while (parent != null);

					// Reset IsOpen, negating the above
					_contextMenu.IsOpen = false;

					// Add to logical tree so we get event tunneling
					AddLogicalChild(_logicalChild);

					_contextMenu.Opened += ContextMenu_Opened;
					_contextMenu.Closed += ContextMenu_Closed;
				}
			}
		}

		private void _splitElement_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			this.OpenButtonMenu();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e == null)
			{
				throw new ArgumentNullException("e");
			}

			// BeginInvoke opens the menu after this key event is done; Up and Down never reach the
			// base handler.
			if (Key.Down == e.Key || Key.Up == e.Key)
			{
				// Open menu on key down
				this.Dispatcher.BeginInvoke(
					(Action)delegate ()
					{
						this.OpenButtonMenu();
					});
			}
			else
			{
				base.OnKeyDown(e);
			}
		}

		protected void OpenButtonMenu()
		{
			// Reads only the first element to test for emptiness; each call enumerates the source
			// afresh.
			if (LabelMenuItemsSource == null || !LabelMenuItemsSource.GetEnumerator().MoveNext())
			{
				// fixes spurious opening of empty menu when DataContext was not bound yet
				return;
			}

			if (_contextMenu == null) { return; }

			_contextMenu.Items.Refresh();

			_contextMenu.Visibility = Visibility.Visible;
			// Zero offsets before opening; ContextMenu_Opened sets the real ones once the menu has
			// a width.
			_contextMenu.HorizontalOffset = 0;
			_contextMenu.VerticalOffset = 0;
			_contextMenu.IsOpen = true;
		}

		public void DisplayMenu()
		{
			this.OpenButtonMenu();
		}

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			// Aligns the menu's right edge with the label's right edge, just below it: label 120
			// by 24 and menu 200 wide give (-80, 24) before translating into menu coordinates.
			double horizontalOffset = ActualWidth - _contextMenu.ActualWidth;
			double verticalOffset = ActualHeight;
			_contextMenuInitialOffset = TranslatePoint(new Point(horizontalOffset, verticalOffset), _contextMenu);
			UpdateContextMenuOffsets();

			// Layout tracking lasts only while the menu is open; ContextMenu_Closed removes it.
			LayoutUpdated += SplitButton_LayoutUpdated;
		}

		private void ContextMenu_Closed(object sender, RoutedEventArgs e)
		{
			if (_contextMenu != null)
			{
				// This hides the visual artifact of the context menu showing in the corner of the app window 
				// during the first open. This visual artifact is due to the trick we use to open/close context menu without the context menu
				// actually showing up on our ArrowElement.
				_contextMenu.Visibility = Visibility.Collapsed;
			}

			LayoutUpdated -= SplitButton_LayoutUpdated;

			// Ensure that Button still has focus to properly continue keyboard interaction
			Focus();
		}

		private void SplitButton_LayoutUpdated(object sender, EventArgs e)
		{
			// Allows the context menu to track the parent button
			UpdateContextMenuOffsets();
		}

		private void UpdateContextMenuOffsets()
		{
			// currentOffset is always (0,0), so the offsets always equal the offset captured when
			// the menu opened.
			Point currentOffset = new Point();

			var offsetX = _contextMenuInitialOffset.X - currentOffset.X;
			var offsetY = _contextMenuInitialOffset.Y - currentOffset.Y;

			_contextMenu.HorizontalOffset = offsetX;
			_contextMenu.VerticalOffset = offsetY;

			if (FlowDirection.RightToLeft == FlowDirection)
			{
				// Right-to-left layout mirrors the horizontal axis, so the sign is flipped.
				_contextMenu.HorizontalOffset *= -1;
			}
		}
	}
}
