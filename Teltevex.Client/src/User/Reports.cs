using System;
using System.Collections.Generic;
using System.Text;

namespace Teltevex.Client.User
{
	/// <summary>
	/// Counts what visitors do (pages, searches ...) by group and value, and hands the counts to the
	/// management server through the user client.
	/// </summary>
	public static class Reports
	{
		private static UserClient MyUser;
		private static readonly Dictionary<KeyValuePair<string, string>, int> MyCounts = new Dictionary<KeyValuePair<string, string>, int>();

		/// <summary>
		/// Sends later reports through the user client.
		/// </summary>
		public static void Start(UserClient NewUser)
		{
			MyUser = NewUser;
		}

		/// <summary>
		/// Counts one more of the value in the group.
		/// </summary>
		public static void Count(string NewGroup, string NewValue)
		{
			KeyValuePair<string, string> Key = new KeyValuePair<string, string>(NewGroup ?? "", NewValue ?? "");
			lock (MyCounts)
			{
				int Times;
				MyCounts.TryGetValue(Key, out Times);
				MyCounts[Key] = Times + 1;
			}
		}

		/// <summary>
		/// Counts one more of the value, in no group.
		/// </summary>
		public static void Count(string NewValue)
		{
			Count("", NewValue);
		}

		/// <summary>
		/// Hands the counts to the server as one report and clears them once it has taken them.
		/// </summary>
		public static void SendReports()
		{
			if (MyUser == null) { return; }
			lock (MyCounts)
			{
				if (MyCounts.Count == 0) { return; }
				StringBuilder Xml = new StringBuilder("<reports datetime=\"" + Tools.DateTimeToString(DateTime.Now) + "\">");
				foreach (KeyValuePair<KeyValuePair<string, string>, int> Pair in MyCounts)
				{
					Xml.Append("<count group=\"" + Tools.XmlEncode(Pair.Key.Key) + "\" value=\"" + Tools.XmlEncode(Pair.Key.Value) + "\">" + Pair.Value + "</count>");
				}
				Xml.Append("</reports>");
				if (MyUser.SendReport(Xml.ToString())) { MyCounts.Clear(); }
			}
		}
	}
}
