using System;
using System.Drawing;
using System.Windows.Forms;

namespace Teltevex.Client.GUI.Menus
{
	/// <summary>
	/// A menu item drawn with an icon before its text and the shortcut's text after it.
	/// </summary>
	public class MenuItemPlus : MenuItem
	{
		private Tico MyIcon;
		private String MyShortcutText;

		/// <summary>
		/// A menu item with an icon, a click handler and a shortcut shown as the given text.
		/// </summary>
		public MenuItemPlus(String NewText, Tico NewIcon, EventHandler NewClick, Shortcut NewShortcut, String NewShortcutText) : base(NewText, NewClick, NewShortcut)
		{
			MyIcon = NewIcon;
			MyShortcutText = NewShortcutText;
			OwnerDraw = true;
			MeasureItem += Measure;
		}

		/// <summary>
		/// A menu item with an icon and a click handler.
		/// </summary>
		public MenuItemPlus(String NewText, Tico NewIcon, EventHandler NewClick) : this(NewText, NewIcon, NewClick, Shortcut.None, null)
		{
		}

		internal Tico Icon
		{
			get { return MyIcon; }
		}

		private static readonly Font MyBold = new Font(SystemFonts.MenuFont, FontStyle.Bold);

		private Font TextFont
		{
			get { return DefaultItem ? MyBold : SystemFonts.MenuFont; }
		}

		private void Measure(Object Sender, MeasureItemEventArgs e)
		{
			Size Text = TextRenderer.MeasureText(this.Text, TextFont);
			e.ItemHeight = Math.Max(22, Text.Height + 6);
			e.ItemWidth = e.ItemHeight + 12 + Text.Width + 40 + TextRenderer.MeasureText(MyShortcutText ?? "", SystemFonts.MenuFont).Width;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Boolean Selected = (e.State & DrawItemState.Selected) != 0;
			e.Graphics.FillRectangle(Selected ? SystemBrushes.Highlight : SystemBrushes.Menu, e.Bounds);
			Int32 Side = e.Bounds.Height - 6;
			e.Graphics.DrawImage(Icons.Get(MyIcon), e.Bounds.Left + 3, e.Bounds.Top + 3, Side, Side);
			if (Checked)
			{
				ControlPaint.DrawMenuGlyph(e.Graphics, e.Bounds.Left + 3, e.Bounds.Top + 3, Side, Side, MenuGlyph.Checkmark);
			}
			Color Fore = Selected ? SystemColors.HighlightText : Enabled || DefaultItem ? SystemColors.MenuText : SystemColors.GrayText;
			Rectangle TextBox = new Rectangle(e.Bounds.Left + Side + 12, e.Bounds.Top, e.Bounds.Width - Side - 18, e.Bounds.Height);
			TextRenderer.DrawText(e.Graphics, Text, TextFont, TextBox, Fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			if (MenuItems.Count > 0)
			{
				ControlPaint.DrawMenuGlyph(e.Graphics, e.Bounds.Right - Side, e.Bounds.Top + 3, Side, Side, MenuGlyph.Arrow);
			}
			if (!String.IsNullOrEmpty(MyShortcutText))
			{
				TextRenderer.DrawText(e.Graphics, MyShortcutText, SystemFonts.MenuFont, TextBox, Fore, TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
			}
		}
	}

	/// <summary>
	/// The title at the top of a menu: bold, and it can't be pressed.
	/// </summary>
	public class MenuItemTitle : MenuItemPlus
	{
		/// <summary>
		/// A title showing the given text.
		/// </summary>
		public MenuItemTitle(String NewText) : base(NewText, Tico.Base, null)
		{
			DefaultItem = true;
			Enabled = false;
		}
	}
}
