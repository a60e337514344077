/*
 * Shows, as one line of text, the date and time taken when the element is built. The constructor
 * formats that text once and reads alignment, font size and cell width from the XML node's
 * attributes. Measure sizes the text with the chosen font and stores the result in MySize. Render
 * then uses that stored width to place the text inside the width it is given, so Measure has to
 * run before Render.
 */
using System;
using System.Drawing;
using System.Xml;
using Teltevex.Client;
using Style = Teltevex.Client.TouchGUI.Style;

namespace Teltevex.KioskLibrary.TouchControls
{
    class DateTimeElement : IElement, ITextElement, ICellElement
    {
        private string MyText = null;

        private Size MySize;

        private AlignTypes MyAlign = AlignTypes.Center;

        private Brush MyTextBrush = Style.TextBrush;
        private FontSizes MyFontSize = FontSizes.Default;
        private string MyCellWidth = null;
        private bool MyDarkCell= false;

        public DateTimeElement(PageViewer NewPage, XmlNode NewNode)
        {
            // The text is set once here, so every later render shows this same moment. It is the
            // long date, a space, then the short time, both in the current culture's format.
            MyText = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString();

            // Parse Attributes
            if (NewNode.Attributes["align"] != null)
            {
                // Parsing ignores case, so "right" and "RIGHT" both match. A value that doesn't
                // parse throws, and the empty catch keeps the Center default; the fontsize
                // attribute below works the same way.
                try { MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true); }
                catch { ; }
            }
            if (NewNode.Attributes["fontsize"] != null)
            {
                try { MyFontSize = (FontSizes)Enum.Parse(typeof(FontSizes), NewNode.Attributes["fontsize"].Value, true); }
                catch { ; }
            }
            if (NewNode.Attributes["cellwidth"] != null)
            {
                MyCellWidth = NewNode.Attributes["cellwidth"].Value;
            }
        }

        public bool DarkCell
        {
            get { return MyDarkCell; }
            set { MyDarkCell = value; }
        }

        public string CellWidth
        {
            get { return MyCellWidth; }
            set { MyCellWidth = value; }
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

        public AlignTypes Align
        { get { return MyAlign; } }

        /// <summary>
        /// Returns the shift of the text inside a column FinalWide wide. Example: with FinalWide
        /// 300 and a measured width of 100, Center gives 100 and Right gives 200; Left, or any
        /// other value, gives 0.
        /// </summary>
        private int Offset(int FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
            }
            return 0; // AlignTypes.Left;
        }

        public Size Size
        { get { return MySize; } }

        public void Dispose()
        {
        }

        public void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter)
        {
            Font WantedFont = TextArt.GetFont(this.FontSize);
            // Center - FinalWide / 2 is the left edge of the column. Example: Center 400,
            // FinalWide 300 and centred text 100 wide give 250 + 100 = 350.
            int PosX = Center - (FinalWide / 2) + Offset(FinalWide);

            TextArt.Draw(this.MyText, WantedFont, this.TextBrush, Canvas, new Point(PosX, PosY), Size.Width, false);
        }

        public Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter)
        {
            Font WantedFont = TextArt.GetFont(this.FontSize);
    
            Size TextSize = TextArt.Measure(this.MyText, WantedFont, Canvas, Wide);

            MySize = new Size(TextSize.Width, TextSize.Height);


            return MySize;
        }
    }
}
