using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Text;

namespace Teltevex.Client
{
	/// <summary>
	/// Shared helpers: downloads, text files, encoders and culture-free conversions.
	/// </summary>
	public static class Tools
	{
		/// <summary>Milliseconds a download may take.</summary>
		public static int Timeout = 100000;

		/// <summary>The framework's version.</summary>
		public static string Version
		{
			get { return typeof(Tools).Assembly.GetName().Version.ToString(); }
		}

		/// <summary>
		/// The text at an http(s) or file address, or a local path.
		/// </summary>
		public static string DownloadText(string NewUrl, bool NewNoCache)
		{
			return DownloadText(NewUrl, "GET", null, NewNoCache);
		}

		/// <summary>
		/// The text at an address, asked for with the method and, when there is some, the form data.
		/// </summary>
		public static string DownloadText(string NewUrl, string NewMethod, string NewPostData, bool NewNoCache)
		{
			if (File.Exists(NewUrl)) { return Load(NewUrl); }
			Uri Address = new Uri(NewUrl);
			// A query is no part of a file's name; Mono keeps it in the path of an address resolved against a plain path.
			if (Address.IsFile) { return Load(Address.LocalPath.Split('?')[0]); }
			WebRequest Request = WebRequest.Create(Address);
			Request.Timeout = Timeout;
			if (NewNoCache) { Request.CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore); }
			if (Request is HttpWebRequest)
			{
				((HttpWebRequest)Request).UserAgent = "Teltevex/" + Version;
			}
			if (!string.IsNullOrEmpty(NewMethod)) { Request.Method = NewMethod; }
			if (!string.IsNullOrEmpty(NewPostData) && Request.Method != "GET")
			{
				byte[] Data = Encoding.UTF8.GetBytes(NewPostData);
				Request.ContentType = "application/x-www-form-urlencoded";
				Request.ContentLength = Data.Length;
				using (Stream Out = Request.GetRequestStream()) { Out.Write(Data, 0, Data.Length); }
			}
			using (WebResponse Response = Request.GetResponse())
			using (StreamReader Reader = new StreamReader(Response.GetResponseStream(), Encoding.UTF8, true))
			{
				return Reader.ReadToEnd();
			}
		}

		/// <summary>The text of a file.</summary>
		public static string Load(string NewFileName)
		{
			return File.ReadAllText(NewFileName, Encoding.UTF8);
		}

		/// <summary>Writes the text to a file.</summary>
		public static void Save(string NewFileName, string NewText)
		{
			File.WriteAllText(NewFileName, NewText, Encoding.UTF8);
		}

		/// <summary>The text with XML's special characters escaped.</summary>
		public static string XmlEncode(string NewText)
		{
			if (NewText == null) { return ""; }
			return NewText.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
		}

		/// <summary>The text escaped for an address or form data (UTF-8, %XX).</summary>
		public static string UrlEncode(string NewText)
		{
			StringBuilder Result = new StringBuilder();
			foreach (byte B in Encoding.UTF8.GetBytes(NewText ?? ""))
			{
				char C = (char)B;
				if ((C >= 'a' && C <= 'z') || (C >= 'A' && C <= 'Z') || (C >= '0' && C <= '9') || C == '-' || C == '_' || C == '.' || C == '~') { Result.Append(C); }
				else { Result.Append('%').Append(B.ToString("X2")); }
			}
			return Result.ToString();
		}

		/// <summary>A date and time as yyyy-MM-dd HH:mm:ss.</summary>
		public static string DateTimeToString(DateTime NewValue)
		{
			return NewValue.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>A time as HH:mm:ss.</summary>
		public static string TimeToString(TimeSpan NewValue)
		{
			return NewValue.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
		}

		/// <summary>A number written with a dot for decimals, whatever the culture; 0 when it is no number.</summary>
		public static double ToDouble(string NewValue)
		{
			double Result;
			return double.TryParse(NewValue, NumberStyles.Float, CultureInfo.InvariantCulture, out Result) ? Result : 0;
		}

		/// <summary>A whole number, whatever the culture; 0 when it is no number.</summary>
		public static int ToInt(string NewValue)
		{
			int Result;
			return int.TryParse(NewValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out Result) ? Result : (int)Math.Round(ToDouble(NewValue));
		}

		/// <summary>An amount with two decimals, e.g. 12.50.</summary>
		public static string ToMoney(double NewValue)
		{
			return NewValue.ToString("0.00", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Closes the other running instances of this program (same process name, or under Mono a process that
		/// has this program's file loaded, as /proc tells) or windows with the title.
		/// </summary>
		public static void CloseOld(string NewTitle)
		{
			Process Me = Process.GetCurrentProcess();
			string Exe = System.Reflection.Assembly.GetEntryAssembly().Location;
			foreach (Process Old in Process.GetProcesses())
			{
				try
				{
					string Maps = "/proc/" + Old.Id + "/maps";
					if (Old.Id != Me.Id && (Old.ProcessName == Me.ProcessName || Old.MainWindowTitle == NewTitle || (File.Exists(Maps) && File.ReadAllText(Maps).Contains(Exe))))
					{
						if (!Old.CloseMainWindow() || !Old.WaitForExit(5000)) { Old.Kill(); }
					}
				}
				catch { }
			}
		}
	}
}
