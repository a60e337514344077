/*
 * Defines the enums shared by the touch controls. Only AlignTypes, VAlignTypes, InputMethods and
 * SendTypes are public; the rest are internal to the library.
 */
using System.Windows.Forms;

namespace Teltevex.KioskLibrary.TouchControls
{
    public enum AlignTypes { Left, Center, Right };
    public enum VAlignTypes { Top, Middle, Bottom };
    enum Borders { Solid, Dark, Light, None };
    /// <summary>
    /// Default is the first member, value zero, so an unset field of this type reads as Default.
    /// </summary>
    enum ButtonSizes { Default, XSmall, Small, Medium, Large, XLarge };
    enum CornerType { None, TopLeft, TopRight, BottomLeft, BottomRight };
    enum FontSizes { Default, XXXSmall, XXSmall, XSmall, Small, Medium, Large, XLarge, XXLarge };
    public enum InputMethods { Save, SaveGet, SavePost, Get, Post };
    enum OptionSizes { Default, Small, Medium, Large };
    enum PageTypes { Nothing, Normal, Video, Radio, Loading, Alert, Printing };
    public enum SendTypes { EMail, Post, Save };
}
