using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// Calls to the desktop.
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// Leaving the kiosk.
		/// </summary>
		public static class Power
		{
			/// <summary>
			/// Closes every window of the program, so that it ends and the desktop shows.
			/// </summary>
			public static void QuitToDesktop()
			{
				Application.Exit();
			}
		}

		/// <summary>
		/// Keeping the screen awake.
		/// </summary>
		public static class Sleep
		{
			private static Boolean MyOn;
			private static Int32[] MySaver = new Int32[4];

			[DllImport("kernel32.dll")]
			private static extern UInt32 SetThreadExecutionState(UInt32 Flags);
			[DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr Name);
			[DllImport("libX11")] private static extern Int32 XGetScreenSaver(IntPtr Display, out Int32 Timeout, out Int32 Interval, out Int32 Blanking, out Int32 Exposures);
			[DllImport("libX11")] private static extern Int32 XSetScreenSaver(IntPtr Display, Int32 Timeout, Int32 Interval, Int32 Blanking, Int32 Exposures);
			[DllImport("libX11")] private static extern Int32 XCloseDisplay(IntPtr Display);

			/// <summary>
			/// While on, the screen and the computer stay awake (on Windows), or the X screen saver is kept off
			/// and its settings come back when set off.
			/// </summary>
			public static Boolean On
			{
				get { return MyOn; }
				set
				{
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						// ES_CONTINUOUS, with ES_SYSTEM_REQUIRED and ES_DISPLAY_REQUIRED while on.
						SetThreadExecutionState(value ? 0x80000003u : 0x80000000u);
					}
					else if (value != MyOn)
					{
						IntPtr Display = XOpenDisplay(IntPtr.Zero);
						if (Display != IntPtr.Zero)
						{
							if (value) { XGetScreenSaver(Display, out MySaver[0], out MySaver[1], out MySaver[2], out MySaver[3]); }
							XSetScreenSaver(Display, value ? 0 : MySaver[0], MySaver[1], MySaver[2], MySaver[3]);
							XCloseDisplay(Display);
						}
					}
					MyOn = value;
				}
			}
		}
	}
}
