/*
 * Checks the touch drawing toolkit by painting pages to bitmaps and counting pixels. Ink counts
 * the pixels in an area that a test's colour rule picks, and the page tests compare those counts
 * with each element's laid-out place. The remaining tests call the Art helpers directly on known
 * rectangles and colours.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;
using Teltevex.KioskLibrary.TouchControls;
using Xunit;

namespace Teltevex.Tests
{
	/// <summary>
	/// The touch drawing toolkit: content pages drawn and dragged through the page viewer, and the rules the drawing rests on.
	/// </summary>
	[Collection("Kiosk")]
	public class DrawingTests
	{
		static TestPage Open(string Name, int Height)
		{
			return TestKit.Open(TestKit.Data("draw", Name), 800, Height);
		}

		static int Ink(Bitmap B, Rectangle Area, Func<Color, bool> Counted)
		{
			// Clips the area to the bitmap first, so GetPixel never reads outside it and a band
			// past the edge counts only what is on the bitmap.
			Area.Intersect(new Rectangle(0, 0, B.Width, B.Height));
			int Count = 0;
			for (int y = Area.Top; y < Area.Bottom; y++)
			{
				for (int x = Area.Left; x < Area.Right; x++) { if (Counted(B.GetPixel(x, y))) { Count++; } }
			}
			return Count;
		}

		[Fact]
		public void ContentPageDrawsEachPartWhereItIsLaidOut()
		{
			using (TestPage P = Open("content.xml", 1600))
			using (Bitmap B = P.Paint())
			{
				ArrayList Elements = (ArrayList)TestKit.Get(P, "Elements");
				Assert.Equal(new[] { "TextElement", "ImgElement", "BreakElement", "SpanElement", "IconElement", "IconElement", "IconElement", "IconElement", "GridElement", "TableElement", "LabelElement", "DateTimeElement" }, Elements.ToArray().Select(E => E.GetType().Name));
				Rectangle Inner = P.InnerBounds;
				Assert.False(((Tip)TestKit.Get(P, "MyTipDown")).Visible);
				// The page's fill is sampled two pixels in from the left, halfway down; any other
				// colour counts as ink.
				Color Fill = B.GetPixel(Inner.Left + 2, Inner.Top + Inner.Height / 2);
				int Top = Inner.Top + Style.DefaultMargin;
				// Elements stack from one margin below the top, each in a full-width band as tall
				// as its size. Every band except the break's must hold more than 20 non-fill
				// pixels.
				foreach (IElement Element in Elements)
				{
					Rectangle Band = new Rectangle(Inner.Left, Top, Inner.Width, Element.Size.Height);
					Assert.True(Element.Size.Height > 0, Element + " has no height");
					Assert.True(Element is BreakElement || Ink(B, Band, C => C != Fill) > 20, Element + " drew nothing in its place");
					Top += Element.Size.Height;
				}
				Rectangle Picture = new Rectangle(Inner.Left, Inner.Top + Style.DefaultMargin + ((IElement)Elements[0]).Size.Height, Inner.Width, ((IElement)Elements[1]).Size.Height);
				Assert.True(Ink(B, Picture, C => C.R > 150 && C.G < 80 && C.B < 80) > 100, "the picture is not in its place");
				Assert.True(Top <= Inner.Bottom);
				Rectangle Outside = new Rectangle(0, Inner.Bottom, B.Width, B.Height - Inner.Bottom);
				// Below the inner area nothing but black may be drawn.
				Assert.Equal(0, Ink(B, Outside, C => C.ToArgb() != Color.Black.ToArgb()));

				// Laid out again on a narrower page, the grid and the table keep one row entry per row, and
				// the help text, now taller than its icon, starts at the icon's top.
				P.Size = new Size(200, 1600);
				// Painting lays the page out again at the new width.
				P.Paint().Dispose();
				Assert.Equal(2, ((ArrayList)TestKit.Get(Elements[8], "Rows")).Count);
				Assert.Equal(new[] { 2, 2 }, new[] { "Rows", "Heights" }.Select(N => ((ArrayList)TestKit.Get(Elements[9], N)).Count));
				Assert.Equal(0, TestKit.Get(Elements[4], "Middle"));
			}
		}

		[Fact]
		public void TallPageShowsTheTipAndScrollsWhenDragged()
		{
			Teltevex.KioskLibrary.Info.AddKioskLanguage();
			using (TestPage P = Open("long.xml", 600))
			{
				Tip Down = (Tip)TestKit.Get(P, "MyTipDown");
				Tip Up = (Tip)TestKit.Get(P, "MyTipUp");
				Assert.True(Down.Visible);
				Assert.False(Up.Visible);
				Assert.True(new Rectangle(0, 0, P.Width, P.Height).Contains(Down.Bounds));
				int Shown, Hidden;
				using (Bitmap B = P.Paint()) { Shown = Ink(B, Down.Bounds, C => C.R < 90 && C.G < 90 && C.B < 90); }
				Down.Hide();
				using (Bitmap B = P.Paint()) { Hidden = Ink(B, Down.Bounds, C => C.R < 90 && C.G < 90 && C.B < 90); }
				Assert.True(Shown > Hidden + 100, "the tip is not drawn");
				// Dragging 400 pixels up scrolls the page. The wait lasts until the grab movement
				// has settled to 0 and the upper tip has appeared.
				P.Drag(new Point(400, 500), new Point(400, 100));
				Assert.True(TestKit.WaitFor(() => (float)TestKit.Get(P, "GrabMove") == 0 && Up.Visible, 15000));
				// RenderTop below minus one bar height means the page moved by more than a bar.
				Assert.True((float)TestKit.Get(P, "RenderTop") < -Style.DefaultBarHeight);
				Assert.Equal("Grab & Drag for More", Teltevex.Client.Language.Parse(Up.Text));
			}
		}

		[Fact]
		public void EverySymbolFillsItsRectangle()
		{
			RectangleF R = new RectangleF(10, 20, 30, 40);
			foreach (Symbols S in Enum.GetValues(typeof(Symbols)))
			{
				using (GraphicsPath Path = Art.GetSymbols(S, R))
				{
					// None is skipped only after its path is made, so its path is still disposed.
					if (S == Symbols.None) { continue; }
					RectangleF B = Path.GetBounds();
					// Each path must lie within the rectangle, to within 0.01, and cover at least
					// half of its width and height.
					Assert.True(B.Left >= R.Left - 0.01f && B.Top >= R.Top - 0.01f && B.Right <= R.Right + 0.01f && B.Bottom <= R.Bottom + 0.01f, S + " is outside");
					Assert.True(B.Width >= R.Width / 2 && B.Height >= R.Height / 2, S + " is too small");
				}
			}
		}

		[Fact]
		public void TextInTheMiddleShrinksIntoItsBox()
		{
			using (Bitmap B = new Bitmap(400, 120))
			using (Graphics G = Graphics.FromImage(B))
			{
				G.Clear(Color.White);
				Rectangle Box = new Rectangle(150, 50, 100, 24);
				Art.DrawTextInMiddle(G, "A rather long line of text for a small box", 30, Brushes.Black, Box);
				Func<Color, bool> Dark = C => C.R < 200;
				Assert.True(Ink(B, Box, Dark) > 20);
				// All the dark pixels in the whole bitmap are inside the box, so the text shrank
				// rather than overflowing.
				Assert.Equal(Ink(B, new Rectangle(0, 0, 400, 120), Dark), Ink(B, Box, Dark));
			}
		}

		[Fact]
		public void AdjustStaysWithinTheColourRange()
		{
			// Adjust adds the amount to red, green and blue and clamps: 250 + 30 stops at 255, 10
			// + 30 = 40 and 128 + 30 = 158, while alpha stays 100.
			Assert.Equal(Color.FromArgb(100, 255, 40, 158), Art.Adjust(Color.FromArgb(100, 250, 10, 128), 30));
			// Subtracting 30 gives 220, then 10 - 30 clamped to 0, then 98.
			Assert.Equal(Color.FromArgb(100, 220, 0, 98), Art.Adjust(Color.FromArgb(100, 250, 10, 128), -30));
		}
	}
}
