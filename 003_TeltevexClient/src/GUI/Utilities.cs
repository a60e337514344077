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

			[DllImport("kernel32.dll")]
			private static extern UInt32 SetThreadExecutionState(UInt32 Flags);

			/// <summary>
			/// While on, the screen and the computer stay awake (on Windows; elsewhere only the value is kept).
			/// </summary>
			public static Boolean On
			{
				get { return MyOn; }
				set
				{
					MyOn = value;
					if (Environment.OSVersion.Platform == PlatformID.Win32NT)
					{
						// ES_CONTINUOUS, with ES_SYSTEM_REQUIRED and ES_DISPLAY_REQUIRED while on.
						SetThreadExecutionState(value ? 0x80000003u : 0x80000000u);
					}
				}
			}
		}
	}
}
