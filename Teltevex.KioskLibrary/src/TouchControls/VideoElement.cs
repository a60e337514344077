/*
 * Builds two touch-page elements from XML nodes. VideoElement draws a framed button with an image,
 * caption and play symbol. A press that is released inside its last drawn bounds asks the owner
 * page to navigate to the video url. LabelElement draws a coloured name cell beside a text cell.
 * Both expect Measure before Render: Measure stores the size, and for labels also the cell widths,
 * text sizes and no-wrap fonts, that Render and Offset read.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Xml;
using GUI = Teltevex.Client.GUI;
using GUIStyle = Teltevex.Client.TouchGUI.Style;
using Tools = Teltevex.Client.Tools;

namespace Teltevex.KioskLibrary.TouchControls
{
	internal class VideoElement : IElement, ITextElement, IMouseElement, ICellElement
	{
		/// <summary>
		/// Static, so every instance shares one bitmap, loaded from the embedded "BigVideo.png"
		/// resource by the first constructor call.
		/// </summary>
		private static Bitmap MyVideoImage = null;
		private Size MySize;
		private Rectangle MyBounds;
		private string MyText = null;

		private AlignTypes MyAlign = AlignTypes.Center;
		private Brush MyTextBrush = GUIStyle.TextBrush;
		private FontSizes MyFontSize = FontSizes.Default;

		/// <summary>
		/// Taken from "url", else "src"; if neither is present it stays null and a release never
		/// navigates.
		/// </summary>
		private string Url = null;
		private bool Press = false;
		private PageViewer OwnerPage = null;
		private ButtonSizes MyButtonSize = ButtonSizes.Default;

		public VideoElement(PageViewer NewPage, XmlNode NewNode)
		{
			OwnerPage = NewPage;

			if (MyVideoImage == null)
			{
				MyVideoImage = new Bitmap(typeof(VideoElement), "BigVideo.png");
			}

			if (NewNode.Attributes["url"] != null)
			{
				Url = NewNode.Attributes["url"].Value;
			}
			else if (NewNode.Attributes["src"] != null)
			{
				Url = NewNode.Attributes["src"].Value;
			}

			MyText = NewNode.InnerText;

			if (MyText != null)
			{
				MyText = MyText.Trim();
			}

			if (NewNode.Attributes["align"] != null)
			{
				try
				{
					// Parsing ignores case. An unknown value throws, and the catch keeps the
					// default.
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch { }
			}

			if (NewNode.Attributes["fontsize"] != null)
			{
				try
				{
					MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch { }
			}

			if (NewNode.Attributes["buttonsize"] != null)
			{
				try
				{
					MyButtonSize = (ButtonSizes)Enum.Parse(typeof(ButtonSizes), NewNode.Attributes["buttonsize"].Value, true);
				}
				catch { }
			}

			if (NewNode.Attributes["cellwidth"] != null)
			{
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
			}
		}

		private string MyCellWidth = null;

		private bool MyDarkCell = false;
		public bool DarkCell
		{
			get
			{
				return MyDarkCell;
			}
			set
			{
				MyDarkCell = value;
			}
		}

		public string CellWidth
		{
			get
			{
				return MyCellWidth;
			}
			set
			{
				MyCellWidth = value;
			}
		}

		public static Bitmap VideoImage
		{
			get
			{
				return MyVideoImage;
			}
		}

		public FontSizes FontSize
		{
			get
			{
				return MyFontSize;
			}
			set
			{
				MyFontSize = value;
			}
		}

		public ButtonSizes ButtonSize
		{
			get
			{
				return MyButtonSize;
			}
			set
			{
				MyButtonSize = value;
			}
		}

		public Brush TextBrush
		{
			get
			{
				return MyTextBrush;
			}
			set
			{
				MyTextBrush = value;
			}
		}

		public AlignTypes Align
		{
			get
			{
				return MyAlign;
			}
		}

		/// <summary>
		/// Shifts the element inside FinalWide by its alignment: with FinalWide 300 and width 200,
		/// Center gives 50, Right gives 100 and any other value gives 0.
		/// </summary>
		private int Offset(int FinalWide)
		{
			switch (MyAlign)
			{
				case AlignTypes.Center:
					return (FinalWide - MySize.Width) / 2;
				case AlignTypes.Right:
					return FinalWide - MySize.Width;
				default:
					return 0;
			}
		}

		public Size Size
		{
			get
			{
				return MySize;
			}
		}

		public void Dispose()
		{
		}

		public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
		{
			// Left edge of a FinalWide-wide area centred on Center, plus the alignment shift; e.g.
			// Center 400, FinalWide 300, offset 50 gives 300.
			int StartX = Center - FinalWide / 2 + Offset(FinalWide);
			int OffsetWide = 0;
			GraphicsPath Symbol;

			// An unpressed button casts a shadow offset by ShadowWidth. A pressed one has no
			// shadow and its body shrinks 2 pixels on each side, so it looks pushed in.
			if (!Press)
			{
				// RENDER SHADOW
				GUI.Art.FillRoundRectangle(Canvas, GUI.Art.ShadowBrush, new Rectangle(StartX + GUIStyle.ShadowWidth, PosY + GUIStyle.ShadowWidth, Size.Width - 1 - GUIStyle.ShadowWidth, Size.Height - 1 - GUIStyle.ShadowWidth), GUIStyle.DefaultRoundingAmount);
			}
			else
			{
				OffsetWide = 2;
			}


			// RENDER OUTSIDE
			GUI.Art.FillRoundRectangle(Canvas, Brushes.Black, new Rectangle(StartX + OffsetWide, PosY + OffsetWide, Size.Width - 1 - OffsetWide - OffsetWide - GUIStyle.ShadowWidth, Size.Height - 1 - OffsetWide - OffsetWide - GUIStyle.ShadowWidth), GUIStyle.DefaultRoundingAmount);

			// RENDER INSIDE
			int SpaceFactor = 6;
			// Inner inset is 12% of the bar height with integer division, e.g. bar height 50 gives
			// 600/100 = 6 pixels.
			int SpaceHeight = GUIStyle.DefaultBarHeight * 2 * SpaceFactor / 100;
			Rectangle Dimensions = new Rectangle(StartX + OffsetWide + SpaceHeight, PosY + OffsetWide + SpaceHeight, Size.Width - 1 - OffsetWide - OffsetWide - GUIStyle.ShadowWidth - SpaceHeight - SpaceHeight, Size.Height - 1 - OffsetWide - OffsetWide - GUIStyle.ShadowWidth - SpaceHeight - SpaceHeight);
			GUI.Art.FillRoundRectangle(Canvas, Brushes.White, Dimensions, GUIStyle.DefaultRoundingAmount);
			// The play symbol fills a square at the right end of the inner area. The image sits in
			// a square at the left, and the caption takes the space between them.
			Symbol = GUI.Art.GetSymbols(GUI.Symbols.PlayMedia, new RectangleF(Dimensions.Right - Dimensions.Height, Dimensions.Top, Dimensions.Height, Dimensions.Height));
			Canvas.FillPath(Brushes.Black, Symbol);
			Symbol.Dispose();
			GUI.Art.DrawImageInMiddle(Canvas, MyVideoImage, new Rectangle(Dimensions.Left + 2, Dimensions.Top + 4, Dimensions.Height - 4, Dimensions.Height - 8), 0);
			GUI.Art.DrawTextInMiddleLeft(Canvas, MyText, Dimensions.Height * 0.5f, Brushes.Black, new Rectangle(Dimensions.Left + Dimensions.Height, Dimensions.Top, Dimensions.Width - Dimensions.Height - Dimensions.Height, Dimensions.Height));

			// Hit tests read these bounds, so clicks find nothing until the element has been
			// rendered once.
			MyBounds = new Rectangle(StartX, PosY, MySize.Width, MySize.Height);
		}

		public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
		{
			float Scale = ButtonArt.GetButtonScale(ButtonSizes.Medium);
			// Five bar heights wide and two high at the Medium button scale, each capped by the
			// space offered.
			MySize = new Size((int)Math.Min(GUIStyle.DefaultBarHeight * Scale * 5, Wide), (int)Math.Min(GUIStyle.DefaultBarHeight * Scale * 2, High));

			return MySize;
		}

		public Rectangle Bounds
		{
			get
			{
				return MyBounds;
			}
		}

		public IMouseElement OnMouseDown(int X, int Y)
		{
			// Returning this lets the caller send the matching mouse-up to the element that took
			// the press.
			if (MyBounds.Contains(X, Y))
			{
				Press = true;
				return this;
			}
			else
			{
				return null;
			}
		}

		public void OnMouseUp(int X, int Y)
		{
			// The press ends on any release, but navigation needs a non-empty url and a release
			// inside the bounds.
			Press = false;

			if (!string.IsNullOrEmpty(Url) && Bounds.Contains(X, Y))
			{
				OwnerPage.NavigateVideo(Url, MyText);
			}
		}
	}

	internal class LabelElement : IElement, ICellElement
	{
		private Size MySize;
		private string MyText = null;
		private string MyName = null;

		private AlignTypes MyAlign = AlignTypes.Center;
		private FontSizes MyFontSize = FontSizes.Default;

		private string MyCellWidth = null;
		/// <summary>
		/// Share of the width given to the name cell when both name and text are present; Measure
		/// reads it.
		/// </summary>
		private string MyNameWidth = "40%";
		private bool MyNoWrap = false;

		private int MyPadding = 0;

		/// <summary>
		/// Fraction of the primary screen's width that the label may use.
		/// </summary>
		public double Percent = 0.45;

		private bool MyDarkCell = false;

		public LabelElement(PageViewer NewPage, string NewName, string NewText)
		{
			MyName = NewName;
			MyText = NewText;
			// Default padding is half of DefaultMargin (5 × 0.1), e.g. margin 20 gives 10 pixels.
			MyPadding = (int)((5 * GUIStyle.DefaultMargin) * 0.1);
		}

		public LabelElement(PageViewer NewPage, string NewText)
		{
			MyText = NewText;
			MyPadding = (int)((5 * GUIStyle.DefaultMargin) * 0.1);
		}

		public LabelElement(PageViewer NewPage, XmlNode NewNode)
		{
			MyText = NewNode.InnerText;
			if (MyText != null)
			{
				MyText = MyText.Trim();
			}

			if (NewNode.Attributes["align"] != null)
			{
				try
				{
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch { }
			}

			if (NewNode.Attributes["fontsize"] != null)
			{
				try
				{
					MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch { }
			}

			if (NewNode.Attributes["name"] != null)
			{
				try
				{
					MyName = NewNode.Attributes["name"].Value;
				}
				catch { }
			}

			if (NewNode.Attributes["cellwidth"] != null)
			{
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
			}

			if (NewNode.Attributes["namewidth"] != null)
			{
				MyNameWidth = NewNode.Attributes["namewidth"].Value;
			}

			if (NewNode.Attributes["nowrap"] != null)
			{
				// Only "yes", "true" or "1", in any case, turn wrapping off.
				string x = NewNode.Attributes["nowrap"].Value.ToLower();
				MyNoWrap = x == "yes" || x == "true" || x == "1";
			}

			if (NewNode.Attributes["padding"] != null)
			{
				// Padding is given in tenths of DefaultMargin: "5" with margin 20 gives 10 pixels.
				MyPadding = (int)(Tools.ToInt(NewNode.Attributes["padding"].Value) * GUIStyle.DefaultMargin * 0.1);
			}
			else
			{
				MyPadding = (int)((5 * GUIStyle.DefaultMargin) * 0.1);
			}
		}

		public bool DarkCell
		{
			get
			{
				return MyDarkCell;
			}
			set
			{
				MyDarkCell = value;
			}
		}

		public int Padding
		{
			get
			{
				return MyPadding;
			}
		}

		public bool NoWrap
		{
			get
			{
				return MyNoWrap;
			}
			set
			{
				MyNoWrap = value;
			}
		}

		public string CellWidth
		{
			get
			{
				return MyCellWidth;
			}
			set
			{
				MyCellWidth = value;
			}
		}

		public string NameWidth
		{
			get
			{
				return MyNameWidth;
			}
			set
			{
				MyNameWidth = value;
			}
		}

		public string Name
		{
			get
			{
				return MyName;
			}
			set
			{
				MyName = value;
			}
		}

		public FontSizes FontSize
		{
			get
			{
				return MyFontSize;
			}
			set
			{
				MyFontSize = value;
			}
		}

		public AlignTypes Align
		{
			get
			{
				return MyAlign;
			}
		}

		private int Offset(int FinalWide)
		{
			switch (MyAlign)
			{
				case AlignTypes.Center:
					return (FinalWide - MySize.Width) / 2;
				case AlignTypes.Right:
					return FinalWide - MySize.Width;
				default:
					return 0;
			}
		}

		public Size Size
		{
			get
			{
				return MySize;
			}
		}

		public void Dispose()
		{
		}

		public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
		{
			Font TextFont = TextArt.GetFont(FontSize);
			Font OurFont;
			int StartX = Center - FinalWide / 2 + Offset(FinalWide);
			Rectangle Dimensions;
			int HighlightSpace;

			if (!string.IsNullOrEmpty(MyText))
			{
				Dimensions = new Rectangle(StartX + NameW, PosY, TextW, Size.Height);
				HighlightSpace = 0;

				// With a name cell, the text box extends left by Corner under the name box's
				// rounded edge. The name box is drawn afterwards over that overlap, and
				// HighlightSpace keeps the text clear of it.
				if (NameW > 0)
				{
					Dimensions.X -= GUIStyle.Corner;
					Dimensions.Width += GUIStyle.Corner;
					HighlightSpace = GUIStyle.Corner;
				}

				if (IsPrinter)
				{
					GUI.Art.DrawRoundRectangle(Canvas, Pens.Black, Dimensions, GUIStyle.DefaultRoundingAmount);
				}
				else
				{
					// A near-white background (every channel above 245) gets a light grey outline,
					// while any other gets a white fill; printing always uses a black outline.
					if (GUIStyle.BackgroundColor.R > 245 && GUIStyle.BackgroundColor.B > 245 && GUIStyle.BackgroundColor.G > 245)
					{
						using (Pen Light = new Pen(Color.FromArgb(225, 225, 225)))
						{
							GUI.Art.DrawRoundRectangle(Canvas, Light, Dimensions, GUIStyle.DefaultRoundingAmount);
						}
					}
					else
					{
						GUI.Art.FillRoundRectangle(Canvas, Brushes.White, Dimensions, GUIStyle.DefaultRoundingAmount);
					}
				}

				// No-wrap drawing uses the font that MeasureNW handed back, so it depends on
				// Measure having run first.
				OurFont = NoWrap ? NWTextFont : TextFont;
				// Text is centred using the size from Measure, and its width limit leaves out both
				// paddings and the highlight space.
				TextArt.Draw(MyText, OurFont, Brushes.Black, Canvas, new Point(Dimensions.Left + HighlightSpace + (int)((Dimensions.Width - TextSize.Width) / 2), Dimensions.Top + (int)((Dimensions.Height - TextSize.Height) / 2)), Dimensions.Width - Padding - Padding - HighlightSpace, false);
			}

			if (!string.IsNullOrEmpty(Name))
			{
				Dimensions = new Rectangle(StartX, PosY, NameW, Size.Height);

				if (IsPrinter)
				{
					using (SolidBrush LabelBrush = new SolidBrush(GUIStyle.LabelColor))
					{
						GUI.Art.FillRoundRectangle(Canvas, LabelBrush, Dimensions, GUIStyle.DefaultRoundingAmount);
					}
				}
				else
				{
					GUI.Art.FillRoundRectangle(Canvas, GUIStyle.GetLabelBrush(Dimensions), Dimensions, GUIStyle.DefaultRoundingAmount);
				}

				OurFont = NoWrap ? NWNameFont : TextFont;
				TextArt.Draw(MyName, OurFont, GUIStyle.LabelTextBrush, Canvas, new Point(Dimensions.Left + (int)((Dimensions.Width - NameSize.Width) / 2), Dimensions.Top + (int)((Dimensions.Height - NameSize.Height) / 2)), Dimensions.Width - Padding * 2, false);
			}
		}
		/// <summary>
		/// Written by Measure and read by Render.
		/// </summary>
		int TextW = 0;
		int NameW = 0;
		Font NWTextFont = null;
		Font NWNameFont = null;
		SizeF TextSize = new SizeF(0, GUIStyle.DefaultMargin);
		SizeF NameSize = new SizeF(0, GUIStyle.DefaultMargin);
		public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
		{
			// For example, a 1920-pixel screen at 0.45 gives 864; if Wide is 600 and the margin is
			// 20, this is capped to 580.
			int FullWide = (int)(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width * Percent);

			if (FullWide > Wide - GUIStyle.DefaultMargin)
			{
				FullWide = Wide - GUIStyle.DefaultMargin;
			}

			Font TextFont = TextArt.GetFont(FontSize);
			TextSize = new SizeF(0, GUIStyle.DefaultMargin);
			NameSize = new SizeF(0, GUIStyle.DefaultMargin);
			int NameSpace = 40;
			// "30%" and "30" both give 30; the result is then held between 10 and 90.
			if (!string.IsNullOrEmpty(NameWidth) && NameWidth.EndsWith("%"))
			{
				NameSpace = Tools.ToInt(NameWidth.Substring(0, NameWidth.Length - 1));
			}
			else
			{
				NameSpace = Tools.ToInt(NameWidth);
			}
			if (NameSpace < 10)
			{
				NameSpace = 10;
			}
			else if (NameSpace > 90)
			{
				NameSpace = 90;
			}
			if (string.IsNullOrEmpty(Name))
			{
				NameW = 0;
			}
			else
			{
				if (string.IsNullOrEmpty(MyText))
				{
					// A name with no text takes the full width.
					NameW = FullWide;
					if (NoWrap)
					{
						// TextFont is passed by ref, so the font MeasureNW returns here is also
						// the starting font for the text measurement below.
						NameSize = TextArt.MeasureNW(MyName, ref TextFont, Canvas, NameW - Padding * 2);
						NWNameFont = TextFont;
					}
					else
					{
						NameSize = TextArt.Measure(MyName, TextFont, Canvas, NameW - Padding * 2);
					}
				}
				else
				{
					// For example, FullWide 580 with NameSpace 40 gives NameW 232 and TextW 348.
					NameW = (int)(FullWide * (NameSpace / 100f));
					if (NoWrap)
					{
						NameSize = TextArt.MeasureNW(MyName, ref TextFont, Canvas, NameW - Padding * 2);
						NWNameFont = TextFont;
					}
					else
					{
						NameSize = TextArt.Measure(MyName, TextFont, Canvas, NameW - Padding * 2);
					}
				}
			}

			if (string.IsNullOrEmpty(MyText))
			{
				TextW = 0;
			}
			else
			{
				if (NameW == 0)
				{
					TextW = FullWide;
				}
				else
				{
					TextW = (int)(FullWide * ((100 - NameSpace) / 100f));
				}

				if (NoWrap)
				{
					TextSize = TextArt.MeasureNW(MyText, ref TextFont, Canvas, TextW - Padding * 2);
					NWTextFont = TextFont;
				}
				else
				{
					TextSize = TextArt.Measure(MyText, TextFont, Canvas, TextW - Padding * 2);
				}
			}

			// Width is the sum of both cells. Height is the taller measured height plus one
			// padding, so an empty label is 0 wide and DefaultMargin plus padding high.
			MySize = new Size(NameW + TextW, (int)Math.Ceiling(Math.Max(TextSize.Height, NameSize.Height)) + Padding);

			return MySize;
		}
	}
}
