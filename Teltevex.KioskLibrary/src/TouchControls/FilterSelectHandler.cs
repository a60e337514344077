using System.Windows.Forms;

using Teltevex.KioskLibrary.Data;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// FilterSelectHandler is for the function when a value is selected within
    /// a filter control; we are looking for the return values of what has been
    /// selected.
    /// </summary>
    /// <param name="Sender">Which Filter control is showing</param>
    /// <param name="Values">An array of Values that have been selected</param>
    delegate void FilterSelectHandler(Filter Sender, FilterItem[] Values);
}
