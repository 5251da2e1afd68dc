using System.Runtime.InteropServices;
using System.Windows;

namespace BELRIDOR.AppLibrary
{
	/// <summary>
	/// The Win32 messages and calls the WPF controls hosting Win32 windows (the web browser) need.
	/// </summary>
	public static class WpfWin32Wrapper
	{
		public enum Msgs
		{
			WM_LBUTTONDOWN = 0x0201,
			WM_PARENTNOTIFY = 0x0210,
		}

		/// <summary>
		/// Sequential layout so the fields match the Win32 POINT the native call fills in.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct POINT
		{
			public int X;
			public int Y;
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool GetCursorPos(out POINT lpPoint);

		/// <summary>
		/// The mouse position on the screen, in device pixels.
		/// </summary>
		public static Point GetMousePosition()
		{
			// The coordinates are device pixels, not WPF device-independent units. Convert them
			// before comparing with element positions.
			POINT p;
			GetCursorPos(out p);
			return new Point(p.X, p.Y);
		}
	}
}
