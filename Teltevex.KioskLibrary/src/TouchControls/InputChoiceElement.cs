using System;
using System.Xml;
using System.Drawing;
using System.Collections;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// A choice among its option children: a button for each, one below another. Choosing one sends
	/// the option's value under the element's name to the option's url, or else the element's, with
	/// the element's input method, as InputTextElement sends typed text.
	/// </summary>
	internal class InputChoiceElement : IElement, IMouseElement
	{
		PageViewer OwnerPage;
		ArrayList MyButtons = new ArrayList();
		Size MySize;
		Rectangle MyBounds;
		string MyName = null;
		string MyUrl = null;
		InputMethods MyMethod;
		AlignTypes MyAlign = AlignTypes.Center;

		public InputChoiceElement( PageViewer NewPage, XmlNode NewNode )
		{
			OwnerPage = NewPage;

			if ( NewNode.Attributes["name"] != null )
			{
				MyName = NewNode.Attributes["name"].Value;
			}

			if ( NewNode.Attributes["url"] != null )
			{
				MyUrl = NewNode.Attributes["url"].Value;
			}

			MyMethod = ButtonElement.Read( NewNode, "method", MyMethod );
			MyAlign = ButtonElement.Read( NewNode, "align", MyAlign );
			Symbols Symbol = ButtonElement.Read( NewNode, "symbol", Symbols.ArrowRight );
			FontSizes FontSize = ButtonElement.Read( NewNode, "fontsize", FontSizes.Default );
			ButtonSizes ButtonSize = ButtonElement.Read( NewNode, "buttonsize", ButtonSizes.Default );

			for ( XmlNode Child = NewNode.FirstChild; Child != null; Child = Child.NextSibling )
			{
				if ( Child.Name.ToLower() == "option" )
				{
					Option O = new Option( Child );
					ButtonElement B = new ButtonElement( NewPage );
					B.Text = O.Text;
					B.Symbol = O.Symbol != Symbols.None ? O.Symbol : Symbol;
					B.FontSize = FontSize;
					B.ButtonSize = ButtonSize;
					B.OnClick += delegate { OwnerPage.NavigateInput( String.IsNullOrEmpty(O.Url) ? MyUrl : O.Url, MyName, O.Value, MyMethod ); };
					MyButtons.Add( B );
				}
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
		/// As wide as the widest button, with a margin below each.
		/// </summary>
		public Size Measure( Graphics Canvas, int Wide, int High, bool IsPrinter )
		{
			MySize = Size.Empty;
			foreach ( ButtonElement B in MyButtons )
			{
				Size S = B.Measure( Canvas, Wide, High, IsPrinter );
				MySize = new Size( Math.Max( MySize.Width, S.Width ), MySize.Height + S.Height + Style.DefaultMargin );
			}
			return MySize;
		}

		public void Render( Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter )
		{
			MyBounds = new Rectangle( Center - FinalWide / 2 + Offset(FinalWide), PosY, MySize.Width, MySize.Height );

			foreach ( ButtonElement B in MyButtons )
			{
				B.Render( Canvas, ClipRectangle, MyBounds.Left + MySize.Width / 2, PosY, MySize.Width, IsPrinter );
				PosY += B.Size.Height + Style.DefaultMargin;
			}
		}

		/// <summary>
		/// The button pressed takes the press, and so the release too.
		/// </summary>
		public IMouseElement OnMouseDown( int X, int Y )
		{
			foreach ( ButtonElement B in MyButtons )
			{
				if ( B.OnMouseDown( X, Y ) != null )
				{
					return B;
				}
			}
			return null;
		}

		public void OnMouseUp( int X, int Y )
		{
		}
	}
}
