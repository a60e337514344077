using System;
using System.Xml;
using System.Drawing;
using System.Collections;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// A choice among its option children, one row each: the option's text and a round button.
	/// Choosing a row sends the option's value under the element's name to the option's url, or
	/// else the element's, with the element's input method, as InputTextElement sends typed text.
	/// </summary>
	internal class InputChoiceElement : IElement, IMouseElement
	{
		PageViewer OwnerPage;
		ArrayList MyOptions = new ArrayList();
		Size MySize;
		Size TextBoxSize;
		int ButtonSide;
		Rectangle MyBounds;
		/// <summary>
		/// Row rectangles from the last render; a press is tested against them.
		/// </summary>
		Rectangle[] MyRows = new Rectangle[0];
		int MyPress = -1;

		string MyName = null;
		string MyUrl = null;
		Symbols MySymbol = Symbols.ArrowRight;
		InputMethods MyMethod;
		AlignTypes MyAlign = AlignTypes.Center;
		FontSizes MyFontSize = FontSizes.Default;
		ButtonSizes MyButtonSize = ButtonSizes.Default;

		public InputChoiceElement( PageViewer NewPage, XmlNode NewNode )
		{
			OwnerPage = NewPage;

			for ( XmlNode Child = NewNode.FirstChild; Child != null; Child = Child.NextSibling )
			{
				if ( Child.Name.ToLower() == "option" )
				{
					MyOptions.Add( new Option(Child) );
				}
			}

			if ( NewNode.Attributes["name"] != null )
			{
				MyName = NewNode.Attributes["name"].Value;
			}

			if ( NewNode.Attributes["url"] != null )
			{
				MyUrl = NewNode.Attributes["url"].Value;
			}

			// Unknown names are ignored, and the defaults stay.
			try
			{
				if ( NewNode.Attributes["method"] != null )
				{
					MyMethod = (InputMethods)Enum.Parse(typeof(InputMethods), NewNode.Attributes["method"].Value, true);
				}
			}
			catch
			{
			}

			try
			{
				if ( NewNode.Attributes["symbol"] != null )
				{
					MySymbol = (Symbols)Enum.Parse(typeof(Symbols), NewNode.Attributes["symbol"].Value, true);
				}
			}
			catch
			{
			}

			try
			{
				if ( NewNode.Attributes["align"] != null )
				{
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
			}
			catch
			{
			}

			try
			{
				if ( NewNode.Attributes["fontsize"] != null )
				{
					MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
			}
			catch
			{
			}

			try
			{
				if ( NewNode.Attributes["buttonsize"] != null )
				{
					MyButtonSize = (ButtonSizes)Enum.Parse(typeof(ButtonSizes), NewNode.Attributes["buttonsize"].Value, true);
				}
			}
			catch
			{
			}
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
		/// Text boxes are as wide as the widest option, at least the 14 font heights of the text
		/// input's box and no wider than the space left beside the button.
		/// </summary>
		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			ButtonSide = (int)( Style.DefaultBarHeight * 2 * ButtonArt.GetButtonScale(MyButtonSize) );
			float FontHeight = TextArt.GetFontHeight( MyFontSize );
			Font F = TextArt.GetFont( MyFontSize );

			int TextWide = (int)( FontHeight * 14 );
			foreach ( Option O in MyOptions )
			{
				TextWide = Math.Max( TextWide, (int)Canvas.MeasureString( O.Text, F ).Width + Style.DefaultMargin * 2 );
			}
			TextWide = Math.Min( TextWide, Wide - ButtonSide - Style.DefaultMargin * 3 );

			TextBoxSize = new Size( TextWide, Math.Max( ButtonSide, (int)FontHeight + Style.DefaultMargin * 2 ) );
			MySize = new Size( TextWide + ButtonSide + Style.DefaultMargin * 3, MyOptions.Count * ( TextBoxSize.Height + Style.DefaultMargin ) + Style.DefaultMargin );
			return MySize;
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter )
		{
			int X = Center - FinalWide / 2 + Offset(FinalWide);
			MyBounds = new Rectangle( X, PosY, MySize.Width, MySize.Height );
			Art.FillRoundRectangle( Canvas, Style.MenuBrush, MyBounds, 0.2f );

			Rectangle[] Rows = new Rectangle[MyOptions.Count];
			for ( int i = 0; i < MyOptions.Count; i++ )
			{
				Option O = (Option)MyOptions[i];
				Rectangle rcText = new Rectangle( X + Style.DefaultMargin, PosY + Style.DefaultMargin + i * ( TextBoxSize.Height + Style.DefaultMargin ), TextBoxSize.Width, TextBoxSize.Height );
				Rectangle rcButton = new Rectangle( rcText.Right + Style.DefaultMargin, rcText.Top + ( rcText.Height - ButtonSide ) / 2, ButtonSide, ButtonSide );
				Rows[i] = Rectangle.Union( rcText, rcButton );

				Art.FillRoundRectangle( Canvas, Brushes.White, rcText, 0.2f );
				Art.DrawRoundRectangle( Canvas, Art.ShadowPen, rcText, 0.2f );
				if ( !String.IsNullOrEmpty(O.Text) )
				{
					Art.DrawTextInMiddleLeft( Canvas, O.Text, TextArt.GetFontHeight(MyFontSize), Brushes.Black, new Rectangle( rcText.Left + Style.DefaultMargin, rcText.Top, rcText.Width - Style.DefaultMargin * 2, rcText.Height ) );
				}
				ButtonArt.DrawRoundButton( Canvas, rcButton, O.Symbol != Symbols.None ? O.Symbol : MySymbol, i == MyPress );
			}
			MyRows = Rows;
		}

		public IMouseElement OnMouseDown( int X, int Y )
		{
			for ( int i = 0; i < MyRows.Length; i++ )
			{
				if ( MyRows[i].Contains(X, Y) )
				{
					Sounds.Play( SoundEvents.MouseDown );
					MyPress = i;
					return this;
				}
			}
			return null;
		}

		/// <summary>
		/// The option is chosen only when the release is on the row that was pressed.
		/// </summary>
		public void OnMouseUp( int X, int Y )
		{
			int Pressed = MyPress;
			MyPress = -1;

			if ( Pressed > -1 && Pressed < MyRows.Length && MyRows[Pressed].Contains(X, Y) )
			{
				Sounds.Play( SoundEvents.MouseUp );
				Option O = (Option)MyOptions[Pressed];
				string Url = String.IsNullOrEmpty(O.Url) ? MyUrl : O.Url;

				// Without a url nothing is sent, as with InputTextElement.
				if ( !String.IsNullOrEmpty(Url) )
				{
					OwnerPage.NavigateInput( Url, MyName, O.Value, MyMethod );
				}
			}
		}
	}
}
