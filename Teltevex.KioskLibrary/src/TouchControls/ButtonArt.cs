/*
 * Draws touch button art: a round button built from shadow, border and face layers, and a symbol,
 * text or both laid out inside a box. DrawRoundButton draws the ellipse layers from the outside
 * in, then passes an inset of the face rectangle to DrawSymbolText. DrawSymbolText draws each
 * symbol's shadow before the symbol so the symbol sits on top. GetButtonScale is a separate lookup
 * from a size setting to a scale factor.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using Teltevex.Client.TouchGUI;
using Teltevex.Client.GUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	internal class ButtonArt
	{
		public static void DrawRoundButton(Graphics Canvas, Rectangle Bounds, Symbols Symbol, bool Press)
		{
			int BorderWidthPercent = Style.GetButtonBorderWidth(4);
			// Border thickness is a percentage of the button width in whole pixels: a 100 px wide
			// button at 4 percent gets a 4 px border. Integer division makes it 0 on very narrow
			// buttons, and the border ellipse below is then skipped.
			int BorderWidth = (Bounds.Width * BorderWidthPercent) / 100;
			
			// Shift insets every layer. An unpressed button is inset 1 px and casts a shadow
			// offset by ShadowWidth; a pressed one drops the shadow and is inset 3 px, so the face
			// appears pushed in.
			int Shift = 1;
			if(!Press)
			{
			  	Canvas.FillEllipse(Art.ShadowBrush, Bounds.Left + Shift + Style.ShadowWidth, Bounds.Top + Shift + Style.ShadowWidth, Bounds.Width - 1 - Shift - Shift - Style.ShadowWidth, Bounds.Height - 1 - Shift - Shift - Style.ShadowWidth);
			}
			else
			{
				Shift = 3;
			}

			if(BorderWidth > 0)
			{
				Canvas.FillEllipse(Style.ButtonBorderBrush, Bounds.Left + Shift, Bounds.Top + Shift, Bounds.Width - 1 - Shift - Shift - Style.ShadowWidth, Bounds.Height - 1 - Shift - Shift - Style.ShadowWidth);
			}
			// The face rectangle r sits inside the border on every side, and ShadowWidth is also
			// taken from its width and height so the shadow stays visible at the lower right.
			Rectangle r = new Rectangle(Bounds.Left + Shift + BorderWidth, Bounds.Top + Shift + BorderWidth, Bounds.Width - 1 - Shift - Shift - Style.ShadowWidth - BorderWidth - BorderWidth, Bounds.Height - 1 - Shift - Shift - Style.ShadowWidth - BorderWidth - BorderWidth);
			if(Style.ButtonStyle == ButtonStyles.Analog)
			{
				Canvas.FillEllipse(Style.GetForeBrush(r.Left - 1, r.Top - 1, r.Width + 2, r.Height + 2), new Rectangle(r.Left - 1, r.Top - 1, r.Width + 2, r.Height + 2));
				// GDI+ angles are in degrees, clockwise from the x axis. The light pen covers 160
				// to 290 and the dark pen 340 to 470 (that is, 110). The two 50 degree plain arcs
				// fill 290 to 340 and 110 to 160, closing the full circle.
				Canvas.DrawArc(Style.HighForePen, r, 160, 130);
				Canvas.DrawArc(Style.LowForePen, r, 340, 130);
				Canvas.DrawArc(Style.ForePen, r, 290, 50);
				Canvas.DrawArc(Style.ForePen, r, 110, 50);
			}
			else
			{
				using (SolidBrush Face = new SolidBrush(Style.ForegroundColor))
				{
					Canvas.FillEllipse(Face, new Rectangle(r.Left - 1, r.Top - 1, r.Width + 2, r.Height + 2));
				}
			}
		  
			// BorderWidth is reused here as a 10 percent inset of the button width for the symbol
			// box. With null text, DrawSymbolText takes its symbol-only branch.
			BorderWidth = (int)(Bounds.Width * 0.1);
			DrawSymbolText(Canvas, new Rectangle(r.Left + BorderWidth, r.Top + BorderWidth, r.Width - BorderWidth - BorderWidth, r.Height - BorderWidth - BorderWidth), Symbol, Style.SymbolBrush, null, FontSizes.Default, Style.SymbolBrush, r.Width / 10);
		}

		public static float GetButtonScale(ButtonSizes ButtonSize)
		{
			// Any size not listed, including the normal size, scales by 1.
			switch(ButtonSize)
			{
				case ButtonSizes.Large:
				{
					return 1.2f;
				}
				case ButtonSizes.Small:
				{
					return 0.8f;
				}
				case ButtonSizes.XLarge:
				{
					return 1.4f;
				}
				case ButtonSizes.XSmall:
				{
					return 0.6f;
				}
				default:
				{
					return 1.0f;
				}
			}
		}

		public static void DrawSymbolText(Graphics Canvas, Rectangle Box, Symbols Symbol, Brush SymbolBrush, string Text, FontSizes FontSize, Brush TextBrush, int Gap)
		{
			GraphicsPath GP;

			// Each symbol is drawn twice: first in the shadow brush, moved right and down by half
			// of ShadowWidth, then in SymbolBrush at its true place on top.
			if(Symbol != Symbols.None && string.IsNullOrEmpty(Text))
			{
				GP = Art.GetSymbols(Symbol, new RectangleF(Box.Left + Gap + (Style.ShadowWidth / 2), Box.Top + Gap + (Style.ShadowWidth / 2), Box.Width - Gap - Gap, Box.Height - Gap - Gap));
			  	Canvas.FillPath(Art.ShadowBrush, GP);
				GP = Art.GetSymbols(Symbol, new RectangleF(Box.Left + Gap, Box.Top + Gap, Box.Width - Gap - Gap, Box.Height - Gap - Gap));
				Canvas.FillPath(SymbolBrush, GP);
			}
			else if(Symbol != Symbols.None && !string.IsNullOrEmpty(Text))
			{
				// With text present, the symbol is SymbolSize square, a Gap below the top. It fills
				// roughly the upper half of the box and the text goes in a band below it.
				int SymbolSize = ((Box.Height / 2) - Gap - Gap / 2);
				
				GP = Art.GetSymbols(Symbol, new RectangleF(Box.Left + ((Box.Width - SymbolSize) / 2) + (Style.ShadowWidth / 2), Box.Top + Gap + (Style.ShadowWidth / 2), SymbolSize, SymbolSize));
				Canvas.FillPath(Art.ShadowBrush, GP);
				GP = Art.GetSymbols(Symbol, new RectangleF(Box.Left + ((Box.Width - SymbolSize) / 2), Box.Top + Gap, SymbolSize, SymbolSize));
				Canvas.FillPath(SymbolBrush, GP);

				// Example: a 100 by 100 box with Gap 10 gives SymbolSize 35. The text band then
				// starts 35 px from the left and 55 px down, and is 30 px wide and 35 px high.
				Rectangle R = new Rectangle(Box.Left + SymbolSize, Box.Top + (Box.Height / 2) + (Gap / 2), Box.Width - SymbolSize - SymbolSize, SymbolSize);
				Art.DrawTextInMiddle(Canvas, Text, TextArt.GetFontHeight(FontSize), TextBrush, R);
			}
			else
			{
				// A box with neither symbol nor text is left blank.
				if(!string.IsNullOrEmpty(Text))
				{
					Rectangle R = new Rectangle(Box.Left + Gap, Box.Top + Gap, Box.Width - Gap - Gap, Box.Height - Gap - Gap);
					Art.DrawTextInMiddle(Canvas, Text, TextArt.GetFontHeight(FontSize), TextBrush, R);
				}
			}
		}
	}
}
