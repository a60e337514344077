/*
 * Registers the kiosk's default English interface texts through one
 * Teltevex.Client.Language.AddWord call per key, covering navigation, the on-screen keyboard,
 * blocked-content warnings, relative dates, paging, validation, printer status, shutdown and
 * product browsing; the class keeps no state and all the work happens in its single static method.
 */
using System;


namespace Teltevex.KioskLibrary
{
    /// <summary>
    /// Default English texts for the kiosk interface, registered under fixed keys.
    /// </summary>
    public class Info
    {
        /// <summary>
        /// Keys are looked up elsewhere by these exact names, so they must stay the same even where
        /// a key is misspelled or a text is repeated. Placeholders count from {1}, not {0}.
        /// </summary>
        public static void AddKioskLanguage()
        {
            // Each call pairs a lookup key with its text, so changing the text here changes what
            // the kiosk shows, while renaming a key breaks every lookup of the old name.
            Teltevex.Client.Language.AddWord("SplashTouch", "Touch To Begin");
            Teltevex.Client.Language.AddWord("Exit", "Exit");
            Teltevex.Client.Language.AddWord("Previous", "Previous");
            Teltevex.Client.Language.AddWord("Home", "Home");
            Teltevex.Client.Language.AddWord("Search", "Search");
            Teltevex.Client.Language.AddWord("Keyboard", "Keyboard");
            Teltevex.Client.Language.AddWord("Print", "Print");
            Teltevex.Client.Language.AddWord("Reload", "Reload");
            Teltevex.Client.Language.AddWord("Stop", "Stop");
            // Keyboard keys get their own names, which is why "KeyboardHome" exists beside "Home"
            // with the same text; the two can be translated apart.
            Teltevex.Client.Language.AddWord("KeyboardShift", "Shift");
            Teltevex.Client.Language.AddWord("KeyboardBackspace", "Backspace");
            Teltevex.Client.Language.AddWord("KeyboardEnter", "Enter");
            Teltevex.Client.Language.AddWord("KeyboardHome", "Home");
            Teltevex.Client.Language.AddWord("KeyboardEnd", "End");
            Teltevex.Client.Language.AddWord("KeyboardTab", "Tab");
            Teltevex.Client.Language.AddWord("KeyboardOK", "OK");
            Teltevex.Client.Language.AddWord("Printing", "Printing, please wait.");

            // These warning texts have no placeholders and are complete sentences on their own.
            Teltevex.Client.Language.AddWord("PopupWarning", "A popup window has been blocked.");
            Teltevex.Client.Language.AddWord("PageTypeWarning", "This kind of web page is not allowed.");
            Teltevex.Client.Language.AddWord("EMailWarning", "E-mail is not allowed.");
            Teltevex.Client.Language.AddWord("FTPWarning", "FTP is not allowed");
            Teltevex.Client.Language.AddWord("DialogWarning", "A dialog window has been blocked.");
            // The {1} slot follows a literal dot, so the value filled in goes without its own
            // leading dot.
            Teltevex.Client.Language.AddWord("ExtensionWarning", "The extension '.{1}' is not allowed");
            // The {1} slot sits inside quotes, so the value filled in should be the bare site name
            // or address without quotes of its own.
            Teltevex.Client.Language.AddWord("SiteWarning", "The website '{1}' is not allowed");

            // "InvalidPageWarning" and "PageInvalid" are separate keys with different wording, so
            // each must be changed on its own.
            Teltevex.Client.Language.AddWord("InvalidPageWarning", "This is not a valid web address");
            Teltevex.Client.Language.AddWord("PageError", "Error");
            Teltevex.Client.Language.AddWord("PageInvalid", "The page is invalid.");
            Teltevex.Client.Language.AddWord("RSSInvalid", "The feed could not be displayed.");

            Teltevex.Client.Language.AddWord("ScrollMore", "Grab & Drag for More");

            // The plural forms take the count in {1}; with 3 filled in, "DateDaysAgo" reads "3
            // days ago".
            Teltevex.Client.Language.AddWord("DateDaysAgo", "{1} days ago");
            Teltevex.Client.Language.AddWord("DateHoursAgo", "{1} hours ago");
            Teltevex.Client.Language.AddWord("DateMinutesAgo", "{1} minutes ago");
            Teltevex.Client.Language.AddWord("DateSecondsAgo", "{1} seconds ago");
            // The singular forms hold a literal 1 and no placeholder, so any value passed with
            // them does not appear in the text.
            Teltevex.Client.Language.AddWord("DateDayAgo", "1 day ago");
            Teltevex.Client.Language.AddWord("DateHourAgo", "1 hour ago");
            Teltevex.Client.Language.AddWord("DateMinuteAgo", "1 minute ago");
            Teltevex.Client.Language.AddWord("DateSecondAgo", "1 second ago");
            Teltevex.Client.Language.AddWord("DateNow", "Now");
            // {1} takes the source name that follows "From".
            Teltevex.Client.Language.AddWord("RSSFrom", "From {1}");

            Teltevex.Client.Language.AddWord("Loading", "Loading...");
            // Two slots: the first value is the current page and the second the total, so 2 and 5
            // give "Page 2 of 5".
            Teltevex.Client.Language.AddWord("Paging", "Page {1} of {2}");

            Teltevex.Client.Language.AddWord("RequiredValue", "This value is required.");
            // {1} takes the minimum number of characters.
            Teltevex.Client.Language.AddWord("RequiredLength", "This value is must be at least {1} characters long.");

            Teltevex.Client.Language.AddWord("ManagementMenu", "Management Menu");

            // The printer status texts follow one "Printer …" pattern, while the keys keep their
            // own names as they stand.
            Teltevex.Client.Language.AddWord("PrinterPaperJam", "Printer Paper Jam");
            Teltevex.Client.Language.AddWord("PrinterOutOfPaper", "Printer Out Of Paper");
            Teltevex.Client.Language.AddWord("PrinterPaperProblem", "Printer Paper Problem");
            Teltevex.Client.Language.AddWord("PrinterOffline", "Printer Offline");
            Teltevex.Client.Language.AddWord("PrinterBusy", "Printer Busy");
            Teltevex.Client.Language.AddWord("PrinterOutputBinFull", "Printer Output Bin Full");
            Teltevex.Client.Language.AddWord("PrinterNotAvailable", "Printer Not Available");
            Teltevex.Client.Language.AddWord("PrinterWamingUp", "Printer Waming Up");
            Teltevex.Client.Language.AddWord("PrinterUserInterventionRequired", "Printer User Intervention Required");
            Teltevex.Client.Language.AddWord("PrinterPagePunt", "Printer Page Punt");
            Teltevex.Client.Language.AddWord("PrinterOutOfMemory", "Printer Out Of Memory");
            Teltevex.Client.Language.AddWord("PrinterDoorOpen", "Printer Door Open");
            Teltevex.Client.Language.AddWord("PrinterServerUnknown", "Printer Server Unknown");
            // The key has no "Printer" prefix, yet the text still names the printer.
            Teltevex.Client.Language.AddWord("JobTakingTooLong", "Printer is taking too long");
            // {1} takes the job text shown after the colon.
            Teltevex.Client.Language.AddWord("JobPrinting", "Job Printing: {1}");
            // The key name and its text differ, so what users see for this key is "Printer Not
            // Found".
            Teltevex.Client.Language.AddWord("PrinterDriverError", "Printer Not Found");
            Teltevex.Client.Language.AddWord("Shutdown", "Shutdown");
            Teltevex.Client.Language.AddWord("QuitToDesktop", "Quit To Desktop");
            Teltevex.Client.Language.AddWord("ShutdownCheck", "Are you sure you want to shutdown?");
            Teltevex.Client.Language.AddWord("Yes", "Yes");
            Teltevex.Client.Language.AddWord("No", "No");

            Teltevex.Client.Language.AddWord("Menu", "Menu");
            Teltevex.Client.Language.AddWord("View", "View");
            Teltevex.Client.Language.AddWord("Clear", "Clear");
            Teltevex.Client.Language.AddWord("Compare", "Compare");
            Teltevex.Client.Language.AddWord("Reset", "Reset");
            Teltevex.Client.Language.AddWord("NormalPrice", "Normal Price");
            Teltevex.Client.Language.AddWord("OurPrice", "Our Price");
            // The currency symbol is fixed in the text, so the value filled into {1} should be the
            // bare amount without its own symbol.
            Teltevex.Client.Language.AddWord("Reduction", "Save £{1}");
            Teltevex.Client.Language.AddWord("ProductWant", "Want this?");
            Teltevex.Client.Language.AddWord("ProductSpecifications", "Specifications");
            Teltevex.Client.Language.AddWord("AdditionalInformation", "Additional Information");
            Teltevex.Client.Language.AddWord("ProductsInvalid", "The products could not be displayed.");
            // The help lines carry no placeholders and are shown as written.
            Teltevex.Client.Language.AddWord("CategoriesHelp", "Touch a category to see what is in it.");
            Teltevex.Client.Language.AddWord("SubCategoriesHelp", "Touch a group to see its products.");
            Teltevex.Client.Language.AddWord("ProductListHelp", "Touch a product to see more about it.");
            Teltevex.Client.Language.AddWord("ProductHelp", "Touch Compare to set this product beside others.");
            Teltevex.Client.Language.AddWord("ProductPrintHelp", "Touch Print to take these details with you.");
            Teltevex.Client.Language.AddWord("CompareHelp", "Choose products to compare them here.");
        }
    }
}
