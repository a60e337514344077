using System;
using System.Windows.Forms;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// A message filter for touch screens: it tells of every pointer movement or press, and can
	/// turn double clicks into single clicks so that quick taps each count.
	/// </summary>
	public class RightClick : IMessageFilter
	{
		private const Int32 WM_MOUSEFIRST = 0x200, WM_MOUSELAST = 0x20A, WM_LBUTTONDBLCLK = 0x203, WM_RBUTTONDBLCLK = 0x206;
		private Boolean MyAllowDoubleClick = true;

		/// <summary>
		/// Raised on any pointer movement or press.
		/// </summary>
		public static event EventHandler OnMove;

		/// <summary>
		/// When false, a double click arrives as a second button press.
		/// </summary>
		public Boolean AllowDoubleClick
		{
			get { return MyAllowDoubleClick; }
			set { MyAllowDoubleClick = value; }
		}

		/// <summary>Raises OnMove for mouse messages; never stops a message.</summary>
		public Boolean PreFilterMessage(ref Message m)
		{
			if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST && OnMove != null)
			{
				OnMove(this, EventArgs.Empty);
			}
			if (!MyAllowDoubleClick && (m.Msg == WM_LBUTTONDBLCLK || m.Msg == WM_RBUTTONDBLCLK))
			{
				m.Msg -= 2;
			}
			return false;
		}
	}
}
