/*
 * Drives the kiosk's content pages end to end through TestPage. Each test copies the sample pages
 * into a fresh folder, opens one, taps or navigates, and reads private state back through
 * TestKit.Get. Catalogue and feed tests fetch from a LocalServer and wait for background
 * downloads, and the mail test talks to the small Smtp server below. The constructor resets the
 * shared static settings, product databases and on-disk caches before each test, because tests in
 * the Kiosk collection share them.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Teltevex.Client;
using Teltevex.Kiosk;
using Teltevex.KioskLibrary;
using Teltevex.KioskLibrary.Data;
using Teltevex.KioskLibrary.TouchControls;
using Style = Teltevex.Client.TouchGUI.Style;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The content jobs of the kiosk library: product catalogue, news feed, send element, date/time and logo.
	/// </summary>
	[Collection("Kiosk")]
	public class ContentTests
	{
		/// <summary>A kiosk window that offers the Refresh Products menu item.</summary>
		class ShopForm : KioskForm
		{
			public override bool ShowRefreshProducts { get { return true; } }
		}

		/// <summary>A one-message SMTP server on 127.0.0.1 that keeps what it was sent.</summary>
		class Smtp : IDisposable
		{
			/// <summary>
			/// Chosen by the system, since the listener binds port 0.
			/// </summary>
			public readonly int Port;
			/// <summary>
			/// The message body, set once the closing dot line arrives; null until then.
			/// </summary>
			public string Data;
			private TcpListener MyListener = new TcpListener(IPAddress.Loopback, 0);

			public Smtp()
			{
				MyListener.Start();
				Port = ((IPEndPoint)MyListener.LocalEndpoint).Port;
				// A background thread, so a client that never connects cannot keep the test
				// process alive.
				new Thread(Serve) { IsBackground = true }.Start();
			}

			private void Serve()
			{
				try
				{
					// Only one connection is served; a later client is never accepted.
					using (TcpClient Client = MyListener.AcceptTcpClient())
					{
						StreamReader In = new StreamReader(Client.GetStream());
						StreamWriter Out = new StreamWriter(Client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
						Out.WriteLine("220 test");
						StringBuilder Body = null;
						string Line;
						// Body is non-null only between DATA and the lone dot. ReadLine drops the
						// CRLF, so body lines are rejoined with \n. Every other command gets 250,
						// and QUIT ends the session.
						while ((Line = In.ReadLine()) != null)
						{
							if (Body != null && Line != ".") { Body.Append(Line).Append('\n'); }
							else if (Body != null) { Data = Body.ToString(); Body = null; Out.WriteLine("250 queued"); }
							else if (Line.StartsWith("DATA", true, null)) { Body = new StringBuilder(); Out.WriteLine("354 go on"); }
							else if (Line.StartsWith("QUIT", true, null)) { Out.WriteLine("221 bye"); break; }
							else { Out.WriteLine("250 ok"); }
						}
					}
				}
				catch { }
			}

			/// <summary>
			/// Stopping the listener makes a pending accept throw, which the empty catch in Serve
			/// absorbs.
			/// </summary>
			public void Dispose() { MyListener.Stop(); }
		}

		public ContentTests()
		{
			// Every test starts from the same state: kiosk words loaded, printing off, no products
			// in memory and no cached catalogue or feed on disk, so nothing downloaded by an
			// earlier test is reused.
			Info.AddKioskLanguage();
			AppSettings.Printer = false;
			ProductDatabases.Clear();
			foreach (string Cache in new[] { "ProductCache", "FeedCache" })
			{
				if (Directory.Exists(AppSettings.ContentFolder + Cache)) { Directory.Delete(AppSettings.ContentFolder + Cache, true); }
			}
		}

		/// <summary>The middle of the first tile of a grid of square tiles, four rows under a title bar.</summary>
		static Point FirstTile(object Element)
		{
			Rectangle R = (Rectangle)TestKit.Get(Element, "Bounds");
			// The grid below the title bar is split into four equal rows, so the tile side is a
			// quarter of what is left. With a height of 400 and a bar of 40 the side is 90, and
			// the point is 45 in and 40 plus half a margin plus 45 down.
			int Side = (R.Height - Style.DefaultBarHeight) / 4;
			return new Point(R.X + Side / 2, R.Y + Style.DefaultBarHeight + Style.DefaultMargin / 2 + Side / 2);
		}

		static string Log()
		{
			string File = AppSettings.ContentFolder + "Errors.log";
			// An empty string when nothing has been logged yet.
			return System.IO.File.Exists(File) ? System.IO.File.ReadAllText(File) : "";
		}

		/// <summary>A new folder holding a copy of the test pages and product file.</summary>
		static string Copy()
		{
			string Folder = TestKit.NewFolder();
			// The source files stay untouched, so tests may rewrite their copies freely.
			foreach (string File in Directory.GetFiles(Path.Combine(TestKit.Folder, "data", "content")))
			{
				System.IO.File.Copy(File, Folder + Path.GetFileName(File));
			}
			return Folder;
		}

		static TestPage Open(string Url, int Width = 420)
		{
			return TestKit.Open(Url, Width, 820);
		}

		/// <summary>Lays a print page out on a sheet the way the printer gets it.</summary>
		static ArrayList Print(PageViewer P, string File, Bitmap Sheet)
		{
			XmlDocument Doc = new XmlDocument();
			Doc.Load(File);
			ArrayList List = new ArrayList();
			PageViewer.LoadPrintElements(Doc.DocumentElement, List, P, true);
			using (Graphics G = Graphics.FromImage(Sheet))
			{
				G.Clear(Color.White);
				int Y = 0;
				// Each element is measured before it is rendered, because Render uses the sizes
				// Measure stores. The next element starts below by the measured height, and all
				// are centred on the sheet's middle and given its full width.
				foreach (IElement E in List)
				{
					Size S = E.Measure(G, Sheet.Width, Sheet.Height, true);
					E.Render(G, new Rectangle(0, 0, Sheet.Width, Sheet.Height), Sheet.Width / 2, Y, Sheet.Width, true);
					Y += S.Height;
				}
			}
			return List;
		}

		static bool Dark(Bitmap Sheet, int X, int Y)
		{
			// Brightness runs from 0 to 1, so below 0.2 counts as near black.
			return Sheet.GetPixel(X, Y).GetBrightness() < 0.2f;
		}

		[Fact]
		public void CatalogueGoesFromCategoriesThroughFiltersAndPagesToAProduct()
		{
			string F = Copy();
			using (TestPage P = Open(F + "categories.xml"))
			{
				Assert.True((int)TestKit.Get(P.Element("CategoriesElement"), "MyCount") > 0);
				P.Tap(FirstTile(P.Element("CategoriesElement")));
				Assert.Equal("sub.xml?Category=Kitchen", Path.GetFileName(P.Url.LocalPath) + P.Url.Query);
				P.Tap(FirstTile(P.Element("SubCategoriesElement")));
				Assert.Equal("?Category=Kitchen&SubCategory=Fridges", P.Url.Query);

				object List = P.Element("ProductListElement");
				Assert.Equal(6, ((IList)TestKit.Get(List, "Items")).Count);
				P.Tap(TestKit.Get(List, "MyNext"));
				Assert.Equal(1, TestKit.Get(List, "MyPage"));

				// The first filter is Price; its first row holds the two fridges at 299.99.
				Rectangle Price = (Rectangle)TestKit.Get(((Array)TestKit.Get(List, "MyFilterMenus")).GetValue(0), "Bounds");
				// The tap lands in the menu's horizontal middle. Vertically it is two margins plus
				// 6 below the menu's top, and then half of a row 0.8 of a bar high, which is the
				// middle of the first row.
				P.Tap(new Point(Price.X + Price.Width / 2, Price.Y + Style.DefaultMargin * 2 + 6 + (int)(Style.DefaultBarHeight * 0.8) / 2));
				Assert.Equal(new[] { "FR_100", "FR_200" }, ((IList)TestKit.Get(List, "Items")).Cast<Product>().Select(X => X.Model));
				// Reset drops the filter and brings back all six.
				P.Tap(TestKit.Get(List, "MyReset"));
				Assert.Equal(6, ((IList)TestKit.Get(List, "Items")).Count);

				P.Tap(FirstTile(List));
				Assert.Equal("product.xml?Id=1", Path.GetFileName(P.Url.LocalPath) + P.Url.Query);

				// A list with no source shows its warning, and Previous leaves it.
				File.WriteAllText(F + "nosrc.xml", "<kiosk><productlist category=\"Kitchen\" subcategory=\"Fridges\" /></kiosk>");
				// Going back from the page with no source returns to the product page opened
				// before it.
				P.Go(F + "nosrc.xml");
				P.GoBack();
				Assert.Equal("product.xml", Path.GetFileName(P.Url.LocalPath));
			}
		}

		[Fact]
		public void FiltersGroupPricesIntoRangesThatHoldEveryValue()
		{
			// Builds a Price money filter from the given values.
			Func<double[], Filter> Prices = Values =>
			{
				Filter Made = new Filter("Price", FilterTypes.FilterMoney);
				foreach (double Value in Values) { Made.AddValue(Value); }
				return Made;
			};
			// A smallest price that rounds up in single precision still lands in the first range.
			Assert.Equal(new[] { 1, 2, 1 }, Prices(new[] { 999999.99, 1000500, 1001000, 1002000 }).GetItems(3).Select(Group => Group.Length));
			// Prices in the millions get ranges wider than the largest step, not ranges one pound wide.
			Assert.Equal(new[] { 2, 1, 1 }, Prices(new double[] { 1000000, 2500000, 4000000, 9000000 }).GetItems(3).Select(Group => Group.Length));
			// With no values the filter prints only its name and " = ", with no ranges.
			Assert.Equal("Price = ", Prices(new double[0]).ToString(3));
		}

		[Fact]
		public void CatalogueTakesRowsWithEmptyNumbersNoModelAndABadCode()
		{
			string F = Copy();
			// The header has no model column. F100 has empty stock and VAT fields and an EAN with
			// a letter in it, and F200 has an eight-digit code.
			File.WriteAllText(F + "products.txt", "Stock_Code^Brand^Description^Category^Sub_Category^Selling_Price^Stock_On_Order^Vat_Rate^EAN\n"
				+ "F100^Frosta^Tall fridge^Kitchen^Fridges^279.99^^^50123X5678900\nF200^Frosta^Slim fridge^Kitchen^Fridges^299.99^3^17.5^96385074\n");
			using (TestPage P = Open(F + "product.xml"))
			{
				Assert.Equal(2, ((ProductDatabase)TestKit.Get(P.Element("ProductElement"), "MyProducts")).Count);
				// The bad code gives an empty barcode rather than an error.
				Assert.Equal(new Size(0, 0), TestKit.Get(TestKit.Get(P.Element("ProductElement"), "MyBarcode"), "Size"));
				P.Go(F + "compare.xml");
				Assert.Null(TestKit.Get(P.Element("CompareElement"), "Error"));
			}
		}

		[Fact]
		public void ProductIsComparedWithAnother()
		{
			string F = Copy();
			// The same compare page for product 3, so a visit after the one for product 1 puts two
			// products in the compare list.
			File.WriteAllText(F + "compare3.xml", File.ReadAllText(F + "compare.xml").Replace("id=\"1\"", "id=\"3\""));
			// On a narrow page the buttons start on the product.
			using (TestPage Narrow = Open(F + "product.xml"))
			{
				Rectangle Product = (Rectangle)TestKit.Get(Narrow.Element("ProductElement"), "Bounds");
				// Print lies wholly inside the product's bounds, and Compare at least starts
				// there.
				Assert.True(Product.Contains((Rectangle)TestKit.Get(TestKit.Get(Narrow.Element("ProductElement"), "MyPrint"), "Bounds")));
				Assert.True(Product.Contains(((Rectangle)TestKit.Get(TestKit.Get(Narrow.Element("ProductElement"), "MyCompare"), "Bounds")).Location));
			}
			using (TestPage P = Open(F + "product.xml", 800))
			{
				P.Tap(TestKit.Get(P.Element("ProductElement"), "MyCompare"));
				Assert.Equal("compare.xml?Id=1", Path.GetFileName(P.Url.LocalPath) + P.Url.Query);
				P.Go(F + "compare3.xml");
				object Compare = P.Element("CompareElement");
				ProductDatabase Products = (ProductDatabase)TestKit.Get(Compare, "MyProducts");
				// The newer product comes first: 3, added by the second visit, before 1.
				Assert.Equal(new long[] { 3, 1 }, Products.Compare.Select(X => X.Id));

				P.Tap(((Array)TestKit.Get(Compare, "MyView")).GetValue(1));
				Assert.Equal("product.xml?Id=1", Path.GetFileName(P.Url.LocalPath) + P.Url.Query);
				P.Go(F + "compare3.xml");
				Compare = P.Element("CompareElement");
				object Table = ((Array)TestKit.Get(Compare, "MyTables")).GetValue(1);
				// Removing the first product shifts the second column's table into the first slot
				// and empties the second.
				P.Tap(((Array)TestKit.Get(Compare, "MyButtons")).GetValue(0));
				Assert.Equal(new long[] { 1 }, Products.Compare.Select(X => X.Id));
				Assert.Equal(new[] { Table, null }, ((Array)TestKit.Get(Compare, "MyTables")).Cast<object>().Take(2));

				// A product the catalogue lacks leaves the page up without its product part.
				File.WriteAllText(F + "missing.xml", File.ReadAllText(F + "product.xml").Replace("id=\"1\"", "id=\"99\""));
				P.Go(F + "missing.xml");
				Assert.Null(TestKit.Get(P.Element("ProductElement"), "Product"));

				// A compare page with an id the catalogue lacks, or with no id or no source, shows a
				// page that takes a touch.
				File.WriteAllText(F + "compare99.xml", File.ReadAllText(F + "compare.xml").Replace("id=\"1\"", "id=\"99\""));
				P.Go(F + "compare99.xml");
				// The unknown id adds nothing, so the list still holds product 1 alone.
				Assert.Equal(new long[] { 1 }, Products.Compare.Select(X => X.Id));
				File.WriteAllText(F + "noid.xml", "<kiosk><compare src=\"products.txt\" /><compare /></kiosk>");
				P.Go(F + "noid.xml");
				P.Tap(P.Element("CompareElement"));
				Assert.NotNull(TestKit.Get(P.Element("CompareElement"), "Error"));
			}
		}

		[Fact]
		public void PrintPageLaysOutLogoDateTimeAndProductWithItsBarcode()
		{
			string F = Copy();
			// A 60 by 30 all-black logo, so any pixel inside it reads as dark.
			AppSettings.LogoBlack = new Bitmap(60, 30);
			using (Graphics G = Graphics.FromImage(AppSettings.LogoBlack)) { G.Clear(Color.Black); }
			using (TestPage P = Open(F + "product.xml"))
			using (Bitmap Sheet = new Bitmap(600, 1200))
			{
				ArrayList List = Print(P, F + "print.xml", Sheet);

				// The unknown <barcode> element is left out; the rest are laid out in order.
				Assert.Equal(new[] { "LogoElement", "DateTimeElement", "ProductElement" }, List.ToArray().Select(E => E.GetType().Name));
				Size Logo = (Size)TestKit.Get(List[0], "Size");
				// (600 - 60) / 2 + 30 = 300 across and 15 down is the logo's centre on the
				// 600-wide sheet.
				Assert.True(Dark(Sheet, (600 - Logo.Width) / 2 + 30, 15));
				Assert.StartsWith(DateTime.Now.ToLongDateString(), (string)TestKit.Get(List[1], "MyText"));

				// Product 2 has an 8-digit code, drawn as EAN-8 under the 240 x 180 picture: its first guard bar is dark.
				object Barcode = TestKit.Get(List[2], "MyBarcode");
				Assert.Equal("ean-8", TestKit.Get(Barcode, "Type"));
				// The barcode's top is the logo and date heights, plus the 180-pixel picture, plus
				// half a margin. The x of 300 - 100 + 6 = 206 is 6 pixels into a bar 200 wide
				// centred on the sheet.
				int Top = Logo.Height + ((Size)TestKit.Get(List[1], "Size")).Height + 180 + Style.DefaultMargin / 2;
				Assert.True(Dark(Sheet, 300 - 100 + 6, Top + 50));
			}
		}

		[Fact]
		public void CatalogueOverHttpIsCachedUntilRefreshProducts()
		{
			using (LocalServer Server = new LocalServer())
			{
				string F = Copy();
				Server.Pages["categories.xml"] = File.ReadAllText(F + "categories.xml");
				// A file URI for a red picture, added as an extra Image_Name column: every line
				// gains ^ and the URI, and the header's added URI is swapped for the column name.
				string Png = new Uri(TestKit.Data("draw", "red.png")).AbsoluteUri;
				Server.Pages["products.txt"] = File.ReadAllText(F + "products.txt").Replace("\n", "^" + Png + "\n").Replace("Value^" + Png, "Value^Image_Name");
				using (TestPage P = Open(Server.Root + "categories.xml"))
				{
					// The first visit shows the categories and their total once the download ends, then their pictures.
					object Categories = P.Element("CategoriesElement");
					ProductDatabase Products = (ProductDatabase)TestKit.Get(Categories, "MyProducts");
					// WaitFor polls because the download runs in the background.
					Assert.True(TestKit.WaitFor(() => (int)TestKit.Get(Categories, "MyCount") == 9));
					Assert.Equal(2, ((IList)TestKit.Get(Categories, "Categories")).Count);
					Point Tile = FirstTile(Categories);
					// The tile turns the picture's red (200, 30, 30) only once the picture itself
					// has downloaded.
					Assert.True(TestKit.WaitFor(() => { using (Bitmap B = P.Paint()) { return B.GetPixel(Tile.X, Tile.Y) == Color.FromArgb(200, 30, 30); } }));
					Assert.True(File.Exists(AppSettings.ContentFolder + "ProductCache/Products__products.txt"));

					// A catalogue loaded again (the next day, or after a restart) comes from the cache, not the server.
					Server.Pages["products.txt"] += "G100^Greenthumb^GT_1^Mower^Garden^Mowers^199.99^199.99^^^Colour^Green\n";
					// Clearing the in-memory databases forces the next load to read from
					// somewhere. The category count stays 2, so it read the cache, which lacks the
					// new Garden row.
					ProductDatabases.Clear();
					P.Go(Server.Root + "categories.xml");
					Assert.Equal(2, ((IList)TestKit.Get(P.Element("CategoriesElement"), "Categories")).Count);

					AppSettings.MenuLock = false;
					AppSettings.Timeout = 0;
					using (ShopForm Form = new ShopForm())
					{
						// Clicking the menu item deletes the whole product cache folder, so the
						// next load goes to the server and finds the tenth product.
						Form.ContextMenu.MenuItems.Cast<MenuItem>().First(M => M.Text == "Refresh Products").PerformClick();
					}
					Assert.False(Directory.Exists(AppSettings.ContentFolder + "ProductCache"));
					P.Go(Server.Root + "categories.xml");
					Products = (ProductDatabase)TestKit.Get(P.Element("CategoriesElement"), "MyProducts");
					Assert.True(TestKit.WaitFor(() => Products.Count == 10));
				}
			}
		}

		[Fact]
		public void FeedShowsNewestStoryFirstWithItsAgeAndABadFeedShowsAWarning()
		{
			using (LocalServer Server = new LocalServer())
			{
				string F = Copy();
				// Formats a time that many minutes ago as an RFC 1123 date in GMT, using the
				// invariant culture so day and month names stay English.
				Func<double, string> Ago = Minutes => DateTime.UtcNow.AddMinutes(-Minutes).ToString("ddd, dd MMM yyyy HH:mm:ss 'GMT'", CultureInfo.InvariantCulture);
				// 125 minutes reads as 2 hours ago and 5.1 as 5 minutes ago; the extra tenth makes
				// up for the fraction of a second the format drops.
				Server.Pages["news.xml"] = File.ReadAllText(F + "news.xml").Replace("OLDER", Ago(125)).Replace("FRESH", Ago(5.1));
				Server.Pages["rss.xml"] = File.ReadAllText(F + "rss.xml");
				Server.Pages["bad.xml"] = Server.Pages["rss.xml"].Replace("news.xml", "gone.xml");
				// The ages are the same whatever the machine's time zone.
				string Zone = Environment.GetEnvironmentVariable("TZ");
				// TZ is set only while the page opens and is put back in finally. ClearCachedData
				// makes the runtime read the zone again each time.
				Environment.SetEnvironmentVariable("TZ", "Europe/Berlin");
				TimeZoneInfo.ClearCachedData();
				TestPage Page;
				try { Page = Open(Server.Root + "rss.xml"); }
				finally { Environment.SetEnvironmentVariable("TZ", Zone); TimeZoneInfo.ClearCachedData(); }
				using (TestPage P = Page)
				{
					ArrayList Stories = (ArrayList)TestKit.Get(P.Element("RSSElement"), "Elements");
					Assert.Equal(new[] { "Fresh story", "5 minutes ago", "Older story", "2 hours ago" },
						new[] { 0, 1, 4, 5 }.Select(I => (string)TestKit.Get(Stories[I], "MyText")));

					// A narrower page wraps the stories again, and each is placed by its new height.
					P.Size = new Size(300, 820);
					P.Paint().Dispose();
					ArrayList Rows = (ArrayList)TestKit.Get(P.Element("RSSElement"), "Rows");
					Assert.Equal(Stories.ToArray().Select(E => ((Size)TestKit.Get(E, "Size")).Height), Rows.Cast<int>());

					// When the feed can't be fetched again, the stories kept from before are shown.
					foreach (string Cache in Directory.GetFiles(AppSettings.ContentFolder + "FeedCache")) { File.SetLastWriteTime(Cache, DateTime.Now.AddHours(-1)); }
					lock (Server.Posted) { Server.Pages.Remove("news.xml"); }
					P.Go(Server.Root + "rss.xml");
					Assert.Null(TestKit.Get(P.Element("RSSElement"), "Error"));
					Assert.Equal(Stories.Count, ((ArrayList)TestKit.Get(P.Element("RSSElement"), "Elements")).Count);

					P.Go(Server.Root + "bad.xml");
					// A feed whose item source is missing shows the RSSInvalid text and logs the
					// download failure.
					Assert.Equal(Language.Get("RSSInvalid"), TestKit.Get(TestKit.Get(P.Element("RSSElement"), "Error"), "MyText"));
					Assert.Contains("Download RSS Feed", Log());
				}
			}
		}

		[Fact]
		public void SendMailsPostsAndSavesTheEnteredValues()
		{
			string F = Copy();
			// The SMTP settings section is loaded through reflection by its assembly-qualified
			// name. Its Network port is pointed at the test server and set back to 25 afterwards.
			object Mail = Type.GetType("System.Configuration.ConfigurationManager, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
				.GetMethod("GetSection", new[] { typeof(string) }).Invoke(null, new object[] { "system.net/mailSettings/smtp" });
			PropertyInfo Port = TestKit.Get(Mail, "Network").GetType().GetProperty("Port");
			using (LocalServer Server = new LocalServer())
			using (Smtp Mailer = new Smtp())
			using (TestPage P = new TestPage())
			{
				// POSTURL, FOLDER and TYPE are placeholders in send.xml, filled in for each of the
				// email, post and save pages.
				string Template = File.ReadAllText(F + "send.xml").Replace("POSTURL", Server.Root + "thanks").Replace("FOLDER", F + "Sent/");
				foreach (string Kind in new[] { "email", "post", "save" }) { Server.Pages[Kind + ".xml"] = Template.Replace("TYPE", Kind); }
				// Removing the emailto attribute leaves the email page without an address.
				Server.Pages["nomail.xml"] = Template.Replace("TYPE", "email").Replace("emailto=\"desk@shop.test\"", "");
				Server.Pages["thanks"] = "OK";
				P.Size = new Size(420, 820);
				Port.SetValue(TestKit.Get(Mail, "Network"), Mailer.Port);
				try
				{
					// Enters Ann Smith as Name; the port is set back even if this throws.
					P.NavigateInput(Server.Root + "email.xml", "Name", "Ann Smith", InputMethods.Save);
				}
				finally
				{
					Port.SetValue(TestKit.Get(Mail, "Network"), 25);
				}
				Assert.True(TestKit.WaitFor(() => Mailer.Data != null));
				Assert.True((bool)TestKit.Get(P.Element("SendElement"), "MyIsSuccess"));
				// The headers of the attached Values.xml part end at the first blank line after
				// its name. Its base64 body runs up to the next boundary line starting with --,
				// and its line breaks are removed before decoding.
				int At = Mailer.Data.IndexOf("\n\n", Mailer.Data.IndexOf("Values.xml"));
				string Attached = Encoding.ASCII.GetString(Convert.FromBase64String(Mailer.Data.Substring(At + 2, Mailer.Data.IndexOf("\n--", At) - At - 2).Replace("\n", "")));
				Assert.Contains("<value name=\"Name\" type=\"String\" >Ann Smith</value>", Attached);
				Assert.Contains("To: desk@shop.test", Mailer.Data);

				P.Navigate(Server.Root + "post.xml");
				// One POST body, form-encoded as Values= followed by the URL-escaped values.
				Assert.StartsWith("Values=", Server.Posted.Single());
				Assert.Contains("type=\"String\" >Ann Smith</value>", Uri.UnescapeDataString(Server.Posted[0]));

				P.Navigate(Server.Root + "save.xml");
				// Saving twice numbers the files Values 1.xml and Values 2.xml.
				P.Navigate(Server.Root + "save.xml");
				Assert.Contains("Ann Smith", File.ReadAllText(F + "Sent/Values 1.xml"));
				Assert.True(File.Exists(F + "Sent/Values 2.xml"));

				// Without an address the send fails at once and the fail part is shown.
				P.Navigate(Server.Root + "nomail.xml");
				Assert.False((bool)TestKit.Get(P.Element("SendElement"), "MyIsSuccess"));
				Assert.Contains("The value 'emailto' is required.", Log());
			}
		}
	}
}
