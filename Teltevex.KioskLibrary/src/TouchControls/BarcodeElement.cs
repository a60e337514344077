/*
 * Draws EAN-13 and EAN-8 barcodes as a touch-page element that can also sit in a cell. The XML
 * constructor reads the digits and alignment. Measure has to run before Render, because it sets
 * the size that Render both tests and scales. Render places the code horizontally inside the
 * available width and draws only when the area meets the clip rectangle. The static Paint fills a
 * white box and draws each run of bars through PaintBar, which returns how many modules it used so
 * the caller can advance the x position. Digits are drawn under the shorter digit bars.
 */
using System;

using System.Drawing;
using System.Drawing.Text;
using System.Xml;
using System.Diagnostics;

namespace Teltevex.KioskLibrary.TouchControls
{
    class BarcodeElement : IElement, ICellElement
    {
        private Size MySize;

        private String MyCode = null;
        /// <summary>
        /// Scales the measured size when Render builds the drawing area.
        /// </summary>
        private Single Zoom = 1f;
        private AlignTypes MyAlign = AlignTypes.Center;
        private VAlignTypes MyVAlign = VAlignTypes.Middle;
        private String MyCellWidth = null;
        /// <summary>
        /// The XML constructor does not read this, so an element built from XML always keeps
        /// "EAN-13".
        /// </summary>
        private String MyType = "EAN-13";
        private Boolean MyDarkCell = false;

        public BarcodeElement(PageViewer NewPage)
        {

        }

        /// <summary>
        /// Takes the trimmed inner text as the code. An align or valign attribute that Enum.Parse
        /// cannot match, ignoring case, is dropped silently and the default stays.
        /// </summary>
        public BarcodeElement(PageViewer NewPage, XmlNode NewNode)
        {
            MyCode = NewNode.InnerText;
            if (MyCode != null) MyCode = MyCode.Trim();

            if (NewNode.Attributes["align"] != null)
            {
                try
                {
                    MyAlign = (AlignTypes)Enum.Parse(typeof(AlignTypes), NewNode.Attributes["align"].Value, true);
                }
                catch { }
            }
            if (NewNode.Attributes["valign"] != null)
            {
                try
                {
                    MyVAlign = (VAlignTypes)Enum.Parse(typeof(VAlignTypes), NewNode.Attributes["valign"].Value, true);
                }
                catch { }
            }
            if (NewNode.Attributes["cellwidth"] != null)
            {
                // Kept as the raw attribute string, with no parsing.
                MyCellWidth = NewNode.Attributes["cellwidth"].Value;
            }
        }

        public Boolean DarkCell
        {
            get { return MyDarkCell; }
            set { MyDarkCell = value; }
        }

        public String CellWidth
        {
            get { return MyCellWidth; }
            set { MyCellWidth = value; }
        }

        public String Code
        {
            get { return MyCode; }
            set { MyCode = value; }
        }

        public String Type
        {
            get { return MyType; }
            set { MyType = value; }
        }

        public AlignTypes Align
        {
            get { return MyAlign; }
            set { MyAlign = value; }
        }

        public VAlignTypes VAlign
        {
            get { return MyVAlign; }
            set { MyVAlign = value; }
        }

        /// <summary>
        /// Left shift of the barcode within FinalWide. Left alignment, and any value other than
        /// Center or Right, gives 0.
        /// </summary>
        private Int32 Offset(Int32 FinalWide)
        {
            switch (MyAlign)
            {
                case AlignTypes.Center:
                    return (FinalWide - MySize.Width) / 2;
                case AlignTypes.Right:
                    return FinalWide - MySize.Width;
                default:
                    return 0;
            }
        }

        public Size Size
        {
            get { return MySize; }
        }

        public void Dispose()
        {
        }

        public void Render(Graphics Canvas, Rectangle ClipRectangle, Int32 Center, Int32 PosY, Int32 FinalWide, Boolean IsPrinter)
        {
            // With Center 300, FinalWide 400 and a centred width of 200, Left is 300 - 200 + 100 =
            // 200.
            Int32 Left = Center - FinalWide / 2 + Offset(FinalWide);
            RectangleF Area;

            // A zero width means Measure rejected the code or has not run, so nothing is drawn.
            if (Size.Width > 0)
            {
                Area = new RectangleF(Left, PosY, (Int32)(Zoom * MySize.Width), (Int32)(Zoom * MySize.Height));

                if (ClipRectangle.IntersectsWith(new Rectangle((Int32)Area.Left, (Int32)Area.Top, (Int32)Area.Width, (Int32)Area.Height)))
                {
                    Paint(Canvas, Type, Code, Area);
                }
            }
        }

