/*
 * Draws one of four shared icon bitmaps, with optional text laid out around it, as a touch-page
 * element. It is built either from an XML node, which supplies the trimmed text and the align,
 * fontsize and cellwidth attributes, or from a plain string. Measure must run before Render.
 * Measure works out the icon scale and stores MySize and Middle, and Render reads both to place
 * the icon and its text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Teltevex.Client;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	internal class IconElement: IElement, ITextElement, ICellElement
	{
		/// <summary>
		/// Loaded once from embedded resources and shared by every instance, so MyIcon only points
		/// at one of these and is never owned by the element.
		/// </summary>
		static Bitmap MyError = new Bitmap(typeof(IconElement), "Error.png");
		static Bitmap MyWarning = new Bitmap(typeof(IconElement), "Alert.png");
		static Bitmap MyInfo = new Bitmap(typeof(IconElement), "Info.png");
		static Bitmap MyHelp = new Bitmap(typeof(IconElement), "Help.png");
		Size MySize;
		string MyText = null;
		AlignTypes MyAlign = AlignTypes.Center;
		Bitmap MyIcon = null;
		int Middle = 0;
		Brush MyTextBrush = Style.TextBrush;
		FontSizes MyFontSize = FontSizes.Default;
		string MyCellWidth = null;
		bool MyDarkCell = false;
		public IconElement(PageViewer NewPage, XmlNode NewNode, string IconName)
		{
			
			// Any name other than Error, Warning or Help, including null, gets the Info icon.
			switch(IconName)
			{
				case "Error":
					MyIcon = MyError;
					break;
				case "Warning":
					MyIcon = MyWarning;
					break;
				case "Help":
					MyIcon = MyHelp;
					break;
				default:
					MyIcon = MyInfo;
					break;
			}
			MyText = NewNode.InnerText;
			if (MyText != null)
			{
				MyText = MyText.Trim();
			}
			// An align value that does not parse is swallowed by the empty catch, leaving Center.
			if (NewNode.Attributes["align"] != null)
			{
				try
				{
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
				}
			}
			// An unparseable fontsize likewise keeps FontSizes.Default.
			if (NewNode.Attributes["fontsize"] != null)
			{
				try
				{
					MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
				}
			}
			if (NewNode.Attributes["cellwidth"] != null)
			{
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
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
				MyCellWidth = value;
			}
		}
		public static Bitmap Error{get{return MyError;}}
		public static Bitmap Warning{get{return MyWarning;}}
		public static Bitmap Info{get{return MyInfo;}}
		public static Bitmap Help{get{return MyHelp;}}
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
		public IconElement(PageViewer NewPage, string NewText, string IconName)
		{
			if (MyError == null)
			{
				MyError = new Bitmap(typeof(IconElement), "Error.png");
				MyWarning = new Bitmap(typeof(IconElement), "Alert.png");
				MyInfo = new Bitmap(typeof(IconElement), "Info.png");
				MyHelp = new Bitmap(typeof(IconElement), "Help.png");
			}
			switch(IconName)
			{
				case "Error":
					MyIcon = MyError;
					break;
				case "Warning":
					MyIcon = MyWarning;
					break;
				case "Help":
					MyIcon = MyHelp;
					break;
				default:
					MyIcon = MyInfo;
					break;
			}
			MyText = NewText;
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
			set
			{
				MyAlign = value;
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
		/// <summary>
		/// Left padding inside the available width, e.g. FinalWide 300 and MySize.Width 100 give
		/// 100 for Center, 200 for Right and 0 otherwise.
		/// </summary>
		int Offset(int FinalWide)
		{
			switch(MyAlign)
			{
				case AlignTypes.Center:
					return (FinalWide-MySize.Width)/2;
				case AlignTypes.Right:
					return FinalWide-MySize.Width;
				default:
					return 0;
			}
		}
		public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
		{			
			Font F = TextArt.GetFont(FontSize);
			// Scales the icon down so its width is at most three quarters of 2.5 line heights,
			// e.g. font height 20 gives Hi 50, so a 48-wide icon gets s = 37.5/48 and is drawn 37
			// by 37.
			int Hi = (int)(F.Height*2.5);
			float s = 1;
			if (MyIcon.Width > (int)(Hi*.75))
				s = Hi*.75F/MyIcon.Width;
			// Left edge of the FinalWide area centred on Center, shifted by the alignment offset.
			int X = Center-FinalWide/2+Offset(FinalWide);
			Canvas.DrawImage(MyIcon, X, PosY, (int)(MyIcon.Width*s), (int)(MyIcon.Height*s));
			if (!string.IsNullOrEmpty(MyText))
			{
				// Middle and Size come from the last Measure call, so stale values are used if
				// Measure was skipped.
				TextArt.DrawAroundBox(MyText, F, TextBrush, Canvas, new Point(X, PosY+Middle),
					new Size((int)(MyIcon.Width*1.2*s)+Style.DefaultMargin/4, (int)(MyIcon.Height*s)+Style.DefaultMargin/4), Size.Width, false);
			}
		}
		public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
		{
			Font F = TextArt.GetFont(FontSize);
			int Hi = (int)(F.Height*2.5);
			float s = 1;
			if (MyIcon.Width > (int)(Hi*.75))
				s = Hi*.75F/MyIcon.Width;
			Size MyExtents = new Size();
			// Without text the size is just the scaled icon.
			if (!string.IsNullOrEmpty(MyText))
			{
				MyExtents = TextArt.MeasureAroundBox(MyText, F, Canvas,
					new Size((int)(MyIcon.Width*1.2*s)+Style.DefaultMargin/4, (int)(MyIcon.Height*s)+Style.DefaultMargin/4), Wide, false);
				// Reset each time so a previous measurement cannot leave text shifted. With a
				// 37.5-high scaled icon and 20-high text, Middle is (int)17.5/2 = 8, which centres
				// the text against the icon.
				Middle = 0;
				if (MyExtents.Height < MyIcon.Height*s)
					Middle = (int)(MyIcon.Height*s-MyExtents.Height)/2;
				MySize = new Size(MyExtents.Width, (int)Math.Max(MyExtents.Height, MyIcon.Height*s));
			}
			else
				MySize = new Size((int)(MyIcon.Width*s), (int)(MyIcon.Height*s));
			return MySize;
		}

	}
}
