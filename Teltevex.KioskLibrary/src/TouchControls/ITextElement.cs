using System.Drawing;

namespace Teltevex.KioskLibrary.TouchControls
{
    interface ITextElement
    {
        //ITextElement is a element that has the ability to have a brush and you
        //can set the font size
        Brush TextBrush { get; set; }
        /// <summary>
        /// Font sizes come from the shared FontSizes scale, where Default leaves the size
        /// unchanged.
        /// </summary>
        FontSizes FontSize { get; set; }
    }
}
