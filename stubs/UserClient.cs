// Stand-in for the client of the maker's kiosk sign-in and management server, which can't be had
// here: it signs in and out locally, keeps the reports handed to it instead of sending them, and
// raises OnCustomCommand only when a test calls Command. No network.
using System.Collections.Generic;
using System.Xml;

namespace Teltevex.Client.User
{
	/// <summary>
	/// Handler of a command sent by the management server; returns true when the command was handled.
	/// </summary>
	public delegate bool CustomCommandEventHandler(string Title, XmlNode Details);

	/// <summary>
	/// The kiosk's client of the sign-in and management server (a local stand-in).
	/// </summary>
	public class UserClient
	{
		/// <summary>The reports taken, oldest first.</summary>
		public readonly List<string> Reports = new List<string>();
		private bool MyIsLoggedIn;

		/// <summary>Raised when the server sends a command.</summary>
		public event CustomCommandEventHandler OnCustomCommand;

		/// <summary>Whether the kiosk is signed in.</summary>
		public bool IsLoggedIn
		{
			get { return MyIsLoggedIn; }
		}

		/// <summary>Signs the kiosk in.</summary>
		public void Login()
		{
			MyIsLoggedIn = true;
		}

		/// <summary>Signs the kiosk out.</summary>
		public void Logout()
		{
			MyIsLoggedIn = false;
		}

		/// <summary>Takes a report (XML) for the server; false when signed out.</summary>
		public bool SendReport(string NewReport)
		{
			if (!MyIsLoggedIn) { return false; }
			lock (Reports) { Reports.Add(NewReport); }
			return true;
		}

		/// <summary>Passes a command to the handlers, as the server would; true when one handled it.</summary>
		public bool Command(string NewTitle, XmlNode NewDetails)
		{
			CustomCommandEventHandler Handler = OnCustomCommand;
			return Handler != null && Handler(NewTitle, NewDetails);
		}
	}
}
