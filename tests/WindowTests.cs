/*
 * Builds the full kiosk window for each test, with home and search pages from the nav data folder
 * and the touch keyboard on. It then drives the window as a user would, by touching the attract
 * screen, the page's button, nav bar keys and keyboard keys. After each step it checks which page
 * file is shown. Touches are replayed by invoking Control's protected mouse handlers through
 * reflection and then pumping the message loop. Dispose resets the timeout and disposes the
 * window, so no test inherits another's state.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Kiosk;
using Teltevex.KioskLibrary;
using Teltevex.KioskLibrary.TouchControls;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The kiosk window as Main makes it after the licence check: attract screen, nav bar,
	/// touch keyboard and timeout.
	/// </summary>
	[Collection("Kiosk")]
	public class WindowTests : IDisposable
	{
		private static readonly string Pages = Path.Combine(TestKit.Folder, "data", "nav") + Path.DirectorySeparatorChar;
		private KioskForm MyForm;
		private PageViewer MyPage;

		/// <summary>
		/// xUnit makes a new instance for each test, so settings are set before StartKiosk and the
		/// form's single PageViewer is taken afresh.
		/// </summary>
		public WindowTests()
		{
			AppSettings.HomePage = Pages + "home.xml";
			AppSettings.SearchPage = Pages + "search.xml";
			AppSettings.TouchKeyboard = true;
			MyForm = TestKit.StartKiosk<KioskForm>();
			MyPage = MyForm.Controls.OfType<PageViewer>().Single();
		}

		public void Dispose()
		{
			// AppSettings is static, and the timeout test sets Timeout to 1, so it is reset here
			// for the next test.
			AppSettings.Timeout = 0;
			MyForm.Dispose();
		}

		/// <summary>A touch on a control, as the touch screen gives it.</summary>
		private static void Touch(Control Target, int X, int Y)
		{
			MouseEventArgs E = new MouseEventArgs(MouseButtons.Left, 1, X, Y, 0);
			// Down, up and then click, all at the same point, in the order a real press produces
			// them.
			foreach (string Name in new[] { "OnMouseDown", "OnMouseUp", "OnClick" })
			{
				typeof(Control).GetMethod(Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, new object[] { E });
			}
			// Pumps queued messages so whatever the touch triggered has run before the test goes
			// on.
			Application.DoEvents();
		}

		private void Press(Control Parent, string Caption)
		{
			// First throws if no key has the caption, and a hidden key fails the assertion instead
			// of being pressed.
			Key Found = Parent.Controls.OfType<Key>().First(K => K.Text == Caption);
			Assert.True(Found.Visible, Caption + " is hidden");
			Touch(Found, 1, 1);
		}

		private void PressNav(string Word)
		{
			// Nav key captions come from Language, so Word is a language key, not the caption
			// itself.
			Press(MyForm.Controls.OfType<NavBar>().Single(), Language.Get(Word));
		}

		private void Begin()
		{
			IAttract Screen = MyForm.Controls.OfType<IAttract>().Single();
			Touch(Screen, Screen.Width / 2, Screen.Height / 2);
		}

		private bool Shows(string File)
		{
			// A page counts as shown only when the attract screen is gone, the viewer is visible
			// and its URL path ends with the file name.
			return !MyForm.IsAttractVisible && MyPage.Visible && MyPage.Url != null && MyPage.Url.AbsolutePath.EndsWith(File);
		}

		/// <summary>Waits until the window itself has drawn the page's button, then touches it.</summary>
		private void TouchButton()
		{
			ButtonElement Button = ((ArrayList)TestKit.Get(MyPage, "Elements")).OfType<ButtonElement>().Single();
			// Bounds stays empty until the element has been drawn, so a touch made earlier would
			// miss it.
			Assert.True(TestKit.WaitFor(() => !Button.Bounds.IsEmpty), "the page was not drawn");
			// Touches the button's centre, in the viewer's own coordinates.
			Touch(MyPage, Button.Bounds.X + Button.Bounds.Width / 2, Button.Bounds.Y + Button.Bounds.Height / 2);
		}

		[Fact]
		public void PreviousDrawsThePreviousPageWhoseButtonAnswers()
		{
			Begin();
			TouchButton();
			Assert.True(Shows("second.xml"));
			PressNav("Previous");
			Assert.True(Shows("home.xml"));
			TouchButton();
			Assert.True(Shows("second.xml"));
		}

		[Fact]
		public void TouchStartsHomePageAndExitReturnsToAttractClearingInputs()
		{
			Assert.True(MyForm.IsAttractVisible);
			Begin();
			Assert.True(Shows("home.xml"));
			Assert.Equal("visitor", MyPage.GetInputValue("who"));
			PressNav("Exit");
			Assert.True(MyForm.IsAttractVisible);
			Assert.False(MyPage.Visible);
			Assert.Null(MyPage.GetInputValue("who"));
		}

		[Fact]
		public void NavBarWalksHistoryGoesHomeSearchesAndOpensCustomTool()
		{
			MyForm.AddCustomToolButton("More", Teltevex.Client.GUI.Symbols.None, Pages + "second.xml", false);
			Begin();
			NavBar Bar = MyForm.Controls.OfType<NavBar>().Single();
			// On the first page there is no history behind it, so Previous is hidden.
			Assert.False(Bar.Controls.OfType<Key>().First(K => K.Text == Language.Get("Previous")).Visible);
			Press(Bar, "More");
			Assert.True(Shows("second.xml"));
			PressNav("Search");
			Assert.True(Shows("search.xml"));
			// Home, second and search make three history entries, and the current one is at index
			// 2.
			Assert.Equal(2, MyPage.HistoryPosition);
			PressNav("Previous");
			Assert.True(Shows("second.xml"));
			PressNav("Home");
			Assert.True(Shows("home.xml"));
			Assert.Equal(0, MyPage.HistoryPosition);
		}

		[Fact]
		public void KeyboardShowsOnInputPageAndTypesIntoTheField()
		{
			// A numeric page shows the number keys; the input page after it shows the letters again.
			MyForm.ShowPage(Pages + "number.xml", true);
			Keyboard Board = MyForm.Controls.OfType<Keyboard>().Single();
			// The number page has no letter keys, which is checked through the absence of "h".
			Assert.DoesNotContain(Board.Controls.OfType<Key>(), K => K.Text == "h");
			MyForm.ShowPage(Pages + "input.xml", false);
			Assert.True(Board.Visible);
			Press(Board, "h");
			Press(Board, "i");
			Press(Board, Language.Get("KeyboardOK"));
			Assert.True(TestKit.WaitFor(() => Shows("second.xml")));
			// Only the first and last characters are checked, so the field may hold other text in
			// between.
			Assert.StartsWith("h", (string)MyPage.GetInputValue("q"));
			Assert.EndsWith("i", (string)MyPage.GetInputValue("q"));
			Assert.False(Board.Visible);
		}

		[Fact]
		public void NoActivityReturnsToAttractAfterTimeout()
		{
			AppSettings.Timeout = 1;
			Begin();
			MyForm.StartTimeout();
			Assert.False(MyForm.IsAttractVisible);
			// With Timeout set to 1, the window must return to the attract screen within 4000 ms
			// without any touch.
			Assert.True(TestKit.WaitFor(() => MyForm.IsAttractVisible, 4000));
		}
	}
}
