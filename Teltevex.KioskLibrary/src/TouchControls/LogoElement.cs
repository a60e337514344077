/*
 * Shows a logo image with optional text flowing around it, or the text alone when there is no
 * image. The constructor picks the image and reads the text and layout attributes from an XML
 * node. Measure scales the image and works out the text's vertical offset, storing Zoom, Middle
 * and MySize. Render uses these values, so a Measure must come first. CellWidth is only stored
 * here, for a containing grid to read.
 */
using System;
using System.Drawing;
using System.Xml;
using Teltevex.Client;
using TouchGUI = Teltevex.Client.TouchGUI;
using GUI = Teltevex.Client.GUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	internal class LogoElement : IElement, ITextElement, ICellElement
	{
		private Size MySize;
		private string MyText = null;
		private Bitmap MyLogo = null;
		private float Zoom = 1.0f;
		/// <summary>
		/// Holds the vertical offset of the text from the top of the image, set by Measure.
		/// </summary>
		private int Middle = 0;
		private AlignTypes MyAlign = AlignTypes.Center;
		private VAlignTypes MyVAlign = VAlignTypes.Middle;
		private Brush MyTextBrush = TouchGUI.Style.TextBrush;
		private FontSizes MyFontSize = FontSizes.Default;
		private bool MyAllowBreaks = false;
		private string MyCellWidth = null;
		private bool MyDarkCell = false;
		
		public LogoElement(PageViewer NewPage, XmlNode NewNode)
		{
			// The styled logo is loaded through the image cache. An empty setting or a null result
			// from the cache falls back to AppSettings.LogoBlack.
			if(string.IsNullOrEmpty(TouchGUI.Style.Logo))
			{
				MyLogo = AppSettings.LogoBlack;
			}
			else
			{
				MyLogo = GUI.ImageCache.GetImage(TouchGUI.Style.Logo);
				if(MyLogo == null)
				{
					MyLogo = AppSettings.LogoBlack;
				}
			}

			this.MyText = NewNode.InnerText;
			if(MyText != null)
			{
				MyText = MyText.Trim();
			}

			// The value is parsed case-insensitively, and an unknown value keeps the default.
			if(NewNode.Attributes["align"] != null)
			{
				try
				{
					this.MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
				}
			}

			if(NewNode.Attributes["valign"] != null)
			{
				try
				{
					this.MyVAlign = (VAlignTypes)Enum.Parse(typeof(VAlignTypes), NewNode.Attributes["valign"].Value, true);
				}
				catch
				{
				}
			}

			if(NewNode.Attributes["fontsize"] != null)
			{
				try
				{
					this.MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
				}
			}

			if(NewNode.Attributes["allowbreaks"] != null)
			{
				// Matching is case-insensitive: yes, true or 1 enable breaks, and any other value
				// disables them.
				string t = NewNode.Attributes["allowbreaks"].Value.ToLower();
				this.MyAllowBreaks = (t == "yes" || t == "true" || t == "1");
			}
			
			if(NewNode.Attributes["cellwidth"] != null)
			{
				this.MyCellWidth = NewNode.Attributes["cellwidth"].Value;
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

		public string CellWidth
		{
			get
			{
				return MyCellWidth;
			}
			set
			{
				this.MyCellWidth = value;
			}
		}

		public bool AllowBreaks
		{
			get
			{
				return MyAllowBreaks;
			}
			set
			{
				this.MyAllowBreaks = value;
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
				this.MyFontSize = value;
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
				this.MyTextBrush = value;
			}
		}

		public AlignTypes Align
		{
			get
			{
				return MyAlign;
			}
		}

		public VAlignTypes VAlign
		{
			get
			{
				return MyVAlign;
			}
			set
			{
				MyVAlign = value;
			}
		}

		private int Offset(int FinalWide)
		{
			switch(MyAlign)
			{
				case AlignTypes.Center:
				{
					return (FinalWide - MySize.Width) / 2;
				}
				case AlignTypes.Right:
				{
					return FinalWide - MySize.Width;
				}
				default:
				{
					return 0;
				}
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

		public void Render(System.Drawing.Graphics Canvas, System.Drawing.Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
		{
			// Start is the left edge of the FinalWide cell plus the alignment offset. For Center
			// 200, FinalWide 300 and a measured width of 100 with center alignment, it is 200 -
			// 150 + 100 = 150.
			int Start = Center - (FinalWide / 2) + Offset(FinalWide);

			Font F;
			
			if(MyLogo != null)
			{
				Canvas.DrawImage(MyLogo, Start, PosY, (int)(Zoom * MyLogo.Width), (int)(Zoom * MyLogo.Height));
				if(!string.IsNullOrEmpty(MyText))
				{
					F = TextArt.GetFont(FontSize);
					// The text wraps around a box the size of the scaled image plus a quarter of
					// the default margin each way. It starts Middle pixels down and is limited to
					// the measured width.
					TextArt.DrawAroundBox(MyText, F, TextBrush, Canvas, new Point(Start, PosY + Middle), new Size((int)(MyLogo.Width * Zoom) + TouchGUI.Style.DefaultMargin / 4, (int)(MyLogo.Height * Zoom) + TouchGUI.Style.DefaultMargin / 4), Size.Width, AllowBreaks);
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(MyText))
				{
					F = TextArt.GetFont(FontSize);
					// Without an image, the text is drawn with line breaks off, whatever
					// AllowBreaks says.
					TextArt.Draw(MyText, F, TextBrush, Canvas, new Point(Start, PosY), Size.Width, false);
				}
			}
		}

		public Size Measure(System.Drawing.Graphics Canvas, int Wide, int High, bool IsPrinter)
		{
			int MaxWide = Wide;
			
			if(!string.IsNullOrEmpty(MyText))
			{
				// With text present, the image may take at most 35 percent of the width. For Wide
				// 400 that is 140, so a 200 px wide logo gets Zoom 0.7.
				MaxWide = (int)(Wide * .35f);
			}

			Font F;
			Size TS;
			if(MyLogo != null)
			{
				Zoom = 1.0f;
				if(MyLogo.Width > MaxWide)
				{
					// Zoom only ever shrinks the image, never enlarges it. It starts from 1 on
					// every call, so a later, wider Measure grows the image back.
					Zoom = (float)MaxWide / MyLogo.Width;
				}

				MySize = new Size((int)(MyLogo.Width * Zoom), (int)(MyLogo.Height * Zoom));
				
				if(!string.IsNullOrEmpty(MyText))
				{
					F = TextArt.GetFont(FontSize);
					TS = TextArt.MeasureAroundBox(MyText, F, Canvas, new Size((int)(MyLogo.Width * Zoom) + TouchGUI.Style.DefaultMargin / 4, (int)(MyLogo.Height * Zoom) + TouchGUI.Style.DefaultMargin / 4), Wide, AllowBreaks);
					// Text shorter than the image is placed in the middle or at the bottom of it,
					// depending on valign. Top, or text as tall as the image or taller, leaves the
					// offset at 0.
					Middle = 0;
					// Example: a scaled image 100 px high with text 40 px high gives Middle 30 for
					// middle alignment and 60 for bottom.
					if(TS.Height < MyLogo.Height * Zoom)
					{
						if(VAlign == VAlignTypes.Middle)
						{
							Middle = ((int)(MyLogo.Height * Zoom) - TS.Height) / 2;
						}
						else if(VAlign == VAlignTypes.Bottom)
						{
							Middle = (int)(MyLogo.Height * Zoom) - TS.Height;
						}
					}

					// The element takes the width measured for the text around the image, and the
					// greater of the image and text heights.
					MySize.Width = TS.Width;
					MySize.Height = Math.Max(MySize.Height, TS.Height);
				}
			}
			else
			{
				// With neither image nor text, the element measures 0 by 0.
				MySize = new Size(0, 0);
				if(!string.IsNullOrEmpty(MyText))
				{
					F = TextArt.GetFont(FontSize);
					TS = TextArt.Measure(MyText, F, Canvas, Wide);
					MySize = TS;
				}
			}

			// Debug.WriteLine has effect only in builds where DEBUG is defined.
			System.Diagnostics.Debug.WriteLine(MySize);
			
			return MySize;
		}
	}
}
