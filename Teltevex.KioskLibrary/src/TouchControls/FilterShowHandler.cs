using System.Windows.Forms;

using Teltevex.KioskLibrary.Data;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// FilterShowHandler is for the function when an filter control is shown
    /// on the user interface.
    /// </summary>
    /// <param name="Sender">Which Filter control is showing</param>
    delegate void FilterShowHandler(Filter Sender);
}
