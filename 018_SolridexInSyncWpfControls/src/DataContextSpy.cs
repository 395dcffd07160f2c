/*
 * A Freezable that exposes its host's DataContext to places that are outside the visual and
 * logical tree.
 */
using System.Windows;
using System.Windows.Data;

namespace Solridex.InSync.Wpf.Controls
{
	public class DataContextSpy : Freezable
	{
		public static readonly DependencyProperty DataContextProperty = FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextSpy));

		public DataContextSpy()
		{
			// A Binding with no path binds to the DataContext that this Freezable inherits.
			BindingOperations.SetBinding(this, DataContextProperty, new Binding());
		}

		public object DataContext
		{
			get
			{
				return GetValue(DataContextProperty);
			}
			set
			{
				SetValue(DataContextProperty, value);
			}
		}

		/// <summary>
		/// Freezable needs this override to create instances when cloning.
		/// </summary>
		protected override Freezable CreateInstanceCore()
		{
			return new DataContextSpy();
		}
	}
}
