using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Teltevex.Client.GUI.Menus;

namespace Teltevex.Client.GUI
{
	/// <summary>
	/// A full-screen panel showing the items of a menu (and of its sub menus) as large touch buttons;
	/// the one pressed closes the panel and is carried out.
	/// </summary>
	public class ControlPanel : Form
	{
		private ContextMenu MyMenu;
		private Int32 MyColumns;
		private Boolean MyCloseButton;
		private MenuItem MyChosen;
		private Label MyTitle = new Label();
		private List<System.Windows.Forms.Button> MyButtons = new List<System.Windows.Forms.Button>();

		/// <summary>
		/// A panel for the menu's items in the given number of columns; NewCloseButton adds a Close button.
		/// </summary>
		public ControlPanel(ContextMenu NewMenu, Icon NewIcon, Int32 NewColumns, Boolean NewCloseButton)
		{
			MyMenu = NewMenu;
			MyColumns = Math.Max(1, NewColumns);
			MyCloseButton = NewCloseButton;
			Icon = NewIcon;
			Text = "Control Panel";
			FormBorderStyle = FormBorderStyle.None;
			WindowState = FormWindowState.Maximized;
			StartPosition = FormStartPosition.Manual;
			Bounds = Screen.PrimaryScreen.Bounds;
			TopMost = true;
			ShowInTaskbar = false;
			MyTitle.TextAlign = ContentAlignment.MiddleCenter;
			MyTitle.Font = new Font(FontFamily.GenericSansSerif, 24, FontStyle.Bold);
			Controls.Add(MyTitle);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (Visible)
			{
				MyChosen = null;
				Build();
			}
		}

		/// <summary>
		/// Shows the panel and, once it is gone, carries out the item pressed (in the caller's loop, so Quit ends the program).
		/// </summary>
		public new DialogResult ShowDialog()
		{
			DialogResult Result = base.ShowDialog();
			MenuItem Chosen = MyChosen;
			MyChosen = null;
			if (Chosen != null)
			{
				Chosen.PerformClick();
			}
			return Result;
		}

		private void Build()
		{
			foreach (System.Windows.Forms.Button Old in MyButtons)
			{
				Controls.Remove(Old);
				Old.Dispose();
			}
			MyButtons.Clear();
			Add(MyMenu.MenuItems);
			if (MyCloseButton)
			{
				AddButton("Close", Tico.Close, null);
			}
			OnResize(EventArgs.Empty);
		}

		private void Add(Menu.MenuItemCollection Items)
		{
			foreach (MenuItem Item in Items)
			{
				if (Item is MenuItemTitle)
				{
					MyTitle.Text = Item.Text;
				}
				else if (Item.MenuItems.Count > 0)
				{
					Add(Item.MenuItems);
				}
				else if (Item.Visible && Item.Text != "-")
				{
					MenuItemPlus Plus = Item as MenuItemPlus;
					AddButton(Item.Text + (Item.Checked ? " \u2713" : ""), Plus != null ? Plus.Icon : Tico.Base, Item).Enabled = Item.Enabled;
				}
			}
		}

		private System.Windows.Forms.Button AddButton(String NewText, Tico NewIcon, MenuItem NewItem)
		{
			System.Windows.Forms.Button Press = new System.Windows.Forms.Button();
			Press.Text = NewText;
			Press.Image = Icons.Get(NewIcon);
			Press.TextImageRelation = TextImageRelation.ImageAboveText;
			Press.Font = new Font(FontFamily.GenericSansSerif, 16);
			Press.Click += delegate
			{
				MyChosen = NewItem;
				DialogResult = NewItem == null ? DialogResult.Cancel : DialogResult.OK;
			};
			MyButtons.Add(Press);
			Controls.Add(Press);
			return Press;
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Int32 Margin = Math.Max(4, ClientSize.Height / 60);
			MyTitle.SetBounds(0, 0, ClientSize.Width, ClientSize.Height / 8);
			Int32 Rows = Math.Max(1, (MyButtons.Count + MyColumns - 1) / MyColumns);
			Int32 Wide = (ClientSize.Width - Margin) / MyColumns;
			Int32 High = (ClientSize.Height - MyTitle.Bottom - Margin) / Rows;
			for (Int32 i = 0; i < MyButtons.Count; i++)
			{
				MyButtons[i].SetBounds(Margin + (i % MyColumns) * Wide, MyTitle.Bottom + (i / MyColumns) * High, Wide - Margin, High - Margin);
			}
		}
	}
}