        /// <summary>
        /// The size stays 0×0 unless the code has 8 or 13 digits and at least one of them is not
        /// '0'; an empty size makes Render draw nothing.
        /// </summary>
        public Size Measure(Graphics Canvas, Int32 Wide, Int32 High, Boolean IsPrinter)
        {
            // Resetting first means a code that later fails the check leaves an empty size, not
            // the size from an earlier Measure call.
            MySize = new Size(0, 0);

            if (!String.IsNullOrEmpty(Code) && (Code.Length == 8 || Code.Length == 13))
            {
                for (Int32 i = 0; i < Code.Length; i++)
                {
                    if (Code[i] < '0' || Code[i] > '9')
                    {
                        MySize = new Size(0, 0);
                        break;
                    }
                    if (Code[i] != '0')
                    {
                        MySize = new Size(200, 100);
                    }
                }
            }
            Debug.WriteLine(MySize);
            return MySize;
        }

        /// <summary>
        /// Fills Bounds with white, then draws the bars inside a 5-pixel margin. A matching coding
        /// with the wrong code length leaves only the white box.
        /// </summary>
        public static void Paint(Graphics Canvas, String Coding, String Code, RectangleF Bounds)
        {
            Canvas.FillRectangle(Brushes.White, Bounds);

            Bounds = new RectangleF(Bounds.Left + 5, Bounds.Top + 5, Bounds.Width - 10, Bounds.Height - 10);

            // The font scales with the area, so digit size follows the barcode width.
            Font DigitFont = new Font("Arial", Bounds.Width / 18f);

            // Each digit row has three bar patterns. Left-half digits use column 0 or 1, and
            // right-half digits always use column 2.
            String[][] DigitPatterns = new String[10][]
            {
                new String[] { "0001101", "0100111", "1110010" },
                new String[] { "0011001", "0110011", "1100110" },
                new String[] { "0010011", "0011011", "1101100" },
                new String[] { "0111101", "0100001", "1000010" },
                new String[] { "0100011", "0011101", "1011100" },
                new String[] { "0110001", "0111001", "1001110" },
                new String[] { "0101111", "0000101", "1010000" },
                new String[] { "0111011", "0010001", "1000100" },
                new String[] { "0110111", "0001001", "1001000" },
                new String[] { "0001011", "0010111", "1110100" }
            };

            // Selected by the first digit. Each letter tells whether the matching left-half digit
            // uses column 0 ('L') or column 1.
            String[] ParityPatterns = new String[]
            {
                "LLLLLL",
                "LLGLGG",
                "LLGGLG",
                "LLGGGL",
                "LGLLGG",
                "LGGLLG",
                "LGGGLL",
                "LGLGLG",
                "LGLGGL",
                "LGGLGL"
            };

            // Read for both codings, though only EAN-13 uses it. A non-digit first character makes
            // Convert.ToInt32 throw.
            String Parity = ParityPatterns[Convert.ToInt32(Code[0].ToString())];
            Int32 PatternSet;

            Single ModuleWidth = 1.0f;
            Single BarX = Bounds.Left;
            SizeF DigitSize;

            switch (Coding.ToLower())
            {
                case "ean-13":
                case "ean13":

                    if (Code.Length == 13)
                    {
                        DigitSize = Canvas.MeasureString(Code[0].ToString(), DigitFont);

                        // Moves the bar area right by the width of the first digit, which is
                        // printed to the left of the bars at the end.
                        Bounds = new RectangleF(Bounds.Left + DigitSize.Width, Bounds.Top, Bounds.Width - DigitSize.Width, Bounds.Height);

                        BarX = Bounds.Left;

                        // Width is split into 95 modules: a 3-module guard, six digits of 7
                        // modules, a 5-module centre guard, six more digits of 7, and a 3-module
                        // end guard.
                        ModuleWidth = Bounds.Width / 95f;

                        BarX += ModuleWidth * PaintBar(-1, "101", ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, Bounds.Height), DigitFont);
                        for (Int32 Index = 1; Index < 7; Index++)
                        {
                            if (Parity[Index - 1] == 'L')
                                PatternSet = 0;
                            else
                                PatternSet = 1;

                            // Digit bars are 80% of the full height, so guard bars reach lower and
                            // the digit text fits under the digit bars.
                            BarX += ModuleWidth * PaintBar(Convert.ToInt32(Code[Index].ToString()), DigitPatterns[Convert.ToInt32(Code[Index].ToString())][PatternSet], ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, (Int32)(Bounds.Height * 0.8)), DigitFont);
                        }

                        BarX += ModuleWidth * PaintBar(-1, "01010", ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, Bounds.Height), DigitFont);

