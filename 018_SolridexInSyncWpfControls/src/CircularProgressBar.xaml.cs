/*
 * Draws a busy spinner made of ten ellipses, C0 to C9, arranged in a circle and turned by a
 * rotation transform. HandleLoaded places the ellipses once on a circle of radius ProgressRadius,
 * and the ElipseRadius and ProgressRadius setters resize the ellipses and the canvas. A
 * DispatcherTimer turns the spinner while the control is visible. The timer stops when the control
 * becomes hidden or is unloaded, or when a tick or the layout step throws.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for CircularProgressBar.xaml
	/// </summary>
	public partial class CircularProgressBar : UserControl
	{
		/// <summary>
		/// Runs only between Start and Stop; each tick advances SpinnerRotate by one ellipse slot.
		/// </summary>
		private readonly DispatcherTimer animationTimer;

		public CircularProgressBar()
		{
			InitializeComponent();
			// ContextIdle priority lets ticks wait until other dispatcher work is done, so the
			// spinner does not delay the UI it sits in.
			animationTimer = new DispatcherTimer(DispatcherPriority.ContextIdle, this.Dispatcher);
			// 125 ms per tick over ten slots gives one full turn every 1.25 seconds.
			animationTimer.Interval = new TimeSpan(0, 0, 0, 0, 125);
			animationTimer.Tick += new EventHandler(HandleAnimationTick);
		}

		public string ProgressText
		{
			get { return ProgressTextBlock.Text; }
			set { ProgressTextBlock.Text = value; }
		}

		public Brush FillBrush 
		{
			// Reads only C0, since the setter keeps all ten ellipses on the same brush.
			get { return C0.Fill; }
			set { 
				C0.Fill = value;
				C1.Fill = value;
				C2.Fill = value;
				C3.Fill = value;
				C4.Fill = value;
				C5.Fill = value;
				C6.Fill = value;
				C7.Fill = value;
				C8.Fill = value;
				C9.Fill = value;
			}
		}

		double mEclipseRadius;
		public double ElipseRadius
		{
			get
			{

				return mEclipseRadius;
			}
			set
			{
				mEclipseRadius = value;
				SetWidths();
			}
		}

		/// <summary>
		/// Radius 5 gives each ellipse a 10 by 10 size; with ProgressRadius 20 the canvas becomes
		/// (20 + 5) * 2 = 50 square. Both radius setters call this, so either may be set first.
		/// </summary>
		void SetWidths()
		{

			C0.Height = mEclipseRadius * 2;
			C1.Height = mEclipseRadius * 2;
			C2.Height = mEclipseRadius * 2;
			C3.Height = mEclipseRadius * 2;
			C4.Height = mEclipseRadius * 2;
			C5.Height = mEclipseRadius * 2;
			C6.Height = mEclipseRadius * 2;
			C7.Height = mEclipseRadius * 2;
			C8.Height = mEclipseRadius * 2;
			C9.Height = mEclipseRadius * 2;

			C0.Width = mEclipseRadius * 2;
			C1.Width = mEclipseRadius * 2;
			C2.Width = mEclipseRadius * 2;
			C3.Width = mEclipseRadius * 2;
			C4.Width = mEclipseRadius * 2;
			C5.Width = mEclipseRadius * 2;
			C6.Width = mEclipseRadius * 2;
			C7.Width = mEclipseRadius * 2;
			C8.Width = mEclipseRadius * 2;
			C9.Width = mEclipseRadius * 2;

			Canvas.Width = (mProgressRadius + mEclipseRadius) * 2;
			Canvas.Height = (mProgressRadius + mEclipseRadius) * 2;
		}

		double mProgressRadius;
		public double ProgressRadius
		{
			get
			{
				return mProgressRadius;
			}
			set
			{
				mProgressRadius = value;
				SetWidths();
			}
		}

		private void Start()
		{
			animationTimer.Start();
		}

		private void Stop()
		{
			animationTimer.Stop();
		}

		private void HandleAnimationTick(object sender, EventArgs e)
		{
			try
			{
				// 36 degrees is 360 / 10, so each tick moves the pattern exactly one ellipse
				// position.
				SpinnerRotate.Angle = (SpinnerRotate.Angle + 36) % 360;
			}
			catch (Exception)
			{
				Stop();
			}
		}

		private void HandleLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// One tenth of a full circle (36 degrees) between neighbouring ellipses.
				double step = Math.PI * 2 / 10.0;
				SetPosition(C0, Math.PI, 0, step);
				SetPosition(C1, Math.PI, 1, step);
				SetPosition(C2, Math.PI, 2, step);
				SetPosition(C3, Math.PI, 3, step);
				SetPosition(C4, Math.PI, 4, step);
				SetPosition(C5, Math.PI, 5, step);
				SetPosition(C6, Math.PI, 6, step);
				SetPosition(C7, Math.PI, 7, step);
				SetPosition(C8, Math.PI, 8, step);
				SetPosition(C9, Math.PI, 9, step);
			}
			catch (Exception)
			{
				Stop();
			}
		}

		/// <summary>
		/// Left = R + sin(π + i·step)·R and Top = R + cos(π + i·step)·R; with R = 20, i = 0 gives
		/// (20, 0) at the top and i = 1 gives about (8.2, 3.8). Positions are set only from
		/// HandleLoaded.
		/// </summary>
		private void SetPosition(Ellipse ellipse, double offset, double posOffSet, double step)
		{
			ellipse.SetValue(Canvas.LeftProperty, ProgressRadius + Math.Sin(offset + posOffSet * step) * ProgressRadius);
			ellipse.SetValue(Canvas.TopProperty, ProgressRadius + Math.Cos(offset + posOffSet * step) * ProgressRadius);
		}

		private void HandleUnloaded(object sender, RoutedEventArgs e)
		{
			Stop();
		}

		private void HandleVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			try
			{
				// A null new value is treated as not visible.
				if ((bool)(e.NewValue ?? false))
				{
					Start();
				}
				else
				{
					Stop();
				}
			}
			catch (Exception)
			{
				Stop();
			}
		}
	}
}
