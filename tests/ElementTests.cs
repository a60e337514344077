/*
 * Loads kiosk page files from the elem data folder at 800 by 600 and checks elements through the
 * page viewer. A button tap moves to another page and going back returns. A choice tap reports and
 * stores its value before moving on. The title and table header are built in order and draw
 * visible pixels both on screen and for print. The third test skips a full page load and calls the
 * viewer's static loaders on a parsed document, drawing each element into its own bitmap.
 */
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Xml;
using Teltevex.KioskLibrary.TouchControls;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The button, choice, title and table header elements, through the page viewer's own loading.
	/// </summary>
	[Collection("Kiosk")]
	public class ElementTests
	{
		static TestPage Open(string Name)
		{
			return TestKit.Open(TestKit.Data("elem", Name), 800, 600);
		}

		[Fact]
		public void ButtonOpensItsUrlAndBackReturns()
		{
			using (TestPage P = Open("button.xml"))
			{
				P.Tap(P.Element("ButtonElement"));
				Assert.EndsWith("/second.xml", P.Url.AbsolutePath);
				P.GoBack();
				Assert.EndsWith("/button.xml", P.Url.AbsolutePath);
			}
		}

		[Fact]
		public void ChoiceSavesTheChosenValueAndGoesOn()
		{
			using (TestPage P = Open("choice.xml"))
			{
				string Saved = null;
				P.OnNewValue += (Name, Value) => Saved = Name + "=" + Value;
				// The middle of three buttons one below another is the second option's.
				P.Tap(P.Element("InputChoiceElement"));
				// Saved stays null unless OnNewValue fires, so this also proves the event was
				// raised, with the input name and the chosen value joined by "=".
				Assert.Equal("colour=g", Saved);
				Assert.Equal("g", P.GetInputValue("colour"));
				Assert.EndsWith("/second.xml", P.Url.AbsolutePath);
			}
		}

		[Fact]
		public void TitleAndTableHeaderRenderOnScreenAndInPrint()
		{
			XmlDocument Doc = new XmlDocument();
			Doc.Load(TestKit.Data("elem", "table.xml"));
			using (TestPage P = new TestPage())
			{
				foreach (bool IsPrint in new[] { false, true })
				{
					ArrayList List = new ArrayList();
					if (IsPrint) { PageViewer.LoadPrintElements(Doc.DocumentElement, List, P, true); }
					else { PageViewer.LoadElements(Doc.DocumentElement, List, P, true); }
					// Both loaders must give the same three element types in document order. Only
					// the first two are drawn below; the table itself is not.
					Assert.Equal(new[] { "TitleElement", "TableHeaderElement", "TableElement" }, List.ToArray().Select(E => E.GetType().Name));
					for (int i = 0; i < 2; i++)
					{
						using (Bitmap B = new Bitmap(600, 200))
						using (Graphics G = Graphics.FromImage(B))
						{
							G.Clear(Color.White);
							IElement Element = (IElement)List[i];
							Element.Measure(G, 560, 200, IsPrint);
							Element.Render(G, new Rectangle(0, 0, 600, 200), 300, 0, 560, IsPrint);
							// Reads every pixel row by row, with index n mapping to x = n % 600
							// and y = n / 600, giving 120000 values.
							int[] Pixels = Enumerable.Range(0, 600 * 200).Select(n => B.GetPixel(n % 600, n / 600).ToArgb()).ToArray();
							Assert.True(Pixels.Any(c => c != Color.White.ToArgb()), Element + " drew nothing, print " + IsPrint);
							// Header cells are dark cells: filled grey on paper.
							Assert.True(i == 0 || !IsPrint || Pixels.Count(c => c == Color.FromArgb(210, 210, 210).ToArgb()) > 5000);
						}
					}
				}
			}
		}
	}
}
