/*
 * Static drawing helpers for the touch controls. Rounded rectangles share one path routine. Text
 * is drawn at the largest size, up to a requested height, that fits its box. Pictures are scaled
 * and centred, or greyed through a colour matrix. Vector symbols are defined in a unit square and
 * then stretched onto a target rectangle. Fonts, corner size and shadow width come from Style, so
 * the drawing follows the current style. The caller owns the GraphicsPath that GetSymbols returns
 * and must dispose it; the other helpers dispose what they create.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Teltevex.Client.TouchGUI;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// Drawing helpers of the touch screens: round rectangles, text fitted to a box, pictures and symbols.
	/// Each works as Art.X(Canvas, ...) and as Canvas.X(...).
	/// </summary>
	public static class Art
	{
		/// <summary>Brush of shadows.</summary>
		public static readonly Brush ShadowBrush = new SolidBrush(Color.FromArgb(70, 0, 0, 0));
		/// <summary>Pen of shadow lines.</summary>
		public static readonly Pen ShadowPen = new Pen(Color.FromArgb(110, 0, 0, 0));
		/// <summary>Format of measured text: no padding, trailing spaces counted.</summary>
		public static readonly StringFormat SFormat = NewFormat(StringAlignment.Near);
		/// <summary>Format of centred text.</summary>
		public static readonly StringFormat SCFormat = NewFormat(StringAlignment.Center);

		/// <summary>
		/// The new format is built from a copy of the generic typographic format, so the shared
		/// instance is never changed. Counting trailing spaces makes the measured width of text
		/// that ends in spaces include those spaces.
		/// </summary>
		private static StringFormat NewFormat(StringAlignment Align)
		{
			StringFormat Result = new StringFormat(StringFormat.GenericTypographic);
			Result.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			Result.Alignment = Align;
			return Result;
		}

		/// <summary>The colour with Amount added to red, green and blue, each kept within 0-255.</summary>
		public static Color Adjust(Color Colour, int Amount)
		{
			// Each channel is clamped on its own and alpha is kept. For example, (200, 100, 10)
			// with Amount 80 becomes (255, 180, 90), and with Amount -50 it becomes (150, 50, 0).
			return Color.FromArgb(Colour.A, Math.Max(0, Math.Min(255, Colour.R + Amount)), Math.Max(0, Math.Min(255, Colour.G + Amount)), Math.Max(0, Math.Min(255, Colour.B + Amount)));
		}

		/// <summary>
		/// Outline of a rectangle whose corners are rounded by Amount of its shorter side, at most 5 * Amount * Style.Corner.
		/// </summary>
		private static GraphicsPath RoundPath(Rectangle Bounds, float Amount)
		{
			GraphicsPath Path = new GraphicsPath();
			// D is the corner diameter: twice a radius of Amount times the shorter side, capped at
			// 5 * Amount * Style.Corner. For a 100 by 40 box at Amount 0.2 the side term is 8; if
			// the cap were 10, the radius would be 8 and D would be 16.
			float D = 2 * Math.Min(Amount * Math.Min(Bounds.Width, Bounds.Height), 5 * Amount * Style.Corner);
			// Limiting the diameter to the shorter side stops opposite arcs from overlapping; at
			// most, the short ends become full semicircles.
			D = Math.Min(D, Math.Min(Bounds.Width, Bounds.Height));
			// Below one pixel the arcs would be degenerate, so a plain rectangle is used instead;
			// this also covers Amount 0.
			if (D < 1)
			{
				Path.AddRectangle(Bounds);
				return Path;
			}
			// The arcs run clockwise from the top-left corner, with angles in degrees, 0 pointing
			// right and growing downwards. The path joins consecutive arcs with straight edges,
			// and CloseFigure adds the final left edge.
			Path.AddArc(Bounds.Left, Bounds.Top, D, D, 180, 90);
			Path.AddArc(Bounds.Right - D, Bounds.Top, D, D, 270, 90);
			Path.AddArc(Bounds.Right - D, Bounds.Bottom - D, D, D, 0, 90);
			Path.AddArc(Bounds.Left, Bounds.Bottom - D, D, D, 90, 90);
			Path.CloseFigure();
			return Path;
		}

		/// <summary>Fills a rounded rectangle.</summary>
		public static void FillRoundRectangle(this Graphics Canvas, Brush Fill, Rectangle Bounds, float Amount)
		{
			// Empty or negative boxes are skipped before any path is built, so RoundPath never
			// receives them.
			if (Bounds.Width < 1 || Bounds.Height < 1) { return; }
			using (GraphicsPath Path = RoundPath(Bounds, Amount)) { Canvas.FillPath(Fill, Path); }
		}

		/// <summary>Draws the outline of a rounded rectangle.</summary>
		public static void DrawRoundRectangle(this Graphics Canvas, Pen Line, Rectangle Bounds, float Amount)
		{
			if (Bounds.Width < 1 || Bounds.Height < 1) { return; }
			using (GraphicsPath Path = RoundPath(Bounds, Amount)) { Canvas.DrawPath(Line, Path); }
		}

		/// <summary>Draws the text on one line, centred in the box, shrunk until it fits.</summary>
		public static void DrawTextInMiddle(this Graphics Canvas, string Text, float Height, Brush Fill, Rectangle Bounds)
		{
			DrawFitted(Canvas, Text, Height, Fill, Bounds, false, StringAlignment.Center);
		}

		/// <summary>Draws the text on one line, at the left of the box and centred down it, shrunk until it fits.</summary>
		public static void DrawTextInMiddleLeft(this Graphics Canvas, string Text, float Height, Brush Fill, Rectangle Bounds)
		{
			DrawFitted(Canvas, Text, Height, Fill, Bounds, false, StringAlignment.Near);
		}

		/// <summary>Draws the text wrapped in the box from its left, shrunk until it fits.</summary>
		public static void DrawTextInBox(this Graphics Canvas, string Text, float Height, Brush Fill, Rectangle Bounds)
		{
			DrawFitted(Canvas, Text, Height, Fill, Bounds, true, StringAlignment.Near);
		}

		/// <summary>Draws the text wrapped and centred in the box, shrunk until it fits.</summary>
		public static void DrawTextInCenter(this Graphics Canvas, string Text, float Height, Brush Fill, Rectangle Bounds)
		{
			DrawFitted(Canvas, Text, Height, Fill, Bounds, true, StringAlignment.Center);
		}

		/// <summary>
		/// Every public text helper funnels into this method, which differs only in wrapping and
		/// horizontal alignment. It returns without drawing for null or empty text or for a box
		/// with no area.
		/// </summary>
		private static void DrawFitted(Graphics Canvas, string Text, float Height, Brush Fill, Rectangle Bounds, bool Wrap, StringAlignment Align)
		{
			if (string.IsNullOrEmpty(Text) || Bounds.Width < 1 || Bounds.Height < 1) { return; }
			using (StringFormat Format = new StringFormat())
			{
				Format.Alignment = Align;
				// LineAlignment Center centres the text down the box in every mode, including the
				// wrapped ones.
				Format.LineAlignment = StringAlignment.Center;
				Format.Trimming = StringTrimming.None;
				// NoWrap keeps the text on one line. Trimming is off so nothing is replaced by an
				// ellipsis; the shrinking loop below handles overflow instead.
				if (!Wrap) { Format.FormatFlags = StringFormatFlags.NoWrap; }
				// The start size is the requested height, limited to the box height. For example,
				// Height 30 in a box 20 high starts at 20, then tries 18, then 16.2, and so on.
				float Size = Math.Min(Height, Bounds.Height);
				Font F = Style.GetFont(Size);
				// Without wrapping, the layout width is 100000, so the full single-line width is
				// measured. With wrapping it is the box width, so lines break there and the
				// growing height is what forces smaller sizes.
				SizeF Need = Canvas.MeasureString(Text, F, Wrap ? Bounds.Width : 100000, Format);
				// Each pass shrinks the size by ten per cent until the text fits. Once the size
				// reaches 4 or less the loop stops, and the text is drawn at that size even if it
				// still overflows.
				while ((Need.Width > Bounds.Width || Need.Height > Bounds.Height) && Size > 4)
				{
					Size *= 0.9f;
					F = Style.GetFont(Size);
					Need = Canvas.MeasureString(Text, F, Wrap ? Bounds.Width : 100000, Format);
				}
				Canvas.DrawString(Text, F, Fill, Bounds, Format);
			}
		}

		/// <summary>Draws the picture centred in the box less Margin, at its own size or smaller to fit.</summary>
		public static void DrawImageInMiddle(this Graphics Canvas, Bitmap Image, Rectangle Bounds, int Margin)
		{
			DrawImage(Canvas, Image, Bounds, Margin, false);
		}

		/// <summary>Draws the picture centred in the box less Margin, as large as fits.</summary>
		public static void DrawImageInMiddleMax(this Graphics Canvas, Bitmap Image, Rectangle Bounds, int Margin = 0)
		{
			DrawImage(Canvas, Image, Bounds, Margin, true);
		}

		/// <summary>
		/// Both picture helpers use this method. Zoom is the smaller of the two axis ratios, so the
		/// whole picture fits. Without Grow, the zoom is capped at 1, so small pictures keep their
		/// own size.
		/// </summary>
		private static void DrawImage(Graphics Canvas, Bitmap Image, Rectangle Bounds, int Margin, bool Grow)
		{
			if (Image == null) { return; }
			// A negative Margin enlarges the area. A margin of half the box or more leaves no
			// area, and the next check then draws nothing.
			Rectangle Area = Rectangle.Inflate(Bounds, -Margin, -Margin);
			if (Area.Width < 1 || Area.Height < 1 || Image.Width < 1 || Image.Height < 1) { return; }
			// For example, a 200 by 100 picture in a 100 by 100 area gets zoom 0.5. It is drawn
			// 100 by 50 and centred, with 25 pixels above and below.
			float Zoom = Math.Min((float)Area.Width / Image.Width, (float)Area.Height / Image.Height);
			if (!Grow) { Zoom = Math.Min(1f, Zoom); }
			int W = (int)(Image.Width * Zoom);
			int H = (int)(Image.Height * Zoom);
			Canvas.DrawImage(Image, new Rectangle(Area.Left + (Area.Width - W) / 2, Area.Top + (Area.Height - H) / 2, W, H));
		}

		/// <summary>Draws the picture grey and faded towards white by Amount (0-1), as a page behind a message.</summary>
		public static void DrawImageDisabled(this Graphics Canvas, Bitmap Image, Rectangle Bounds, float Amount)
		{
			if (Image == null) { return; }
			float K = 1 - Amount;
			// Each of the first three rows gives the weight of one source channel (red, green,
			// blue) in every output channel. The luminance weights 0.3, 0.59 and 0.11 make grey,
			// scaled by 1 - Amount, and the last row adds Amount to every channel. So Amount 0
			// gives plain grey and 1 gives white, while at 0.5 a mid-grey of 0.5 becomes 0.75.
			// Alpha passes through unchanged.
			ColorMatrix Matrix = new ColorMatrix(new float[][] {
				new float[] { 0.3f * K, 0.3f * K, 0.3f * K, 0, 0 },
				new float[] { 0.59f * K, 0.59f * K, 0.59f * K, 0, 0 },
				new float[] { 0.11f * K, 0.11f * K, 0.11f * K, 0, 0 },
				new float[] { 0, 0, 0, 1, 0 },
				new float[] { Amount, Amount, Amount, 0, 1 } });
			using (ImageAttributes Attributes = new ImageAttributes())
			{
				Attributes.SetColorMatrix(Matrix);
				// The whole picture is stretched to Bounds; unlike the fitting helpers above, its
				// proportions are not kept.
				Canvas.DrawImage(Image, Bounds, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, Attributes);
			}
		}

		/// <summary>The symbol's outline, filling the rectangle.</summary>
		public static GraphicsPath GetSymbols(Symbols Symbol, RectangleF Bounds)
		{
			// Each shape is built in a unit square, with x rightwards and y downwards. It is
			// optionally turned within that square and then scaled to Bounds, so one definition
			// serves every size. Winding fill makes overlapping polygons solid. The
			// play-in-circle, printer, eye and clock switch to Alternate so that nested figures
			// cut holes. A symbol with no case here gives an empty path.
			GraphicsPath Path = new GraphicsPath(FillMode.Winding);
			Matrix Turn = null;
			switch (Symbol)
			{
				case Symbols.Play:
					Poly(Path, .2f, .1f, .9f, .5f, .2f, .9f);
					break;
				case Symbols.ArrowRight:
					Poly(Path, .3f, .2f, .8f, .5f, .3f, .8f);
					break;
				case Symbols.ArrowDown:
					Poly(Path, .1f, .25f, .9f, .25f, .5f, .8f);
					break;
				case Symbols.PlayMedia:
					Path.FillMode = FillMode.Alternate;
					Path.AddEllipse(0, 0, 1, 1);
					Poly(Path, .38f, .25f, .78f, .5f, .38f, .75f);
					break;
				case Symbols.PLAY_FORWARD:
				case Symbols.PLAY_BACKWARD:
					Poly(Path, .05f, .2f, .5f, .5f, .05f, .8f);
					Poly(Path, .5f, .2f, .95f, .5f, .5f, .8f);
					// The mirror matrix maps x to 1 - x and leaves y unchanged, flipping the
					// double triangle inside the unit square.
					if (Symbol == Symbols.PLAY_BACKWARD) { Turn = new Matrix(-1, 0, 0, 1, 1, 0); }
					break;
				case Symbols.Forward:
				case Symbols.Back:
				case Symbols.Rise:
				case Symbols.Drop:
					// This is one right-pointing arrow: a shaft from x 0.05 to 0.5 and a head
					// reaching x 0.95. The other three directions are turns of the same shape.
					Poly(Path, .05f, .38f, .5f, .38f, .5f, .1f, .95f, .5f, .5f, .9f, .5f, .62f, .05f, .62f);
					if (Symbol == Symbols.Back) { Turn = new Matrix(-1, 0, 0, 1, 1, 0); }
					// Rise maps (x, y) to (y, 1 - x), which moves the tip at (0.95, 0.5) to (0.5,
					// 0.05) at the top. Drop maps (x, y) to (1 - y, x), which puts the tip at
					// (0.5, 0.95).
					if (Symbol == Symbols.Rise) { Turn = new Matrix(0, -1, 1, 0, 0, 1); }
					if (Symbol == Symbols.Drop) { Turn = new Matrix(0, 1, -1, 0, 1, 0); }
					break;
				case Symbols.Right:
				case Symbols.Left:
					Poly(Path, .25f, .1f, .45f, .1f, .85f, .5f, .45f, .9f, .25f, .9f, .65f, .5f);
					if (Symbol == Symbols.Left) { Turn = new Matrix(-1, 0, 0, 1, 1, 0); }
					break;
				case Symbols.Pause:
					Path.AddRectangle(new RectangleF(.2f, .1f, .22f, .8f));
					Path.AddRectangle(new RectangleF(.58f, .1f, .22f, .8f));
					break;
				case Symbols.Plus:
					Poly(Path, .4f, .1f, .6f, .1f, .6f, .4f, .9f, .4f, .9f, .6f, .6f, .6f, .6f, .9f, .4f, .9f, .4f, .6f, .1f, .6f, .1f, .4f, .4f, .4f);
					break;
				case Symbols.Menu:
					// Three bars 0.15 tall start at y 0.15, 0.425 and 0.7, so the last one ends at
					// 0.85.
					for (int i = 0; i < 3; i++) { Path.AddRectangle(new RectangleF(.1f, .15f + i * .275f, .8f, .15f)); }
					break;
				case Symbols.Compare:
					Path.AddRectangle(new RectangleF(.1f, .35f, .33f, .55f));
					Path.AddRectangle(new RectangleF(.57f, .1f, .33f, .8f));
					break;
				case Symbols.Print:
					Path.FillMode = FillMode.Alternate;
					Path.AddRectangle(new RectangleF(.25f, .05f, .5f, .2f));
					Path.AddRectangle(new RectangleF(.05f, .3f, .9f, .4f));
					Path.AddRectangle(new RectangleF(.25f, .55f, .5f, .4f));
					break;
				case Symbols.Trash:
					Path.AddRectangle(new RectangleF(.4f, .05f, .2f, .1f));
					Path.AddRectangle(new RectangleF(.15f, .15f, .7f, .1f));
					Poly(Path, .2f, .3f, .8f, .3f, .72f, .95f, .28f, .95f);
					break;
				case Symbols.View:
					Path.FillMode = FillMode.Alternate;
					// The upper and lower half-sine curves are written from both ends of one
					// array. The 40 points therefore run along the top from left to right and back
					// along the bottom, closing an almond shape. Under Alternate fill, the larger
					// circle cuts a hole in it and the smaller circle fills again inside that
					// hole.
					PointF[] Eye = new PointF[40];
					for (int i = 0; i < 20; i++)
					{
						float X = .05f + .9f * i / 19f;
						float Y = .35f * (float)Math.Sin(Math.PI * i / 19);
						Eye[i] = new PointF(X, .5f - Y);
						Eye[39 - i] = new PointF(X, .5f + Y);
					}
					Path.AddPolygon(Eye);
					Path.AddEllipse(.3f, .3f, .4f, .4f);
					Path.AddEllipse(.4f, .4f, .2f, .2f);
					break;
				case Symbols.Clock:
					Path.FillMode = FillMode.Alternate;
					Path.AddEllipse(0, 0, 1, 1);
					Path.AddEllipse(.08f, .08f, .84f, .84f);
					Poly(Path, .46f, .18f, .54f, .18f, .54f, .46f, .78f, .46f, .78f, .54f, .46f, .54f);
					break;
				case Symbols.Loading:
					for (int i = 0; i < 8; i++)
					{
						// Eight dots sit at 45-degree steps on radius 0.36. Each dot's radius
						// grows from 0.05 to 0.12 going clockwise on screen.
						double A = i * Math.PI / 4;
						float R = .05f + .01f * i;
						Path.AddEllipse(.5f + .36f * (float)Math.Cos(A) - R, .5f + .36f * (float)Math.Sin(A) - R, R * 2, R * 2);
					}
					break;
				case Symbols.Restart:
					PointF[] Ring = new PointF[42];
					for (int i = 0; i < 21; i++)
					{
						// The loop takes 21 angles from -50 to 240 degrees. Points on the outer
						// radius fill the first half of the array and points on the inner radius
						// fill the second half in reverse, closing a 290-degree band 0.14 wide.
						double A = (-50 + 290 * i / 20.0) * Math.PI / 180;
						Ring[i] = new PointF(.5f + .42f * (float)Math.Cos(A), .5f + .42f * (float)Math.Sin(A));
						Ring[41 - i] = new PointF(.5f + .28f * (float)Math.Cos(A), .5f + .28f * (float)Math.Sin(A));
					}
					Path.AddPolygon(Ring);
					// The arrow head spans radii 0.2 to 0.5 at 240 degrees, where the band ends.
					// Its tip, at radius 0.35 and 280 degrees, points into the gap.
					Poly(Path, .5f + .2f * Cos(240), .5f + .2f * Sin(240), .5f + .5f * Cos(240), .5f + .5f * Sin(240), .5f + .35f * Cos(280), .5f + .35f * Sin(280));
					break;
				case Symbols.Discount:
					PointF[] Star = new PointF[32];
					// The 32 points alternate between radius 0.5 and 0.41 every 11.25 degrees,
					// giving a 16-pointed serrated badge.
					for (int i = 0; i < 32; i++)
					{
						float R = i % 2 == 0 ? .5f : .41f;
						Star[i] = new PointF(.5f + R * Cos(i * 11.25), .5f + R * Sin(i * 11.25));
					}
					Path.AddPolygon(Star);
					break;
			}
			// The turn is applied in unit coordinates before scaling, so the mirror and the
			// rotations stay inside the square whatever shape Bounds has.
			if (Turn != null)
			{
				Path.Transform(Turn);
				Turn.Dispose();
			}
			// Maps the unit square onto Bounds, so x becomes Bounds.X + x * Bounds.Width. A
			// non-square Bounds stretches the symbol.
			using (Matrix Fit = new Matrix(Bounds.Width, 0, 0, Bounds.Height, Bounds.X, Bounds.Y)) { Path.Transform(Fit); }
			return Path;
		}

		private static float Cos(double Degrees)
		{
			return (float)Math.Cos(Degrees * Math.PI / 180);
		}

		private static float Sin(double Degrees)
		{
			return (float)Math.Sin(Degrees * Math.PI / 180);
		}

		/// <summary>
		/// Consecutive values are paired as x, y, and an odd count drops the last value. Each call
		/// adds its own closed figure to the path.
		/// </summary>
		private static void Poly(GraphicsPath Path, params float[] XY)
		{
			PointF[] Points = new PointF[XY.Length / 2];
			for (int i = 0; i < Points.Length; i++) { Points[i] = new PointF(XY[i * 2], XY[i * 2 + 1]); }
			Path.AddPolygon(Points);
		}
	}
}
