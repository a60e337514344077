using System;
using System.Drawing;
using System.Xml;
using System.Windows.Forms;
using WMPLib;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
	/// <summary>
	/// Contains coordinates of the InputParagraphElement
	/// </summary>
	internal class InputParagraphElement : IElement, IMouseElement, ITextInputElement
	{
		private Size MySize;
		private Rectangle MyBounds;
		// The page that contains this element
		PageViewer OwnerPage;
		// The name of the input on the page
		string MyName = null;
		// The text of the inputted text
		string MyValue = "";
		// The text of button/link		
		string MyText = null;
		// The url of button/link		
		string MyUrl = null;
		// The align of button/link		
		AlignTypes MyAlign = AlignTypes.Center;
		// The fontsize of button/link
		FontSizes MyFontSize = FontSizes.Default;
		// The buttonsize of button/link
		ButtonSizes MyButtonSize = ButtonSizes.Default;
		// How to sent data
		InputMethods MyMethod;
		// The icon of button/link
		Symbols MySymbol = Symbols.ArrowRight;
		// The position of cursor in text
		int MyPos = 0;
		// The rendered size of button
		Size ButtonSize;
		// The rendered size of textbox
		Size TextBoxSize;
		// The rendered size of label
		Size LabelSize;
		// The number of visible lines in the textbox
		int MyLines = 4;
		// The line number of scrollbar position
		int MyTopLine = 0;
		// Are we currently pressing the button
		bool EnterPress = false;
		// Is the text required?
		bool MyRequired = false;

		/// <summary>
		/// Make a new inputed paragraph
		/// </summary>
		/// <param name="NewPage">The page we are on</param>
		/// <param name="NewNode">The data containing the paragraph</param>
		public InputParagraphElement(PageViewer NewPage, XmlNode NewNode)
		{
			OwnerPage = NewPage;

			// Set the desired or default text
			MyText = NewNode.InnerText;
			if (MyText != null)
				MyText = MyText.Trim();

			// Get the text preset from a form post
			if (NewNode.Attributes["name"] != null)
				try
				{
					MyName = NewNode.Attributes["name"].Value;
					// Did we have a value from a previous submission?
					string Val = (string)NewPage.GetInputValue(MyName);
					if (Val != null)
					{
						// Put it in
						MyValue = Val;
						MyPos = MyValue.Length;
					}
				}
				catch
				{
					// No name attribute
				}

			// Get how this input is being sent
			if (NewNode.Attributes["method"] != null)
				try
				{
					MyMethod = (InputMethods)Enum.Parse(typeof(InputMethods), NewNode.Attributes["method"].Value, true);
				} catch 
				{
					// Not a valid method, ignore
				}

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

			// Get the url
			if (NewNode.Attributes["url"] != null)
			{
				MyUrl = NewNode.Attributes["url"].Value;
			}

			// Are we required?
			if (NewNode.Attributes["required"] != null)
			{
				string ReqVal = NewNode.Attributes["required"].Value.ToLower();
				MyRequired = (ReqVal == "true" || ReqVal == "yes" || ReqVal ==  "1");
			}

			// Get the lines
			if (NewNode.Attributes["lines"] != null)
			{
				MyLines = Tools.ToInt(NewNode.Attributes["lines"].Value);
				if (MyLines < 1)
					MyLines = 1;
				if (MyLines > 100)
					MyLines = 100;
			}

			// Get the buttonsize
			if (NewNode.Attributes["buttonsize"] != null)
				try
				{
					MyButtonSize = (ButtonSizes)Enum.Parse(typeof(ButtonSizes), NewNode.Attributes["buttonsize"].Value, true);
				}
				catch
				{
					// Not a valid buttonsize, ignore
				}

			// Get the symbol
			if (NewNode.Attributes["symbol"] != null)
				try
				{
					MySymbol = (Symbols)Enum.Parse(typeof(Symbols), NewNode.Attributes["symbol"].Value, true);
				}
				catch
				{
					// Not a valid Symbol, ignore
				}

		}

		/// <summary>
		/// The form submit method
		/// </summary>
		public InputMethods Method
		{
			get
			{
				return MyMethod;
			}
			set
			{
				MyMethod = value;
			}
		}

		/// <summary>
		/// The fontsize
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

		// The stored alignment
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
			// The text is stored with a lone '\r' as the line separator (Enter inserts one), so
			// splitting on it yields one entry per visual line; an empty value still yields one
			// empty line.
			string[] Lines = MyValue.Split('\r');

			// Measure the current position of the caret in the text
			int CurrentLine = 0;
			int Count = 0;
			int CurrentLineStart = 0;
			
			if (MyValue.Length > 0)
			{
				// Get the current caret line
				for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
				{
					CurrentLineStart = Count;
					// A line owns its characters plus the separator after it, so a caret sitting
					// just after the last character of a line (before the '\r') still counts as on
					// that line. Example: "ab\rcd" with MyPos 2 is line 0, MyPos 3 is line 1.
					if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
						break;
					Count += Lines[LineIndex].Length + 1;
					CurrentLine++;
				}
			}

			// Make sure it's visible vertically
			if (MyTopLine + CurrentLine > MyLines - 1)
				MyTopLine = (MyLines - 1) - CurrentLine;
			// Scrolls back up when the caret moves above the first visible row, keeping MyTopLine
			// + CurrentLine >= 0.
			if (MyTopLine + CurrentLine < 0)
				MyTopLine = 0 - CurrentLine;

			// Get the fontheight
			float Height = TextArt.GetFontHeight(FontSize);

			// Get the left
			int Left = (Center - FinalWide / 2) + Offset(FinalWide);

			// Draw the back
			Art.FillRoundRectangle(Canvas, Style.MenuBrush, new Rectangle(Left, PosY, MySize.Width, MySize.Height), Style.DefaultRoundingAmount);

			// Calculate the parts rectangles
			Rectangle LabelArea = new Rectangle(
				Left + Style.DefaultMargin, 
				PosY + ((Math.Max(LabelSize.Height, ButtonSize.Height) + Style.DefaultMargin * 2 - LabelSize.Height) / 2), 
				LabelSize.Width, 
				LabelSize.Height);
			// The textbox is vertically centred in the whole element, while label and button are
			// centred only in the height of the taller of the two plus margins; OnMouseDown and
			// OnMouseUp repeat this layout and must stay in step with it.
			Rectangle TextBoxArea = new Rectangle(
				LabelArea.Right + Style.DefaultMargin, 
				PosY + ((MySize.Height - TextBoxSize.Height) / 2), 
				TextBoxSize.Width, 
				TextBoxSize.Height);
			Rectangle ButtonArea = new Rectangle(
				TextBoxArea.Right + Style.DefaultMargin, 
				PosY + ((Math.Max(LabelSize.Height, ButtonSize.Height) + Style.DefaultMargin * 2 - ButtonSize.Height) / 2), 
				ButtonSize.Width, 
				ButtonSize.Height);

			// Draw the description
			Art.DrawTextInMiddle(Canvas, MyText, Height, Style.TextBrush, LabelArea);

			// Draw the textbox
			Art.FillRoundRectangle(Canvas, Brushes.White, TextBoxArea, Style.DefaultRoundingAmount);

			// Draw the textbox border
			Art.DrawRoundRectangle(Canvas, Art.ShadowPen, TextBoxArea, Style.DefaultRoundingAmount);
			
			// Draw the OK button
			if (!String.IsNullOrEmpty(MyUrl))
				ButtonArt.DrawRoundButton(Canvas, ButtonArea, MySymbol, EnterPress);

			// Save old clip
			Region OldRegion = Canvas.Clip;

			// Clip to the textbox
   			Canvas.SetClip(TextBoxArea);

			// Display the text
			int StartRenderX = (TextBoxArea.Left + Style.DefaultMargin);
			// Negative shift that scrolls the text left once the caret would pass the right edge
			// of the textbox; every line gets the same shift so columns stay aligned.
			int MarginLeft = 0;

			// Make sure the text fits horizontally also
			if (!String.IsNullOrEmpty(MyValue))
			{
				// Get a font
				Font TextFont = Style.GetFont(Height);

				// Split up the caret position
				string StringCut1 = Lines[CurrentLine].Substring(0, MyPos - CurrentLineStart);
				// MyPos - CurrentLineStart is the caret column; it relies on MyPos lying within
				// the current line, which the caret-line search above guarantees.
				string StringCut2 = Lines[CurrentLine].Substring(MyPos - CurrentLineStart);

				// Get the width and height
				SizeF StringWide1 = Canvas.MeasureString(StringCut1, TextFont, 10000, Art.SFormat);
				SizeF StringWide2 = Canvas.MeasureString(StringCut2, TextFont, 10000, Art.SFormat);
				float StringHeight = Math.Max(StringWide1.Height, StringWide2.Height);

				// The caret is drawn right after the measured width of the text before it; the
				// text after the caret is drawn just beyond the caret so the two do not overlap.
				StartRenderX = (TextBoxArea.Left + Style.DefaultMargin) + (int)StringWide1.Width + 2;

				if (StartRenderX > TextBoxArea.Right - Style.DefaultMargin)
					MarginLeft = (TextBoxArea.Right - Style.DefaultMargin) - StartRenderX;

				// Display the text
				for (int Count2 = 0; Count2 < Lines.Length; Count2++)
				{
					// Should we draw the cursor?
					if (Count2 == CurrentLine)
					{
						// Draw the text
						Canvas.DrawString(StringCut1, TextFont, Brushes.Black, TextBoxArea.Left + MarginLeft + Style.DefaultMargin, TextBoxArea.Top + Style.DefaultMargin + (Height * (Count2 + MyTopLine)), Art.SFormat);

						// Display the text after the cursor
						Canvas.DrawString(StringCut2, TextFont, Brushes.Black, StartRenderX + MarginLeft + Style.DefaultMargin / 2 + 3, TextBoxArea.Top + Style.DefaultMargin + (Height * (Count2 + MyTopLine)), Art.SFormat);
					}
					else
					{
						// Nope, display regular line
						Canvas.DrawString(Lines[Count2], TextFont, Brushes.Black, TextBoxArea.Left + MarginLeft + Style.DefaultMargin, TextBoxArea.Top + Style.DefaultMargin + (Height * (Count2 + MyTopLine)), Art.SFormat);
					}
				}
			}
			
			// Draw the cursor
			Rectangle TextCursor = new Rectangle(StartRenderX + MarginLeft, TextBoxArea.Top + Style.DefaultMargin + (int)(Height * (CurrentLine + MyTopLine)), Style.DefaultMargin / 2, (int)Height);
			// The caret is drawn even when the value is empty, at the left edge of the first row.
			Art.FillRoundRectangle(Canvas, Style.GetForeBrush(TextCursor), TextCursor, 0.4F);

			// Restore clip
			Canvas.Clip = OldRegion;
			OldRegion.Dispose();

			// Save this area so we know if we pressed it
			MyBounds = new Rectangle(Left, PosY, Size.Width, Size.Height);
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
			// Calculate the button size
			ButtonSize = new Size((int)(Style.DefaultBarHeight * 2 * ButtonArt.GetButtonScale(MyButtonSize)), (int)(Style.DefaultBarHeight * 2 * ButtonArt.GetButtonScale(MyButtonSize)));

			// Get the fontheight
			float Height = TextArt.GetFontHeight(FontSize);

			// Calculate the textbox size
			TextBoxSize = new Size((int) (Height * 14), (int) ((Height * MyLines) + (Style.DefaultMargin * 2)));

			// Calculate the label size
			LabelSize = new Size ((int) (Height * 7), (int) Math.Max(ButtonSize.Height, Height + Style.DefaultMargin * 2));

			// Calculate the final size of this element
			int x = ButtonSize.Width + 	TextBoxSize.Width + LabelSize.Width;
			// When label, textbox and button do not fit in the width left after the four margins,
			// their widths shrink by one common factor. Example: Wide 500, margins 5, x 600 gives
			// shrink 480/600 = 0.8. Heights of textbox and label are kept; the button keeps its
			// aspect.
			if (x > Wide - Style.DefaultMargin * 4)
			{
				float shrink = (Wide - Style.DefaultMargin * 4) / (float)x;
				ButtonSize = new Size ((int)(ButtonSize.Width * shrink), (int)(ButtonSize.Height * shrink));
				TextBoxSize = new Size ((int)(TextBoxSize.Width * shrink), TextBoxSize.Height);
				LabelSize = new Size ((int)(LabelSize.Width * shrink), LabelSize.Height);
			}

			// Four horizontal margins: left, two gaps and right. Height is the tallest part plus
			// top and bottom margins.
			MySize = new Size(Style.DefaultMargin * 4 + ButtonSize.Width + 	TextBoxSize.Width + LabelSize.Width, Style.DefaultMargin * 2 + Math.Max(TextBoxSize.Height, Math.Max(ButtonSize.Height, LabelSize.Height)));

			// Return the size so our creator can stack us properly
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
			// Calculate the parts rectangles
			Rectangle LabelArea = new Rectangle(
				MyBounds.Left + Style.DefaultMargin, 
				MyBounds.Top + ((Math.Max(LabelSize.Height, ButtonSize.Height) + Style.DefaultMargin * 2 - LabelSize.Height) / 2), 
				LabelSize.Width, 
				LabelSize.Height);
			Rectangle TextBoxArea = new Rectangle(
				LabelArea.Right + Style.DefaultMargin, 
				MyBounds.Top + ((MySize.Height - TextBoxSize.Height) / 2), 
				TextBoxSize.Width, 
				TextBoxSize.Height);
			Rectangle ButtonArea = new Rectangle(
				TextBoxArea.Right + Style.DefaultMargin, 
				MyBounds.Top + ((Math.Max(LabelSize.Height, ButtonSize.Height) + Style.DefaultMargin * 2 - ButtonSize.Height) / 2), 
				ButtonSize.Width, 
				ButtonSize.Height);

			// Are we enclosed in an Url?
			if (!String.IsNullOrEmpty(MyUrl))
			{
				// Did we press the OK button?
				if (ButtonArea.Contains(X, Y))
				{
					// Play down sound
					Sounds.Play(SoundEvents.TouchDown);

					// All the way down
					EnterPress = true;
				}
			}

			// Always claims the touch, even outside the button, so the release comes back here and
			// EnterPress is cleared.
			return this;
		}

		/// <summary>
		/// Process a potential mouse release compatible for this element
		/// </summary>
		/// <param name="X">The mouse x coordinate</param>
		/// <param name="Y">The mouse y coordinate</param>
		public void OnMouseUp (int X, int Y)
		{
			// Submits only when both press and release land on the button; releasing elsewhere
			// just cancels the press.
			if (EnterPress)
			{
				EnterPress = false;

				Rectangle LabelArea = new Rectangle(
					MyBounds.Left + Style.DefaultMargin, 
					MyBounds.Top + ((Math.Max(LabelSize.Height, ButtonSize.Height) + Style.DefaultMargin * 2 - LabelSize.Height) / 2), 
					LabelSize.Width, 
					LabelSize.Height);
				Rectangle TextBoxArea = new Rectangle(
					LabelArea.Right + Style.DefaultMargin, 
					MyBounds.Top + ((MySize.Height - TextBoxSize.Height) / 2), 
					TextBoxSize.Width, 
					TextBoxSize.Height);
				Rectangle ButtonArea = new Rectangle(
					TextBoxArea.Right + Style.DefaultMargin, 
					MyBounds.Top + ((Math.Max(LabelSize.Height, ButtonSize.Height) + Style.DefaultMargin * 2 - ButtonSize.Height) / 2), 
					ButtonSize.Width, 
					ButtonSize.Height);

				// Are we still in the area?
				if (ButtonArea.Contains(X, Y))
				{
					// Play up soundeffect
					Sounds.Play(SoundEvents.TouchUp);

					// Enter the string
					Enter();
				}
			}
		}

		/// <summary>
		/// Send what we typed to kiosk, if we have an url
		/// </summary>
		void Enter()
		{
			// Without a url there is no button to press and nothing is sent.
			if (!String.IsNullOrEmpty(MyUrl))
			{
				// Do we have the text required and is it empty?
				if (MyRequired && String.IsNullOrEmpty(MyValue.Trim()))
				{
					// Yup, show warning
					OwnerPage.ShowAlert(IconElement.Warning, Language.Get("RequiredValue"));
				}
				else
				{
					// Send the data
					OwnerPage.NavigateInput(MyUrl, MyName, MyValue, MyMethod);
				}
			}
		}

		/// <summary>
		/// Handle input
		/// </summary>
		/// <param name="NewChar">Character pressed</param>
		public void OnKeyPress (char NewChar)
		{
			// Should we delete a char?
			switch (NewChar)
			{
				case (char)8: // Backspace
				{
					// Move it back
					string before = MyValue.Substring(0, MyPos);
					string after = MyValue.Substring(MyPos);
					if (MyPos > 0)
					{
						// Backspace at the start of the text does nothing.
						MyValue = before.Substring(0, before.Length - 1) + after;
						MyPos--;
					}
					break;
				}
				case (char)13: // Enter
				{
					string before = MyValue.Substring(0, MyPos);
					string after = MyValue.Substring(MyPos);
					// Enter adds a line break instead of submitting; submission only happens
					// through the button.
					MyValue = before + '\r' + after;
					MyPos++;
					break;
				}
				default:
				{
					string before = MyValue.Substring(0, MyPos);
					string after = MyValue.Substring(MyPos);
					MyValue = before + NewChar + after;
					MyPos++;
					break;
				}
			}
		}

		/// <summary>
		/// Handle command key input
		/// </summary>
		/// <param name="NewCmdKey">Character pressed</param>
		public void OnCmdKeyPress (Keys NewCmdKey)
		{
			// Get the lines
			string[] Lines = null;
			// Get the start of the current line
			int CurrentLineStart = 0;
			// Get the text length
			int Count = 0;
			int CurrentLine = 0;
			int NewStringCut1Length = 0;
			int NewStringCut2Length = 0;

			switch (NewCmdKey)
			{
				// Up, Down, Home, End, PageUp and PageDown all find the caret line the same way as
				// Render.
				case Keys.Up: // Up cursor
				{
					Lines = MyValue.Split('\r');

					// Measure the current position of the caret in the text
					if (MyValue.Length > 0)
					{
						// Get the current caret line
						for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
						{
							CurrentLineStart = Count;
							if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
								break;
							Count += Lines[LineIndex].Length + 1;
							CurrentLine++;
						}
					}

					// Are we not already on the top line?
					if (CurrentLine > 0)
					{
						// What is the column we want to inherit (max number)?
						NewStringCut1Length = MyPos - CurrentLineStart; 
						NewStringCut2Length = NewStringCut1Length;

						// Make sure its not longer than the line above (Outlook/Excel behaviour)
						if (NewStringCut1Length > Lines[CurrentLine - 1].Length)
							NewStringCut2Length = Lines[CurrentLine - 1].Length;

						// Place the cursor
						MyPos = CurrentLineStart - (Lines[CurrentLine - 1].Length - NewStringCut2Length) - 1;
					}
					break;
				}
				case Keys.Down: // Down cursor
				{
					Lines = MyValue.Split('\r');

					// Measure the current position of the caret in the text
					if (MyValue.Length > 0)
					{
						// Get the current caret line
						for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
						{
							CurrentLineStart = Count;
							if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
								break;
							Count += Lines[LineIndex].Length + 1;
							CurrentLine++;
						}
					}
	
					// Are we not already on the bottom line?
					if (CurrentLine < Lines.Length - 1)
					{
						// What is the column we want to inherit (max number)?
						NewStringCut1Length = MyPos - CurrentLineStart; 
						NewStringCut2Length = NewStringCut1Length;

						// Make sure its not longer than the line below (Outlook/Excel behaviour)
						if (NewStringCut1Length > Lines[CurrentLine + 1].Length)
							NewStringCut2Length = Lines[CurrentLine + 1].Length;

						// Place the cursor
						MyPos = CurrentLineStart + Lines[CurrentLine].Length + NewStringCut2Length + 1;
					}
					break;
				}
				case Keys.Left: // Left cursor
				{
					if (MyPos > 0)
						MyPos--;
					break;
				}
				case Keys.Right: // Right cursor
				{
					if (MyPos < MyValue.Length)
						MyPos++;
					break;
				}
				case Keys.Home: // Home key
				{
					Lines = MyValue.Split('\r');

					// Measure the current position of the caret in the text
					if (MyValue.Length > 0)
					{
						// Get the current caret line
						for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
						{
							CurrentLineStart = Count;
							if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
								break;
							Count += Lines[LineIndex].Length + 1;
							CurrentLine++;
						}
					}

					MyPos = CurrentLineStart;
					break;
				}
				case Keys.End: // End key
				{
					Lines = MyValue.Split('\r');
						
					// Measure the current position of the caret in the text
					if (MyValue.Length > 0)
					{
						// Get the current caret line
						for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
						{
							CurrentLineStart = Count;
							if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
								break;
							Count += Lines[LineIndex].Length + 1;
							CurrentLine++;
						}
					}

					// Places the caret before the line's '\r', not after it, so it stays on the
					// same line.
					MyPos = CurrentLineStart + Lines[CurrentLine].Length;
					break;
				}
				case Keys.PageUp: // Page up key
				{
					Lines = MyValue.Split('\r');

					// Measure the current position of the caret in the text
					if (MyValue.Length > 0)
					{
						// Get the current caret line
						for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
						{
							CurrentLineStart = Count;
							if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
								break;
							Count += Lines[LineIndex].Length + 1;
							CurrentLine++;
						}
					}

					// Calculate new line
					int MoveTo = CurrentLine - MyLines;
					if (MoveTo < 0)
						MoveTo = 0;

					if (MoveTo != CurrentLine)
					{
						// What is the column we want to inherit (max number)?
						NewStringCut1Length = MyPos - CurrentLineStart; 
						NewStringCut2Length = NewStringCut1Length;

						// Make sure its not longer than the target line (Outlook/Excel behaviour)
						if (NewStringCut1Length > Lines[MoveTo].Length)
							NewStringCut2Length = Lines[MoveTo].Length;

						// Place the cursor
						MyPos = CurrentLineStart - (Lines[MoveTo].Length - NewStringCut2Length) - 1;
						for (int Count2 = MoveTo + 1; Count2 < CurrentLine; Count2++)
							MyPos -= Lines[Count2].Length + 1;
					}
					break;
				}
				case Keys.PageDown: // Page down key
				{
					Lines = MyValue.Split('\r');

					// Measure the current position of the caret in the text
					if (MyValue.Length > 0)
					{
						// Get the current caret line
						for (int LineIndex = 0; LineIndex < Lines.Length; LineIndex++)
						{
							CurrentLineStart = Count;
							if (MyPos >= Count && MyPos < Count + Lines[LineIndex].Length + 1)
								break;
							Count += Lines[LineIndex].Length + 1;
							CurrentLine++;
						}
					}

					// Calculate new line
					int MoveTo = CurrentLine + MyLines;
					if (MoveTo > Lines.Length - 1)
						MoveTo = Lines.Length - 1;

					if (MoveTo != CurrentLine)
					{
						// What is the column we want to inherit (max number)?
						NewStringCut1Length = MyPos - CurrentLineStart; 
						NewStringCut2Length = NewStringCut1Length;

						// Make sure its not longer than the target line (Outlook/Excel behaviour)
						if (NewStringCut1Length > Lines[MoveTo].Length)
							NewStringCut2Length = Lines[MoveTo].Length;

						// Place the cursor
						MyPos = CurrentLineStart + NewStringCut2Length;
						for (int Count2 = CurrentLine; Count2 < MoveTo; Count2++)
							MyPos += Lines[Count2].Length + 1;
					}
					break;
				}
				case Keys.Delete: // Delete button
				{
					if (MyPos < MyValue.Length)
					{
						string before = MyValue.Substring(0, MyPos);
						string after = MyValue.Substring(MyPos);
						// Delete at the end of the text does nothing; the caret stays in place.
						MyValue = before + after.Substring(1);
					}
					break;
				}
			}
		}
	}
}
