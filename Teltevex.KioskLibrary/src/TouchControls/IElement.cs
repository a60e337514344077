/*
 * Contract for a drawable element: it reports its size and alignment, measures itself within given
 * bounds, renders onto a canvas and is disposed.
 */
using System.Drawing;

namespace Teltevex.KioskLibrary.TouchControls
{
    interface IElement
    {
        System.Drawing.Size Size { get; }
        AlignTypes Align { get; }

        void Render(Graphics Canvas, Rectangle ClipRectangle, int Center, int PosY, int FinalWide, bool IsPrinter);
        Size Measure(Graphics Canvas, int Wide, int High, bool IsPrinter);

        void Dispose();
    }
}
