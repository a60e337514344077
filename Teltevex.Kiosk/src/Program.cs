/*
 * Starts the kiosk application: it sets up Windows Forms, fills the shared Client.AppSettings with
 * logos and feature options, loads the language and icon cache, then shows the menu and starts the
 * kiosk client before the main form runs. Every setting is written before the steps that read it.
 * After the main form closes, the client is stopped and the process is killed outright. Two
 * handlers, one for the UI thread and one for the whole AppDomain, show errors and stop the client
 * when an exception is not caught.
 */
using Teltevex.KioskLibrary;

using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;


namespace Teltevex.Kiosk
{
	static class Program
	{
		// ====================
		[STAThread]
		static void Main()
		{
			// ---------- Enable Windows Standard
			Application.EnableVisualStyles();
			// This call and the next must come before any window is created, because Windows Forms
			// throws once a window exists.
			Application.SetCompatibleTextRenderingDefault(false);
			// CatchException sends exceptions thrown on the UI thread to
			// Application.ThreadException, the handler added further down, so they do not end the
			// message loop.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

			// ---------- No Multiple Instance
			if (!Client.AppSettings.AllowMultipleInstances) { Client.Tools.CloseOld("Teltevex Kiosk"); }

			// ---------- Logo Images
			// Both logos are read from resources embedded next to KioskForm, so the resource names
			// must match exactly.
			Client.AppSettings.LogoWhite = new System.Drawing.Bitmap(typeof(KioskForm), "TeltevexKioskWhite.png");
			// A missing resource name throws here at startup, before any window is shown.
			Client.AppSettings.LogoBlack = new System.Drawing.Bitmap(typeof(KioskForm), "TeltevexKioskBlack.png");

			// ---------- Options
			// These flags are set before the language, icon cache and kiosk client start, so those
			// steps see the final options.
			Client.AppSettings.HasPin = true;
			// The pinpad position matters only because HasPin is set to true just above.
			Client.AppSettings.PinpadPosition = Client.PinpadPositions.BelowTaskBar;
			
			Client.AppSettings.HasLanguageFile = true;

			Client.AppSettings.HasHomePage = true;
			Client.AppSettings.HasExtendedStyles = true;
			Client.AppSettings.HasPageAlignment = true;
			// Follows the Windows Forms file dialog filter format of description|pattern pairs,
			// which gives two choices: XML pages and all files.
			Client.AppSettings.HomePageFilter = "Web Page (*.xml)|*.xml|All files (*.*)|*.*";
			Client.AppSettings.HomePageName = "Home Page";

			Client.AppSettings.HasSearchPage = true;
			Client.AppSettings.SearchPageFilter = "Web Page (*.xml)|*.xml|All files (*.*)|*.*";
			Client.AppSettings.SearchPageName = "Search Page";
			
			Client.AppSettings.HasKeyboard = true;
			Client.AppSettings.HasPrinter = true;
			Client.AppSettings.HasTimeout = true;
			// This is the only feature flag set to false here.
			Client.AppSettings.HasImageCache = false;
			Client.AppSettings.HasBackOffice = true;

			// ---------- Language
			DefaultLanguage();

			// ---------- Icon Cache
			Client.GUI.Icons.LoadIcons(
				Client.GUI.Tico.Auction, Client.GUI.Tico.Bookings, Client.GUI.Tico.Calendar,

				Client.GUI.Tico.Base, Client.GUI.Tico.Cancel, Client.GUI.Tico.Cart,

				Client.GUI.Tico.Catalog, Client.GUI.Tico.Check, Client.GUI.Tico.Connect,

				Client.GUI.Tico.Contact, Client.GUI.Tico.Create, Client.GUI.Tico.Dealer,

				Client.GUI.Tico.Delete, Client.GUI.Tico.Directory, Client.GUI.Tico.Edit,

				Client.GUI.Tico.Form, Client.GUI.Tico.GoToBack, Client.GUI.Tico.GoToFirst,

				Client.GUI.Tico.GoToForward, Client.GUI.Tico.GoToHome, Client.GUI.Tico.GoToLast,

				Client.GUI.Tico.GoToMiddle, Client.GUI.Tico.History, Client.GUI.Tico.Image,
				
				Client.GUI.Tico.Info, Client.GUI.Tico.Login, Client.GUI.Tico.Logout,
				
				Client.GUI.Tico.Mail, Client.GUI.Tico.Maximise, Client.GUI.Tico.Medium3D,
				
				Client.GUI.Tico.Minimise, Client.GUI.Tico.Next, Client.GUI.Tico.Overview,
				
				Client.GUI.Tico.P3D, Client.GUI.Tico.Page, Client.GUI.Tico.Headings,
				
				Client.GUI.Tico.Play, Client.GUI.Tico.Preview, Client.GUI.Tico.Previous,
				
				Client.GUI.Tico.Print, Client.GUI.Tico.Profile, Client.GUI.Tico.Properties,
				
				Client.GUI.Tico.Quote, Client.GUI.Tico.Resume, Client.GUI.Tico.Save,
				
				Client.GUI.Tico.Search, Client.GUI.Tico.Setting, Client.GUI.Tico.Shopping,
				
				Client.GUI.Tico.SmallIcons, Client.GUI.Tico.Sort, Client.GUI.Tico.Spin,
				
				Client.GUI.Tico.Start, Client.GUI.Tico.Stop, Client.GUI.Tico.Submit,
				
				Client.GUI.Tico.Text, Client.GUI.Tico.Thumbnails, Client.GUI.Tico.Top,
				
				Client.GUI.Tico.View, Client.GUI.Tico.Web, Client.GUI.Tico.ProductEmpty,
				
				Client.GUI.Tico.LargeIcons, Client.GUI.Tico.Credit, Client.GUI.Tico.VisitorIcon,
				
				Client.GUI.Tico.BackOffice, Client.GUI.Tico.Close, Client.GUI.Tico.Ctrl,
				
				Client.GUI.Tico.Tab, Client.GUI.Tico.Home, Client.GUI.Tico.Help,

				Client.GUI.Tico.Keyboard, Client.GUI.Tico.Refresh, Client.GUI.Tico.Shift,

				Client.GUI.Tico.Enter, Client.GUI.Tico.Space, Client.GUI.Tico.Backspace);

			// ---------- License
			if (!Client.GUI.Zip.ZipChecker.C(new System.Drawing.Icon(typeof(KioskForm), "Kiosk.ico"))) { Client.GUI.Utilities.Power.QuitToDesktop(); return; }

			// ---------- Menu
            Client.GUI.OnceForm.Show(new System.Drawing.Icon(typeof(KioskForm), "Kiosk.ico"), false, false);

			// ---------- Start Kiosk Client
			KioskClient.Start();

			// ---------- Default Demo Site
			if (string.IsNullOrEmpty(Client.AppSettings.HomePage))
			{
				// The demo path is used only when no home page is set. For an executable in folder
				// D, it is D\Demo Site\Home.xml. If that file is missing, HomePage stays empty.
				string HomePage = Path.GetDirectoryName(Application.ExecutablePath) + @"\Demo Site\Home.xml";
				if (File.Exists(HomePage)) { Client.AppSettings.HomePage = HomePage; }
			}

			// ---------- Main
			Client.GUI.Utilities.Sleep.On = true;

			// The filter is set up before AddMessageFilter registers it with the message loop of
			// this UI thread.
			Client.GUI.RightClick MessageFilter = new Client.GUI.RightClick();
			MessageFilter.AllowDoubleClick = false;
			Application.AddMessageFilter(MessageFilter);
			Application.ThreadException += Application_ThreadException;
			// This handler covers exceptions from other threads, which the ThreadException route
			// does not reach.
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

			// Run blocks until the form closes. A caught exception is shown, and the code then
			// still goes on to the cleanup below.
			try { Application.Run(new KioskForm()); }

			catch (Exception Exception) { Client.GUI.ErrorForm.ShowError(Exception); }

			// This turns off the Sleep flag that was switched on before the form ran.
			Client.GUI.Utilities.Sleep.On = false;

			// ---------- Stop Kiosk Client
			KioskClient.Stop();

			// ---------- Kill
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}


		// ====================
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// ExceptionObject is typed as object and is passed on unchanged. The kiosk client is
			// stopped here because the process may end after this handler returns.
			Client.GUI.ErrorForm.ShowError(e.ExceptionObject);

			// ---------- Stop Kiosk Client
			KioskClient.Stop();
		}


		// ====================
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			// In CatchException mode the message loop keeps running after this handler returns,
			// but the kiosk client has already been stopped.
			Client.GUI.ErrorForm.ShowError(e.Exception);

			// ---------- Stop Kiosk Client
			KioskClient.Stop();
		}


		// ====================
		private static void DefaultLanguage()
		{
			// The method sets the flag itself, so the language steps below see it as true whatever
			// happened before.
			Client.AppSettings.HasLanguageFile = true;

			// The kiosk's language entries are added before Language.Start, so they are present
			// when it starts.
			Info.AddKioskLanguage();

			Client.Language.Start();
		}
	}
}
