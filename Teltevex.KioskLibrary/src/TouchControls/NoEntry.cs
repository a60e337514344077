/*
 * Shows a borderless, topmost, translucent alert near the mouse pointer, with an image at the left
 * and the message text beside it. A single preloaded instance is reused through the static
 * ShowPreLoaded methods. Each Show restarts a 2.5-second timer, and the timer's callback hides the
 * form on its own thread. A click or a close request also hides it. Because it is only ever
 * hidden, the shared instance stays usable.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Threading;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;


namespace Teltevex.KioskLibrary.TouchControls
{
	public class NoEntry : Form
	{
		protected override CreateParams CreateParams {
			get {
				CreateParams cp = base.CreateParams;
				if (System.Environment.OSVersion.Version >= new System.Version(5, 1)) {
					cp.ClassStyle |= 0x20000; // CS_DROPSHADOW
				}
				return cp;
			}
		}

		/// <summary>
		/// Any mouse press requests a close, which OnClosing turns into hiding the form.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			Close();
		}
		System.Threading.Timer timer = null;
		/// <summary>
		/// Created when the class is first used, so later calls only set text and position.
		/// </summary>
		private static NoEntry MyInstance = new NoEntry();
		private Bitmap StopImage = null;

		public NoEntry()
		{
			// Loads the embedded resource named Alert.png from this type's namespace.
			StopImage = new Bitmap(typeof(NoEntry), "Alert.png");
			BackColor = SystemColors.Window;
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.Manual;
			ShowInTaskbar = false;
			TopMost = true;
			Cursor = Cursors.Hand;
			Opacity = 0.8;

			MinimumSize = new Size(280, 80);
			Size = new Size(280, 80);
			Font = new Font("Century Gothic", 10, FontStyle.Bold);
			CreateControl();
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			pevent.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
			pevent.Graphics.DrawRectangle(Pens.Black, 0, 0, Width - 1, Height - 1);
			pevent.Graphics.DrawRectangle(Pens.Black, 1, 1, Width - 3, Height - 3);
			pevent.Graphics.DrawImage(StopImage, 8, (Height - StopImage.Height) / 2, StopImage.Width, StopImage.Height);
			// The text box starts at x = 52, to the right of the image drawn at x = 8, and is
			// centred by its measured height. For example, Height 80 and a text height of 20 give
			// a top of 30.
			SizeF sz = pevent.Graphics.MeasureString(Text, Font, Width - 54, Art.SCFormat);
			pevent.Graphics.DrawString(Text, Font, SystemBrushes.WindowText, new Rectangle(52, (int)((Height - sz.Height) / 2), Width - 54, (int)sz.Height + 2), Art.SCFormat);
			base.OnPaint(pevent);
		}


		public void Show(Form Owner, string NewText)
		{
			Text = NewText;
			Point m = Control.MousePosition;
			Rectangle scr = Screen.PrimaryScreen.Bounds;

			// Only the right and bottom edges are clamped. For example, screen width 1024, form
			// width 280 and mouse X 900 give X = 744.
			if (m.X > scr.Right - Bounds.Width)
				m.X = scr.Right - Bounds.Width;
			if (m.Y > scr.Bottom - Bounds.Height)
				m.Y = scr.Bottom - Bounds.Height;
			
			this.Owner = Owner;
			this.Location = m;
			this.Show();
			this.Invalidate();
			// Disposing the old timer makes a repeated Show restart the 2500 ms countdown instead
			// of keeping the earlier one.
			if (timer != null) timer.Dispose();
			timer = new System.Threading.Timer(new TimerCallback(timer_Elapsed), null, 2500, 2500);
		}
		public static void ShowPreLoaded(string NewText, System.Windows.Forms.Form NewOwner)
		{
			MyInstance.Show(NewOwner, NewText);
		}
		public static void ShowPreLoaded(string NewText)
		{
			MyInstance.Show(System.Windows.Forms.Form.ActiveForm, NewText);
		}
		private void timer_Elapsed(object sender)
		{
			System.Diagnostics.Debug.WriteLine("NoEntry Timer");
			// The timer disposes itself on its first tick, so it acts as a one-shot timer despite
			// its 2500 ms period.
			if (timer != null) timer.Dispose();
			timer = null;
			// The callback runs on a thread-pool thread, so Hide is marshalled to the form's
			// thread.
			Invoke(new VEmpty(Hide));
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Cancelling keeps the shared instance alive. Activating the owner hands focus back to
			// the form behind the popup.
			Visible = false;
			e.Cancel = true;
			if (Owner != null) Owner.Activate();
		}
		protected override void Dispose(bool disposing)
		{
			if (timer != null) timer.Dispose();
			timer = null;
			base.Dispose(disposing);
		}
	}

}
