using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using Microsoft.Win32;
using Teltevex.Client.GUI;

namespace Teltevex.Client.TouchGUI
{
	/// <summary>Where the page sits across the screen.</summary>
	public enum HorizontalAlignment { Left, Center, Right, Complimentary }

	/// <summary>Where the page sits down the screen.</summary>
	public enum VerticalAlignment { Top, Center, Bottom, Complimentary }

	/// <summary>How round buttons are drawn: shaded (Analog) or flat.</summary>
	public enum ButtonStyles { Analog, Flat }

	/// <summary>Where a round button sits in its bounds.</summary>
	public enum ButtonAlignments { Left }

	/// <summary>
	/// The kiosk's look: colours, brushes, sizes that scale with the primary screen, page alignment and
	/// drag feel. Kept as name=value lines in Style.txt beside the settings.
	/// </summary>
	public static class Style
	{
		private static readonly string MyFile = AppSettings.ContentFolder + "Style.txt";
		private static Dictionary<string, string> MyValues = new Dictionary<string, string>();
		private static Dictionary<int, Font> MyFonts = new Dictionary<int, Font>();
		private static int MyMargin, MyBarHeight, MyShadow;
		private static Color MyBack, MyFore, MyMenu, MyText, MyLabel;
		private static Brush MyTextBrush, MyTitleBrush, MySymbolBrush, MyMenuBrush, MyLabelTextBrush, MyAlertBrush, MyAlertTextBrush, MyHighlightBrush, MyBorderBrush;
		private static Pen MyForePen, MyHighForePen, MyLowForePen;

		/// <summary>Raised when the style changes (new values, or the screen's size changed).</summary>
		public static event SimpleEventHandler OnStyleChanged;

		static Style()
		{
			Load();
			SystemEvents.DisplaySettingsChanged += delegate { Changed(); };
		}

		/// <summary>The values kept in Style.txt, for the Styles dialog.</summary>
		internal static Dictionary<string, string> Values
		{
			get { lock (MyValues) { return new Dictionary<string, string>(MyValues); } }
		}

		/// <summary>Keeps new values in Style.txt and shows them at once.</summary>
		internal static void Save(Dictionary<string, string> NewValues)
		{
			StringBuilder Lines = new StringBuilder();
			foreach (KeyValuePair<string, string> Pair in NewValues)
			{
				Lines.Append(Pair.Key + "=" + Pair.Value.Replace("\r", "").Replace("\n", "") + "\n");
			}
			File.WriteAllText(MyFile, Lines.ToString(), Encoding.UTF8);
			Changed();
		}

		private static void Changed()
		{
			Load();
			if (OnStyleChanged != null) { OnStyleChanged(null); }
		}

		private static void Load()
		{
			lock (MyValues)
			{
				MyValues.Clear();
				if (!File.Exists(MyFile))
				{
					try { File.WriteAllText(MyFile, "BackgroundColor=#28384A\nForegroundColor=#1E64B4\nMenuColor=#FFFFFF\nMenuOpacity=225\nTextColor=#202020\nLabelColor=#E07B10\nButtonStyle=Analog\nFillPage=False\nHorizontalPageAlignment=Center\nVerticalPageAlignment=Top\nPageDragFriction=50\nPageDragBounce=50\nPageDragSensitivity=50\nReversePageDragArrows=False\nLogo=\n", Encoding.UTF8); }
					catch { }
				}
				if (File.Exists(MyFile))
				{
					foreach (string Line in File.ReadAllLines(MyFile, Encoding.UTF8))
					{
						int Index = Line.IndexOf('=');
						if (Index > 0) { MyValues[Line.Substring(0, Index).Trim()] = Line.Substring(Index + 1).Trim(); }
					}
				}
				Rectangle Screen = Display.GetPrimaryDisplay().Bounds;
				int Unit = Math.Max(240, Math.Min(Screen.Width, Screen.Height));
				MyMargin = Unit / 60;
				MyBarHeight = Unit / 16;
				MyShadow = Math.Max(2, Unit / 300);
				MyBack = GetColor("BackgroundColor", "#28384A");
				MyFore = GetColor("ForegroundColor", "#1E64B4");
				MyMenu = GetColor("MenuColor", "#FFFFFF");
				MyText = GetColor("TextColor", "#202020");
				MyLabel = GetColor("LabelColor", "#E07B10");
				MyTextBrush = new SolidBrush(MyText);
				MyTitleBrush = new SolidBrush(MyFore);
				MySymbolBrush = new SolidBrush(Contrast(MyFore));
				MyMenuBrush = new SolidBrush(Color.FromArgb(MenuOpacity, MyMenu));
				MyLabelTextBrush = new SolidBrush(Contrast(MyLabel));
				MyAlertBrush = new SolidBrush(Color.FromArgb(235, 48, 48, 48));
				MyAlertTextBrush = new SolidBrush(Color.White);
				MyHighlightBrush = new SolidBrush(Color.FromArgb(160, Art.Adjust(MyFore, 80)));
				MyBorderBrush = new SolidBrush(Art.Adjust(MyFore, -70));
				MyForePen = new Pen(MyFore, MyShadow);
				MyHighForePen = new Pen(Art.Adjust(MyFore, 90), MyShadow);
				MyLowForePen = new Pen(Art.Adjust(MyFore, -60), MyShadow);
			}
		}

