/*
 * Holds one option read from an XML element: the value, symbol and url attributes plus the
 * element's text. Value and text fill in for each other, and a symbol name is parsed
 * case-insensitively, leaving None when it is missing or unknown.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;

namespace Teltevex.KioskLibrary.TouchControls
{
    class Option
    {

        public Option(XmlNode NewNode)
        {
            if (NewNode.Attributes["value"] != null) { try { MyValue = NewNode.Attributes["value"].Value; } catch { } }
            if (NewNode.Attributes["symbol"] != null) { try { MySymbol = (Symbols)Enum.Parse(typeof(Symbols), NewNode.Attributes["symbol"].Value, true); } catch { } }
            if (NewNode.Attributes["url"] != null) { MyUrl = NewNode.Attributes["url"].Value; }
            // For example, <option value="2">Two</option> gives Value "2" and Text "Two",
            // <option>Two</option> gives "Two" for both, and <option value="2"/> gives "2" for
            // both.
            if (!String.IsNullOrEmpty(NewNode.InnerText))
            {
                MyText = NewNode.InnerText;
                if (MyValue == null) { MyValue = MyText; }
            }
            else { MyText = MyValue; }
        }

        private string MyValue = null;
        private string MyUrl = null;
        private string MyText = null;
        private Symbols MySymbol = Symbols.None;

        public string Value
        {
            get {
                return MyValue;
            }
           
        }
        public string Text
        {
            get
            {
                return MyText;
            }
        }
        public string Url { get { return MyUrl; } }
        public Symbols Symbol { get { return MySymbol; } }
    }
}
