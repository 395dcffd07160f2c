/*
 * Button whose click opens its menu instead of running the base click handling.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Wpf.Controls
{
	public class MenuButton : SplitButton
	{
		public MenuButton()
			: base()
		{
			DefaultStyleKey = typeof(MenuButton);
		}

		protected override void OnClick()
		{
			// base.OnClick is not called, so the SplitButton click path is bypassed.
			this.OpenButtonMenu();
		}
	}
}
