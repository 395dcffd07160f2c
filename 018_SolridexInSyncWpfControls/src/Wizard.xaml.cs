using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// A window that shows one page at a time with Back, Next, Finish, Close and Cancel. The Sink decides
	/// the pages: Next and Finish are handed to it, Back returns to the page shown before.
	/// </summary>
	public partial class Wizard : Window
	{
		public static readonly DependencyProperty CurrentPageProperty =
			DependencyProperty.Register("CurrentPage", typeof(Page), typeof(Wizard), new PropertyMetadata(null));

		public static readonly DependencyProperty CanGoBackProperty =
			DependencyProperty.Register("CanGoBack", typeof(bool), typeof(Wizard), new PropertyMetadata(false));

		private readonly Stack<Page> previousPages = new Stack<Page>();

		private bool isEnded;

		public Wizard()
		{
			InitializeComponent();
		}

		public IWizardSink Sink { get; set; }

		public Page CurrentPage
		{
			get { return (Page)GetValue(CurrentPageProperty); }
			private set { SetValue(CurrentPageProperty, value); }
		}

		public bool CanGoBack
		{
			get { return (bool)GetValue(CanGoBackProperty); }
			private set { SetValue(CanGoBackProperty, value); }
		}

		/// <summary>
		/// Shows the page; the page shown until now becomes the one Back returns to.
		/// </summary>
		public void Navigate(Page page)
		{
			if (CurrentPage != null)
			{
				previousPages.Push(CurrentPage);
			}
			ShowPage(page);
		}

		public async Task FinishAsync()
		{
			await Sink.OnFinishAsync(this);
		}

		/// <summary>
		/// Tells the sink and closes the wizard.
		/// </summary>
		public async void Cancel()
		{
			isEnded = true;
			try
			{
				await Sink.OnCancelledAsync(this);
			}
			finally
			{
				Close();
			}
		}

		/// <summary>
		/// Tells the sink and closes the wizard.
		/// </summary>
		public async void Failed()
		{
			isEnded = true;
			try
			{
				await Sink.OnFailedAsync(this);
			}
			finally
			{
				Close();
			}
		}

		/// <summary>
		/// Closed another way (the title-bar X) while the page still offers Cancel: the sink is told,
		/// as Cancel does. A finished page offers Close instead, and Cancel and Failed tell it
		/// themselves.
		/// </summary>
		protected override async void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			if (!isEnded && cancelButton.Visibility == Visibility.Visible)
			{
				isEnded = true;
				await Sink.OnCancelledAsync(this);
			}
		}

		private void ShowPage(Page page)
		{
			CurrentPage = page;
			CanGoBack = previousPages.Count > 0;
			frame.Navigate(page);
		}

		private async void BackButton_Click(object sender, RoutedEventArgs e)
		{
			if (previousPages.Count == 0)
			{
				return;
			}
			var previousPage = previousPages.Pop();
			await Sink.OnBackAsync(this, previousPage);
			ShowPage(previousPage);
		}

		private async void NextButton_Click(object sender, RoutedEventArgs e)
		{
			await Sink.OnNextAsync(this);
		}

		private async void FinishButton_Click(object sender, RoutedEventArgs e)
		{
			await FinishAsync();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			Cancel();
		}
	}
}
