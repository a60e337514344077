using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Teltevex.Client
{
	/// <summary>
	/// Where the pin pad is shown on the screen.
	/// </summary>
	public enum PinpadPositions { Center, BelowTaskBar }

	/// <summary>
	/// The kinds of touch keyboard a page can ask for.
	/// </summary>
	public enum KeyboardTypes { OSK, Numeric }

	/// <summary>
	/// The program's options, set once at start, and the kiosk's own settings, kept between runs in
	/// one settings file (name=value lines) in the user's application data folder.
	/// </summary>
	public static class AppSettings
	{
		private static readonly string MyFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TeltevexKiosk") + Path.DirectorySeparatorChar;
		private static readonly string MyFile = MyFolder + "Settings.txt";
		private static Dictionary<string, string> MyValues;

		/// <summary>Raised when TouchKeyboard changes.</summary>
		public static event SimpleEventHandler OnTouchKeyboardChanged;
		/// <summary>Raised when Printer changes.</summary>
		public static event SimpleEventHandler OnPrinterChanged;
		/// <summary>Raised when Timeout changes.</summary>
		public static event SimpleEventHandler OnTimeoutChanged;
		/// <summary>Raised when MenuLock changes.</summary>
		public static event SimpleEventHandler OnMenuLockChanged;

		/// <summary>Whether a PIN guards the management menu.</summary>
		public static bool HasPin { get; set; }
		/// <summary>Where the pin pad is shown.</summary>
		public static PinpadPositions PinpadPosition { get; set; }
		/// <summary>Whether a language file may replace the built-in words.</summary>
		public static bool HasLanguageFile { get; set; }
		/// <summary>Whether a home page can be chosen.</summary>
		public static bool HasHomePage { get; set; }
		/// <summary>Whether the extended styles are offered.</summary>
		public static bool HasExtendedStyles { get; set; }
		/// <summary>Whether the page alignment is offered.</summary>
		public static bool HasPageAlignment { get; set; }
		/// <summary>File dialog filter of the home page.</summary>
		public static string HomePageFilter { get; set; }
		/// <summary>Name shown for the home page setting.</summary>
		public static string HomePageName { get; set; }
		/// <summary>Whether a search page can be chosen.</summary>
		public static bool HasSearchPage { get; set; }
		/// <summary>File dialog filter of the search page.</summary>
		public static string SearchPageFilter { get; set; }
		/// <summary>Name shown for the search page setting.</summary>
		public static string SearchPageName { get; set; }
		/// <summary>Whether the touch keyboard setting is offered.</summary>
		public static bool HasKeyboard { get; set; }
		/// <summary>Whether the printer setting is offered.</summary>
		public static bool HasPrinter { get; set; }
		/// <summary>Whether the timeout setting is offered.</summary>
		public static bool HasTimeout { get; set; }
		/// <summary>Whether images are cached.</summary>
		public static bool HasImageCache { get; set; }
		/// <summary>Whether the back office is offered.</summary>
		public static bool HasBackOffice { get; set; }
		/// <summary>The logo for dark backgrounds.</summary>
		public static Bitmap LogoWhite { get; set; }
		/// <summary>The logo for light backgrounds.</summary>
		public static Bitmap LogoBlack { get; set; }

		/// <summary>The program's name.</summary>
		public static string AppName
		{
			get { return "Teltevex Kiosk"; }
		}

		/// <summary>
		/// The folder of the kiosk's content (caches, error log, language file); it exists and ends with a separator.
		/// </summary>
		public static string ContentFolder
		{
			get
			{
				string Folder = MyFolder + "Content" + Path.DirectorySeparatorChar;
				Directory.CreateDirectory(Folder);
				return Folder;
			}
		}

		/// <summary>The page shown first.</summary>
		public static string HomePage
		{
			get { return Get("HomePage", ""); }
			set { Set("HomePage", value); }
		}

		/// <summary>The page the search button opens.</summary>
		public static string SearchPage
		{
			get { return Get("SearchPage", ""); }
			set { Set("SearchPage", value); }
		}

		/// <summary>Seconds without a touch before the kiosk starts again; 0 for never.</summary>
		public static int Timeout
		{
			get { return Tools.ToInt(Get("Timeout", "120")); }
			set { if (Set("Timeout", value.ToString()) && OnTimeoutChanged != null) { OnTimeoutChanged(null); } }
		}

		/// <summary>Whether the touch keyboard is shown for text input.</summary>
		public static bool TouchKeyboard
		{
			get { return Get("TouchKeyboard", "True") == "True"; }
			set { if (Set("TouchKeyboard", value.ToString()) && OnTouchKeyboardChanged != null) { OnTouchKeyboardChanged(null); } }
		}

		/// <summary>Whether pages may be printed.</summary>
		public static bool Printer
		{
			get { return Get("Printer", "False") == "True"; }
			set { if (Set("Printer", value.ToString()) && OnPrinterChanged != null) { OnPrinterChanged(null); } }
		}

		/// <summary>Whether the menus are locked away from visitors.</summary>
		public static bool MenuLock
		{
			get { return Get("MenuLock", "False") == "True"; }
			set { if (Set("MenuLock", value.ToString()) && OnMenuLockChanged != null) { OnMenuLockChanged(null); } }
		}

		/// <summary>Whether updates are fetched by themselves.</summary>
		public static bool AutoUpdate
		{
			get { return Get("AutoUpdate", "True") == "True"; }
			set { Set("AutoUpdate", value.ToString()); }
		}

		/// <summary>Whether drawing is smoothed.</summary>
		public static bool Smoothing
		{
			get { return Get("Smoothing", "True") == "True"; }
			set { Set("Smoothing", value.ToString()); }
		}

		/// <summary>Whether more than one instance may run at once.</summary>
		public static bool AllowMultipleInstances
		{
			get { return Get("AllowMultipleInstances", "False") == "True"; }
			set { Set("AllowMultipleInstances", value.ToString()); }
		}

		/// <summary>The kiosk's name.</summary>
		public static string Name
		{
			get { return Get("Name", Environment.MachineName); }
			set { Set("Name", value); }
		}

		/// <summary>Where the kiosk stands.</summary>
		public static string Location
		{
			get { return Get("Location", ""); }
			set { Set("Location", value); }
		}

		/// <summary>The PIN of the management menu.</summary>
		public static string Pin
		{
			get { return Get("Pin", "0000"); }
			set { Set("Pin", value); }
		}

		/// <summary>The PIN that reaches the control panel where the plain PIN opens a management menu; none until one is set.</summary>
		public static string SecurityPin
		{
			get { return Get("SecurityPin", ""); }
			set { Set("SecurityPin", value); }
		}

		private static string Get(string NewKey, string NewDefault)
		{
			lock (MyFile)
			{
				if (MyValues == null)
				{
					MyValues = new Dictionary<string, string>();
					if (File.Exists(MyFile))
					{
						foreach (string Line in File.ReadAllLines(MyFile, Encoding.UTF8))
						{
							int Index = Line.IndexOf('=');
							if (Index > 0) { MyValues[Line.Substring(0, Index)] = Line.Substring(Index + 1); }
						}
					}
				}
				string Value;
				return MyValues.TryGetValue(NewKey, out Value) ? Value : NewDefault;
			}
		}

		/// <summary>
		/// Keeps a value and saves the file; true when the value changed.
		/// </summary>
		private static bool Set(string NewKey, string NewValue)
		{
			lock (MyFile)
			{
				string Value = (NewValue ?? "").Replace("\r", "").Replace("\n", " ");
				if (Get(NewKey, null) == Value) { return false; }
				MyValues[NewKey] = Value;
				StringBuilder Text = new StringBuilder();
				foreach (KeyValuePair<string, string> Pair in MyValues) { Text.Append(Pair.Key + "=" + Pair.Value + "\n"); }
				Directory.CreateDirectory(MyFolder);
				File.WriteAllText(MyFile, Text.ToString(), Encoding.UTF8);
				return true;
			}
		}
	}
}
