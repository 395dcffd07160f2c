/*
 * Reports failed navigations of a WPF WebBrowser as a .NET event. On the first Navigating event,
 * it uses reflection to read the browser's internal ActiveX object and subscribes an EventSink to
 * that object's DWebBrowserEvents2 connection point. The ActiveX control then calls the sink's
 * NavigateError, which forwards the url and status code through OnNavigateError to the
 * NavigateError event.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Controls;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// Raises NavigateError when a navigation of the browser fails (the browser itself only raises
	/// Navigated). It listens to the browser's ActiveX events, which exist once the browser starts
	/// its first navigation.
	/// </summary>
	public class WebBrowserErrorHandler
	{
		private readonly WebBrowser browser;
		private EventSink eventSink;

		public WebBrowserErrorHandler(WebBrowser browser)
		{
			this.browser = browser;
			this.browser.Navigating += Browser_Navigating;
		}

		public event EventHandler<NavigationErrorEventArgs> NavigateError;

		private void Browser_Navigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
		{
			// Once a sink exists, later navigations return here, so the sink is advised only once.
			if (eventSink != null)
			{
				return;
			}

			// The WPF browser keeps its ActiveX object in this field.
			var activeX = typeof(WebBrowser)
				.GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic)?
				.GetValue(browser) as IConnectionPointContainer;
			// If the field is missing or is not a connection point container, eventSink stays null
			// and the next navigation tries again.
			if (activeX == null)
			{
				return;
			}

			var eventsId = typeof(DWebBrowserEvents2).GUID;
			activeX.FindConnectionPoint(ref eventsId, out IConnectionPoint connectionPoint);
			eventSink = new EventSink(this);
			connectionPoint.Advise(eventSink, out _);
		}

		private void OnNavigateError(string url, int statusCode)
		{
			NavigateError?.Invoke(this, new NavigationErrorEventArgs(url, statusCode));
		}

		[ComImport]
		[Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
		[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
		internal interface DWebBrowserEvents2
		{
			[DispId(271)]
			void NavigateError(
				[In, MarshalAs(UnmanagedType.IDispatch)] object pDisp,
				[In] ref object url,
				[In] ref object frame,
				[In] ref object statusCode,
				[In, Out] ref bool cancel);
		}

		[ClassInterface(ClassInterfaceType.None)]
		private sealed class EventSink : DWebBrowserEvents2
		{
			private readonly WebBrowserErrorHandler handler;

			public EventSink(WebBrowserErrorHandler handler)
			{
				this.handler = handler;
			}

			public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel)
			{
				// A url that is not a string becomes null, and a status code that is not a boxed
				// int becomes 0. The cancel flag is left as it came in.
				handler.OnNavigateError(url as string, statusCode is int code ? code : 0);
			}
		}
	}
}
