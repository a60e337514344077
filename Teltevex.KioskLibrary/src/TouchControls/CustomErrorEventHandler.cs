using System.Windows.Forms;

namespace Teltevex.KioskLibrary.TouchControls
{
    /// <summary>
    /// Errors are important to get to the customer, but there are times where we
    /// don't want to take them away from what they are doing - we just want to log
    /// what type of error this is.  This custom event handler will return a new
    /// error message to be included on the screen, but we could also take certain
    /// action within the error handler as well.
    /// </summary>
    /// <param name="NewTitle">The title of the error</param>
    /// <param name="NewMessage">The error message</param>
    /// <returns>The new error message to be displayed, or if NULL, no additional error message</returns>
    public delegate string CustomErrorEventHandler(string NewTitle, string NewMessage);
}
