/*
 * Drives real printing through CUPS. Each test triggers a print from a page viewer, waits until
 * the queue reports exactly one more completed job and none pending, then takes the single new PDF
 * that appeared in ~/PDF. Ghostscript reads the PDF twice: once rendered at 72 dpi so that one
 * pixel is one point, and once as text with a box per character. These outputs are used to check
 * colour areas, text and layout. The last test stops the printer so a job stays queued, then
 * checks the viewer's alert and that the queue gets emptied.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
		/// <summary>
		/// Read fresh on each use; a new PrinterSettings starts on the system default printer,
		/// which every command and job count below targets.
		/// </summary>
		static string Printer { get { return new PrinterSettings().PrinterName; } }

		/// <summary>Runs a CUPS command and gives its output.</summary>
		static string Cups(string Command, string Arguments)
		{
			// Only standard output is captured. It is read to the end before waiting, so a large
			// output cannot fill the pipe and stall the process.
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
			// lpstat prints one job per line, so the count of non-blank lines is the job count,
			// and an empty queue gives 0.
			return Cups("lpstat", "-W " + Which + " -o " + Printer).Split('\n').Count(L => L.Trim().Length > 0);
		}

		/// <summary>Does what prints, waits for its one job and gives the one new printout (CUPS-PDF's file in ~/PDF).</summary>
		static string Printout(Action Print)
		{
			string Folder = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF")).FullName;
			string[] Before = Directory.GetFiles(Folder);
			// Completed jobs are counted before printing so the wait can look for exactly one
			// more, not an absolute number.
			int Done = Jobs("completed");
			Print();
			// Waits up to 20000 ms. On failure, the message lists every job on all printers.
			Assert.True(TestKit.WaitFor(() => Jobs("completed") == Done + 1 && Jobs("not-completed") == 0, 20000), "jobs: " + Cups("lpstat", "-W all -o"));
			// Assert.Single fails if the print left no new file or more than one, and otherwise
			// returns that file's path.
			return Assert.Single(Directory.GetFiles(Folder).Except(Before));
		}

		/// <summary>The printout's pages as Ghostscript draws them, a pixel a point.</summary>
		static Bitmap[] Pages(string Pdf)
		{
			string Folder = TestKit.NewFolder();
			// At -r72 one pixel is one point. %d numbers the files p1.png, p2.png and so on, so
			// the file count is the page count.
			Cups("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=png16m -r72 -sOutputFile=" + Folder + "p%d.png \"" + Pdf + "\"");
			return Directory.GetFiles(Folder).Select(F => new Bitmap(F)).ToArray();
		}

		/// <summary>The characters Ghostscript reads in the printout, each with its box in points (left, base line, right).</summary>
		static Match[] Chars(string Pdf)
		{
			string Xml = Cups("gs", "-q -dNOPAUSE -dBATCH -sDEVICE=txtwrite -dTextFormat=1 -sOutputFile=- \"" + Pdf + "\"");
			// Captures the first three bbox numbers (left, base line, right) as groups 1 to 3 and
			// the character as group 4. The fourth bbox number is matched but not kept.
			return Regex.Matches(Xml, "<char bbox=\"(\\d+) (\\d+) (\\d+) \\d+\" c=\"([^\"]+)\"").Cast<Match>().ToArray();
		}

		static string Text(Match[] Chars)
		{
			// Keeps only the first character of each match, so an index into this string is also
			// an index into the match array, which the cell checks rely on.
			return string.Concat(Chars.Select(C => C.Groups[4].Value[0]));
		}

		static int Number(Match Char, int Group)
		{
			return int.Parse(Char.Groups[Group].Value);
		}

		/// <summary>Where the longest unbroken dark run in a row of the page starts and ends.</summary>
		static Point Run(Bitmap Page, int Y)
		{
			Point Best = Point.Empty;
			// X runs one past the width so that a dark run touching the right edge is still closed
			// and compared.
			for (int X = 0, Start = 0; X <= Page.Width; X++)
			{
				// Brightness under 0.7 counts as dark, and a dark pixel just extends the current
				// run.
				if (X < Page.Width && Page.GetPixel(X, Y).GetBrightness() < 0.7f) { continue; }
				// Best holds the run's start in X and its exclusive end in Y. For example, dark
				// pixels 10 to 19 with a light pixel at 20 give Start 10, X 20 and a length of 10.
				if (X - Start > Best.Y - Best.X) { Best = new Point(Start, X); }
				Start = X + 1;
			}
			return Best;
		}

		[Fact]
		public void PrintPagePrintsOneJobThenOpensTheForwardUrl()
		{
			// A solid red logo, so its printed area can be found by counting red pixels.
			AppSettings.LogoBlack = new Bitmap(100, 40);
			using (Graphics G = Graphics.FromImage(AppSettings.LogoBlack)) { G.Clear(Color.Red); }
			string Words = "Thank you for your visit. Please keep this receipt as proof of purchase for your records.";
			string[] Cells = { "Tea", "1.20", "Cake", "2.50", "Milk", "3.10" };
			using (LocalServer Server = new LocalServer())
			using (PageViewer P = new PageViewer())
			{
				P.Size = new Size(800, 600);
				Server.Pages["print.xml"] = "<print forwardurl=\"done.xml\"><logo /><title>Receipt</title><text>" + Words + "</text>"
					+ "<table columns=\"2\"><text>" + string.Join("</text><text>", Cells) + "</text></table></print>";
				Server.Pages["done.xml"] = "<kiosk><text>Printed</text></kiosk>";
				// Loading the print page prints it and then follows forwardurl, which the next
				// assertion checks.
				string Pdf = Printout(() => P.SetPage(new Uri(Server.Root + "print.xml"), "GET", null));
				Assert.EndsWith("/done.xml", P.Url.AbsolutePath);

				// One page: the logo, 100 x 40 hundredths of an inch (72 x 29 points), the title, the whole text and the cells.
				Bitmap Page = Assert.Single(Pages(Pdf));
				int Red = Enumerable.Range(0, Page.Width * Page.Height).Select(I => Page.GetPixel(I % Page.Width, I / Page.Width)).Count(C => C.R > 200 && C.G < 80);
				// 72 by 29 points gives 2088 red pixels. The range 70*27 to 74*31 (1890 to 2294)
				// allows two points either way on each side.
				Assert.InRange(Red, 70 * 27, 74 * 31);
				Match[] Found = Chars(Pdf);
				// Spaces are stripped from both sides, so the comparison ignores how words are
				// spaced or wrapped.
				Assert.Contains("Receipt" + Words.Replace(" ", "") + string.Concat(Cells), Text(Found).Replace(" ", ""));

				// Each cell's text lies between its row's lines, on its column's side of the table's middle.
				int[] Long = Enumerable.Range(0, Page.Height).Select(Y => Run(Page, Y).Y - Run(Page, Y).X).ToArray();
				// A rule is a row whose longest dark run passes 100 points while the row above
				// does not, so a rule several pixels thick counts once. Three table rows give four
				// rules.
				int[] Lines = Enumerable.Range(1, Page.Height - 1).Where(Y => Long[Y] > 100 && Long[Y - 1] <= 100).ToArray();
				Assert.Equal(4, Lines.Length);
				Point Table = Run(Page, Lines[0]);
				int Middle = (Table.X + Table.Y) / 2;
				for (int I = 0; I < Cells.Length; I++)
				{
					int At = Text(Found).IndexOf(Cells[I]);
					// Found[At] is the cell's first character, and its base line (group 2) must
					// lie between the rules around row I / 2. For example, cell 3, "2.50", is in
					// row 1, between Lines[1] and Lines[2].
					Assert.InRange(Number(Found[At], 2), Lines[I / 2], Lines[I / 2 + 1]);
					Assert.InRange(Number(Found[At], 1), I % 2 == 0 ? Table.X : Middle, Table.Y);
					// The last character's right edge (group 3) must stay left of Middle for a
					// left-column cell and inside the table for a right-column one.
					Assert.InRange(Number(Found[At + Cells[I].Length - 1], 3), Table.X, I % 2 == 0 ? Middle : Table.Y);
				}
			}
		}

		[Fact]
		public void ProductPrintsFromAPlainPathHomePage()
		{
			// The home page is given as a plain file path, not a URL.
			AppSettings.HomePage = TestKit.Data("print", "product.xml");
			using (TestPage P = new TestPage())
			{
				P.Size = new Size(800, 600);
				P.SetPage(AppSettings.HomePage);
				string Pdf = Printout(() => P.Tap(TestKit.Get(P.Element("ProductElement"), "MyPrint")));
				Assert.Equal("printproduct.xml?Id=1", Path.GetFileName(P.Url.LocalPath) + P.Url.Query);
				Assert.Single(Pages(Pdf));
				string Text = PrintTests.Text(Chars(Pdf)).Replace(" ", "");
				Assert.Contains("FrostaFR100", Text);
				Assert.Contains("5012345678900", Text);
			}
		}

		[Fact]
		public void PrinterAlertShowsThePrinterWordAndClearsTheQueue()
		{
			Info.AddKioskLanguage();
			// Stopping the printer keeps the lp job below queued as not completed.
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
					// MyAlertMessage is private and read by reflection. The wait passes only once
					// the alert reads Printer Offline and the queued job has gone.
					Assert.True(TestKit.WaitFor(() => (string)Alert.GetValue(P) == "Printer Offline" && Jobs("not-completed") == 0, 10000), "alert: " + Alert.GetValue(P));
				}
			}
			finally
			{
				// Restored in finally so a failing test never leaves the printer stopped or the
				// setting on for other tests in the collection.
				AppSettings.Printer = false;
				Cups("cupsenable", Printer);
			}
			Assert.False(Spooler.GetStatus().IsError);
		}
	}
}
