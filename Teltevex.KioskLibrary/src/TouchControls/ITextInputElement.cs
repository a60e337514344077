using System.Windows.Forms;

namespace Teltevex.KioskLibrary.TouchControls
{
    interface ITextInputElement
    {
        //ITextInputElement is an element that allows text input
        void OnKeyPress(char NewChar);

        //We need to be able to catch command keys such as Enter
        void OnCmdKeyPress(Keys NewCmdKey);
    }
}
