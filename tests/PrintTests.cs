using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.KioskLibrary;
using Teltevex.KioskLibrary.TouchControls;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// Print pages on the default printer (CUPS's PDF printer) and the printer alert.
	/// </summary>
	[Collection("Kiosk")]
	public class PrintTests
	{
		static string Printer { get { return new PrinterSettings().PrinterName; } }

		/// <summary>Runs a CUPS command and gives its output.</summary>
		static string Cups(string Command, string Arguments)
		{
			ProcessStartInfo Info = new ProcessStartInfo(Command, Arguments) { UseShellExecute = false, RedirectStandardOutput = true };
			using (Process P = Process.Start(Info))
			{
				string Text = P.StandardOutput.ReadToEnd();
				P.WaitForExit();
				return Text;
			}
		}

		static int Jobs(string Which)
		{
			return Cups("lpstat", "-W " + Which + " -o " + Printer).Split('\n').Count(L => L.Trim().Length > 0);
		}

		[Fact]
		public void PrintPagePrintsOneJobThenOpensTheForwardUrl()
		{
			using (LocalServer Server = new LocalServer())
			using (PageViewer P = new PageViewer())
			{
				P.Size = new Size(800, 600);
				Server.Pages["print.xml"] = "<print forwardurl=\"" + Server.Root + "done.xml\"><title>Receipt</title><text>Thank you for your visit.</text>"
					+ "<table columns=\"2\"><text>Tea</text><text>1.20</text></table></print>";
				Server.Pages["done.xml"] = "<kiosk><text>Printed</text></kiosk>";
				int Done = Jobs("completed");
				P.SetPage(new Uri(Server.Root + "print.xml"), "GET", null);
				Assert.EndsWith("/done.xml", P.Url.AbsolutePath);
				Assert.True(TestKit.WaitFor(() => Jobs("completed") == Done + 1 && Jobs("not-completed") == 0, 20000), "jobs: " + Cups("lpstat", "-W all -o"));
			}
		}

		[Fact]
		public void PrinterAlertShowsThePrinterWordAndClearsTheQueue()
		{
			Info.AddKioskLanguage();
			Cups("cupsdisable", Printer);
			try
			{
				Cups("lp", "-d " + Printer + " /etc/hostname");
				AppSettings.Printer = true;
				using (Form F = new Form())
				using (PageViewer P = new PageViewer())
				{
					F.Controls.Add(P);
					F.Show();
					P.SetXMLPage("start", "<kiosk><text>Welcome</text></kiosk>");
					FieldInfo Alert = typeof(PageViewer).GetField("MyAlertMessage", BindingFlags.NonPublic | BindingFlags.Instance);
					Assert.True(TestKit.WaitFor(() => (string)Alert.GetValue(P) == "Printer Offline" && Jobs("not-completed") == 0, 10000), "alert: " + Alert.GetValue(P));
				}
			}
			finally
			{
				AppSettings.Printer = false;
				Cups("cupsenable", Printer);
			}
			Assert.False(Spooler.GetStatus().IsError);
		}
	}
}
