using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// Tells, on the kiosk's first start, how the PIN pad and the menu are reached.
	/// </summary>
	public static class OnceForm
	{
		/// <summary>
		/// Shows the note if it was never shown (or always when NewAlways); it closes by itself after some
		/// seconds. With NewWait the call returns when it has closed; without, it shows once the message loop
		/// runs, above the kiosk window that loop shows.
		/// </summary>
		public static void Show(Icon NewIcon, Boolean NewAlways, Boolean NewWait)
		{
			String Shown = AppSettings.ContentFolder + "Once.txt";
			if (!NewAlways && File.Exists(Shown))
			{
				return;
			}
			File.WriteAllText(Shown, DateTime.Now.ToString("s"));
			String Text = AppSettings.AppName + "\r\n\r\n" + Hint() + "With a mouse, the right button opens the menu unless it is locked.";
			ErrorForm Note = new ErrorForm(AppSettings.AppName, Text, 15);
			Note.Icon = NewIcon;
			if (NewWait)
			{
				Note.ShowDialog();
				Note.Dispose();
			}
			else
			{
				Note.FormClosed += delegate { Note.Dispose(); };
				EventHandler Later = null;
				Later = delegate { Application.Idle -= Later; Note.Show(); };
				Application.Idle += Later;
			}
		}

		/// <summary>
		/// How the PIN pad is reached, when there is one.
		/// </summary>
		internal static String Hint()
		{
			return AppSettings.HasPin ? "To reach the menu, touch the " + (AppSettings.PinpadPosition == PinpadPositions.BelowTaskBar ? "bottom" : "top") + " left corner of the screen and enter the PIN. " : "";
		}
	}
}
