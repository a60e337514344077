using System;
using System.Drawing;
using System.Windows.Forms;
using Teltevex.Client.User;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// A small message window that closes on its OK button, on a touch of its text, or by itself after
	/// some seconds, so that no message can stop an unattended kiosk.
	/// </summary>
	public class ErrorForm : Form
	{
		private Timer MyCloseTimer;

		internal ErrorForm(String NewTitle, String NewText, Int32 NewSeconds)
		{
			Text = NewTitle;
			TopMost = true;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			Font = new Font(FontFamily.GenericSansSerif, 12);
			ClientSize = new Size(600, 280);
			Button OK = new Button();
			OK.Name = "OK";
			OK.Text = "OK";
			OK.Click += delegate { Close(); };
			OK.SetBounds(452, 220, 136, 48);
			Label Message = new Label();
			Message.Name = "Message";
			Message.Text = NewText;
			Message.SetBounds(12, 12, 576, 200);
			Message.Click += delegate { Close(); };
			Controls.Add(Message);
			Controls.Add(OK);
			AcceptButton = OK;
			MyCloseTimer = new Timer();
			MyCloseTimer.Interval = NewSeconds * 1000;
			MyCloseTimer.Tick += delegate { MyCloseTimer.Stop(); Close(); };
			MyCloseTimer.Start();
		}

		/// <summary>
		/// Shows a message and waits until it closes.
		/// </summary>
		internal static void Tell(IWin32Window Owner, String Title, String Text, Int32 Seconds)
		{
			using (ErrorForm Message = new ErrorForm(Title, Text, Seconds))
			{
				Message.ShowDialog(Owner);
			}
		}

		/// <summary>
		/// Logs an error that nothing caught (an exception or any other object thrown) and tells the user of it.
		/// </summary>
		public static void ShowError(Object NewError)
		{
			Errors.AddError("Unhandled Error", Convert.ToString(NewError), true);
			Exception Error = NewError as Exception;
			try
			{
				Tell(null, AppSettings.AppName + " Error", "Sorry, something went wrong:\r\n" + (Error != null ? Error.Message : Convert.ToString(NewError)), 30);
			}
			catch (Exception E)
			{
				Console.WriteLine("Error window: " + E.Message);
			}
		}

		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{
				MyCloseTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
