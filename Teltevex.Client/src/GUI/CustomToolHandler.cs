using System.Windows.Forms;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// Tools, as used in options, are tools that are either special to this
    /// option, or can't be fit into the dynamic button selector within the
    /// option class.
    /// </summary>
    /// <param name="Sender">Who is sending this command</param>
    /// <param name="Url">The URL we want to go to</param>
    /// <param name="ClearHistory">Do we clear the history</param>
    public delegate void CustomToolHandler(object Sender, string Url, bool ClearHistory);
}
