/*
 * A text element that shows how long ago a date was, as a localised phrase fixed when the element
 * is constructed. Measure sizes the text with the TextArt font for FontSize and caches the result
 * in MySize. Render relies on that cached size for both the alignment offset and the wrap width,
 * so alignment is correct only after Measure has run.
 */
using System;
using System.Drawing;

namespace Teltevex.KioskLibrary.TouchControls
{
    class RSSDateElement : IElement, ITextElement
    {
        public RSSDateElement(PageViewer NewPage,DateTime NewDate,AlignTypes NewAlign)
        {
            // The phrase is computed once, so it does not age while the element stays on screen.
            MyText = ToRecentDate(NewDate);
            MyAlign = NewAlign;
        }

        private Size MySize = new Size();
        private string MyText = null;
        private AlignTypes MyAlign = AlignTypes.Center;
        private Brush MyTextBrush = Client.TouchGUI.Style.TextBrush;
        private FontSizes MyFontSize = FontSizes.Default;

        /// <summary>
        /// Determines the size of the text.
        /// </summary>
        public FontSizes FontSize
        {
            get { return MyFontSize; }
            set { MyFontSize = value; }
        }
        /// <summary>
        /// The Text brush to use.
        /// </summary>
        public Brush TextBrush
        {
            get { return MyTextBrush; }
            set { MyTextBrush = value; }
        }
        /// <summary>
        /// Gets the alignment of the text.
        /// </summary>
        public AlignTypes Align
        {
            get { return MyAlign; }
        }
        /// <summary>
        /// Gets the offset in pixels to use for this textarea.
        /// </summary>
        /// <param name="FinalWide">The final width of the textarea.</param>
        /// <returns></returns>
        private int Offset(int FinalWide)
        {
            // With FinalWide 400 and measured text 100 px wide, Center gives 150, Right gives 300
            // and every other alignment gives 0.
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

        public Size Size
        {
            get { return MySize; }
        }

        /// <summary>
        /// No Unmanaged resources are held.
        /// </summary>
        public void Dispose()
        {

        }
        public void Render(Graphics Canvas,Rectangle ClipRectangle,int Center,int PosY,int FinalWide,bool IsPrinter)
        {
            Font Font = TextArt.GetFont(FontSize);
            // Left edge of the FinalWide area around Center, shifted by the alignment offset.
            int StartX = Center - FinalWide / 2 + Offset(FinalWide);

            TextArt.Draw(MyText,Font, TextBrush, Canvas, new Point(StartX, PosY),Size.Width, false);
        }
        public Size Measure(Graphics Canvas,int Wide, int High,bool IsPrinter)
        {
            Font Font = TextArt.GetFont(FontSize);
            Size T = TextArt.Measure(MyText, Font, Canvas, Wide);
            MySize = new Size(T.Width, T.Height);
            return MySize;
        }
        private string ToRecentDate(DateTime DT)
        {
            // Checks the largest unit first and uses the whole components of the TimeSpan. For
            // example, 2 days 5 hours gives "DateDaysAgo" with 2, 1 day 20 hours gives the
            // singular "DateDayAgo", and 3 h 40 min gives "DateHoursAgo" with 3.
            TimeSpan Age = DateTime.Now - DT;
            // Dates more than 1000 days old show as an empty string.
            if(Age.Days > 1000)
            {
                return "";	
            }
            if (Age.Days > 1)
            {
                return Client.Language.Get("DateDaysAgo",Age.Days);
            }
            if (Age.Days > 0)
            {
                return Client.Language.Get("DateDayAgo");
            }
            if (Age.Hours > 1)
            {
                return Client.Language.Get("DateHoursAgo",Age.Hours);
            }
            if (Age.Hours > 0)
            {
                return Client.Language.Get("DateHourAgo");
            }
            if (Age.Minutes > 1)
            {
                return Client.Language.Get("DateMinutesAgo",Age.Minutes);
            }
            if (Age.Minutes > 0)
            {
                return Client.Language.Get("DateMinuteAgo");
            }
            if (Age.Seconds > 1)
            {
                return Client.Language.Get("DateSecondsAgo",Age.Seconds);
            }
            if (Age.Seconds > 0)
            {
                return Client.Language.Get("DateSecondAgo");
            }
            // Reached when every component is zero or negative, so dates in the future also show
            // as "DateNow".
            return Client.Language.Get("DateNow");
        }
    }
}
