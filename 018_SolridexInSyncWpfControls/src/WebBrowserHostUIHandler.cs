/*
 * Installs itself as the MSHTML UI handler of each document the WPF WebBrowser finishes loading,
 * so MSHTML asks it before showing a context menu or handling a key. ShowContextMenu and
 * TranslateAccelerator answer from the two switches. Every other callback returns S_FALSE or
 * E_NOTIMPL, leaving the browser's defaults in force. The COM interfaces below declare the
 * contracts it is installed and called through.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Solridex.InSync.Wpf.Controls
{
	/// <summary>
	/// Hosts the documents the browser loads, so its context menu and printing (Ctrl+P) can be
	/// turned off. Both are on until turned off.
	/// </summary>
	public class WebBrowserHostUIHandler : IDocHostUIHandler
	{
		private const int S_OK = 0;
		private const int S_FALSE = 1;
		private const int E_NOTIMPL = unchecked((int)0x80004001);
		private const int WM_KEYDOWN = 0x0100;

		/// <summary>
		/// The handler is registered only on documents that finish loading after construction, so a
		/// document already shown keeps its default UI until the next load.
		/// </summary>
		private readonly WebBrowser browser;

		public WebBrowserHostUIHandler(WebBrowser browser)
		{
			this.browser = browser;
			this.browser.LoadCompleted += Browser_LoadCompleted;
		}

		/// <summary>
		/// Both switches are read each time MSHTML calls back, so a change applies to the next
		/// right-click or key press without reloading the page.
		/// </summary>
		public bool IsWebBrowserContextMenuEnabled { get; set; } = true;

		public bool IsPrintingEnabled { get; set; } = true;

		private void Browser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			// Every loaded document gets this handler.
			if (browser.Document is ICustomDoc document)
			{
				// The pattern test queries the COM document for ICustomDoc; a document without it
				// keeps its own UI. SetUIHandler has no PreserveSig, so a failing HRESULT surfaces
				// here as an exception.
				document.SetUIHandler(this);
			}
		}

		int IDocHostUIHandler.ShowContextMenu(int dwID, IntPtr ppt, IntPtr pcmdtReserved, IntPtr pdispReserved)
		{
			// S_OK means the host showed (here: suppressed) the menu.
			return IsWebBrowserContextMenuEnabled ? S_FALSE : S_OK;
		}

		/// <summary>
		/// For WM_KEYDOWN, wParam holds the Win32 virtual-key code, hence the conversion of Key.P.
		/// The Ctrl state is read from WPF's Keyboard rather than from the message. S_FALSE lets
		/// MSHTML process every other key normally.
		/// </summary>
		int IDocHostUIHandler.TranslateAccelerator(ref MSG lpMsg, ref Guid pguidCmdGroup, int nCmdID)
		{
			// S_OK means the key was handled here, so Ctrl+P does not reach the document.
			if (!IsPrintingEnabled
				&& lpMsg.message == WM_KEYDOWN
				&& (int)lpMsg.wParam == KeyInterop.VirtualKeyFromKey(Key.P)
				&& (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
			{
				return S_OK;
			}
			return S_FALSE;
		}

		// The rest keeps the browser's own behaviour.
		int IDocHostUIHandler.GetHostInfo(IntPtr pInfo) => E_NOTIMPL;
		int IDocHostUIHandler.ShowUI(int dwID, IntPtr activeObject, IntPtr commandTarget, IntPtr frame, IntPtr doc) => S_FALSE;
		int IDocHostUIHandler.HideUI() => E_NOTIMPL;
		int IDocHostUIHandler.UpdateUI() => E_NOTIMPL;
		int IDocHostUIHandler.EnableModeless(bool fEnable) => E_NOTIMPL;
		int IDocHostUIHandler.OnDocWindowActivate(bool fActivate) => E_NOTIMPL;
		int IDocHostUIHandler.OnFrameWindowActivate(bool fActivate) => E_NOTIMPL;
		int IDocHostUIHandler.ResizeBorder(IntPtr prcBorder, IntPtr pUIWindow, bool fFrameWindow) => E_NOTIMPL;
		int IDocHostUIHandler.GetOptionKeyPath(IntPtr pchKey, int dw) => E_NOTIMPL;
		int IDocHostUIHandler.GetDropTarget(IntPtr pDropTarget, IntPtr ppDropTarget) => E_NOTIMPL;
		int IDocHostUIHandler.GetExternal(IntPtr ppDispatch) => E_NOTIMPL;
		int IDocHostUIHandler.TranslateUrl(int dwTranslate, IntPtr pchURLIn, IntPtr ppchURLOut) => S_FALSE;
		int IDocHostUIHandler.FilterDataObject(IntPtr pDO, IntPtr ppDORet) => S_FALSE;
	}

	/// <summary>
	/// The methods stand in the COM interface's vtable order, and PreserveSig passes each int
	/// through as the HRESULT. Reordering or removing a method would make MSHTML call the wrong
	/// slot.
	/// </summary>
	[ComImport]
	[Guid("BD3F23C0-D43E-11CF-893B-00AA00BDCE1A")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDocHostUIHandler
	{
		[PreserveSig] int ShowContextMenu(int dwID, IntPtr ppt, IntPtr pcmdtReserved, IntPtr pdispReserved);
		[PreserveSig] int GetHostInfo(IntPtr pInfo);
		[PreserveSig] int ShowUI(int dwID, IntPtr activeObject, IntPtr commandTarget, IntPtr frame, IntPtr doc);
		[PreserveSig] int HideUI();
		[PreserveSig] int UpdateUI();
		[PreserveSig] int EnableModeless([MarshalAs(UnmanagedType.Bool)] bool fEnable);
		[PreserveSig] int OnDocWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);
		[PreserveSig] int OnFrameWindowActivate([MarshalAs(UnmanagedType.Bool)] bool fActivate);
		[PreserveSig] int ResizeBorder(IntPtr prcBorder, IntPtr pUIWindow, [MarshalAs(UnmanagedType.Bool)] bool fFrameWindow);
		[PreserveSig] int TranslateAccelerator(ref MSG lpMsg, ref Guid pguidCmdGroup, int nCmdID);
		[PreserveSig] int GetOptionKeyPath(IntPtr pchKey, int dw);
		[PreserveSig] int GetDropTarget(IntPtr pDropTarget, IntPtr ppDropTarget);
		[PreserveSig] int GetExternal(IntPtr ppDispatch);
		[PreserveSig] int TranslateUrl(int dwTranslate, IntPtr pchURLIn, IntPtr ppchURLOut);
		[PreserveSig] int FilterDataObject(IntPtr pDO, IntPtr ppDORet);
	}

	[ComImport]
	[Guid("3050F3F0-98B5-11CF-BB82-00AA00BDCE0B")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface ICustomDoc
	{
		void SetUIHandler(IDocHostUIHandler pUIHandler);
	}
}
