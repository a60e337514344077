/*
 * Lays out text word by word for GDI+, either measuring the size it needs or drawing it onto a
 * Graphics. Each measuring method runs the same loop as its drawing partner, so measuring first
 * and then drawing with the same arguments gives matching positions. The loop splits on spaces,
 * tabs and carriage returns, moves x along by each word, and starts a new line when the next word
 * would pass Width. The AroundBox pair indents lines beside a box until the text passes the box's
 * height. MeasureNW and DrawNW lay out a single unwrapped line, and the remaining helpers map
 * FontSizes values to fonts sized from Style.DefaultMargin.
 */
using System;
using System.Drawing;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// Has only static members; the one piece of shared state is NWFormat, which is built once when
    /// the type is first used.
    /// </summary>
    class TextArt
    {        
        /// <summary>
        /// Copies the generic typographic format with wrapping turned off and trailing spaces
        /// counted in measurements, so a string is laid out as one line.
        /// </summary>
        private static StringFormat LoadNWFormat()
        {
            StringFormat SF = new StringFormat(StringFormat.GenericTypographic);
            SF.FormatFlags = StringFormatFlags.FitBlackBox | StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            SF.Trimming = StringTrimming.Word;
            return SF;
        }

        /// <summary>
        /// Returns the size DrawAroundBox fills when a box of BoxSize sits at the top-left of a
        /// Width-wide area. Lines begin at x = BoxSize.Width until y passes BoxSize.Height, and
        /// after that they begin at 0. For example, with a 100x50 box, Width 300 and 20 px lines,
        /// the lines at y = 0, 20 and 40 sit beside the box, and the line at y = 60 starts at 0.
        /// </summary>
        public static Size MeasureAroundBox(string Text, Font F, Graphics Canvas, Size BoxSize, int Width, bool AllowBreaks)
        {
            string[] Words = null;
            int x = BoxSize.Width;
            int y = 0;
            int WrapWidth = Width - BoxSize.Width;
            int TextHeight = 0;
            int MaxWidth = 0;
            bool FirstOnLine = true;
            // With AllowBreaks, '\n' is not a separator. A newline standing alone between
            // separators, as in "a\r\n\r\nb", becomes a "\n" token that forces a line break. A
            // newline joined to a word, as in "a\r\nb", is trimmed off below and breaks nothing.
            // Without AllowBreaks every newline only separates words.
            if (AllowBreaks)
                Words = Text.Split(' ', '\r', '\t');
            else
                Words = Text.Split(' ', '\r', '\n', '\t');

            SizeF DrawingSize;
            for (int i = 0; i < Words.Length; i++)
            {
                // A "\n" token at the start of a line skips this branch, trims to empty below and
                // is dropped, so repeated blank lines never add height.
                if (!FirstOnLine && Words[i].Length == 1 && Words[i] == "\n")
                {
                    y += TextHeight;
                    // The test is strict, so a line that starts exactly at y = BoxSize.Height is
                    // still placed beside the box.
                    if (y > BoxSize.Height)
                    {
                        // WrapWidth widens to the full Width only once, the first time y passes
                        // the box. Because y only grows, every later line starts at 0.
                        if (WrapWidth != Width)
                        {
                            WrapWidth = Width;
                            DrawingSize = Canvas.MeasureString(Words[i], F, WrapWidth, Art.SFormat);
                        }
                        x = 0;
                    }
                    else
                    {
                       x = BoxSize.Width;
                    }
                    FirstOnLine = true;
                }
                else
                {
                    // Trim also strips a newline joined to the word and any "\n" token that opens
                    // a line.
                    Words[i] = Words[i].Trim();
                    if (Words[i].Length > 0)
                    {
                        DrawingSize = Canvas.MeasureString(Words[i], F, WrapWidth, Art.SFormat);

                        // Beside the box, where WrapWidth < Width, even the first word on a line
                        // moves down if it overflows. On full-width lines an overflowing first
                        // word stays where it is. Before any word has set TextHeight, y stays 0,
                        // so the very first word is placed beside the box regardless.
                        if (x + DrawingSize.Width > Width && (!FirstOnLine || WrapWidth < Width))
                        {
                            y += TextHeight;
                            if (y > BoxSize.Height)
                            {
                                if (WrapWidth != Width)
                                {
                                    WrapWidth = Width;
                                    DrawingSize = Canvas.MeasureString(Words[i], F, WrapWidth, Art.SFormat);
                                }
                                x = 0;
                            }
                            else
                            {
                                x = BoxSize.Width;
                            }
                            FirstOnLine = true;
                        }

                        // Each word advances x by its width plus a gap of a fifth of the font
                        // height, rounded up. For example, a 40.3 px word in a 20 px font adds
                        // ceil(40.3 + 4) = 45. MaxWidth therefore includes the trailing gap after the
                        // widest line's last word.
                        x += (int)System.Math.Ceiling(DrawingSize.Width + F.Height * 0.2f);

                        // TextHeight is the tallest word seen so far across all lines, not just
                        // this one, and every later line break advances y by it.
                        if (DrawingSize.Height > TextHeight)
                            TextHeight = (int)System.Math.Ceiling(DrawingSize.Height);

                        FirstOnLine = false;
                            
                        if (x > MaxWidth)
                            MaxWidth = x;
                    }
                }
            }

            // This adds the height of the last line. Empty text returns a height of 0, and in the
            // box variants MaxWidth is 0 as well.
            y += TextHeight;
            return new Size(MaxWidth, y);
        }

        /// <summary>
        /// Uses the same layout rules as MeasureAroundBox, so the text covers the size that method
        /// returns for the same arguments. Location offsets every word; only the text is drawn, not
        /// the box.
        /// </summary>
        public static void DrawAroundBox(string Text, Font F, Brush B, Graphics Canvas, Point Location, Size BoxSize, int Width, bool AllowBreaks)
        {
            string[] Words = null;

            int x = BoxSize.Width;

            int y = 0;

            int WrapWidth = Width - BoxSize.Width;

            int TextHeight = 0;

            bool FirstOnLine = true;

            if (AllowBreaks)
                Words = Text.Split(' ', '\r', '\t');
            else
                Words = Text.Split(' ', '\r', '\n', '\t');

            SizeF DrawingSize;

            for (int i = 0; i < Words.Length; i++)
            {
                if (!FirstOnLine && Words[i].Length == 1 && Words[i] == "\n")
                {
                    y += TextHeight;
                    if (y > BoxSize.Height)
                    {
                        if (WrapWidth != Width)
                        {
                            WrapWidth = Width;
                            DrawingSize = Canvas.MeasureString(Words[i], F, WrapWidth, Art.SFormat);
                        }
                        x = 0;
                    }
                    else
                    {
                        x = BoxSize.Width;
                    }
                    FirstOnLine = true;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    if (Words[i].Length > 0)
                    {
                        DrawingSize = Canvas.MeasureString(Words[i], F, WrapWidth, Art.SFormat);

                        if (x + DrawingSize.Width > Width && (!FirstOnLine || WrapWidth < Width))
                        {
                            y += TextHeight;
                            if (y > BoxSize.Height)
                            {
                                if(WrapWidth != Width)
                                {
                                    WrapWidth = Width;
                                    DrawingSize = Canvas.MeasureString(Words[i], F, WrapWidth, Art.SFormat);
                                }
                                x = 0;
                            }
                            else
                            {
                                x = BoxSize.Width;

                            }
                            FirstOnLine = true;
                        }
                        // Each word is drawn alone at its computed position, so the space between
                        // words comes only from the advance below.
                        Canvas.DrawString(Words[i], F, B, Location.X + x, Location.Y + y, Art.SFormat);
                        x += (int)System.Math.Ceiling(DrawingSize.Width + F.Height * 0.2f);

                        if (DrawingSize.Height > TextHeight)
                            TextHeight = (int)System.Math.Ceiling(DrawingSize.Height);

                        FirstOnLine = false;
                    }
                }
            }

            y += TextHeight;
        }

        /// <summary>
        /// Newlines act only as word separators here, never as line breaks.
        /// </summary>
        public static Size Measure(string Text, Font F, Graphics Canvas, int Width)
        {
            return Measure(Text, F, Canvas, Width, false);
        }
        
        /// <summary>
        /// Runs the same word loop as MeasureAroundBox with no box: every line starts at x = 0 and
        /// the layout width is Width throughout. For example, with Width 100, a 20 px font and
        /// words 60 and 50 px wide, the first word takes x to ceil(60 + 4) = 64. Then 64 + 50 &gt;
        /// 100 sends the second word to a new line, giving MaxWidth 64.
        /// </summary>
        public static Size Measure(string Text, Font F, Graphics Canvas, int Width, bool AllowBreaks)
        {
            string[] Words = null;
            int x = 0;
            int y = 0;
            int TextHeight = 0;
            int MaxWidth = 0;
            bool FirstOnLine = true;
            if (AllowBreaks)
                Words = Text.Split(' ', '\r', '\t');
            else
                Words = Text.Split(' ', '\r', '\n', '\t');

            SizeF DrawingSize;
            for (int i = 0; i < Words.Length; i++)
            {
                if (!FirstOnLine && Words[i].Length == 1 && Words[i] == "\n")
                {
                    y += TextHeight;
                    x = 0;
                    FirstOnLine = true;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    if (Words[i].Length > 0)
                    {
                        DrawingSize = Canvas.MeasureString(Words[i], F, Width, Art.SFormat);

                        // Only a word after the first on a line wraps. A first word wider than
                        // Width stays put, which makes MaxWidth exceed Width.
                        if (x + DrawingSize.Width > Width && !FirstOnLine)
                        {
                            y += TextHeight;
                            x = 0;
                            FirstOnLine = true;
                        }

                        x += (int)System.Math.Ceiling(DrawingSize.Width + F.Height * 0.2f);

                        if (DrawingSize.Height > TextHeight)
                            TextHeight = (int)System.Math.Ceiling(DrawingSize.Height);

                        FirstOnLine = false;

                        if (x > MaxWidth)
                            MaxWidth = x;
                    }
                }
            }

            y += TextHeight;
            return new Size(MaxWidth, y);
        }

        /// <summary>
        /// Draws the layout that Measure reports for the same Width and AllowBreaks. Measure's
        /// shorter overload matches a call here with AllowBreaks false.
        /// </summary>
        public static void Draw(string Text, Font F, Brush B, Graphics Canvas, Point Location, int Width, bool AllowBreaks)
        {
            string[] Words = null;
            int x = 0;
            int y = 0;
            int TextHeight = 0;
            bool FirstOnLine = true;
            if (AllowBreaks)
                Words = Text.Split(' ', '\r', '\t');
            else
                Words = Text.Split(' ', '\r', '\n', '\t');

            SizeF DrawingSize;
            for (int i = 0; i < Words.Length; i++)
            {
                if (!FirstOnLine && Words[i].Length == 1 && Words[i] == "\n")
                {
                    y += TextHeight;
                    x = 0;
                    FirstOnLine = true;
                }
                else
                {
                    Words[i] = Words[i].Trim();
                    if (Words[i].Length > 0)
                    {
                        DrawingSize = Canvas.MeasureString(Words[i], F, Width, Art.SFormat);

                        if (x + DrawingSize.Width > Width && !FirstOnLine)
                        {
                            y += TextHeight;
                            x = 0;
                            FirstOnLine = true;
                        }

                        Canvas.DrawString(Words[i], F, B, Location.X + x, Location.Y + y, Art.SFormat);
                        x += (int)System.Math.Ceiling(DrawingSize.Width + F.Height * 0.2f);

                        if (DrawingSize.Height > TextHeight)
                            TextHeight = (int)System.Math.Ceiling(DrawingSize.Height);

                        FirstOnLine = false;
                    }
                }
            }
            y += TextHeight;
        }
        
        /// <summary>
        /// Shrinks F by 10% per pass until the text fits on one line within Width, or the size
        /// drops to 4 or below. For example, 20 gives 18, then 16.2, and so on. The caller's Font
        /// is replaced through ref; the fonts made on the way are disposed.
        /// </summary>
        public static Size MeasureNW(string Text, ref Font F, Graphics Canvas, int Width)
        {
            Size S;
            // Given lets the loop tell the caller's Font from the fonts it creates, so the
            // caller's Font is never disposed here. After a shrink the caller still owns the old
            // Font and must also dispose the new one left in F.
            Font Given = F;
            do
            {
                S = Measure(Text, F, Canvas, Width * 1000);       //we need a lot more space to measure the height if NoWrap is applied.
                // A Width of 0 or less skips shrinking and returns the first measurement.
                if (S.Width > Width && Width > 0 && F.Size > 4)   //and it's doesn't fit, attemp to lower the fontsize
                {
                    Font Smaller = new Font(F.FontFamily, F.Size * 0.9f, F.Style);
                    if (F != Given) { F.Dispose(); }
                    F = Smaller;
                }
                else
                    break;
            } while (true);

            return S;
        }

        /// <summary>
        /// Takes a plain Font, so pass the one MeasureNW left in its ref argument to draw at the
        /// shrunken size.
        /// </summary>
        public static void DrawNW(string Text, Font F, Brush B, Graphics Canvas, Point Location, int Width)
        {
            // The same unwrapped line that MeasureNW measures.
            Draw(Text, F, B, Canvas, Location, Width * 1000, false);
        }

        /// <summary>
        /// Sizes are multiples of Style.DefaultMargin: XXXSmall 0.6, XXSmall 0.8, XSmall 1, Small
        /// 1.3, the fallback 2, Large 3, XLarge 4 and XXLarge 6. For example, a margin of 10 asks
        /// Style.GetFont for 40 when XLarge is given.
        /// </summary>
        public static Font GetFont(FontSizes NewSize)
        {
            switch (NewSize)
            {
                case FontSizes.XXLarge:
                    return Style.GetFont(Style.DefaultMargin * 6);
                case FontSizes.XLarge:
                    return Style.GetFont(Style.DefaultMargin * 4);
                case FontSizes.Large:
                    return Style.GetFont(Style.DefaultMargin * 3);
                case FontSizes.Small:
                    return Style.GetFont(Style.DefaultMargin * 1.3f);
                case FontSizes.XSmall:
                    return Style.GetFont(Style.DefaultMargin * 1.0f);
                case FontSizes.XXSmall:
                    return Style.GetFont(Style.DefaultMargin * 0.8f);
                case FontSizes.XXXSmall:
                    return Style.GetFont(Style.DefaultMargin * 0.6f);
            }
            // Medium and any value not listed above get twice the margin.
            return Style.GetFont(Style.DefaultMargin * 2);
        }

        /// <summary>
        /// Returns the same number GetFont passes to Style.GetFont for each value, so the two
        /// switches have to change together.
        /// </summary>
        public static float GetFontHeight(FontSizes NewSize)
        {
            switch (NewSize)
            {
                case FontSizes.XXLarge:
                    return Style.DefaultMargin * 6;
                case FontSizes.XLarge:
                    return Style.DefaultMargin * 4;
                case FontSizes.Large:
                    return Style.DefaultMargin * 3;
                case FontSizes.Small:
                    return Style.DefaultMargin * 1.3f;
                case FontSizes.XSmall:
                    return Style.DefaultMargin * 1.0f;
                case FontSizes.XXSmall:
                    return Style.DefaultMargin * 0.8f;
                case FontSizes.XXXSmall:
                    return Style.DefaultMargin * 0.6f;
            }
            return Style.DefaultMargin * 2;
        }

        /// <summary>
        /// Steps one size down, so Large goes to Medium and XXXSmall stays as the lowest size.
        /// </summary>
        public static FontSizes GetSmallerFont(FontSizes FS)
        {
            switch (FS)
            {
                case FontSizes.XXLarge:
                    return FontSizes.XLarge;
                case FontSizes.XLarge:
                    return FontSizes.Large;
                case FontSizes.Large:
                    return FontSizes.Medium;
                case FontSizes.Small:
                    return FontSizes.XSmall;
                case FontSizes.XSmall:
                    return FontSizes.XXSmall;
                case FontSizes.XXSmall:
                    return FontSizes.XXXSmall;
                case FontSizes.XXXSmall:
                    return FontSizes.XXXSmall;
            }

            // Medium and any unlisted value return Small, the step below Medium.
            return FontSizes.Small;
        }

        /// <summary>
        /// Set once when the type initializes, and the same StringFormat instance is shared by
        /// every caller.
        /// </summary>
        public static StringFormat NWFormat = LoadNWFormat();
    }
}
