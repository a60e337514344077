namespace Teltevex.KioskLibrary.TouchControls
{
    interface IHistoryElement
    {
        //With History Elements - the first thing we should do is check if there
        //is any history to that element; if there is - use it, if not, do what is
        //meant to be done when the "Back" button is pressed
        bool GoBack();
    }
}
