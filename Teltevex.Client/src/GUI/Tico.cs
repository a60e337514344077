/*
 * Names each icon that menus and buttons can show as one enum. With no values given, the names
 * count up from zero in the order written, so a name put anywhere but last changes the number of
 * every name after it.
 */
namespace Teltevex.Client.GUI
{
	/// <summary>
	/// The icons of menus and buttons.
	/// </summary>
	public enum Tico
	{
		Auction, AutoUpdate, AutoUpdateActiveCheckbox, BackOffice, Backspace, Base, Bookings, Calendar,
		Cancel, Cart, Catalog, Check, Close, Connect, Contact, Create, Credit, Ctrl, Dealer, Delete,
		Directory, Edit, Enter, Exit, Form, GoToBack, GoToFirst, GoToForward, GoToHome, GoToLast,
		GoToMiddle, Headings, Help, History, Home, Icon, Image, Info, Key, Keyboard, LargeIcons, Login,
		Logout, Mail, Maximise, Medium3D, Minimise, Mouse, Next, OpenURL, Overview, P3D, Page, Play,
		Preferences, Preview, Previous, Print, ProductEmpty, Profile, Properties, Question, Quote, Refresh,
		Resume, Save, Search, Setting, Shift, Shopping, SmallIcons, Sort, Space, Spin, Start, Stop, Style,
		Submit, Tab, Text, Thumbnails, Top, View, VisitorIcon, Web
	}
}
