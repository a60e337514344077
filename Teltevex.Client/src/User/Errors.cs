using System;
using System.IO;

namespace Teltevex.Client.User
{
	/// <summary>
	/// The kiosk's error log: Errors.log in the content folder, and the console.
	/// </summary>
	public static class Errors
	{
		private static readonly object MyLock = new object();

		/// <summary>
		/// Writes an error, marked "!" when it is important, to the log and the console.
		/// </summary>
		public static void AddError(string NewTitle, string NewDetails, bool NewImportant)
		{
			string Line = Tools.DateTimeToString(DateTime.Now) + (NewImportant ? " ! " : "   ") + NewTitle + ": " + (NewDetails ?? "").Replace("\r\n", " ").Replace("\n", " ");
			Console.WriteLine(Line);
			lock (MyLock)
			{
				try { File.AppendAllText(AppSettings.ContentFolder + "Errors.log", Line + Environment.NewLine); }
				catch (Exception E) { Console.WriteLine("Error log: " + E.Message); }
			}
		}
	}
}
