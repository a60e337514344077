/*
 * Checks the client core one piece at a time: the kiosk client's sign-in, counting and error log,
 * the X screen saver hook, the language file, persisted settings and their change events, text
 * downloads over file and HTTP, and the culture-free encoders and converters. Several tests change
 * static state and put it back in finally blocks, because the Kiosk collection shares it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Teltevex.Client;
using Teltevex.Client.User;
using Teltevex.KioskLibrary;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The framework core: kiosk client, language, settings, downloads and conversions.
	/// </summary>
	[Collection("Kiosk")]
	public class CoreTests
	{
		[Fact]
		public void KioskClientSignsInCountsLogsAndSignsOut()
		{
			// Stopping first makes Start begin from a signed-out client, whatever earlier tests
			// left.
			KioskClient.Stop();
			KioskClient.Start();
			// User is a private static field, read by reflection.
			UserClient User = (UserClient)typeof(KioskClient).GetField("User", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			Assert.True(User.IsLoggedIn);
			KioskClient.Count("Page", "Home");
			KioskClient.Count("Page", "Home");
			KioskClient.Count("Search");
			// Counts reach Reports in the background, so the test polls. After SendReports there
			// is exactly one report, holding Home counted twice and Search, with no group, counted
			// once.
			Assert.True(TestKit.WaitFor(() => User.Reports.Count > 0));
			KioskClient.SendReports();
			Assert.Single(User.Reports);
			Assert.Contains("<count group=\"Page\" value=\"Home\">2</count>", User.Reports[0]);
			Assert.Contains("<count group=\"\" value=\"Search\">1</count>", User.Reports[0]);
			Assert.False(User.Command("UPDATE", null));
			KioskClient.AddError("Core Test", "Details " + User.GetHashCode(), true);
			Assert.Contains("Core Test: Details " + User.GetHashCode(), File.ReadAllText(AppSettings.ContentFolder + "Errors.log"));
			KioskClient.Stop();
			Assert.False(User.IsLoggedIn);
			// A second Stop on a stopped client must not throw.
			KioskClient.Stop();
		}

		/// <summary>
		/// XOpenDisplay with a null name opens the display named by the DISPLAY environment
		/// variable.
		/// </summary>
		[DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr Name);
		[DllImport("libX11")] private static extern int XGetScreenSaver(IntPtr Display, out int Timeout, out int Interval, out int Blanking, out int Exposures);

		/// <summary>The X screen saver's timeout, in seconds (0: off).</summary>
		private static int SaverTimeout()
		{
			int Timeout, Other;
			// Only the timeout is kept; one variable takes the three outputs that are not needed.
			XGetScreenSaver(XOpenDisplay(IntPtr.Zero), out Timeout, out Other, out Other, out Other);
			return Timeout;
		}

		[Fact]
		public void SleepKeepsTheScreenSaverOffAndThenGivesItBack()
		{
			int Before = SaverTimeout();
			Assert.NotEqual(0, Before);
			Teltevex.Client.GUI.Utilities.Sleep.On = true;
			Assert.Equal(0, SaverTimeout());
			Teltevex.Client.GUI.Utilities.Sleep.On = false;
			Assert.Equal(Before, SaverTimeout());
		}

		[Fact]
		public void LanguageFileReplacesKioskWords()
		{
			string FileName = AppSettings.ContentFolder + "Language.txt";
			File.WriteAllText(FileName, "Exit=Leave\n");
			try
			{
				Info.AddKioskLanguage();
				AppSettings.HasLanguageFile = true;
				// Language.Start reads Language.txt because HasLanguageFile is set. Its Exit line
				// replaces the built-in word, while other keys keep theirs.
				Language.Start();
				Assert.Equal("Leave", Language.Get("Exit"));
				Assert.Equal("Page 2 of 5", Language.Get("Paging", 2, 5));
				// A leading ~ marks a key to look up; text without it passes through.
				Assert.Equal("Grab & Drag for More", Language.Parse("~ScrollMore"));
				Assert.Equal("Plain", Language.Parse("Plain"));
			}
			finally
			{
				File.Delete(FileName);
				// Reloads the kiosk words so later tests don't see Leave.
				Info.AddKioskLanguage();
			}
		}

		[Fact]
		public void SettingsLastToTheNextRunAndTellTheirChanges()
		{
			List<string> Fired = new List<string>();
			SimpleEventHandler Keyboard = S => Fired.Add("Keyboard"), Printer = S => Fired.Add("Printer"), Timeout = S => Fired.Add("Timeout"), Lock = S => Fired.Add("MenuLock");
			AppSettings.OnTouchKeyboardChanged += Keyboard;
			AppSettings.OnPrinterChanged += Printer;
			AppSettings.OnTimeoutChanged += Timeout;
			AppSettings.OnMenuLockChanged += Lock;
			try
			{
				AppSettings.TouchKeyboard = !AppSettings.TouchKeyboard;
				AppSettings.Printer = !AppSettings.Printer;
				AppSettings.Timeout = AppSettings.Timeout + 1;
				AppSettings.MenuLock = !AppSettings.MenuLock;
				Assert.Equal(new[] { "Keyboard", "Printer", "Timeout", "MenuLock" }, Fired);
			}
			finally
			{
				AppSettings.TouchKeyboard = !AppSettings.TouchKeyboard;
				AppSettings.Printer = !AppSettings.Printer;
				AppSettings.Timeout = AppSettings.Timeout - 1;
				AppSettings.MenuLock = !AppSettings.MenuLock;
				AppSettings.OnTouchKeyboardChanged -= Keyboard;
				AppSettings.OnPrinterChanged -= Printer;
				AppSettings.OnTimeoutChanged -= Timeout;
				AppSettings.OnMenuLockChanged -= Lock;
			}
			// A GUID makes the location new, so only a value saved in this run can match.
			string Location = "Hall " + Guid.NewGuid();
			AppSettings.Location = Location;
			// A fresh AppDomain loads AppSettings again, so it sees Location only if the setter
			// stored it outside memory.
			AppDomain NextRun = AppDomain.CreateDomain("NextRun", null, new AppDomainSetup { ApplicationBase = TestKit.Folder });
			try
			{
				NextRun.DoCallBack(ReadLocation);
				Assert.Equal(Location, NextRun.GetData("Location"));
			}
			finally { AppDomain.Unload(NextRun); }
		}

		private static void ReadLocation()
		{
			AppDomain.CurrentDomain.SetData("Location", AppSettings.Location);
		}

		[Fact]
		public void DownloadTextReadsFilesAndPostsOverHttp()
		{
			string FileName = TestKit.NewFolder() + "page.xml";
			File.WriteAllText(FileName, "<kiosk>\u00e9</kiosk>");
			// The é must come back as one character.
			Assert.Equal("<kiosk>\u00e9</kiosk>", Tools.DownloadText(new Uri(FileName).ToString(), false));
			using (LocalServer Server = new LocalServer())
			{
				Server.Pages["feed.xml"] = "<rss />";
				Server.Pages["post"] = "done";
				Assert.Equal("<rss />", Tools.DownloadText(Server.Root + "feed.xml", true));
				Assert.Equal("done", Tools.DownloadText(Server.Root + "post", "POST", "Values=" + Tools.UrlEncode("<a b=\"1 & 2\"/>"), false));
				// UrlEncode escapes spaces as %20, and escapes <, =, ", & and / as well.
				Assert.Equal("Values=%3Ca%20b%3D%221%20%26%202%22%2F%3E", Server.Posted.Single());
				Assert.Throws<WebException>(() => Tools.DownloadText(Server.Root + "missing", false));
			}
		}

		[Fact]
		public void EncodersEscapeWhatTheirFormatsReserve()
		{
			Assert.Equal("&lt;a href=&quot;x&quot;&gt;Tom &amp; Jo&apos;s", Tools.XmlEncode("<a href=\"x\">Tom & Jo's"));
			Assert.Equal("Caf%C3%A9%20%2B%3D%3F", Tools.UrlEncode("Caf\u00e9 +=?"));
		}

		[Fact]
		public void NumbersAndDatesIgnoreTheCulture()
		{
			CultureInfo Old = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(12.5, Tools.ToDouble("12.5"));
				// Under de-DE a comma is the decimal mark, so 12.5 reading as 12.5 shows the
				// invariant culture is used; unreadable text gives 0.
				Assert.Equal(0, Tools.ToDouble("twelve"));
				Assert.Equal(42, Tools.ToInt("42"));
				Assert.Equal("1234.50", Tools.ToMoney(1234.5));
				Assert.Equal("2024-03-05 14:07:09", Tools.DateTimeToString(new DateTime(2024, 3, 5, 14, 7, 9)));
				Assert.Equal("01:02:03", Tools.TimeToString(new TimeSpan(1, 2, 3)));
			}
			finally { Thread.CurrentThread.CurrentCulture = Old; }
		}
	}
}
