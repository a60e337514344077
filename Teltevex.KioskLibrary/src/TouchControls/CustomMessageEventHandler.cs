using System.Windows.Forms;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// For most Messages, we don't need to do anything special, other than record
    /// that the message occurred; However, we do sometimes wish to disguise the
    /// message a little, and therefore we pump the message back out to the
    /// client before displaying it to the customer.
    /// </summary>
    /// <param name="NewMessage">The message to be handled</param>
    /// <returns>The new message to be displayed</returns>
    public delegate string CustomMessageEventHandler(string NewMessage);
}
