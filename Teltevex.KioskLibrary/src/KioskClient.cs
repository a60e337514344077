/*
 * Keeps one static user session for the kiosk. Start logs in, starts reporting and schedules a
 * timer that sends reports while the user is logged in. An "update" custom command and Refresh
 * trigger the same send at once. Stop logs out and disposes the timer. Start must run first,
 * because OnTick reads User.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Threading;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.User;


namespace Teltevex.KioskLibrary
{
	public class KioskClient
	{
		static UserClient User;
		static System.Threading.Timer MyTimer;

		public static void Start()
		{
			User = new UserClient();
			User.OnCustomCommand += new CustomCommandEventHandler(User_OnCustomCommand);
			User.Login();
			Reports.Start(User);
			// The first tick comes after 1 second, then every 30 × 60 × 1000 = 1,800,000 ms, which
			// is 30 minutes.
			MyTimer = new System.Threading.Timer(new TimerCallback(OnTick), null, 1000, 30 * 60 * 1000);
		}
		
		public static void SendReports()
		{
			Reports.SendReports();

		}

		private static bool User_OnCustomCommand(string Title, XmlNode Details)
		{
			switch(Title.ToLower())
			{
				case "update":
					OnTick(true);
					break;
			}
			// Unknown titles are ignored, and the handler returns false for every command,
			// including "update".
			return false;
		}

		public static void Stop()
		{
			if (MyTimer != null)
			{
				User.Logout();
				MyTimer.Dispose();
				MyTimer = null;
			}
		}

		public static void Refresh()
		{
			// The send runs on a new thread, so the caller does not block on it.
			Thread T = new Thread(new ThreadStart(TSRefresh));
			T.Start();
		}

		private static void TSRefresh()
		{
			OnTick(true);
		}

		private static void OnTick(object State)
		{
			if (User.IsLoggedIn)
			{
				Reports.SendReports();
			}
		}
		public static void AddError(string NewTitle, string NewDetails, bool NewImportant)
		{
			Errors.AddError(NewTitle, NewDetails, NewImportant);
		}

		public static void Count(string Group, string Value)
		{
			Reports.Count(Group, Value);
		}

		public static void Count(string Value)
		{
			Reports.Count(Value);
		}

       
	}

}
