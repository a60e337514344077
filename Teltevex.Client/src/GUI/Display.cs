using System.Drawing;
using System.Windows.Forms;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// A screen of the kiosk.
	/// </summary>
	public class Display
	{
		private Rectangle MyBounds;

		private Display(Rectangle NewBounds)
		{
			MyBounds = NewBounds;
		}

		/// <summary>The screen's area in pixels.</summary>
		public Rectangle Bounds
		{
			get { return MyBounds; }
		}

		/// <summary>The primary screen.</summary>
		public static Display GetPrimaryDisplay()
		{
			return new Display(Screen.PrimaryScreen.Bounds);
		}
	}
}
