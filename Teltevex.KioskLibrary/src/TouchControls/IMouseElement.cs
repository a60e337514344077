using System.Drawing;

namespace Teltevex.KioskLibrary.TouchControls
{
    interface IMouseElement
    {
        //An Element marked with I Mouse Element has the ability to click
        Rectangle Bounds { get; }
        /// <summary>
        /// Returns the element that took the press, so the matching mouse up can be sent to it.
        /// </summary>
        IMouseElement OnMouseDown(int X, int Y);
        void OnMouseUp(int X, int Y);
    }
}