                        for (Int32 Index = 7; Index < 13; Index++)
                        {
                            BarX += ModuleWidth * PaintBar(Convert.ToInt32(Code[Index].ToString()), DigitPatterns[Convert.ToInt32(Code[Index].ToString())][2], ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, (Int32)(Bounds.Height * 0.8)), DigitFont);
                        }
                        BarX += ModuleWidth * PaintBar(-1, "101", ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, Bounds.Height), DigitFont);

                        // The first digit has no bars of its own; it is drawn as text in the space
                        // freed on the left.
                        Canvas.DrawString(Code[0].ToString(), DigitFont, Brushes.Black, new PointF(Bounds.Left - DigitSize.Width, Bounds.Top + Bounds.Height * 0.95f - DigitSize.Height));
                    }
                    break;
                case "ean-8":
                case "ean8":

                    if (Code.Length == 8)
                    {
                        // 67 modules: two 3-module guards, a 5-module centre guard and eight
                        // digits of 7 modules each.
                        ModuleWidth = Bounds.Width / 67f;

                        BarX += ModuleWidth * PaintBar(-1, "101", ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, Bounds.Height), DigitFont);

                        // EAN-8 uses no parity pattern, so every left-half digit uses column 0.
                        for (Int32 Index = 0; Index < 4; Index++)
                        {
                            BarX += ModuleWidth * PaintBar(Convert.ToInt32(Code[Index].ToString()), DigitPatterns[Convert.ToInt32(Code[Index].ToString())][0], ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, (Int32)(Bounds.Height * 0.8)), DigitFont);
                        }

                        BarX += ModuleWidth * PaintBar(-1, "01010", ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, Bounds.Height), DigitFont);

                        for (Int32 Index = 4; Index < 8; Index++)
                        {
                            BarX += ModuleWidth * PaintBar(Convert.ToInt32(Code[Index].ToString()), DigitPatterns[Convert.ToInt32(Code[Index].ToString())][2], ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, (Int32)(Bounds.Height * 0.8)), DigitFont);
                        }

                        BarX += ModuleWidth * PaintBar(-1, "101", ref Canvas, new RectangleF(BarX, Bounds.Top, ModuleWidth, Bounds.Height), DigitFont);
                    }
                    break;
                default:
                    // Any coding name other than the four accepted spellings, matched after
                    // lower-casing, throws.
                    throw new Exception("Barcode coding not supported.");
            }
            DigitFont.Dispose();
        }

        /// <summary>
        /// Fills one black module for each '1' in the pattern, moving right one module width per
        /// character. A Number of 0 or more also draws that digit under the bars, while -1 marks a
        /// guard with no text.
        /// </summary>
        private static Single PaintBar(Int32 Number, String Code, ref Graphics Canvas, RectangleF NewModule, Font NewDigitFont)
        {
            for (Int32 Index = 0; Index < Code.Length; Index++)
            {
                if (Code[Index] == '1')
                {
                    Canvas.FillRectangle(Brushes.Black, NewModule);
                }
                NewModule.X += NewModule.Width;
            }

            if (Number >= 0)
            {
                SizeF DigitSize = Canvas.MeasureString(Number.ToString(), NewDigitFont);
                // NewModule has moved past the 7 modules at this point, so stepping back 3.5 modules
                // centres the digit under its bars.
                Canvas.DrawString(Number.ToString(), NewDigitFont, Brushes.Black, new PointF(NewModule.Left - NewModule.Width * 3.5f - DigitSize.Width * 0.5f, NewModule.Bottom + 2));
            }

            // The caller multiplies this module count by ModuleWidth to advance BarX past what was
            // drawn.
            return Code.Length;
        }
    }
}
