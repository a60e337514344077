// Stands in for the maker's licence check (Zip.ZipChecker), which can't be had here. It never passes:
// it tells the user that this copy is not licensed (on the console and in a small window that closes
// by itself after a few seconds or on a touch) and refuses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teltevex.Client.GUI.Zip
{
	/// <summary>
	/// The licence check.
	/// </summary>
	public static class ZipChecker
	{
		/// <summary>
		/// Checks this copy's licence, telling the user when it is refused; always refuses here.
		/// </summary>
		public static bool C(Icon NewIcon)
		{
			const string Message = "Teltevex Kiosk: this copy is not licensed, so it cannot run.";
			Console.Error.WriteLine(Message);
			try
			{
				using (Form Note = new Form())
				using (Timer Close = new Timer())
				{
					Label Text = new Label();
					Text.Text = Message;
					Text.Dock = DockStyle.Fill;
					Text.TextAlign = ContentAlignment.MiddleCenter;
					Text.Click += delegate { Note.Close(); };
					Note.Text = "Licence";
					Note.Icon = NewIcon;
					Note.TopMost = true;
					Note.StartPosition = FormStartPosition.CenterScreen;
					Note.Font = new Font(FontFamily.GenericSansSerif, 12);
					Note.ClientSize = new Size(600, 160);
					Note.Controls.Add(Text);
					Close.Interval = 5000;
					Close.Tick += delegate { Note.Close(); };
					Close.Start();
					Note.ShowDialog();
				}
			}
			catch (Exception E)
			{
				Console.Error.WriteLine("Licence window: " + E.Message);
			}
			return false;
		}
	}
}