		private static string Get(string Key, string Default)
		{
			string Value;
			return MyValues.TryGetValue(Key, out Value) && Value != "" ? Value : Default;
		}

		private static int GetInt(string Key, int Default, int Max)
		{
			int Value;
			return int.TryParse(Get(Key, ""), out Value) ? Math.Max(0, Math.Min(Max, Value)) : Default;
		}

		private static Color GetColor(string Key, string Default)
		{
			try { return ColorTranslator.FromHtml(Get(Key, Default)); }
			catch { return ColorTranslator.FromHtml(Default); }
		}

		private static T GetEnum<T>(string Key, T Default)
		{
			try { return (T)Enum.Parse(typeof(T), Get(Key, Default.ToString()), true); }
			catch { return Default; }
		}

		/// <summary>White or black, whichever reads better on the colour.</summary>
		private static Color Contrast(Color Back)
		{
			return Back.R * 299 + Back.G * 587 + Back.B * 114 > 150000 ? Color.Black : Color.White;
		}

		/// <summary>Space between parts, in pixels.</summary>
		public static int DefaultMargin { get { return MyMargin; } }
		/// <summary>Height of a bar or a button row, in pixels.</summary>
		public static int DefaultBarHeight { get { return MyBarHeight; } }
		/// <summary>Radius of the page's corners.</summary>
		public static int Corner { get { return MyMargin; } }
		/// <summary>How far shadows fall.</summary>
		public static int ShadowWidth { get { return MyShadow; } }
		/// <summary>The usual rounding of boxes.</summary>
		public static float DefaultRoundingAmount { get { return 0.2f; } }

		/// <summary>The screen's background colour.</summary>
		public static Color BackgroundColor { get { return MyBack; } }
		/// <summary>Colour of buttons and titles.</summary>
		public static Color ForegroundColor { get { return MyFore; } }
		/// <summary>Colour of the page and menus.</summary>
		public static Color MenuColor { get { return MyMenu; } }
		/// <summary>Colour of text.</summary>
		public static Color TextColor { get { return MyText; } }
		/// <summary>Colour of labels.</summary>
		public static Color LabelColor { get { return MyLabel; } }
		/// <summary>Opacity (0-255) of the page and menus.</summary>
		public static int MenuOpacity { get { return GetInt("MenuOpacity", 225, 255); } }

		/// <summary>Brush of text.</summary>
		public static Brush TextBrush { get { return MyTextBrush; } }
		/// <summary>Brush of title bars.</summary>
		public static Brush TitleBrush { get { return MyTitleBrush; } }
		/// <summary>Brush of text on title bars.</summary>
		public static Brush TitleTextBrush { get { return MySymbolBrush; } }
		/// <summary>Brush of symbols and text on buttons.</summary>
		public static Brush SymbolBrush { get { return MySymbolBrush; } }
		/// <summary>Brush of the page and menus.</summary>
		public static Brush MenuBrush { get { return MyMenuBrush; } }
		/// <summary>Brush of text on labels.</summary>
		public static Brush LabelTextBrush { get { return MyLabelTextBrush; } }
		/// <summary>Brush of alert boxes.</summary>
		public static Brush AlertBrush { get { return MyAlertBrush; } }
		/// <summary>Brush of text on alert boxes.</summary>
		public static Brush AlertTextBrush { get { return MyAlertTextBrush; } }
		/// <summary>Brush of highlights.</summary>
		public static Brush HighlightBrush { get { return MyHighlightBrush; } }
		/// <summary>Brush of button borders.</summary>
		public static Brush ButtonBorderBrush { get { return MyBorderBrush; } }
		/// <summary>Pen of the foreground colour.</summary>
		public static Pen ForePen { get { return MyForePen; } }
		/// <summary>Pen of a lit edge.</summary>
		public static Pen HighForePen { get { return MyHighForePen; } }
		/// <summary>Pen of a shaded edge.</summary>
		public static Pen LowForePen { get { return MyLowForePen; } }

