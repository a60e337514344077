/*
 * Defines the kiosk's main window from the shared StandardForm, passing a title and an embedded
 * icon.
 */
using Teltevex.KioskLibrary;



namespace Teltevex.Kiosk
{
	public class KioskForm : StandardForm
	{
		// ====================
		public KioskForm() :
			base("Teltevex Kiosk", new System.Drawing.Icon(typeof(KioskForm), "Kiosk.ico"), null)
		{}
	}
}
