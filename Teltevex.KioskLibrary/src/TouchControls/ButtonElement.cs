using System;
using System.Xml;
using System.Drawing;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.GUI.ThreadSafe;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// A touch button: a round symbol button, or with text a rounded face with the symbol above the
	/// text. Releasing it over the button raises OnClick, and a page button then goes to its url.
	/// </summary>
	internal class ButtonElement : IElement, IMouseElement, ITextElement, ICellElement
	{
		PageViewer OwnerPage;
		Size MySize;
		Rectangle MyBounds;
		string MyText = null;
		string MyUrl = null;
		Symbols MySymbol = Symbols.None;
		AlignTypes MyAlign = AlignTypes.Center;
		Brush MyTextBrush = Style.SymbolBrush;
		FontSizes MyFontSize = FontSizes.Default;
		ButtonSizes MyButtonSize = ButtonSizes.Default;
		string MyCellWidth = null;
		bool MyDarkCell = false;
		bool MyPress = false;

		/// <summary>
		/// Raised when a press is released over the button.
		/// </summary>
		public event VEmpty OnClick;

		public ButtonElement( PageViewer NewPage )
		{
			OwnerPage = NewPage;
		}

		public ButtonElement( PageViewer NewPage, XmlNode NewNode )
		{
			OwnerPage = NewPage;
			MyText = NewNode.InnerText.Trim();

			if ( NewNode.Attributes["url"] != null )
			{
				MyUrl = NewNode.Attributes["url"].Value;
			}

			if ( NewNode.Attributes["cellwidth"] != null )
			{
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
			}

			MySymbol = Read( NewNode, "symbol", MySymbol );
			MyAlign = Read( NewNode, "align", MyAlign );
			MyFontSize = Read( NewNode, "fontsize", MyFontSize );
			MyButtonSize = Read( NewNode, "buttonsize", MyButtonSize );
		}

		/// <summary>
		/// Reads an enum attribute; a missing attribute or an unknown name leaves the value given.
		/// </summary>
		internal static T Read<T>( XmlNode NewNode, string NewName, T NewValue )
		{
			if ( NewNode.Attributes[NewName] != null )
			{
				try
				{
					return (T)Enum.Parse( typeof(T), NewNode.Attributes[NewName].Value, true );
				}
				catch
				{
				}
			}
			return NewValue;
		}

		public string Text
		{
			get { return MyText; }
			set { MyText = value; }
		}

		public Symbols Symbol
		{
			get { return MySymbol; }
			set { MySymbol = value; }
		}

		public ButtonSizes ButtonSize
		{
			get { return MyButtonSize; }
			set { MyButtonSize = value; }
		}

		public FontSizes FontSize
		{
			get { return MyFontSize; }
			set { MyFontSize = value; }
		}

		public Brush TextBrush
		{
			get { return MyTextBrush; }
			set { MyTextBrush = value; }
		}

		public string CellWidth
		{
			get { return MyCellWidth; }
			set { MyCellWidth = value; }
		}

		public bool DarkCell
		{
			get { return MyDarkCell; }
			set { MyDarkCell = value; }
		}

		public AlignTypes Align
		{
			get { return MyAlign; }
		}

		public Size Size
		{
			get { return MySize; }
		}

		public Rectangle Bounds
		{
			get { return MyBounds; }
		}

		public void Dispose()
		{
		}

		int Offset( int FinalWide )
		{
			switch ( MyAlign )
			{
				case AlignTypes.Center:
					return ( FinalWide - MySize.Width ) / 2;
				case AlignTypes.Right:
					return FinalWide - MySize.Width;
			}
			return 0;
		}

		/// <summary>
		/// The button is square, twice the bar height scaled by its button size; text widens it.
		/// </summary>
		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			int Side = (int)( Style.DefaultBarHeight * 2 * ButtonArt.GetButtonScale(MyButtonSize) );
			MySize = new Size( Side, Side );

			if ( !String.IsNullOrEmpty(MyText) )
			{
				int TextWide = (int)Canvas.MeasureString( MyText, TextArt.GetFont(MyFontSize) ).Width;
				MySize.Width = Math.Max( Side, Math.Min( TextWide + Side, Wide ) );
			}

			return MySize;
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter )
		{
			// Bounds come from the last render, so presses are tested where the button was drawn.
			MyBounds = new Rectangle( Center - FinalWide / 2 + Offset(FinalWide), PosY, MySize.Width, MySize.Height );

			if ( String.IsNullOrEmpty(MyText) )
			{
				ButtonArt.DrawRoundButton( Canvas, MyBounds, MySymbol, MyPress );
			}
			else
			{
				// As with the round button, a pressed face loses its shadow and moves down and right.
				int Shift = MyPress ? 3 : 1;
				Rectangle Face = new Rectangle( MyBounds.Left + Shift, MyBounds.Top + Shift, MyBounds.Width - 3 - Style.ShadowWidth, MyBounds.Height - 3 - Style.ShadowWidth );

				if ( !MyPress )
				{
					Art.FillRoundRectangle( Canvas, Art.ShadowBrush, new Rectangle( Face.Left + Style.ShadowWidth, Face.Top + Style.ShadowWidth, Face.Width, Face.Height ), 0.3f );
				}
				Art.FillRoundRectangle( Canvas, Style.GetForeBrush(Face), Face, 0.3f );
				ButtonArt.DrawSymbolText( Canvas, Face, MySymbol, MyTextBrush, MyText, MyFontSize, MyTextBrush, MySize.Height / 10 );
			}
		}

		public IMouseElement OnMouseDown( int X, int Y )
		{
			if ( MyBounds.Contains(X, Y) )
			{
				Sounds.Play( SoundEvents.MouseDown );
				MyPress = true;
				return this;
			}
			return null;
		}

		/// <summary>
		/// A release away from the button cancels the press.
		/// </summary>
		public void OnMouseUp( int X, int Y )
		{
			if ( MyPress )
			{
				MyPress = false;

				if ( MyBounds.Contains(X, Y) )
				{
					Sounds.Play( SoundEvents.MouseUp );

					if ( OnClick != null )
					{
						OnClick();
					}

					if ( !String.IsNullOrEmpty(MyUrl) )
					{
						OwnerPage.Navigate( MyUrl );
					}
				}
			}
		}
	}
}
