using System;

using System.Drawing;
using System.Drawing.Text;
using System.Xml;
using System.Diagnostics;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// Page element that draws an EAN-13 or EAN-8 barcode from the digit string given as the node's
    /// text.
    /// </summary>
    class BarcodeElement : IElement, ICellElement
    {
        private Size MySize;

        private String MyCode = null;
        private Single Zoom = 1f;
        private AlignTypes MyAlign = AlignTypes.Center;
        private VAlignTypes MyVAlign = VAlignTypes.Middle;
        private String MyCellWidth = null;
        private String MyType = "EAN-13";
        private Boolean MyDarkCell = false;

        public BarcodeElement(PageViewer NewPage)
        {

        }

        /// <summary>
        /// An unknown align or valign attribute is ignored and the default is kept.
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

        /// <summary>
        /// Draws only when Measure gave a non-zero size and the barcode area intersects the area
        /// being repainted.
        /// </summary>
        public void Render(Graphics Canvas, Rectangle ClipRectangle, Int32 Center, Int32 PosY, Int32 FinalWide, Boolean IsPrinter)
        {
            Int32 Left = Center - FinalWide / 2 + Offset(FinalWide);
            RectangleF PartSize;

            if (Size.Width > 0)
            {
                PartSize = new RectangleF(Left, PosY, (Int32)(Zoom * MySize.Width), (Int32)(Zoom * MySize.Height));

                if (ClipRectangle.IntersectsWith(new Rectangle((Int32)PartSize.Left, (Int32)PartSize.Top, (Int32)PartSize.Width, (Int32)PartSize.Height)))
                {
                    Paint(Canvas, Type, Code, PartSize);
                }
            }
        }

        /// <summary>
        /// The size stays 0×0 unless the code has 8 or 13 digits and at least one of them is not
        /// '0'; an empty size makes Render draw nothing.
        /// </summary>
        public Size Measure(Graphics Canvas, Int32 Wide, Int32 High, Boolean IsPrinter)
        {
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
        /// Fills the bounds white, insets them by 5 pixels, then draws bars one module wide, at 95
        /// modules for EAN-13 or 67 for EAN-8. Code must contain only digits, or Convert.ToInt32
        /// throws.
        /// </summary>
        public static void Paint(Graphics Canvas, String Coding, String Code, RectangleF Bounds)
        {
            Canvas.FillRectangle(Brushes.White, Bounds);

            Bounds = new RectangleF(Bounds.Left + 5, Bounds.Top + 5, Bounds.Width - 10, Bounds.Height - 10);

            Font FF = new Font("Arial", Bounds.Width / 18f);

            // One row per digit, holding the L, G and R module patterns in that order; a '1' is a
            // dark module.
            String[][] Code2Characters = new String[10][]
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

            // For EAN-13 the first digit is not drawn as bars; it picks the L/G parity of the six
            // left-hand digits.
            String[] Code1Characters = new String[]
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

            // Indexed before the coding is checked, so any code whose first character is not a
            // digit throws, even for EAN-8.
            String Code1 = Code1Characters[Convert.ToInt32(Code[0].ToString())];
            Int32 Code2;

            Single main = 1.0f;
            Single Offset = Bounds.Left;
            SizeF Parts;

            switch (Coding.ToLower())
            {
                case "ean-13":
                case "ean13":

                    if (Code.Length == 13)
                    {
                        Parts = Canvas.MeasureString(Code[0].ToString(), FF);

                        // Moves the bars right to leave room for the leading digit, which is
                        // printed to their left.
                        Bounds = new RectangleF(Bounds.Left + Parts.Width, Bounds.Top, Bounds.Width - Parts.Width, Bounds.Height);

                        Offset = Bounds.Left;

                        // 3 guard + 42 left + 5 centre + 42 right + 3 guard = 95 modules.
                        main = Bounds.Width / 95f;

                        Offset += main * PaintBar(-1, "101", ref Canvas, new RectangleF(Offset, Bounds.Top, main, Bounds.Height), FF);
                        for (Int32 w1 = 1; w1 < 7; w1++)
                        {
                            if (Code1[w1 - 1] == 'L')
                                Code2 = 0;
                            else
                                Code2 = 1;

                            // Data bars are cut to 80% of the height so the digits fit under them,
                            // while the guard bars run the full height.
                            Offset += main * PaintBar(Convert.ToInt32(Code[w1].ToString()), Code2Characters[Convert.ToInt32(Code[w1].ToString())][Code2], ref Canvas, new RectangleF(Offset, Bounds.Top, main, (Int32)(Bounds.Height * 0.8)), FF);
                        }

                        Offset += main * PaintBar(-1, "01010", ref Canvas, new RectangleF(Offset, Bounds.Top, main, Bounds.Height), FF);

                        for (Int32 w1 = 7; w1 < 13; w1++)
                        {
                            Offset += main * PaintBar(Convert.ToInt32(Code[w1].ToString()), Code2Characters[Convert.ToInt32(Code[w1].ToString())][2], ref Canvas, new RectangleF(Offset, Bounds.Top, main, (Int32)(Bounds.Height * 0.8)), FF);
                        }
                        Offset += main * PaintBar(-1, "101", ref Canvas, new RectangleF(Offset, Bounds.Top, main, Bounds.Height), FF);

                        Canvas.DrawString(Code[0].ToString(), FF, Brushes.Black, new PointF(Bounds.Left - Parts.Width, Bounds.Top + Bounds.Height * 0.95f - Parts.Height));
                    }
                    break;
                case "ean-8":
                case "ean8":

                    if (Code.Length == 8)
                    {
                        // 3 + 28 + 5 + 28 + 3 = 67 modules; all left digits use the L set.
                        main = Bounds.Width / 67f;

                        Offset += main * PaintBar(-1, "101", ref Canvas, new RectangleF(Offset, Bounds.Top, main, Bounds.Height), FF);

                        for (Int32 w1 = 0; w1 < 4; w1++)
                        {
                            Offset += main * PaintBar(Convert.ToInt32(Code[w1].ToString()), Code2Characters[Convert.ToInt32(Code[w1].ToString())][0], ref Canvas, new RectangleF(Offset, Bounds.Top, main, (Int32)(Bounds.Height * 0.8)), FF);
                        }

                        Offset += main * PaintBar(-1, "01010", ref Canvas, new RectangleF(Offset, Bounds.Top, main, Bounds.Height), FF);

                        for (Int32 w1 = 4; w1 < 8; w1++)
                        {
                            Offset += main * PaintBar(Convert.ToInt32(Code[w1].ToString()), Code2Characters[Convert.ToInt32(Code[w1].ToString())][2], ref Canvas, new RectangleF(Offset, Bounds.Top, main, (Int32)(Bounds.Height * 0.8)), FF);
                        }

                        Offset += main * PaintBar(-1, "101", ref Canvas, new RectangleF(Offset, Bounds.Top, main, Bounds.Height), FF);
                    }
                    break;
                default:
                    // A length that does not match the coding draws only the white box, but an
                    // unknown coding name throws.
                    throw new Exception("Barcode coding not supported.");
            }
            FF.Dispose();
        }

        /// <summary>
        /// Returns the number of modules drawn so the caller can advance by that many module
        /// widths. A Number of -1 draws a guard pattern with no digit.
        /// </summary>
        private static Single PaintBar(Int32 Number, String Code, ref Graphics Canvas, RectangleF Single, Font FF)
        {
            for (Int32 q1 = 0; q1 < Code.Length; q1++)
            {
                if (Code[q1] == '1')
                {
                    Canvas.FillRectangle(Brushes.Black, Single);
                }
                Single.X += Single.Width;
            }

            if (Number >= 0)
            {
                SizeF Parts = Canvas.MeasureString(Number.ToString(), FF);
                // Single has moved past the 7 modules at this point, so stepping back 3.5 modules
                // centres the digit under its bars.
                Canvas.DrawString(Number.ToString(), FF, Brushes.Black, new PointF(Single.Left - Single.Width * 3.5f - Parts.Width * 0.5f, Single.Bottom + 2));
            }

            return Code.Length;
        }
    }
}
