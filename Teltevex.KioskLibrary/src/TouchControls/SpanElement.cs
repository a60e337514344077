using System;
using System.Collections;
using System.Drawing;
using System.Xml;
using Teltevex.Client.GUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// Contains coordinates of the SpanElement
	/// </summary>
	internal class SpanElement : IElement, ICellElement, IMouseElement
	{
		private Size MySize;
		private Rectangle MyBounds;
		// The list of subelements
		ArrayList Elements = new ArrayList();
		// The alignment of this element
		AlignTypes MyAlign = AlignTypes.Center;
		// Specified cell width
		string MyCellWidth = null;
		// The fontsize of this cell
		FontSizes MyFontSize = FontSizes.Default;
		// Is this inside a dark cell?
		bool MyDarkCell = false;
		// Is this mouse element being pressed?
		IMouseElement CurrentMouseElement = null;

		/// <summary>
		/// Make a new span
		/// </summary>
		public SpanElement(PageViewer NewPage, AlignTypes NewAlign)
		{
			MyAlign = NewAlign;
		}

		/// <summary>
		/// Make a new span
		/// </summary>
		/// <param name="NewPage">The page that we are on</param>
		/// <param name="NewNode">The node that has the span</param>
		public SpanElement(PageViewer NewPage, XmlNode NewNode, bool IsPrint)
		{
			// Load subelements
			if (IsPrint)
				PageViewer.LoadPrintElements(NewNode, Elements, NewPage, false);
			else
				PageViewer.LoadElements(NewNode, Elements, NewPage, false);

			// Get the alignment
			if (NewNode.Attributes["align"] != null)
				try
				{
					MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
				}
				catch
				{
					// Not a valid alignment, ignore
				}

			// Get the font size
			if (NewNode.Attributes["fontsize"] != null)
				try
				{
					MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true);
				}
				catch
				{
					// Not a valid fontsize, ignore
				}

			// Get the desired cell width
			if (NewNode.Attributes["cellwidth"] != null)
				MyCellWidth = NewNode.Attributes["cellwidth"].Value;
		}

		/// <summary>
		/// Is this inside a dark cell?
		/// </summary>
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
		
		/// <summary>
		/// The font size
		/// </summary>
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
		
		/// <summary>
		/// Desired cell width
		/// </summary>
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
		
		/// <summary>
		/// The alignment of this element
		/// </summary>
		public AlignTypes Align
		{
			get
			{
				return MyAlign;
			}
		}

		/// <summary>
		/// Return the desired offsetting
		/// </summary>
		/// <param name="FinalWide">Where we are drawing</param>
		/// <returns></returns>
		int Offset (int FinalWide)
		{
			switch (MyAlign)
			{
				case AlignTypes.Center:
					return (FinalWide - MySize.Width) / 2;
				case AlignTypes.Right:
					return (FinalWide - MySize.Width);
				default:
					return 0;
			}
		}

		/// <summary>
		/// The size of this element
		/// </summary>
		public Size Size
		{
			get
			{
				return MySize;
			}
		}

		/// <summary>
		/// Dispose of this element
		/// </summary>
		public void Dispose ()
		{
			for (int Count = 0; Count < Elements.Count; Count++)
			{
				((IElement) Elements[Count]).Dispose();
			}
		}

		/// <summary>
		/// Draw this element
		/// </summary>
		/// <param name="Canvas">The canvas to draw on</param>
		/// <param name="ClipRectangle">Where we can draw right now</param>
		/// <param name="Center">True center of page</param>
		/// <param name="PosY">Vertical location to draw this element</param>
		/// <param name="FinalWide">Where we are drawing</param>
		/// <param name="IsPrinter">Are we drawing for a printer?</param>
		public void Render (Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
		{
			int Left = (Center - FinalWide / 2) + Offset(FinalWide);

			// Save this area so we know if we pressed it
			MyBounds = new Rectangle(Left, PosY, Size.Width, Size.Height);

			// Render our children
			IElement Element;
			// Children are drawn in list order, each placed directly below the previous one using
			// the size from the last Measure, so Measure must run first.
			for (int Count = 0; Count < Elements.Count; Count++)
			{
				Element = (IElement) Elements[Count];
				Element.Render(Canvas, ClipRectangle, Center, PosY, FinalWide, IsPrinter);
				PosY += Element.Size.Height;
			}
		}

		/// <summary>
		/// Calculate how much room this element wants to occupy
		/// </summary>
		/// <param name="Canvas">The canvas to draw on</param>
		/// <param name="Wide">Maximum width we can use</param>
		/// <param name="High">Maximum height we can use</param>
		/// <param name="IsPrinter">Are we drawing for a printer?</param>
		/// <returns></returns>
		public Size Measure (Graphics Canvas, int Wide, int High, bool IsPrinter)
		{
			IElement Element;
			Size TempSize;

			int Width = 0;
			int Height = 0;

			// Measure the elements
			for (int Count = 0; Count < Elements.Count; Count++)
			{
				// Children left on the default font size take the span's font size; a child that
				// already set its own size keeps it.
				Element = (IElement) Elements[Count];
				// Get the size of this element
				if (Element is ITextElement)
					if (((ITextElement)Element).FontSize == FontSizes.Default)
						((ITextElement)Element).FontSize = this.FontSize;
				// Width is the widest child and height the sum of all child heights; with no
				// children the span measures 0 by 0.
				TempSize = Element.Measure(Canvas, Wide, High, IsPrinter);
				// Wider?
				if (Width < TempSize.Width)
					Width = TempSize.Width; // max
				// Add our height on
				Height += TempSize.Height;
			}

			// Return the size so our creator can stack us properly
			MySize = new Size(Width, Height);
			return MySize;
		}

		/// <summary>
		/// The area this element occupies on the screen in physical pixels
		/// </summary>
		public Rectangle Bounds
		{
			get
			{
				return MyBounds;
			}
		}

		/// <summary>
		/// Create a mouse element at the coordinates, save coordinate changes and return a reference
		/// </summary>
		/// <param name="X">The mouse x coordinate</param>
		/// <param name="Y">The mouse y coordinate</param>
		/// <returns>Return a handle we will give back in MouseUp, or null if we are not interested</returns>
		public IMouseElement OnMouseDown (int X, int Y)
		{
			// Clear current element
			CurrentMouseElement = null;
			// Check the subelements
			IMouseElement MyElement;
			// The first child under the touch that accepts it wins; a child that returns null lets
			// later overlapping children try.
			for (int Count = 0; Count < Elements.Count; Count++)
			{
				// Is it a mouse element?
				if (Elements[Count] is IMouseElement)
				{
					// Cast it
					MyElement = (IMouseElement)Elements[Count];
					// Pass it on to the child under the touch
					if (MyElement.Bounds.Contains(X, Y))
					{
						// Again
						CurrentMouseElement = MyElement.OnMouseDown(X, Y);
						// Yes, want this?
						if (CurrentMouseElement != null)
							return CurrentMouseElement;			  
					}

				}
			}

			// Not interested
			return null;
		}

		/// <summary>
		/// Process a potential mouse release compatible for this element
		/// </summary>
		/// <param name="X">The mouse x coordinate</param>
		/// <param name="Y">The mouse y coordinate</param>
		public void OnMouseUp (int X, int Y)
		{
			// Do we have one that someone returned?
			if (CurrentMouseElement != null)
			{
				// Yes, send it!
				CurrentMouseElement.OnMouseUp(X, Y);
				// Cleared after the release so a later release without a press does not reach the
				// old child.
				CurrentMouseElement = null;
			}
		}
	}
}
