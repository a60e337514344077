/*
 * Implements a touch-screen text entry row built from an XML node: an optional caption, a white
 * text box with a caret, and a round submit button drawn only when a url is given. The constructor
 * reads the node's attributes and any value the page already holds under the field's name. Measure
 * sizes the label, box and button to fit the available width. Render draws them and records the
 * on-screen bounds, which the mouse handlers reuse to rebuild the same rectangles. Key and
 * command-key handlers edit the value around a caret index kept between zero and the value length,
 * and submission checks the required and minimum-length rules before either alerting on the owner
 * page or passing name, value and method to the page's NavigateInput.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// The  input text element.
    /// </summary>
    internal class InputTextElement : IElement, IMouseElement, ITextInputElement
    {
        /// <summary>
        /// The  size.
        /// </summary>
        private Size MySize;

        /// <summary>
        /// The  my text.
        /// </summary>
        private string MyText = null;

        /// <summary>
        /// The  name.
        /// </summary>
        private string MyName = null;

        /// <summary>
        /// The  url.
        /// </summary>
        private string MyUrl = null;

        /// <summary>
        /// The  value.
        /// </summary>
        private string MyValue = "";

        /// <summary>
        /// Gets or sets the error.
        /// </summary>
        /// <value>The error.</value>
        public string Error { get; set; }

        /// <summary>
        /// The  my align.
        /// </summary>
        private AlignTypes MyAlign = AlignTypes.Center;

        /// <summary>
        /// The  my font size.
        /// </summary>
        private FontSizes MyFontSize = FontSizes.Default;

        /// <summary>
        /// Gets or sets the length of the min.
        /// </summary>
        /// <value>The length of the min.</value>
        public int MinLength { get; set; }

        /// <summary>
        /// The  my button size.
        /// </summary>
        private ButtonSizes MyButtonSize = ButtonSizes.Default;

        /// <summary>
        /// The  owner page.
        /// </summary>
        private PageViewer OwnerPage;

        /// <summary>
        /// The  my symbol.
        /// </summary>
        private Symbols MySymbol = Symbols.ArrowDown;

        /// <summary>
        /// The  my method.
        /// </summary>
        private InputMethods MyMethod;

        /// <summary>
        /// The  my bounds.
        /// </summary>
        private Rectangle MyBounds;

        /// <summary>
        /// The  button size.
        /// </summary>
        private Size ButtonSize;

        /// <summary>
        /// The  text box size.
        /// </summary>
        private Size TextBoxSize;

        /// <summary>
        /// The  label size.
        /// </summary>
        private Size LabelSize;

        /// <summary>
        /// The  my position.
        /// </summary>
        private int MyPos = 0;

        /// <summary>
        /// The  enter press.
        /// </summary>
        private bool EnterPress = false;

        /// <summary>
        /// The  my required.
        /// </summary>
        private bool MyRequired = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="InputTextElement"/> class.
        /// </summary>
        /// <param name="NewPage">The New page.</param>
        /// <param name="NewNode">The New node.</param>
        public InputTextElement(PageViewer NewPage, XmlNode NewNode)
        {
            // The owner page is kept for the alerts and the navigation that Enter triggers later.
            OwnerPage = NewPage;
            // The caption is the node's trimmed inner text; when it is empty, Measure gives the
            // label zero size and Render draws no caption.
            MyText = NewNode.InnerText;
            if (MyText != null)
                MyText = MyText.Trim();

            // The name keys the lookup of a value the page has already stored for this field, and
            // it is also sent on submission. Any exception from the lookup or the string cast is
            // swallowed and leaves the value empty.
            if (NewNode.Attributes["name"] != null)
            {
                try
                {
                    MyName = NewNode.Attributes["name"].Value;
                    string oldvalue = (string)NewPage.GetInputValue(MyName);
                    if (oldvalue != null)
                    {
                        MyValue = oldvalue;
                        // The caret is placed at the end of the restored value, so typing appends
                        // to it.
                        MyPos = MyValue.Length;
                    }
                }
                catch { }
            }

            if (NewNode.Attributes["error"] != null)
            {
                Error = NewNode.Attributes["error"].Value;
            }

            // Each enum attribute is parsed case-insensitively; an unknown name throws, the
            // exception is swallowed, and the field keeps its default (for the method, the enum's
            // zero value).
            if (NewNode.Attributes["method"] != null)
            {
                try
                {
                    MyMethod = (InputMethods)Enum.Parse(typeof(InputMethods), NewNode.Attributes["method"].Value, true);
                }
                catch { }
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


            if (NewNode.Attributes["url"] != null)
            {
                MyUrl = NewNode.Attributes["url"].Value;
            }

            // This is read after the name lookup, so a value attribute overrides any value
            // restored from the page, and the caret again goes to the end.
            if (NewNode.Attributes["value"] != null)
            {
                MyValue = NewNode.Attributes["value"].Value;
                MyPos = MyValue.Length;
            }

            if (NewNode.Attributes["minlength"] != null)
            {
                MinLength = Tools.ToInt(NewNode.Attributes["minlength"].Value);
            }

            if (NewNode.Attributes["required"] != null)
            {
                // The text is lower-cased before the comparison, so "TRUE", "Yes" and "1" all make
                // the field required; any other text leaves it optional.
                string tmp = NewNode.Attributes["required"].Value.ToLower();
                MyRequired = (tmp == "true" || tmp == "yes" || tmp == "1");
            }

            if (NewNode.Attributes["buttonsize"] != null)
            {
                try
                {
                    MyButtonSize = (ButtonSizes)Enum.Parse(typeof(ButtonSizes), NewNode.Attributes["buttonsize"].Value, true);
                }
                catch { }
            }
            if (NewNode.Attributes["symbol"] != null)
            {
                try
                {
                    MySymbol = (Symbols)Enum.Parse(typeof(Symbols), NewNode.Attributes["symbol"].Value, true);                    
                }
                catch { }
            }
        }

        /// <summary>
        /// Gets or sets the method.
        /// </summary>
        /// <value>The method.</value>
        public InputMethods Method
        {
            get { return MyMethod; }
            set { MyMethod = value; }
        }

        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        /// <value>The size of the font.</value>
        public FontSizes FontSize
        {
            get { return MyFontSize; }
            set { MyFontSize = value; }
        }

        #region IElement Members

        /// <summary>
        /// Gets the align.
        /// </summary>
        /// <value>The align.</value>
        public AlignTypes Align
        {
            get { return MyAlign; }
        }

        /// <summary>
        /// Offsets the specified final wide.
        /// </summary>
        /// <param name="FinalWide">The final wide.</param>
        /// <returns></returns>
        private int Offset(int FinalWide)
        {
            // Returns the horizontal offset of the row inside the column width. Example: FinalWide
            // 400 and a width of 300 give 50 for Center, 100 for Right, and 0 for any other
            // alignment.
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
        /// Gets the size.
        /// </summary>
        /// <value>The size.</value>
        public Size Size
        {
            get { return MySize; }
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Renders the specified canvas.
        /// </summary>
        /// <param name="Canvas">The canvas.</param>
        /// <param name="ClipRectangle">The clip rectangle.</param>
        /// <param name="Center">The center.</param>
        /// <param name="PosY">The pos Y.</param>
        /// <param name="FinalWide">The final wide.</param>
        /// <param name="IsPrinter">if set to <c>true</c> [is printer].</param>
        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            float FontHeight = TextArt.GetFontHeight(FontSize);
            // The row's left edge is the column's left edge (Center minus half of FinalWide) plus
            // the alignment offset. It uses the sizes from the last Measure, so Measure must run
            // before Render.
            int X = Center - FinalWide / 2 + Offset(FinalWide);
            Art.FillRoundRectangle(Canvas, Style.MenuBrush, new Rectangle(X, PosY, MySize.Width, MySize.Height), Style.DefaultRoundingAmount);
            // The label, text box and button are each centred vertically within the row height,
            // and the box follows the label after one margin.
            Rectangle rcLabel = new Rectangle(X + Style.DefaultMargin, PosY + (MySize.Height - LabelSize.Height) / 2,
                LabelSize.Width, LabelSize.Height);
            Rectangle rcText = new Rectangle(rcLabel.Right + Style.DefaultMargin, PosY + (MySize.Height - TextBoxSize.Height) / 2,
                TextBoxSize.Width, TextBoxSize.Height);
            // Without a caption, the box moves to the row's left margin, which matches the two
            // margins Measure drops in that case.
            if (String.IsNullOrEmpty(MyText))
            {
                rcText = new Rectangle(X + Style.DefaultMargin, PosY + (MySize.Height - TextBoxSize.Height) / 2,
                TextBoxSize.Width, TextBoxSize.Height);

            }
            else
            {
                Art.DrawTextInMiddle(Canvas, MyText, FontHeight, Style.TextBrush, rcLabel);
            }

            // The button rectangle follows the text box after one margin; it is computed in every
            // case but painted only when a url is set.
            Rectangle rcButton = new Rectangle(rcText.Right + Style.DefaultMargin, PosY + (MySize.Height - ButtonSize.Height) / 2,
                ButtonSize.Width, ButtonSize.Height);
            Art.FillRoundRectangle(Canvas, Brushes.White, rcText, Style.DefaultRoundingAmount);
            Art.DrawRoundRectangle(Canvas, Art.ShadowPen, rcText, Style.DefaultRoundingAmount);
           
            if (!String.IsNullOrEmpty(MyUrl))
            {
                ButtonArt.DrawRoundButton(Canvas, rcButton, MySymbol, EnterPress);
            }

            // The current clip is saved, and drawing is then limited to the text box so that a
            // long value cannot paint outside it; the saved region is put back at the end.
            Region MyClip = Canvas.Clip;
            Canvas.SetClip(rcText);

            int TextPosX = rcText.Left + Style.DefaultMargin;
            int MyOfsetX = 0;
            if (!String.IsNullOrEmpty(MyValue))
            {
                Font textFont = Style.GetFont(FontHeight);
                // The value is split at the caret into the text before it and the text after it;
                // MyPos must stay within 0..Length or Substring throws.
                string s1 = MyValue.Substring(0, MyPos);
                string s2 = MyValue.Substring(MyPos);
                SizeF size1 = Canvas.MeasureString(s1, textFont, 10000, Art.SFormat);
                SizeF size2 = Canvas.MeasureString(s2, textFont, 10000, Art.SFormat);
                float MyHeight = Math.Max(size1.Height, size2.Height);

                // The caret's x position is two pixels past the measured width of the text before
                // it. If this passes the box's inner right edge, MyOfsetX becomes minus the
                // overflow, so the caret and the text before it slide left. Example: box left 100,
                // right 300, margin 5, and a width of 300 before the caret give TextPosX 407
                // against a limit of 295, so the offset is -112. The caret is then drawn at 295,
                // and the leading text starts at -7, where it is clipped.
                TextPosX = rcText.Left + Style.DefaultMargin + (int)size1.Width + 2;
                if (TextPosX > rcText.Right - Style.DefaultMargin)
                {
                    MyOfsetX = (rcText.Right - Style.DefaultMargin - TextPosX);
                }
                Canvas.DrawString(s1, textFont, Brushes.Black, rcText.Left + MyOfsetX + Style.DefaultMargin,
                    rcText.Top + (rcText.Height - MyHeight) / 2, Art.SFormat);
                // The text after the caret starts past the caret bar, which is half a margin wide,
                // plus three extra pixels.
                Canvas.DrawString(s2, textFont, Brushes.Black, TextPosX + MyOfsetX + Style.DefaultMargin / 2 + 3,
                    rcText.Top + (rcText.Height - MyHeight) / 2, Art.SFormat);

            }
            //draw cursor
            Rectangle rcCursor = new Rectangle(TextPosX + MyOfsetX, rcText.Top + Style.DefaultMargin,
                    Style.DefaultMargin / 2, rcText.Height - Style.DefaultMargin - Style.DefaultMargin);
            // The caret is drawn even when the value is empty; in that case it sits one margin
            // inside the box's left edge.
            Art.FillRoundRectangle(Canvas, Style.GetForeBrush(rcCursor), rcCursor, 0.4f);

            Canvas.Clip = MyClip;
            MyClip.Dispose();
            // The bounds are recorded only here, so the mouse handlers hit-test against where the
            // row was last drawn; before the first Render they are an empty rectangle.
            MyBounds = new Rectangle(X, PosY, Size.Width, Size.Height);
        }

        /// <summary>
        /// Measures the specified canvas.
        /// </summary>
        /// <param name="Canvas">The canvas.</param>
        /// <param name="Wide">The wide.</param>
        /// <param name="High">The high.</param>
        /// <param name="IsPrinter">if set to <c>true</c> [is printer].</param>
        /// <returns></returns>
        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            // The button is square, with a side of twice the bar height times the scale factor
            // chosen by the buttonsize attribute.
            int ButtonSizeHeight = (int)((Style.DefaultBarHeight * 2) * ButtonArt.GetButtonScale(MyButtonSize));

            ButtonSize = new Size(ButtonSizeHeight, ButtonSizeHeight);
            float FontHeight = TextArt.GetFontHeight(FontSize);
            // The text box is 14 font heights wide and one font height plus two margins tall. The
            // label is 7 font heights wide and at least as tall as the button.
            TextBoxSize = new Size((int)(FontHeight * 14), (int)(FontHeight + Style.DefaultMargin * 2));

            LabelSize = new Size((int)(FontHeight * 7), (int)Math.Max(ButtonSizeHeight, FontHeight + Style.DefaultMargin * 2));
            if (String.IsNullOrEmpty(MyText))
                LabelSize = new Size(0,0); 
            //rescale things
            int TotalWidth = ButtonSize.Width + TextBoxSize.Width + LabelSize.Width;
            // TotalWidth counts no margins, and the test reserves room for the four margins added
            // below, so the scaled row fits within Wide. Example: Wide 400, margin 5 and a total
            // of 500 give a ratio of 380/500 = 0.76. The button shrinks in both dimensions, while
            // the box and the label shrink only in width.
            if (TotalWidth > Wide - (Style.DefaultMargin * 4))
            {
                float scaleratio = (float)(Wide - (Style.DefaultMargin*4)) / TotalWidth;
                ButtonSize = new Size((int)(ButtonSize.Width * scaleratio), (int)(ButtonSize.Height * scaleratio));
                TextBoxSize = new Size((int)(TextBoxSize.Width * scaleratio), TextBoxSize.Height);
                LabelSize = new Size((int)(LabelSize.Width * scaleratio), LabelSize.Height);
            }
            // The height is two margins plus the taller of the button and the label; the text box
            // height does not enter this calculation.
            MySize =  new Size(Style.DefaultMargin * 4 + ButtonSize.Width + TextBoxSize.Width + LabelSize.Width,
                Style.DefaultMargin * 2 + Math.Max(ButtonSize.Height, LabelSize.Height));

            // Without a caption, the label has zero width, and two of the four margins are removed
            // from the width.
            if (String.IsNullOrEmpty(MyText))
                MySize.Width -= (Style.DefaultMargin*2);

            return MySize;
        }

        #endregion

        /// <summary>
        /// Gets the bounds.
        /// </summary>
        /// <value>The bounds.</value>
        public Rectangle Bounds
        {
            get { return MyBounds; }
        }

        #region IMouseElement Members

        
        /// <summary>
        /// Called when [mouse down].
        /// </summary>
        /// <param name="X">The X.</param>
        /// <param name="Y">The Y.</param>
        /// <returns></returns>
        public IMouseElement OnMouseDown(int X, int Y)
        {
            // This rebuilds Render's rectangles from the recorded bounds. It must stay in step
            // with Render's layout, or taps will be tested against the wrong area.
            Rectangle rcLabel = new Rectangle(MyBounds.Left + Style.DefaultMargin, MyBounds.Top + (MySize.Height - LabelSize.Height) / 2,
                LabelSize.Width, LabelSize.Height);
            Rectangle rcText = new Rectangle(rcLabel.Right + Style.DefaultMargin, MyBounds.Top + (MySize.Height - TextBoxSize.Height) / 2,
                TextBoxSize.Width, TextBoxSize.Height);
            // With no label the text box starts after the left margin, as Render draws it.
            if (String.IsNullOrEmpty(MyText)) { rcText.X = MyBounds.Left + Style.DefaultMargin; }
            Rectangle rcButton = new Rectangle(rcText.Right + Style.DefaultMargin, MyBounds.Top + (MySize.Height - ButtonSize.Height) / 2,
                ButtonSize.Width, ButtonSize.Height);

            // A press is recorded only when a url exists and the tap lands inside the button. The
            // method returns this in every case.
            if (!String.IsNullOrEmpty(MyUrl))
            {
                if (rcButton.Contains(X, Y))
                {
                    Sounds.Play(SoundEvents.MouseDown);
                    EnterPress = true;
                }
            }
            return this;
        }

        /// <summary>
        /// Called when [mouse up].
        /// </summary>
        /// <param name="X">The X.</param>
        /// <param name="Y">The Y.</param>
        public void OnMouseUp(int X, int Y)
        {
            // The flag is cleared first, so each press is handled once; releasing outside the
            // button drops the press without submitting.
            if (EnterPress)
            {
                EnterPress = false;

                Rectangle rcLabel = new Rectangle(MyBounds.Left + Style.DefaultMargin, MyBounds.Top + (MySize.Height - LabelSize.Height) / 2,
                    LabelSize.Width, LabelSize.Height);
                Rectangle rcText = new Rectangle(rcLabel.Right + Style.DefaultMargin, MyBounds.Top + (MySize.Height - TextBoxSize.Height) / 2,
                    TextBoxSize.Width, TextBoxSize.Height);
                if (String.IsNullOrEmpty(MyText)) { rcText.X = MyBounds.Left + Style.DefaultMargin; }
                Rectangle rcButton = new Rectangle(rcText.Right + Style.DefaultMargin, MyBounds.Top + (MySize.Height - ButtonSize.Height) / 2,
                    ButtonSize.Width, ButtonSize.Height);

                if (rcButton.Contains(X, Y))
                {
                    Sounds.Play(SoundEvents.MouseUp);
                    Enter();
                }
            }
        }

        /// <summary>
        /// Enters this instance.
        /// </summary>
        private void Enter()
        {
            // Without a url, submission does nothing, and that includes the Enter key.
            if (!String.IsNullOrEmpty(MyUrl))
            {
                // Both checks use the trimmed value, so whitespace alone counts as empty, and the
                // minimum length is enforced only when the field is required. A non-empty error
                // attribute replaces both localized messages, and MinLength is passed as the
                // message argument.
                if (MyRequired && String.IsNullOrEmpty(MyValue.Trim()))
                {
                    if (String.IsNullOrEmpty(Error))
                    {
                        OwnerPage.ShowAlert(IconElement.Warning, Language.Get("RequiredValue",MinLength));
                    }
                    else
                    {
                        OwnerPage.ShowAlert(IconElement.Warning, Error);
                    }
                }
                else if (MyRequired && MyValue.Trim().Length < MinLength)
                {
                    if (String.IsNullOrEmpty(Error))
                    {
                        OwnerPage.ShowAlert(IconElement.Warning, Language.Get("RequiredLength", MinLength));
                    }
                    else
                    {
                        OwnerPage.ShowAlert(IconElement.Warning, Error);
                    }

                }
                else
                {
                    // The value is sent untrimmed, together with the name and the method parsed
                    // from the node.
                    OwnerPage.NavigateInput(MyUrl, MyName, MyValue, MyMethod);
                }
            }
        }

        #endregion

        #region ITextInputElement Members

        /// <summary>
        /// Called when [key press].
        /// </summary>
        /// <param name="NewChar">The New char.</param>
        public void OnKeyPress(char NewChar)
        {
            // The value is split at the caret before the switch; every branch keeps MyPos within
            // 0..Length.
            string s1 = MyValue.Substring(0, MyPos);
            string s2 = MyValue.Substring(MyPos);
            switch (NewChar)
            {
                // Backspace (char 8) removes the character before the caret and moves the caret
                // back one place; at position zero it does nothing.
                case (char)(Keys.Back):
                    if (MyPos > 0)
                    {
                        MyValue = s1.Substring(0, s1.Length - 1) + s2;
                        MyPos--;
                    }
                    break;
                // The Enter key (char 13) runs the same submission as releasing the button.
                case (char)(Keys.Enter):
                    Enter();
                    break;
                // Every other character is inserted at the caret, and the caret then advances by
                // one.
                default:
                    MyValue = s1 + NewChar + s2;
                    MyPos++;
                    break;
            }
        }

        /// <summary>
        /// Called when [CMD key press].
        /// </summary>
        /// <param name="NewCmdKey">The New CMD key.</param>
        public void OnCmdKeyPress(Keys NewCmdKey)
        {
            // Navigation keys only move the caret: Left and Right stop at 0 and Length, and Home
            // and End jump to those ends.
            switch (NewCmdKey)
            {
                case Keys.Left:
                    if (MyPos > 0)
                    {
                        MyPos--;
                    }
                    break;
                case Keys.Right:
                    if (MyPos < MyValue.Length)
                    {
                        MyPos++;
                    }
                    break;
                case Keys.Home:
                    MyPos = 0;
                    break;
                case Keys.End:
                    MyPos = MyValue.Length;
                    break;

                // Delete removes the character after the caret and leaves the caret in place; at
                // the end of the value it does nothing.
                case Keys.Delete:
                    if (MyPos < MyValue.Length)
                    {
                        string s1 = MyValue.Substring(0, MyPos);
                        string s2 = MyValue.Substring(MyPos);
                        MyValue = s1 + s2.Substring(1);
                    }
                    break;
                // Up is ignored, like any key not listed here.
                case Keys.Up:
                    break;
            }
        }
        #endregion
    }

}