		/// <summary>A shaded brush of the foreground colour over the rectangle.</summary>
		public static Brush GetForeBrush(Rectangle Bounds)
		{
			return GetForeBrush(Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
		}

		/// <summary>A shaded brush of the foreground colour over the rectangle.</summary>
		public static Brush GetForeBrush(int X, int Y, int Width, int Height)
		{
			return Shade(MyFore, 60, -40, X, Y, Width, Height);
		}

		/// <summary>A shaded brush of the label colour over the rectangle.</summary>
		public static Brush GetLabelBrush(Rectangle Bounds)
		{
			return Shade(MyLabel, 50, -30, Bounds.X, Bounds.Y, Bounds.Width, Bounds.Height);
		}

		private static Brush Shade(Color Colour, int Light, int Dark, int X, int Y, int Width, int Height)
		{
			return new LinearGradientBrush(new Rectangle(X, Y - 1, Math.Max(1, Width), Math.Max(1, Height) + 2), Art.Adjust(Colour, Light), Art.Adjust(Colour, Dark), 90f);
		}

		/// <summary>Width of a button's border, in percent of the button; the given default unless the style sets one.</summary>
		public static int GetButtonBorderWidth(int Default)
		{
			return GetInt("ButtonBorderWidth", Default, 20);
		}

		/// <summary>The kiosk's font, Size pixels high.</summary>
		public static Font GetFont(float Size)
		{
			int Key = (int)Math.Round(Math.Max(1f, Size) * 10);
			lock (MyFonts)
			{
				Font Result;
				if (!MyFonts.TryGetValue(Key, out Result))
				{
					Result = new Font(FontFamily.GenericSansSerif, Key / 10f, GraphicsUnit.Pixel);
					MyFonts[Key] = Result;
				}
				return Result;
			}
		}

		/// <summary>How buttons are drawn (Analog unless the extended styles are on).</summary>
		public static ButtonStyles ButtonStyle
		{
			get { return AppSettings.HasExtendedStyles ? GetEnum("ButtonStyle", ButtonStyles.Analog) : ButtonStyles.Analog; }
		}

		/// <summary>Whether the page fills its whole area (extended styles only).</summary>
		public static bool FillPage
		{
			get { return AppSettings.HasExtendedStyles && Get("FillPage", "False").ToLower() == "true"; }
		}

		/// <summary>Where the page sits across (Center unless page alignment is on).</summary>
		public static HorizontalAlignment HorizontalPageAlignment
		{
			get { return AppSettings.HasPageAlignment ? GetEnum("HorizontalPageAlignment", HorizontalAlignment.Center) : HorizontalAlignment.Center; }
		}

		/// <summary>Where the page sits down (Top unless page alignment is on).</summary>
		public static VerticalAlignment VerticalPageAlignment
		{
			get { return AppSettings.HasPageAlignment ? GetEnum("VerticalPageAlignment", VerticalAlignment.Top) : VerticalAlignment.Top; }
		}

		/// <summary>How quickly a dragged page slows, 0-100.</summary>
		public static int PageDragFriction { get { return GetInt("PageDragFriction", 50, 100); } }
		/// <summary>How far a page bounces past its end, 0-100.</summary>
		public static int PageDragBounce { get { return GetInt("PageDragBounce", 50, 100); } }
		/// <summary>How far a page moves for a drag, 0-100.</summary>
		public static int PageDragSensitivity { get { return GetInt("PageDragSensitivity", 50, 100); } }

		/// <summary>Whether the scroll tips point the way the content moves rather than the finger.</summary>
		public static bool ReversePageDragArrows
		{
			get { return Get("ReversePageDragArrows", "False").ToLower() == "true"; }
		}

		/// <summary>File of the logo shown on pages; empty for the program's own.</summary>
		public static string Logo
		{
			get { return Get("Logo", null); }
		}

		/// <summary>Paints the screen's background: a shade from the background colour down, or plain; dimmed behind the attract screen.</summary>
		public static void PaintBackground(Graphics Canvas, int Width, int Height, bool Plain, bool Dim)
		{
			Color Back = Dim ? Art.Adjust(MyBack, -80) : MyBack;
			using (Brush B = Plain ? new SolidBrush(Back) : Shade(Back, 30, -30, 0, 0, Width, Height))
			{
				Canvas.FillRectangle(B, 0, 0, Width, Height);
			}
		}
	}
}
